/*
 * Exercises the UI module through the shared fixture. Panels are opened by path and sorted among
 * siblings by depth, with subpanels sorted only against those still open. Show, Hide and Close run
 * their hooks and events, including a Show that interrupts a Hide. Controls, world panels and
 * component pools are checked as they open, close and release with their container. Pointer events
 * reach the panel under the mouse, and screen and world points convert through the interface
 * camera. Each test closes what it opened, because the module and its canvas are shared.
 */
using System;
using alviRa.Unity.Modules.UI;
using alviRa.Unity.Modules.UI.URP;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.UI
{
    public class UIModuleTests : UIFixture
    {
        [Fact]
        public void PanelsOpenByPathInDepthOrderAndSubpanelsSortAgainstOpenOnesOnly()
        {
            // The panels are opened in the order high, top, low, which differs from the expected
            // sibling order.
            var high = Wait(module.OpenPanel<HighPanel>());
            var top = Wait(module.OpenPanel<TopPanel>());
            var low = Wait(module.OpenPanel<LowPanel>());
            Assert.Equal("UI/Panel", module.GetPanelPath<LowPanel>());
            Assert.Same(module.canvas.transform, low.transform.parent);
            // The object's name carries its depth: the number 10 for LowPanel, and a fixed text
            // for TopPanel, which has no depth.
            Assert.Equal(new[] { "Panel 深度:10", "Panel 深度:未指定" }, new[] { low.gameObject.name, top.gameObject.name });
            Assert.True(low.transform.GetSiblingIndex() < high.transform.GetSiblingIndex());
            // Sorting by depth puts 10 below 20, and the panel with no depth goes above both.
            Assert.True(high.transform.GetSiblingIndex() < top.transform.GetSiblingIndex());
            Assert.Equal(new[] { "open", "show" }, low.log);

            var a = Wait(low.OpenSubpanel<LowPanel>());
            var b = Wait(low.OpenSubpanel<HighPanel>());
            Wait(a.Close());
            // `a` is closed before c opens, so c (depth 15) sorts only against b (depth 20) and
            // lands below it.
            var c = Wait(low.OpenSubpanel<MiddlePanel>());
            Assert.Same(low.transform, c.transform.parent);
            Assert.True(c.transform.GetSiblingIndex() < b.transform.GetSiblingIndex());

            Wait(high.Close());
            Wait(top.Close());
            Wait(low.Close());
            // Closing the parent panel also closes its open subpanels.
            Assert.True(b.closed && c.closed);
        }

        [Fact]
        public void OpeningAPanelWithoutPathOrAssetFails()
        {
            // Both failures throw exactly Exception: one type has no path attribute, the other's
            // path has no prefab file.
            Assert.Throws<Exception>(() => Wait(module.OpenPanel<NoPathPanel>()));
            Assert.Throws<Exception>(() => Wait(module.OpenPanel<MissingPanel>()));
        }

        [Fact]
        public void ShowHideAndCloseRunTheirHooksAndEvents()
        {
            var panel = Wait(module.OpenPanelAndHide<LowPanel>());
            int shown = 0, hidden = 0;
            panel.onShow += () => shown++;
            panel.onHide += () => hidden++;
            // Opening hidden runs only OnOpen; the show hook has not run.
            Assert.Equal(new[] { "open" }, panel.log);
            Assert.False(panel.gameObject.activeSelf);

            Wait(panel.Show());
            Assert.True(panel.gameObject.activeSelf);
            // A show in the middle of a hide stops it: the object stays up and onHide never comes.
            _ = panel.Hide();
            // This Show starts while the Hide is still in its one-frame OnHide, so the Hide is
            // stopped.
            Wait(panel.Show());
            Frames.Run(2);
            Assert.True(panel.gameObject.activeSelf);

            Wait(panel.Hide());
            Assert.False(panel.gameObject.activeSelf);
            Wait(panel.Close());
            Frames.Run(1);
            // Close destroys the object a frame later; Unity's `==` then reports it as null.
            Assert.True(panel.gameObject == null);
            Wait(panel.Show());
            Assert.Equal(new[] { "open", "show", "hide", "show", "hide", "close" }, panel.log);
            // shown is 2 from the two Shows; hidden is 1 because only the last Hide completed.
            Assert.Equal((2, 1), (shown, hidden));
        }

        [Fact]
        public void ControlsAndWorldPanelsOpenOnTheirObjectsAndCloseWithTheirContainer()
        {
            var panel = Wait(module.OpenPanel<HighPanel>());
            GameObject item = panel.transform.Find("Item").gameObject;
            // OpenControl by child name uses the existing "Item" object, while the clone is a copy
            // placed under the panel and left hidden.
            var control = Wait(panel.OpenControl<ItemControl>("Item"));
            var clone = Wait(panel.OpenControlByCloneAndHide<ItemControl>(item));
            Assert.Same(item, control.gameObject);
            Assert.Same(panel, control.parent);
            Assert.Same(panel.transform, clone.transform.parent);
            Assert.False(clone.gameObject.activeSelf);

            // The Marker object is not under the canvas, so the constructor's cleanup would not
            // reach it, and it is destroyed by hand at the end.
            var marker = Wait(module.OpenWorldPanel<Marker>(new GameObject("Marker", typeof(RectTransform))));
            Assert.Same(marker.gameObject.transform, marker.rectTransform);

            Wait(panel.Close());
            Assert.Equal((1, 1), (control.closes, clone.closes));
            // Closing the panel does not close the world panel, which belongs to the module rather
            // than the panel.
            Assert.False(marker.closed);
            Object.Destroy(marker.gameObject);
        }

        [Fact]
        public void ComponentPoolsHandOutTakeBackAndReleaseWithTheirContainer()
        {
            Item.created.Clear();
            Item.released.Clear();
            var panel = Wait(module.OpenPanel<LowPanel>());
            GameObject source = panel.transform.Find("Item").gameObject;
            Transform slot = panel.transform.Find("Slot");
            // Two copies are made under slot up front, and the source is deactivated.
            var pool = panel.CreateComponentPool<Item>(source, 2, slot);
            Assert.False(source.activeSelf);
            Assert.Equal((2, 2), (pool.count, slot.childCount));

            // The third Pop goes past the two stored copies and creates a new one, so three
            // components have been created.
            Item a = pool.Pop(), b = pool.Pop(), c = pool.Pop();
            Assert.True(c.gameObject.activeSelf);
            Assert.Equal((0, 3), (pool.count, Item.created.Count));
            a.Return();
            Assert.False(a.gameObject.activeSelf);
            // `a` came back through Return; Recycle takes back b and c as well, giving 3.
            pool.Recycle();
            Assert.Equal(3, pool.count);

            Item d = pool.Pop();
            Wait(panel.Close());
            // After the release a returned component is released, not stored, and only once.
            d.Return();
            // Closing released all three components once; d, returned afterwards, is neither
            // stored nor released again.
            Assert.Equal((0, 3), (pool.count, Item.released.Count));
        }

        [Fact]
        public void PointerEventsReachTheHandlersOfTheContainerUnderThePointer()
        {
            var panel = Wait(module.OpenPanel<LowPanel>());
            panel.log.Clear();
            // The 400 × 300 panel centred at 960,540 spans x 760–1160 and y 390–690, so 100,100 is
            // outside it.
            Pointer(100, 100);
            Pointer(960, 540, true);
            Pointer(960, 540, false);
            Pointer(960, 540, true);
            Pointer(1000, 560);
            Pointer(1000, 560, false);
            Pointer(100, 100);
            // The first press and release make a click. The second press, followed by a move,
            // starts a drag, and on release `up` and `click` come before `end`. Leaving then gives
            // `exit`.
            Assert.Equal(new[] { "enter", "down", "up", "click", "down", "begin", "drag", "up", "click", "end", "exit" }, panel.log);
            Wait(panel.Close());
        }

        [Fact]
        public void PointerOverUIAndPointConversionsGoThroughTheInterfaceCamera()
        {
            var panel = Wait(module.OpenPanel<LowPanel>());
            // 1150,680 falls inside the 760–1160 by 390–690 bounds, and 1170,540 is just right of
            // them.
            Assert.True(module.IsPointerOverUI(new Vector2(1150, 680)));
            Assert.False(module.IsPointerOverUI(new Vector2(1170, 540)));
            panel.transform.Find("Bg").GetComponent<Image>().raycastTarget = false;
            // With Bg not a raycast target, nothing is hit even at the centre, so Bg is what the
            // earlier checks hit.
            Assert.False(module.IsPointerOverUI(new Vector2(960, 540)));

            // 1060 - 960 = 100 and 590 - 540 = 50, so the screen point maps to 100,50 from the
            // panel's centre.
            Near(new Vector2(100, 50), panel.ScreenPointToRect(new Vector2(1060, 590)));
            Near(new Vector2(100, 50), module.ScreenPointToRect(panel.rectTransform, new Vector2(1060, 590)));
            Vector3 world = panel.rectTransform.TransformPoint(new Vector3(30, -20, 0));
            // Converting the world point back gives the local 30,-20 it came from.
            Near(new Vector2(30, -20), panel.WorldPositionToRect(module.uiCamera, world));
            Wait(panel.Close());
        }

        [Fact]
        public void TheInterfaceCameraOverlaysAndJoinsTheStackOfHostCameras()
        {
            Camera uiCamera = module.uiCamera;
            Assert.Equal(CameraRenderType.Overlay, uiCamera.GetUniversalAdditionalCameraData().renderType);
            var host = new GameObject("Main Camera").AddComponent<UICameraHost>();
            // Creating the host adds the overlay interface camera to its camera's stack.
            Assert.Contains(uiCamera, host.hostCamera.GetUniversalAdditionalCameraData().cameraStack);
            Object.Destroy(host.gameObject);
        }
    }
}
