/*
 * Drives the widgets of the Widgets prefab through the shared fixture. It moves the pointer over
 * the button, toggle and switchable image, checking scales, sprites and event order. It reads the
 * material values of the shader images, which come from their own materials or one assigned later,
 * and checks that their own materials die with them. A property setter and a UI particle are
 * checked for feeding their graphics, and the particle's mesh is destroyed on close.
 */
using System.Collections.Generic;
using alviRa.Unity.Modules.UI;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Tests.UI
{
    public class UIWidgetTests : UIFixture
    {
        /// <summary>
        /// Shader property IDs are looked up by the names the materials use, spelling included.
        /// </summary>
        private static int ID(string name) => Shader.PropertyToID(name);

        [Fact]
        public void ButtonToggleAndSwitchableImageAnswerThePointer()
        {
            var panel = Wait(module.OpenPanel<WidgetsPanel>());
            Transform button = panel.transform.Find("Button");
            var toggle = panel.transform.Find("Toggle").GetComponent<ToggleImage>();
            var switchable = panel.transform.Find("Switch").GetComponent<SwitchableImage>();
            var log = new List<string>();
            button.GetComponent<Button>().onEnter += () => log.Add("enter");
            button.GetComponent<Button>().onClick += () => log.Add("click");
            button.GetComponent<Button>().onExit += () => log.Add("exit");
            toggle.onChanged += on => log.Add("toggle " + on);
            switchable.onSwitch += index => log.Add("switch " + index);

            // The Button sits at 960 - 600 = 360, so this moves the pointer onto it; the extra
            // frames let its scale settle.
            Pointer(360, 540);
            Frames.Run(2);
            Near(new Vector2(1.1f, 1.1f), button.localScale);
            Pointer(360, 540, true);
            Frames.Run(2);
            // While pressed the button shrinks to 0.95, then returns to the hover scale of 1.1 on
            // release.
            Near(new Vector2(0.95f, 0.95f), button.localScale);
            Pointer(360, 540, false);
            Frames.Run(2);
            Near(new Vector2(1.1f, 1.1f), button.localScale);

            // Toggle sits at 560, so moving there takes the pointer off the button, which fires
            // `exit` and restores scale 1.
            Pointer(560, 540, true);
            Pointer(560, 540, false);
            Frames.Run(2);
            Near(Vector2.one, button.localScale);
            Assert.Same(toggle.onSprite, toggle.sprite);
            // Switch sits at 760; one click advances it from sprite 0 to sprite 1.
            Pointer(760, 540, true);
            Pointer(760, 540, false);
            Pointer(100, 100);
            Assert.Same(switchable.sprites[1], switchable.sprite);
            Assert.Equal(new[] { "enter", "click", "exit", "toggle True", "switch 1" }, log);
            Wait(panel.Close());
        }

        [Fact]
        public void MaterialImagesPushTheirValuesToTheirOwnOrAssignedMaterial()
        {
            var panel = Wait(module.OpenPanel<WidgetsPanel>());
            Frames.Run(1);
            Transform t = panel.transform;
            var circle = t.Find("Circle").GetComponent<CircularImage>();
            // The image's own material is kept before another is assigned, so its destruction can
            // be checked later.
            Material circleOwn = circle.material;
            Assert.Same(Shader.Find(CircularImage.shaderName), circle.material.shader);
            // The prefab's _softness and _hollowness values reach the material under the shader
            // names softness and hollowness.
            Assert.Equal((0.25f, 0.5f), (circle.material.GetFloat(ID("softness")), circle.material.GetFloat(ID("hollowness"))));
            Assert.Equal(0.75f, t.Find("RawCircle").GetComponent<CircularRawImage>().material.GetFloat(ID("softness")));
            var assigned = new Material(Shader.Find("UI/Default"));
            circle.material = assigned;
            circle.hollowness = 0.1f;
            // After a material is assigned, setting a property writes into that material instead
            // of the image's own.
            Assert.Equal(0.1f, assigned.GetFloat(ID("hollowness")));

            var fade = t.Find("Fade").GetComponent<FadeImage>();
            fade.fade = 2f;
            // The expected vector for fade 2 with the Horizontal direction set in the prefab.
            Assert.Equal(new Vector4(1f, 0.5f, 0.5f, 1f), fade.material.GetVector(ID("data")));

            var mask = t.Find("Mask").GetComponent<MaskImage>();
            var rawMask = t.Find("RawMask").GetComponent<MaskRawImage>();
            // Without a mask texture set, the material gets Unity's white texture.
            Assert.Same(Texture2D.whiteTexture, mask.material.GetTexture(ID("maskTextrue")));
            // maskST packs the scale 2,3 followed by the offset 0.5,0.
            Assert.Equal(new Vector4(2f, 3f, 0.5f, 0f), mask.material.GetVector(ID("maskST")));
            Assert.Same(rawMask.maskTexture, rawMask.material.GetTexture(ID("maskTextrue")));
            Assert.NotNull(rawMask.maskTexture);

            var round = t.Find("Round").GetComponent<RoundedImage>();
            // aspect is width over height, 200 / 100 = 2.
            Assert.Equal((2f, 1f), (round.material.GetFloat(ID("aspect")), round.material.GetFloat(ID("aaRatio"))));
            round.SetRadiusTop(8f);
            // The top-left radius of 4 from the prefab is overwritten: SetRadiusTop puts 8 in the
            // last two components.
            Assert.Equal(new Vector4(0f, 0f, 8f, 8f), round.material.GetVector(ID("radiusArray")));
            round.rectTransform.sizeDelta = new Vector2(300, 100);
            Frames.Run(1);
            // Resizing to 300 wide updates aspect to 300 / 100 = 3 after a frame.
            Assert.Equal(3f, round.material.GetFloat(ID("aspect")));

            // The hidden materials go with their images.
            var own = new[] { circleOwn, t.Find("RawCircle").GetComponent<CircularRawImage>().material, fade.material, mask.material, rawMask.material, round.material };
            Wait(panel.Close());
            Frames.Run(1);
            // Each image's own material is destroyed with it a frame after the close, while the
            // assigned one survives.
            Assert.All(own, material => Assert.False(material));
            Assert.True(assigned);
        }

        [Fact]
        public void PropertySetterAndParticleFeedTheirGraphics()
        {
            var panel = Wait(module.OpenPanel<WidgetsPanel>());
            var setter = panel.transform.Find("Setter").GetComponent<GraphicMaterialPropertySetter>();
            Frames.Run(1);
            // The setter writes its value into the Circle's material on the next frame, and again
            // after each change.
            Assert.Equal(0.7f, setter.graphic.material.GetFloat(ID("glow")));
            setter.value = 0.2f;
            Frames.Run(1);
            Assert.Equal(0.2f, setter.graphic.material.GetFloat(ID("glow")));

            var particle = panel.transform.Find("Particle").GetComponent<UIParticle>();
            var system = particle.GetComponent<ParticleSystem>();
            var renderer = particle.GetComponent<ParticleSystemRenderer>();
            // While the UIParticle is on, the system's own renderer is off and the canvas renderer
            // draws instead.
            Assert.False(renderer.enabled);
            Assert.Equal(UVChannelFlags.UV0, system.textureSheetAnimation.uvChannelMask);
            // No mesh exists until the system plays and a frame passes.
            Assert.Null(particle.canvasRenderer.GetMesh());
            particle.Play();
            Frames.Run(1);
            var vertices = new List<Vector3>();
            particle.canvasRenderer.GetMesh().GetVertices(vertices);
            // The local quad is scaled back up by the canvas scale of 0.01.
            Near(new Vector2(50f, 50f), vertices[2]);
            particle.enabled = false;
            // Turning the UIParticle off hands drawing back to the system's renderer.
            Assert.True(renderer.enabled);
            Mesh mesh = particle.canvasRenderer.GetMesh();
            Wait(panel.Close());
            Frames.Run(1);
            // The mesh the canvas renderer held is destroyed along with the closed panel.
            Assert.False(mesh);
        }
    }
}
