/*
 * Builds the shared ground for the UI tests. It provides a module subclass that exposes
 * initialization, and panel types that log every lifecycle hook and pointer event. Panel types
 * differ only in their path and depth attributes, and there are also a control, a world panel and
 * a pooled component. The fixture writes one asset folder of text-described prefabs per process
 * and points StandIn at it. The module is created lazily once and registered into Runtime by
 * reflection, then reused by every test. Wait steps frames until a task ends and rethrows its
 * exception, and Pointer drives the mouse one frame per step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using alviRa.Unity;
using alviRa.Unity.Modules.UI;
using alviRa.Unity.Modules.UI.URP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using Xunit;

namespace Tests.UI
{
    /// <summary>
    /// Initialize is protected, so Start exposes it to the fixture.
    /// </summary>
    public class TestUIModule : URPUIModule
    {
        public Task Start() => Initialize();
    }

    /// <summary>
    /// Each hook and handler appends one word to `log`, so a test checks the exact order of
    /// lifecycle and pointer events by comparing lists.
    /// </summary>
    public abstract class LogPanel : UIPanel, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public readonly List<string> log = new();

        protected override Task OnOpen() { log.Add("open"); return Task.CompletedTask; }
        protected override IEnumerator OnShow() { log.Add("show"); yield break; }
        /// <summary>
        /// Hiding takes at least one frame because of this `yield return null`, which gives a Show
        /// a chance to interrupt a Hide.
        /// </summary>
        protected override IEnumerator OnHide() { log.Add("hide"); yield return null; }
        protected override Task OnClose() { log.Add("close"); return Task.CompletedTask; }
        public void OnPointerEnter(PointerEventData e) => log.Add("enter");
        public void OnPointerExit(PointerEventData e) => log.Add("exit");
        public void OnPointerDown(PointerEventData e) => log.Add("down");
        public void OnPointerUp(PointerEventData e) => log.Add("up");
        public void OnPointerClick(PointerEventData e) => log.Add("click");
        public void OnBeginDrag(PointerEventData e) => log.Add("begin");
        public void OnDrag(PointerEventData e) => log.Add("drag");
        public void OnEndDrag(PointerEventData e) => log.Add("end");
    }

    /// <summary>
    /// The four panels below share one prefab and differ only in depth: 10, 20, none and 15.
    /// MissingPanel points at a path with no file, and NoPathPanel has no path attribute.
    /// </summary>
    [UIPath("UI/Panel"), UIDepth(10)] public class LowPanel : LogPanel { }
    [UIPath("UI/Panel"), UIDepth(20)] public class HighPanel : LogPanel { }
    [UIPath("UI/Panel")] public class TopPanel : LogPanel { }
    [UIPath("UI/Panel"), UIDepth(15)] public class MiddlePanel : LogPanel { }
    [UIPath("UI/Missing")] public class MissingPanel : LogPanel { }
    public class NoPathPanel : LogPanel { }
    [UIPath("UI/Widgets")] public class WidgetsPanel : UIPanel { }
    public class Marker : UIWorldPanel { }

    public class ItemControl : UIControl
    {
        /// <summary>
        /// Counts OnClose calls, so a test can check that closing a container closes each control
        /// exactly once.
        /// </summary>
        public int closes;
        protected override Task OnClose() { closes++; return Task.CompletedTask; }
    }

    public class Item : UIComponent
    {
        /// <summary>
        /// These lists are static and so shared by all tests; a test that reads them clears them
        /// first.
        /// </summary>
        public static readonly List<Item> created = new(), released = new();
        protected override void OnCreated() => created.Add(this);
        protected override void OnRelease() => released.Add(this);
    }

    /// <summary>A small asset folder made for the run, the runtime with the test module, and pointer steps.</summary>
    public abstract class UIFixture
    {
        /// <summary>
        /// Made once per process and reused by every fixture instance.
        /// </summary>
        private static string folder;

        /// <summary>
        /// Holds the module once built, so every later test reuses it and its canvas.
        /// </summary>
        private static UIModuleBase started;

        /// <summary>
        /// Runtime.Initialize scans every loaded assembly, and the test host's own fail to read their attributes, so the
        /// module is created, initialized and registered here as Runtime.Initialize does it.
        /// </summary>
        protected static UIModuleBase module
        {
            get
            {
                // Initialization runs once; later calls return the cached module.
                if (started != null) return started;
                var created = new TestUIModule();
                Wait(created.Start());
                // Reads Runtime's non-public static moduleManager field.
                object modules = typeof(Runtime).GetField("moduleManager", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                // Invokes its non-public generic AddModule, closed over the Module base type, to
                // register the new module.
                modules.GetType().GetMethod("AddModule", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(typeof(alviRa.Unity.Module)).Invoke(modules, new object[] { created });
                // Marks Runtime as initialized, as Runtime.Initialize would after registering
                // modules.
                typeof(Runtime).GetProperty(nameof(Runtime.initialized)).SetValue(null, true);
                return started = created;
            }
        }

        /// <summary>
        /// Runs before every test, because xUnit makes a fresh instance per test.
        /// </summary>
        protected UIFixture()
        {
            StandIn.Install();
            // `??=` writes the folder only on the first construction.
            StandIn.assetFolder = folder ??= MakeFolder();
            // What a failed test left open stays out of the pointer's way, and pointer input is on.
            if (started != null) foreach (Transform left in started.canvas.transform) left.gameObject.SetActive(false);
            // Pointer tests need the event system's input module on, and a test may have left it
            // off.
            Runtime.eventSystem.inputModule.enabled = true;
        }

        private static string MakeFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ui-tests-" + Guid.NewGuid().ToString("N"));
            // The folder outlives each test, so it is removed only when the process exits.
            AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(dir, true);
            Directory.CreateDirectory(Path.Combine(dir, "UI"));
            Directory.CreateDirectory(Path.Combine(dir, "Sprites"));
            // The sprite files are written empty.
            foreach (string sprite in new[] { "On", "Off", "A", "B" }) File.WriteAllText(Path.Combine(dir, "Sprites", sprite + ".png"), "");
            // Each line describes one object: indentation makes a child, and `|` separates its
            // components, written with their property=value settings. The Panel is 400 × 300, and
            // Bg stretches over it.
            File.WriteAllText(Path.Combine(dir, "UI", "Panel.prefab"), @"
Panel | RectTransform sizeDelta=400,300
  Bg | RectTransform anchorMin=0,0 anchorMax=1,1 sizeDelta=0,0 | Image
  Slot | RectTransform
  Item | RectTransform sizeDelta=40,40
");
            // Values starting with `$` name assets in this folder, and `@Circle` names the Circle
            // object. The anchored positions place Button, Toggle and Switch at screen x 360, 560
            // and 760, relative to the 960 centre.
            File.WriteAllText(Path.Combine(dir, "UI", "Widgets.prefab"), @"
Widgets | RectTransform anchorMin=0,0 anchorMax=1,1 sizeDelta=0,0
  Button | RectTransform anchoredPosition=-600,0 | Image | Button
  Toggle | RectTransform anchoredPosition=-400,0 | ToggleImage onSprite=$Sprites/On offSprite=$Sprites/Off
  Switch | RectTransform anchoredPosition=-200,0 | SwitchableImage sprites=$Sprites/A;$Sprites/B
  Circle | RectTransform anchoredPosition=0,300 | CircularImage _softness=0.25 _hollowness=0.5
  RawCircle | RectTransform anchoredPosition=0,300 | CircularRawImage _softness=0.75
  Fade | RectTransform anchoredPosition=200,300 | FadeImage _fadeDirection=Horizontal
  Mask | RectTransform anchoredPosition=400,300 | MaskImage _maskScale=2,3 _maskOffset=0.5,0
  RawMask | RectTransform anchoredPosition=400,300 | MaskRawImage _maskTexture=$Sprites/A
  Round | RectTransform sizeDelta=200,100 anchoredPosition=600,300 | RoundedImage _softness=1 _topLeftRadius=4
  Setter | GraphicMaterialPropertySetter graphic=@Circle property=glow value=0.7
  Particle | RectTransform anchoredPosition=0,-300 | UIParticle | ParticleSystem animationMode=Sprites
");
            return dir;
        }

        protected static T Wait<T>(Task<T> task)
        {
            Frames.Until(() => task.IsCompleted, 5f);
            // GetResult rethrows the task's own exception rather than an AggregateException, so
            // Assert.Throws<Exception> can match it exactly.
            return task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Frames.Until gives up after 5 s; GetResult then throws if the task is still unfinished
        /// or failed.
        /// </summary>
        protected static void Wait(Task task)
        {
            Frames.Until(() => task.IsCompleted, 5f);
            task.GetAwaiter().GetResult();
        }

        /// <summary>Moves the pointer, then optionally presses or releases the left button, one frame each.</summary>
        protected static void Pointer(float x, float y, bool? press = null)
        {
            Mouse.current.MoveTo(new Vector2(x, y));
            Frames.Run(1);
            // With no press given, only the move frame runs.
            if (press == null) return;
            if (press.Value) Mouse.current.Press(MouseButton.Left);
            else Mouse.current.Release(MouseButton.Left);
            Frames.Run(1);
        }

        /// <summary>
        /// Vector3 arguments convert implicitly to Vector2, dropping z, so scales and vertices
        /// compare on x and y only.
        /// </summary>
        protected static void Near(Vector2 expected, Vector2 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");
    }
}
