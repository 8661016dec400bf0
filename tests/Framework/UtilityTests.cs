/*
 * Tests utility helpers: the Debug facade's console output, the containment rules of Sphere and
 * ViewRect, value-setter extensions and rich-text tags, GameObject and Transform hierarchy
 * helpers, and PhysicalUtility's energy, launch and parabola maths. Console captures everything
 * written to standard output while an action runs, so logging can be checked line by line. The
 * logging test switches enableDebug and Application.isEditor off and sets both back to true
 * afterwards, because that static state is shared with the other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using alviRa.Unity;
using alviRa.Unity.Geometry;
using alviRa.Unity.Physics;
using UnityEngine;
using Xunit;
using Debug = alviRa.Unity.Debug;
using Object = UnityEngine.Object;

namespace Tests.Framework
{
    public class UtilityTests
    {
        /// <summary>The tests run as in the editor, where the Debug facade logs (it reads isEditor once, at first use).</summary>
        [ModuleInitializer]
        internal static void RunAsEditor() => Application.isEditor = true;

        /// <summary>
        /// System.Console is written out in full because this method's own name hides the class.
        /// The finally block restores the real output even when the action throws.
        /// </summary>
        private static string[] Console(Action action)
        {
            var writer = new StringWriter();
            TextWriter console = System.Console.Out;
            System.Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetOut(console);
            }
            // RemoveEmptyEntries drops the empty piece after the last newline, so an action that
            // writes nothing gives an empty array, which the Assert.Empty checks depend on.
            return writer.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void DebugFacadeLogsInTheEditorOnly()
        {
            string[] logs = Console(() =>
            {
                Debug.Log("plain");
                // Orange (1, 0.5, 0) becomes #FF8000, since 0.5 × 255 = 127.5 rounds to 128 =
                // 0x80.
                Debug.LogWarning("careful", new Color(1f, 0.5f, 0f));
                // The selector maps 1, 2, 3 to 10, 20, 30, and these are joined with the "|"
                // separator into a single line.
                Debug.LogErrorEnumerable(new[] { 1, 2, 3 }, i => i * 10, "|");
                // An empty sequence leaves no line in the captured output.
                Debug.LogEnumerable(new int[0]);
                Debug.ClearLog();
            });
            Assert.Equal(new[] { "plain", "Warning: <color=#FF8000>careful</color>", "Error: 10|20|30", "(console cleared)" }, logs);

            // Turning either enableDebug or isEditor off silences the facade; each is set back at
            // once so later logging still prints.
            Debug.enableDebug = false;
            Assert.Empty(Console(() => Debug.Log("off")));
            Debug.enableDebug = true;
            Application.isEditor = false;
            Assert.Empty(Console(() => Debug.LogWarningEnumerable(new[] { 1 })));
            Application.isEditor = true;
        }

        [Fact]
        public void SphereExcludesItsSurface()
        {
            // The point (2,2,1) lies √2 ≈ 1.41 from the centre, so it is inside. The point (3,1,1)
            // lies exactly 2 away, on the surface, and does not count as inside.
            var sphere = new Sphere(new Vector3(1, 1, 1), 2f);
            Assert.True(sphere.Contains(new Vector3(2, 2, 1)));
            Assert.False(sphere.Contains(new Vector3(3, 1, 1)));
        }

        [Fact]
        public void ViewRectContainsItsAreaAxisAlignedAndRotated()
        {
            // A 4×2 rect centred at the origin spans x from -2 to 2 and y from -1 to 1. Unlike the
            // sphere, its edges count as inside.
            var rect = new ViewRect(0f, 0f, 4f, 2f);
            Assert.Equal(new Vector2(-2, -1), rect.topLeftPoint);
            Assert.True(rect.Contains(new Vector2(-2, -1)) && rect.Contains(new Vector2(2, 1)));
            Assert.False(rect.Contains(new Vector2(2.1f, 0)) || rect.Contains(new Vector2(0, 1.1f)));

            // Turned 90° counter-clockwise about its top-left corner at the origin.
            var turned = ViewRect.CreateByTopLeftPoint(Vector2.zero, new Vector2(4, 2), new Vector2(0, 1));
            Assert.Equal(90f, turned.angle, 3);
            Assert.Equal(new Vector2(-1, 2), turned.center);
            Assert.Equal(new Vector2(-2, 4), turned.bottomRightPoint);
            // Rebuilding the rect from its bottom-right corner with the same size and direction
            // gives back the same centre.
            Assert.Equal(turned.center, ViewRect.CreateByBottomRightPoint(turned.bottomRightPoint, turned.size, turned.rightDirection).center);
            Assert.True(turned.Contains(new Vector2(-1, 2)) && turned.Contains(new Vector2(-1.9f, 3.9f)));
            // Each rejected point crosses a different edge: (1,1) lies on the far side of the top
            // edge, (-1,-0.1) lies before the start edge, and (-2.1,3) lies past the full height.
            Assert.False(turned.Contains(new Vector2(1, 1)) || turned.Contains(new Vector2(-1, -0.1f)) || turned.Contains(new Vector2(-2.1f, 3)));
        }

        [Fact]
        public void ValueExtensionsAndRichtext()
        {
            // Each setter returns a changed copy, so the calls can be chained on the one value.
            Assert.Equal(new Color(1f, 0.2f, 0.3f, 0.5f), new Color(0.1f, 0.2f, 0.3f, 1f).SetA(0.5f).SetR(1f));
            Vector3 v = new Vector3(1, 2, 3).SetY(5);
            Assert.Equal(new Vector3(1, 5, 3), v);
            // Taking x and z with GetXZ and rebuilding with a y of 5 gives back v.
            Assert.Equal(v, Vector3Factory.XZFromVector2(v.GetXZ(), 5));
            Assert.Equal(2f, new Vector2(4, 2).XDividedByY());
            // The colour (0, 1, 0.5) becomes #00FF80. The size tag wraps around the colour tag.
            Assert.Equal("<size=12><color=#00FF80>a</color></size>", RichtextUtility.AddSizeTag(RichtextUtility.AddColorTag("a", new Color(0f, 1f, 0.5f)), 12));
        }

        [Fact]
        public void GameObjectAndTransformExtensionsWalkTheHierarchy()
        {
            var root = new GameObject("root");
            // SetParent with false keeps the local transform, so each child sits at its parent's
            // origin.
            GameObject Child(string name, Transform parent, string tag = "Untagged")
            {
                var go = new GameObject(name) { tag = tag };
                go.transform.SetParent(parent, false);
                return go;
            }
            GameObject a = Child("A", root.transform, "T");
            GameObject b = Child("B", a.transform, "T");
            Child("C", root.transform);

            // The path is relative to root. A second TryAddComponent returns the body that is
            // already there instead of adding another.
            Rigidbody body = root.TryAddComponent<Rigidbody>("A/B");
            Assert.Same(body, root.TryAddComponent<Rigidbody>("A/B"));
            Assert.Same(body, root.GetComponent<Rigidbody>("A/B"));
            Assert.Null(root.GetComponent<Rigidbody>("A/X"));
            // For a missing child, GetComponent returns null, while AddComponent throws.
            Assert.Throws<Exception>(() => root.AddComponent<Rigidbody>("X"));

            // This overload returns only A, even though B under it is also tagged T. The list
            // overload visits both A and B and adds each one's Rigidbody lookup, which is null for
            // A.
            Assert.Equal(new[] { a.transform }, root.transform.FindChildrenByTag("T"));
            var tagged = new List<Rigidbody>();
            root.transform.FindChildrenByTag("T", tagged);
            Assert.Equal(new Rigidbody[] { null, body }, tagged);
            Assert.Same(body, a.transform.FindChildByTag<Rigidbody>("T"));
            // Passing true searches below the direct children. Without it, B under A is not found.
            Assert.Same(b.transform, root.transform.FindChildByName("B", true));
            Assert.Null(root.transform.FindChildByName("B"));
            Assert.Equal(new[] { "A", "A/B", "C" }, root.transform.GetChildrenPath(true));
            Assert.Equal(new[] { "A", "B", "C" }, root.transform.GetChildren(true).Select(t => t.name));

            // The children are still counted until a frame has run, so their destruction takes
            // effect at the end of the frame.
            root.transform.DestroyAllChildren();
            Assert.Equal(2, root.transform.childCount);
            Frames.Run(1);
            Assert.Equal(0, root.transform.childCount);
            Object.DestroyImmediate(root);
        }

        [Fact]
        public void PhysicalUtilityEnergyParabolaAndLaunchVelocity()
        {
            Rigidbody body = new GameObject("body").AddComponent<Rigidbody>();
            body.mass = 2f;
            body.velocity = new Vector3(3, 4, 0);
            // Kinetic energy is ½ × 2 × (3² + 4²) = 25.
            Assert.Equal(25f, PhysicalUtility.CalculateKineticEnergy(body));
            Object.DestroyImmediate(body.gameObject);

            Vector3 gravity = new Vector3(0, -10, 0);
            // To reach (10,0,0) in 2 s, the horizontal speed is 10 / 2 = 5. For the vertical
            // speed, 0 = vy·2 − ½·10·2², which gives vy = 10.
            Vector3 velocity = PhysicalUtility.CalculateVelocity(Vector3.zero, new Vector3(10, 0, 0), 2f, gravity);
            Assert.Equal(new Vector3(5, 10, 0), velocity);
            // Four samples are taken 0.5 s apart, starting at t = 0; the landing point at t = 2 is
            // not one of them. At t = 0.5, y = 10·0.5 − 5·0.25 = 3.75, and the peak y of 5 comes
            // at t = 1.
            Vector3[] samples = PhysicalUtility.CalculateParabola(Vector3.zero, velocity, gravity, 4, 2f);
            Assert.Equal(new[] { Vector3.zero, new Vector3(2.5f, 3.75f, 0), new Vector3(5, 5, 0), new Vector3(7.5f, 3.75f, 0) }, samples);
            var list = new List<Vector3> { Vector3.one };
            // The list overload appends its samples after the items already in the list.
            PhysicalUtility.CalculateParabola(Vector3.zero, velocity, gravity, 4, 2f, list);
            Assert.Equal(samples.Prepend(Vector3.one), list);
        }
    }
}
