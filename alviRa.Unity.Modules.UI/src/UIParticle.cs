/*
 * Renders a ParticleSystem as part of a UI canvas. On enable it hides the system's own renderer
 * and hooks UpdateMesh to Canvas.willRenderCanvases. Each time that fires, the particles or trails
 * are baked into one mesh as seen from the canvas camera, their vertices are moved into this
 * object's local space, and the mesh goes to the CanvasRenderer. Disabling reverses both steps,
 * and the empty UpdateGeometry keeps the Graphic base from replacing the baked mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;

namespace alviRa.Unity.Modules.UI
{
    /// <summary>
    /// 用于显示UI粒子特效，Canvas模式应为ScreenSpaceCamera
    /// </summary>
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer), typeof(ParticleSystem))]
    public class UIParticle : MaskableGraphic
    {
        /// <summary>
        /// Scratch vertex list shared by all instances and refilled from the mesh on each
        /// UpdateMesh call, so its contents matter only within that call.
        /// </summary>
        private static readonly List<Vector3> particleSystemVertexList = new(2028);

        private Mesh particleMesh;
        private ParticleSystemRenderer particleSystemRenderer;
        private ParticleSystem particleSystem;

        /// <summary>
        /// The getter always returns false, so particles never catch raycasts; the setter still
        /// stores the base value.
        /// </summary>
        public sealed override bool raycastTarget { get => false; set => base.raycastTarget = value; }
        /// <summary>
        /// Trail meshes are drawn with no texture; otherwise the texture of the material in use is
        /// passed on.
        /// </summary>
        public sealed override UnityEngine.Texture mainTexture => isTrail ? null : material.mainTexture;

        private bool isTrail => particleSystem.trails.enabled;

        public void Play() => particleSystem.Play(true);

        public void UpdateMesh()
        {
            if (!canvas) { return; }

            Canvas rootCanvas = canvas.rootCanvas;

            // Only a ScreenSpaceCamera root canvas with a camera gets a baked mesh. In any other
            // state, or once the system is neither alive nor playing, the canvas renderer is given
            // no mesh.
            if (rootCanvas.renderMode == RenderMode.ScreenSpaceCamera && rootCanvas.worldCamera != null &&
                (particleSystem.IsAlive() || particleSystem.isPlaying))
            {
                BakeParticleMesh(rootCanvas.worldCamera);

                // Maps baked vertices from the simulation space to world space, then into this
                // object's local space.
                Matrix4x4 localToCanvasMatrix = canvasRenderer.transform.worldToLocalMatrix * GetLocalToWorldMatrix();
                particleMesh.GetVertices(particleSystemVertexList);
                for (int i = 0; i < particleSystemVertexList.Count; ++i)
                {
                    particleSystemVertexList[i] = localToCanvasMatrix.MultiplyPoint3x4(particleSystemVertexList[i]);
                }
                particleMesh.SetVertices(particleSystemVertexList);

                canvasRenderer.SetMesh(particleMesh);
            }
            else
            {
                canvasRenderer.SetMesh(null);
            }
        }

        #region Unity
        protected override void Awake()
        {
            base.Awake();

            particleMesh = new Mesh();
            particleMesh.MarkDynamic();

            particleSystem = GetComponent<ParticleSystem>();
            particleSystemRenderer = particleSystem.GetComponent<ParticleSystemRenderer>();

            ParticleSystem.TextureSheetAnimationModule textureSheetAnimation = particleSystem.textureSheetAnimation;
            // With no channel selected, the sprite sheet coordinates would go to no UV channel, so
            // UV0 is enabled in that case.
            if (textureSheetAnimation.mode == ParticleSystemAnimationMode.Sprites &&
                textureSheetAnimation.uvChannelMask == 0)
            { textureSheetAnimation.uvChannelMask = UVChannelFlags.UV0; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // The system's own renderer stays off while this component is enabled, so the
            // particles appear only through the canvas mesh.
            particleSystemRenderer.enabled = false;

            Canvas.willRenderCanvases += UpdateMesh;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            particleSystemRenderer.enabled = true;

            Canvas.willRenderCanvases -= UpdateMesh;
        }

        /// <summary>
        /// The baked mesh is made for this instance alone, so it goes with it; at once, as this also
        /// runs in the editor.
        /// </summary>
        protected override void OnDestroy()
        {
            DestroyImmediate(particleMesh);
            base.OnDestroy();
        }

        protected override void UpdateGeometry() { }
        #endregion

        private void BakeParticleMesh(UnityEngine.Camera bakeCamera)
        {
            // Trails bake only the trail mesh. Otherwise particles are baked, unless the render
            // mode is None or is Mesh with no mesh set, in which case the mesh is emptied.
            if (isTrail) { particleSystemRenderer.BakeTrailsMesh(particleMesh, bakeCamera); }
            else if (particleSystemRenderer.renderMode != ParticleSystemRenderMode.None &&
                (particleSystemRenderer.renderMode != ParticleSystemRenderMode.Mesh || particleSystemRenderer.mesh != null))
            { particleSystemRenderer.BakeMesh(particleMesh, bakeCamera); }
            else { particleMesh.Clear(); }
        }

        private Matrix4x4 GetLocalToWorldMatrix()
        {
            ParticleSystem.MainModule main = particleSystem.main;
            ParticleSystemSimulationSpace simulationSpace = main.simulationSpace;
            // A Custom space with no transform set counts as Local, and world-space trails
            // override the system's own space.
            if (simulationSpace == ParticleSystemSimulationSpace.Custom && !main.customSimulationSpace) { simulationSpace = ParticleSystemSimulationSpace.Local; }
            if (isTrail && particleSystem.trails.worldSpace) { simulationSpace = ParticleSystemSimulationSpace.World; }
            switch (simulationSpace)
            {
                case ParticleSystemSimulationSpace.Local:
                    // Only the root canvas's x scale is read; at a scale of 0.01, each baked
                    // coordinate is multiplied by 100 before the system's transform is applied.
                    float inverseCanvasScale = 1f / canvas.rootCanvas.transform.localScale.x;
                    return particleSystem.transform.localToWorldMatrix * Matrix4x4.Scale(new Vector3(inverseCanvasScale, inverseCanvasScale, inverseCanvasScale));
                case ParticleSystemSimulationSpace.World:
                    return Matrix4x4.identity;
                case ParticleSystemSimulationSpace.Custom:
                    return main.customSimulationSpace.localToWorldMatrix;
                default:
                    throw new System.NotSupportedException();
            }
        }
    }
}
