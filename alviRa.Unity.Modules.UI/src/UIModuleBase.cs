/*
 * Builds and runs a screen-space UI: Initialize creates a persistent canvas with a width-or-height
 * scaler and a graphic raycaster, plus a hidden orthographic camera that renders only the UI
 * layer. Panels are loaded from the resource path in their UIPathAttribute and parented under the
 * canvas or under a parent panel. They are kept in per-level lists ordered by UIDepthAttribute,
 * and each panel's sibling index is set from its list position. Panels, world panels and controls
 * all pass through CommonProcess, which binds the game object, wires pointer, drag and select
 * callbacks, sets visibility, then runs OnOpen and, when shown, OnShow. Closing a panel removes it
 * from its list and destroys its object through an overridable hook.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace alviRa.Unity.Modules.UI
{
    public abstract class UIModuleBase : Module
    {
        /// <summary>
        /// Set to true by Initialize and toggled by Enable and Disable, so it mirrors the active
        /// state of the canvas and camera objects.
        /// </summary>
        public bool enabled { get; private set; }

        public static readonly Vector2 defaultResolution = new(1920, 1080);

        /// <summary>
        /// Forwards to the scaler's match weight, where 0 scales by width and 1 by height;
        /// canvasScaler is created in Initialize, so this is usable only after that has run.
        /// </summary>
        public float resolutionMatch
        {
            get => canvasScaler.matchWidthOrHeight;
            set => canvasScaler.matchWidthOrHeight = value;
        }

        /// <summary>
        /// Read once in Initialize as the scaler's reference resolution, so a value that changes
        /// later does not reach the scaler.
        /// </summary>
        public virtual Vector2 resolution => defaultResolution;

        public Canvas canvas { get; private set; }

        public Camera uiCamera { get; private set; }

        private GameObject canvasGameObject;
        private GameObject cameraGameObject;
        private CanvasScaler canvasScaler;
        /// <summary>
        /// Parent transform for panels opened without a parent panel.
        /// </summary>
        private RectTransform? canvasTransfrom;
        private GraphicRaycaster graphicRaycaster;

        /// <summary>
        /// 根打开面板列表
        /// </summary>
        private readonly List<OpenedPanel> rootOpenedPanelList = new();

        /// <summary>
        /// <see cref="graphicRaycaster"/> 射线检测结果列表
        /// </summary>
        private readonly List<RaycastResult> resultAppendList = new();

        /// <summary>
        /// 初始化
        /// </summary>
        protected override Task Initialize()
        {
            enabled = true;
            // Kept across scene loads so the panels parented under it survive scene changes.
            Object.DontDestroyOnLoad(canvasGameObject = new GameObject("UI Canvas"));
            canvasGameObject.layer = LayerMask.NameToLayer("UI");
            canvas                 = canvasGameObject.AddComponent<Canvas>();
            // In Screen Space Camera mode the canvas is rendered through the camera assigned to
            // worldCamera further down, placed planeDistance units in front of it.
            canvas.renderMode      = RenderMode.ScreenSpaceCamera;
            canvas.planeDistance   = 1;

            canvasScaler                        = canvasGameObject.AddComponent<CanvasScaler>();
            // Scales the canvas against the reference resolution, weighting width against height
            // by resolutionMatch.
            canvasScaler.uiScaleMode            = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasScaler.screenMatchMode        = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            canvasScaler.referenceResolution    = resolution;
            canvasTransfrom                     = canvasGameObject.transform as RectTransform;
            // Used by IsPointerOverUI, so hit tests cover only graphics under this canvas.
            graphicRaycaster                    = canvasGameObject.AddComponent<GraphicRaycaster>();

            Runtime.eventSystem.Enable();

            Object.DontDestroyOnLoad(cameraGameObject         = new GameObject("UI Camera"));
            // Hidden from the hierarchy view only; the camera still renders.
            cameraGameObject.hideFlags                        = HideFlags.HideInHierarchy;
            uiCamera                                                = cameraGameObject.AddComponent<Camera>();
            // Renders only the UI layer, the same layer given to the canvas object above.
            uiCamera.cullingMask                              = 1 << LayerMask.NameToLayer("UI");
            // Clears depth only, so the interface is drawn over what the scene cameras drew.
            uiCamera.clearFlags                               = CameraClearFlags.Depth;
            uiCamera.orthographic                             = true;
            uiCamera.orthographicSize                         = 5.4f;
            canvas.worldCamera                                = uiCamera;

            return Task.CompletedTask;
        }

        /// <summary>
        /// 启用 UI 系统，其所有的交互和渲染都会在下一帧恢复
        /// </summary>
        public void Enable()
        {
            // Repeated calls do nothing; the canvas and camera objects from Initialize must
            // already exist, since SetActive is called on them.
            if (enabled)
                return;

            enabled = true;
            canvasGameObject.SetActive(true);
            cameraGameObject.SetActive(true);
        }

        /// <summary>
        /// 禁用 UI 系统， 其所有交互和渲染都会在下一帧关闭。
        /// </summary>
        public void Disable()
        {
            if (!enabled)
                return;

            // Deactivating the canvas also hides every panel parented under it, because those
            // panels are its children.
            enabled = false;
            canvasGameObject.SetActive(false);
            cameraGameObject.SetActive(false);
        }

        /// <summary>
        /// 检测指定坐标处是否存在 UI
        /// </summary>
        public bool IsPointerOverUI(Vector2 screenPoint)
        {
            // A new event whose only filled-in field is the screen position.
            var eventData = new PointerEventData(global::UnityEngine.EventSystems.EventSystem.current);
            eventData.position = screenPoint;
            // The shared result list is cleared right after counting, so each call starts from an
            // empty list.
            graphicRaycaster.Raycast(eventData, resultAppendList);
            var overUI = resultAppendList.Count != 0;
            resultAppendList.Clear();
            return overUI;
        }

        /// <summary>
        /// 屏幕坐标转 UI 矩形坐标
        /// </summary>
        public Vector2 ScreenPointToRect(RectTransform rect, Vector2 screenPoint)
        {
            // The canvas uses Screen Space Camera mode, so the conversion is done through uiCamera
            // rather than a null camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, uiCamera, out var localPoint);
            return localPoint;
        }

        /// <summary>
        /// 获取 UI 预制体路径
        /// </summary>
        public string GetPanelPath<T>() where T : UIPanel => typeof(T).GetCustomAttribute<UIPathAttribute>()?.path;

        /// <summary>
        /// 打开 UI 面板
        /// </summary>
        /// <typeparam name="T">UI 面板类型</typeparam>
        public Task<T> OpenPanel<T>() where T : UIPanel, new() => OpenPanel<T>(null, false);

        /// <summary>
        /// 打开 UI 面板，但保持其隐藏
        /// </summary>
        /// <typeparam name="T">UI 面板类型</typeparam>
        public Task<T> OpenPanelAndHide<T>() where T : UIPanel, new() => OpenPanel<T>(null, true);

        /// <summary>
        /// 打开世界 UI 面板
        /// </summary>
        /// <typeparam name="T">世界 UI 面板类型</typeparam>
        public Task<T> OpenWorldPanel<T>(GameObject worldUIGameObject) where T : UIWorldPanel, new()
            => OpenWorldPanel<T>(worldUIGameObject, false);

        /// <summary>
        /// 打开世界 UI 面板，但保持其隐藏
        /// </summary>
        /// <typeparam name="T">世界 UI 面板类型</typeparam>
        public Task<T> OpenWorldPanelAndHide<T>(GameObject worldUIGameObject) where T : UIWorldPanel, new()
            => OpenWorldPanel<T>(worldUIGameObject, true);

        /// <summary>
        /// A world panel wraps an existing object: the object is not loaded, reparented or
        /// depth-sorted, and no OpenedPanel is created for it.
        /// </summary>
        internal async Task<T> OpenWorldPanel<T>(GameObject worldUIGameObject, bool hide) where T : UIWorldPanel, new()
        {
            var                      worldPanel   = new T();
            worldPanel.rectTransform              = worldUIGameObject.GetComponent<RectTransform>();
            await CommonProcess(worldPanel, worldUIGameObject, hide);
            return worldPanel;
        }
        
        internal async Task<T> OpenPanel<T>(OpenedPanel? parent, bool hide) where T : UIPanel, new()
        {
            // 创建面板实例
            var panel     = new T();
            // A panel type without UIPathAttribute fails here, before anything is loaded.
            var path      = GetPanelPath<T>() ?? throw new Exception($"{nameof(UIModuleBase)}.{nameof(OpenPanel)}: 面板 {typeof(T)} 未附加特性 {nameof(UIPathAttribute)}");
            // 创建面板 GameObject，这将存储它的 UI 组件
            var panelGameObject = await CreateUIPanelObject(path);

            // The subpanel keeps a link to its parent panel, which Close uses to find the list it
            // must leave.
            panel.parent = parent?.panel;

            // With worldPositionStays false, the prefab keeps its local layout relative to the new
            // parent instead of its world placement.
            panelGameObject.transform.SetParent(parent != null ? parent.rectTransform : canvasTransfrom, false);

            // 对面板排序
            var depthAttribute = panel.GetType().GetCustomAttribute<UIDepthAttribute>();
            // A panel without UIDepthAttribute gets int.MaxValue, so it sorts to the top of its
            // level.
            var depthValue     = depthAttribute?.depth ?? int.MaxValue;
            // [..^7] drops the last seven characters, the "(Clone)" suffix that Object.Instantiate
            // appends; an overriding CreateUIPanelObject must return a name at least seven
            // characters long.
            panelGameObject.name =
                $"{panelGameObject.name[..^7]} 深度:{(depthAttribute == null ? "未指定" : (object)depthValue)}"; // 移除 "(Clone)"
            var newPanel = panel.openedPanel = new OpenedPanel(panel, depthValue);
            var list     = parent != null ? parent.subpanelList : rootOpenedPanelList;

            // This must be set before SortPanel, which reaches the transform through
            // OpenedPanel.rectTransform.
            panel.rectTransform = panelGameObject.GetComponent<RectTransform>();

            // The panel is in its level's list before OnOpen runs, so it is already listed during
            // OnOpen.
            SortPanel(list, newPanel);

            await CommonProcess(panel, panelGameObject, hide);
            return panel;
        }

        /// <summary>
        /// A control reuses an existing object inside a container and, like a world panel, gets no
        /// OpenedPanel and no depth sorting.
        /// </summary>
        internal async Task<T> OpenControl<T>(GameObject controlGameObject, UIContainer parent, bool hide) where T : UIControl, new()
        {
            // 创建控件实例
            var control = new T();
            control.parent = parent;
            control.rectTransform = controlGameObject.GetComponent<RectTransform>();
            await CommonProcess(control, controlGameObject, hide);
            return control;
        }

        /// <summary>
        /// Overridable counterpart to CreateUIPanelObject, called from OpenedPanel.Close.
        /// </summary>
        protected virtual void DestroyUIPanelObject(GameObject gameObject)
        {
            Object.Destroy(gameObject);
        }

        /// <summary>
        /// Loads the prefab from Resources without blocking and instantiates a copy; a null asset
        /// throws with the path in the message. Subclasses can override this to load from
        /// elsewhere.
        /// </summary>
        protected virtual async Task<GameObject> CreateUIPanelObject(string path)
        {
            var       task   = Resources.LoadAsync(path);
            await task;
            if (task.asset == null)
                throw new Exception($"{GetType().Name}.{nameof(CreateUIPanelObject)}: Could not load game object for path \"{path}\"");
            return Object.Instantiate(task.asset as GameObject);
        }

        /// <summary>
        /// Inserts newPanel before the first entry whose depth is greater or equal, keeping the
        /// list ascending, and gives its transform the same sibling index. Example: with depths [1,
        /// 3, 5], a new 3 goes in at index 1, below the older 3, and a new 7 is appended at index
        /// 3.
        /// </summary>
        private void SortPanel(List<OpenedPanel> openedPanelList, OpenedPanel newPanel)
        {
            var count    = openedPanelList.Count;
            var newDepth = newPanel.depth;
            for (var i = 0; i < count; i++)
            {
                if (openedPanelList[i].depth >= newDepth)
                {
                    openedPanelList.Insert(i, newPanel);
                    newPanel.rectTransform.SetSiblingIndex(i);
                    return;
                }
            }

            openedPanelList.Insert(count, newPanel);
            newPanel.rectTransform.SetSiblingIndex(count); // 放到最上层
        }

        /// <summary>
        /// Adds at most one UIEventListener, and only if the container implements one of the ten
        /// handler interfaces; each implemented interface subscribes its method to the matching
        /// event on that single component.
        /// </summary>
        private void AddUIEventListener(UIContainer uiContainer)
        {
            UIEventListener? listener = null;
            if (uiContainer is IDragHandler iDragHandler)
            {
                listener = uiContainer.gameObject.AddComponent<UIEventListener>();
                listener.onDrag += iDragHandler.OnDrag;
            }

            if (uiContainer is IEndDragHandler iEndDragHandler)
            {
                if (listener == null)
                    listener = uiContainer.gameObject.AddComponent<UIEventListener>();
                listener.onEndDrag += iEndDragHandler.OnEndDrag;
            }

            if (uiContainer is IBeginDragHandler iBeginDragHandler)
            {
                if (listener == null)
                    listener = uiContainer.gameObject.AddComponent<UIEventListener>();
                listener.onBeginDrag += iBeginDragHandler.OnBeginDrag;
            }

            if (uiContainer is IPointerUpHandler iPointerUpHandler)
            {
                if (listener == null)
                    listener = uiContainer.gameObject.AddComponent<UIEventListener>();
                listener.onPointerUp += iPointerUpHandler.OnPointerUp;
            }

            if (uiContainer is IPointerExitHandler iPointerExitHandler)
            {
                if (listener == null)
                    listener = uiContainer.gameObject.AddComponent<UIEventListener>();
                listener.onPointerExit += iPointerExitHandler.OnPointerExit;
            }

            if (uiContainer is IPointerClickHandler iPointerClickHandler)
            {
                if (listener == null)
                    listener = uiContainer.gameObject.AddComponent<UIEventListener>();
                listener.onPointerClick += iPointerClickHandler.OnPointerClick;
            }

            if (uiContainer is IPointerEnterHandler iPointerEnterHandler)
            {
                if (listener == null)
                    listener = uiContainer.gameObject.AddComponent<UIEventListener>();
                listener.onPointerEnter += iPointerEnterHandler.OnPointerEnter;
            }

            if (uiContainer is IPointerDownHandler iPointerDownHandler)
            {
                if (listener == null)
                    listener = uiContainer.gameObject.AddComponent<UIEventListener>();
                listener.onPointerDown += iPointerDownHandler.OnPointerDown;
            }

            if (uiContainer is ISelectHandler iSelectHandler)
            {
                if (listener == null)
                    listener = uiContainer.gameObject.AddComponent<UIEventListener>();
                listener.onSelect += iSelectHandler.OnSelect;
            }

            if (uiContainer is IDeselectHandler iDeselectHandler)
            {
                if (listener == null)
                    listener = uiContainer.gameObject.AddComponent<UIEventListener>();
                listener.onDeselect += iDeselectHandler.OnDeselect;
            }
        }

        /// <summary>
        /// gameObject must be assigned first, because AddUIEventListener adds its component to
        /// uiContainer.gameObject.
        /// </summary>
        private async Task CommonProcess(UIContainer uiContainer, GameObject gameObject, bool hide)
        {
            uiContainer.gameObject = gameObject;
            uiContainer.transform = gameObject.transform;
            AddUIEventListener(uiContainer);
            
            // The object is activated or left inactive before OnOpen, so OnOpen sees the final
            // visibility; OnShow runs only for shown containers and is awaited.
            uiContainer.hiding = hide;
            gameObject.SetActive(!hide);
            await uiContainer.OnOpen();
            if (!hide)
            {
                await CoroutineStarter.Start(uiContainer.OnShow);
            }
        }

        /// <summary>
        /// Bookkeeping for an open panel: its depth for sorting and the ordered list of subpanels
        /// opened under it.
        /// </summary>
        internal class OpenedPanel
        {
            public readonly List<OpenedPanel> subpanelList = new();
            public readonly UIPanel           panel;
            public          int               depth;

            /// <summary>
            /// Read through the panel each time, so it picks up the transform that OpenPanel sets
            /// after constructing this object.
            /// </summary>
            public RectTransform? rectTransform => panel.rectTransform;

            public OpenedPanel(UIPanel panel, int depth)
            {
                this.depth = depth;
                this.panel = panel;
            }

            public void Close()
            {
                // The panel's link is cleared first; the module is fetched from Runtime because
                // this nested class holds no reference to it.
                panel.openedPanel = null;
                var module = Runtime.GetModule<UIModuleBase>();
                // Root panels leave the module's root list, subpanels their parent's list.
                if (panel.parent == null)
                    module.rootOpenedPanelList.Remove(this);
                else
                    ((UIPanel)panel.parent).openedPanel.subpanelList.Remove(this);
                // Object.Destroy takes effect at the end of the frame, so detaching first removes
                // the panel from its parent's children right away.
                panel.transform.SetParent(null, false);
                module.DestroyUIPanelObject(panel.gameObject);
            }
        }
    }
}
