/*
 * Base for UI containers that own a GameObject, a list of child containers and a list of component
 * pools. Show and Hide drive visibility through the hiding flag and a coroutine, with the OnShow
 * and OnHide hooks supplying the animation. CloseCore tears everything down in a fixed order:
 * pools, children, running show or hide, a final hide, then OnClose. Child controls are opened
 * through the UI module and recorded so a close reaches them; the other helpers look up objects by
 * path, convert coordinates and attach pointer callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;

namespace alviRa.Unity.Modules.UI;

public abstract class UIContainer
{
    public event Action onShow;
    public event Action onHide;
    public bool closed { get; internal set; }
    public bool hiding { get; internal set; }
    public UIContainer parent { get; internal set; }
    public Transform transform { get; internal set; }
    public GameObject gameObject { get; internal set; }
    public RectTransform rectTransform { get; internal set; }

    /// <summary>
    /// Override to false to skip the hide pass that CloseCore otherwise runs on a visible
    /// container.
    /// </summary>
    protected virtual bool hideWhenClose => true;
    protected List<UIContainer> subUIContainerList = new();
    protected List<IComponentPool> componentPoolList = new();

    /// <summary>
    /// Only one show or hide coroutine is tracked; each new one stops the previous one first.
    /// </summary>
    private Coroutine showOrHideCoroutine;

    public async Task Show()
    {
        // Acts only while hiding is true, so a container that was never hidden ignores Show.
        if (closed || !hiding)
            return;
        hiding = false;
        // Activated before OnShow runs because a finished hide left the object inactive.
        gameObject.SetActive(true);

        // Stopping first keeps an unfinished hide from deactivating the object after this show.
        showOrHideCoroutine?.Stop();
        await (showOrHideCoroutine = CoroutineStarter.Start(OnShowProcess));
    }

    public async Task Hide()
    {
        if (closed || hiding)
            return;
        // Set before the coroutine starts so a Show called during the hide sees it and can
        // interrupt.
        hiding = true;

        showOrHideCoroutine?.Stop();
        await (showOrHideCoroutine = CoroutineStarter.Start(OnHideProcess));
    }

    public virtual async Task Close()
    {
        await CloseCore(true);
    }

    public async Task WaitUntilHidden()
    {
        // Completes once the container is hiding or closed; hiding is set at the start of Hide,
        // not when its animation ends.
        await Coroutine.WaitUntilTrue(() => hiding || closed);
    }

    internal async Task CloseCore(bool notifyParent = false)
    {
        // The closed flag makes repeated closes no-ops and also blocks later Show and Hide calls.
        if (closed)
            return;
        closed = true;

        // Pools are released before children close, so components returned afterwards are released
        // rather than put back on a stack.
        foreach (var componentPool in componentPoolList)
            componentPool.Release();
        // Children close concurrently with notifyParent false, so none removes itself from
        // subUIContainerList while Select is enumerating it.
        await Task.WhenAll(subUIContainerList.Select(subUIContainer => subUIContainer.CloseCore()));

        // A running hide is left to end, so it still deactivates the object; a running show stops.
        if (hiding && showOrHideCoroutine != null)
            await showOrHideCoroutine.task;
        else
            showOrHideCoroutine?.Stop();
        // Example: closing a visible container plays OnHide and raises onHide but leaves the
        // object active; one already hiding waited for its own hide above and is not hidden twice.
        if (hideWhenClose && !hiding)
            await (showOrHideCoroutine = CoroutineStarter.Start(OnHideInCloseProcess));

        await OnClose();

        // Only the container where a close starts removes itself from its parent; children reached
        // through the cascade keep their entries.
        if (notifyParent && parent != null)
            parent.subUIContainerList.Remove(this);
    }

    public ComponentPool<T> CreateComponentPool<T>(GameObject source, int initialNumber,
    Transform parent) where T : UIComponent, new()
    {
        // The source is deactivated before cloning, so its clones, which copy its active state,
        // and the template itself stay hidden until popped.
        source.SetActive(false);
        ComponentPool<T> componentPool = new ComponentPool<T>(source, initialNumber, parent);
        // Registered so CloseCore releases this pool.
        componentPoolList.Add(componentPool);
        return componentPool;
    }

    /// <summary> 打开控件(路径相对于当前控件) </summary>
    public async Task<T> OpenControl<T>(string controlPath) where T : UIControl, new()
    {
        // GetGameObject logs and returns null for a missing path, and that null is passed on
        // unchanged.
        return await OpenControl<T>(GetGameObject(controlPath));
    }

    /// <summary> 打开控件(从已经处于UI相机环境的控件打开) </summary>
    public async Task<T> OpenControl<T>(GameObject controlGameObject)
        where T : UIControl, new()
    {
        T control = await Runtime.GetModule<UIModuleBase>().OpenControl<T>(controlGameObject, this, false);
        // Recorded so closing this container also closes the control.
        subUIContainerList.Add(control);
        return control;
    }

    public async Task<T> OpenControlAndHide<T>(string controlPath) where T : UIControl, new()
    {
        return await OpenControlAndHide<T>(GetGameObject(controlPath));
    }

    public async Task<T> OpenControlAndHide<T>(GameObject controlGameObject) where T : UIControl, new()
    {
        // Same as OpenControl, but passes true as the module's third argument.
        T control = await Runtime.GetModule<UIModuleBase>().OpenControl<T>(controlGameObject, this, true);
        subUIContainerList.Add(control);
        return control;
    }

    /// <summary> 以克隆体打开 </summary>
    public Task<T> OpenControlByClone<T>(GameObject controlGameObject) where T : UIControl, new()
    {
        return OpenControlByClone<T>(controlGameObject, transform);
    }

    /// <summary> 以克隆体打开 </summary>
    public Task<T> OpenControlByClone<T>(GameObject controlGameObject, Transform parent) where T : UIControl, new()
    {
        // The original object is left untouched; only the clone is opened, under this container's
        // transform unless another parent is given.
        GameObject controlGameObjectClone = GameObject.Instantiate(controlGameObject, parent);
        return OpenControl<T>(controlGameObjectClone);
    }

    /// <summary> 以克隆体打开 </summary>
    public Task<T> OpenControlByCloneAndHide<T>(GameObject controlGameObject) where T : UIControl, new()
    {
        return OpenControlByCloneAndHide<T>(controlGameObject, transform);
    }

    /// <summary> 以克隆体打开 </summary>
    public Task<T> OpenControlByCloneAndHide<T>(GameObject controlGameObject, Transform parent) where T : UIControl, new()
    {
        GameObject controlGameObjectClone = GameObject.Instantiate(controlGameObject, parent);
        return OpenControlAndHide<T>(controlGameObjectClone);
    }

    public Vector2 GetTargetLocalPositionInRect(RectTransform rectTransform, RectTransform targetTransform)
    {
        // Result is the target's world position in rectTransform's local space, with z dropped by
        // the conversion to Vector2.
        return rectTransform.InverseTransformPoint(targetTransform.position);
    }

    /// <summary> 世界坐标转成屏幕坐标后再转成RectTransform坐标 </summary>
    public Vector2 WorldPositionToRect(Camera camera, RectTransform rectTransform, Vector3 worldPosition)
    {
        // Two cameras are involved: the given one projects the world point to the screen, and the
        // UI module's camera maps that point into the rectangle.
        return ScreenPointToRect(RectTransformUtility.WorldToScreenPoint(camera, worldPosition), rectTransform);
    }

    public Vector2 WorldPositionToRect(Camera camera, Vector3 worldPosition)
    {
        return ScreenPointToRect(RectTransformUtility.WorldToScreenPoint(camera, worldPosition));
    }

    public Vector2 WorldPositionToParent(Camera camera, Vector3 worldPosition)
    {
        // Uses the hierarchy parent of rectTransform, not the parent container property.
        return WorldPositionToRect(camera, rectTransform.parent as RectTransform, worldPosition);
    }

    /// <summary> 屏幕坐标转成RectTransform坐标 </summary>
    public Vector2 ScreenPointToRect(Vector2 screenPoint, RectTransform rectTransform)
    {
        // The success result is ignored; only localPoint is returned.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint,
            Runtime.GetModule<UIModuleBase>().uiCamera, out Vector2 localPoint);

        return localPoint;
    }

    public Vector2 ScreenPointToRect(Vector2 screenPoint)
    {
        return ScreenPointToRect(screenPoint, rectTransform);
    }

    public Vector2 ScreenPointToParent(Vector2 screenPoint)
    {
        return ScreenPointToRect(screenPoint, rectTransform.parent as RectTransform);
    }

    protected T GetComponent<T>() where T : Component
    {
        return gameObject.GetComponent<T>();
    }

    /// <summary> 通过指定路径获取Transform上指定组件 </summary>
    protected T GetComponent<T>(string path) where T : Component
    {
        Transform targetTransform = GetTransform(path);
        // On a missing path or component this logs an error and returns null instead of throwing.
        if (targetTransform == null)
        {
            Debug.LogError("Transform.GetComponent: 无法找到路径为 \"" + path + "\" 的对象, 请检查");
            return default;
        }

        if (!targetTransform.TryGetComponent(out T component))
        {
            Debug.LogError("Transform.GetComponent: 对象 \"" + path + "\" 中没有组件 " + typeof(T).Name + ", 请检查");
            return default;
        }

        return component;
    }

    protected T[] GetComponentsInChildren<T>() where T : Component
    {
        return gameObject.GetComponentsInChildren<T>();
    }

    protected void GetComponentsInChildren<T>(List<T> results) where T : Component
    {
        gameObject.GetComponentsInChildren(results);
    }

    protected T[] GetComponentsInChildrenByPath<T>(string path) where T : Component
    {
        Transform targetTransform = GetTransform(path);
        if (targetTransform == null)
        {
            Debug.LogError("Transform.GetComponent: 无法找到路径 \"" + path + "\", 请检查");
            return null;
        }

        // Without includeInactive, components on inactive objects are left out.
        return targetTransform.GetComponentsInChildren<T>();
    }

    protected Transform GetTransform(string path)
    {
        // Transform.Find takes a slash-separated path relative to this transform and returns null
        // without logging.
        return transform.Find(path);
    }

    protected GameObject GetGameObject(string path)
    {
        Transform targetTransform = transform.Find(path);
        if (targetTransform == null)
        {
            Debug.LogError(GetType().Name + ".GetGameObject: 无法找到路径为 \"" + path + "\" 的游戏对象!");
            return null;
        }

        return targetTransform.gameObject;
    }

    protected RectTransform GetRectTransform(string path)
    {
        // The as cast also yields null when the object exists but has a plain Transform, which is
        // reported with the same message.
        RectTransform targetTransform = transform.Find(path) as RectTransform;
        if (targetTransform == null)
        {
            Debug.LogError(GetType().Name + ".GetRectTransform: 无法找到路径为 \"" + path + "\" 的 RectTransform 组件!");
            return null;
        }

        return targetTransform;
    }

    protected void RegisterPointerExitEvent(GameObject gameObject, Action<PointerEventData> callback)
    {
        // TryAddComponent supplies the UIEventListener; each registration adds one more callback
        // to its event.
        gameObject.TryAddComponent<UIEventListener>().onPointerExit += callback;
    }

    protected void RegisterPointerExitEvent(RectTransform rectTransform, Action<PointerEventData> callback)
    {
        RegisterPointerExitEvent(rectTransform.gameObject, callback);
    }

    protected void RegisterPointerEnterEvent(GameObject gameObject, Action<PointerEventData> callback)
    {
        gameObject.TryAddComponent<UIEventListener>().onPointerEnter += callback;
    }

    protected void RegisterPointerEnterEvent(RectTransform rectTransform, Action<PointerEventData> callback)
    {
        RegisterPointerEnterEvent(rectTransform.gameObject, callback);
    }

    protected void RegisterPointerClickEvent(GameObject gameObject, Action<PointerEventData> callback)
    {
        gameObject.TryAddComponent<UIEventListener>().onPointerClick += callback;
    }

    protected void RegisterPointerClickEvent(RectTransform rectTransform, Action<PointerEventData> callback)
    {
        RegisterPointerClickEvent(rectTransform.gameObject, callback);
    }

    protected internal virtual Task OnOpen()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Runs inside the show coroutine; override to animate appearing.
    /// </summary>
    protected internal virtual IEnumerator OnShow()
    {
        yield break;
    }

    protected internal virtual IEnumerator OnHide()
    {
        yield break;
    }

    /// <summary>
    /// Awaited by CloseCore after pools, children and the hide pass are done.
    /// </summary>
    protected internal virtual Task OnClose()
    {
        return Task.CompletedTask;
    }

    private IEnumerator OnShowProcess()
    {
        yield return OnShow();
        // Raised only if the coroutine is not stopped first, so an interrupted show never fires
        // onShow.
        onShow?.Invoke();
    }

    private IEnumerator OnHideProcess()
    {
        yield return OnHide();
        // Deactivation waits for OnHide to finish so the hide animation can play.
        gameObject.SetActive(false);
        onHide?.Invoke();
    }

    /// <summary>
    /// Used only by CloseCore: same hide hook and event, but the object stays active.
    /// </summary>
    private IEnumerator OnHideInCloseProcess()
    {
        yield return OnHide();
        onHide?.Invoke();
    }
}
