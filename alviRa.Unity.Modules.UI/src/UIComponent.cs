/*
 * Plain C# wrapper around one pooled UI GameObject. The pool fills the internal transform,
 * gameObject and rectTransform properties and the pool reference, then calls OnCreated once and
 * OnPush. Afterwards OnPop and OnPush toggle the object's active state as it leaves and re-enters
 * the pool. Return hands the component back through the pool, and Release runs OnRelease at most
 * once.
 */
using UnityEngine;

namespace alviRa.Unity.Modules.UI;

public abstract class UIComponent
{
    public Transform parent { get; internal set; }
    public Transform transform { get; internal set; }
    public GameObject gameObject { get; internal set; }
    public RectTransform rectTransform { get; internal set; }

    internal IComponentPool componentPool;
    private bool released;

    /// <summary> 联动释放, 在组件池释放前调用 </summary>
    protected virtual void OnRelease()
    {

    }

    /// <summary> 直接释放 </summary>
    public void Return()
    {
        componentPool.Push(this);
    }

    internal void Release()
    {
        if (released)
            return;
        released = true;

        OnRelease();
    }

    protected T GetComponent<T>() where T : Component
    {
        return gameObject.GetComponent<T>();
    }

    public Vector2 ScreenPointToParent(Vector2 screenPoint)
    {
        // Uses the parent Transform given by the pool; if it is not a RectTransform the cast
        // yields null.
        return ScreenPointToRect(screenPoint, parent as RectTransform);
    }

    public Vector2 WorldPositionToParent(Camera camera, Vector3 worldPosition)
    {
        return ScreenPointToRect(RectTransformUtility.WorldToScreenPoint(camera, worldPosition), parent as RectTransform);
    }

    /// <summary> 屏幕坐标转成RectTransform坐标 </summary>
    public Vector2 ScreenPointToRect(Vector2 screenPoint, RectTransform rectTransform)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint,
            Runtime.GetModule<UIModuleBase>().uiCamera, out Vector2 localPoint);

        return localPoint;
    }

    /// <summary> 由对象池直接获取时调用 </summary>
    protected internal virtual void OnPop()
    {
        // Overrides should call the base so the object is still activated; OnPush likewise relies
        // on its base to deactivate.
        gameObject.SetActive(true);
    }

    /// <summary> 由对象池直接回收时调用 </summary>
    protected internal virtual void OnPush()
    {
        gameObject.SetActive(false);
    }

    /// <summary> 由对象池创建时调用 </summary>
    protected internal abstract void OnCreated();
}
