/*
 * Scales a UI element in response to pointer events and re-raises enter, exit and click as plain
 * C# events. Every pointer handler except click stops the current tweener and starts a new
 * DoScale2D tween, so the latest event decides the target scale. The hovering flag lets pointer-up
 * return to the enlarged hover scale rather than the resting one. All targets come from the scale
 * captured in Awake, so later changes to localScale made elsewhere are not picked up.
 */
using System;
using alviRa.Unity.Tween;
using UnityEngine;
using UnityEngine.EventSystems;

namespace alviRa.Unity.Modules.UI;

/// <summary>
/// 为按钮添加点击效果
/// </summary>
public class Button : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
    IPointerUpHandler, IPointerClickHandler
{
    public float duration = 0.08f;
    public float downScale = 0.95f;
    public float enterScale = 1.1f;

    public event Action onExit;
    public event Action onEnter;
    public event Action onClick;

    /// <summary>
    /// With a resting scale of (1, 1) and the default fields, pressing targets (0.95, 0.95) and
    /// hovering targets (1.1, 1.1).
    /// </summary>
    private Vector2 finalDownScale => initialScale * downScale;
    private Vector2 finalEnterScale => initialScale * enterScale;

    private bool hovering;
    private Vector2 initialScale;
    private Tweener tweener;
    private RectTransform rectTransform;

    protected override void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        initialScale = transform.localScale;
    }

    protected override void OnDestroy()
    {
        tweener?.Stop();
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        tweener?.Stop();
        tweener = hovering ? rectTransform.DoScale2D(finalEnterScale, duration)
            : rectTransform.DoScale2D(initialScale, duration);
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        tweener?.Stop();
        tweener = rectTransform.DoScale2D(finalDownScale, duration);
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        hovering = false;
        onExit?.Invoke();
        tweener?.Stop();
        tweener = rectTransform.DoScale2D(initialScale, duration);
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        hovering = true;
        onEnter?.Invoke();
        tweener?.Stop();
        tweener = rectTransform.DoScale2D(finalEnterScale, duration);
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        onClick?.Invoke();
    }
}
