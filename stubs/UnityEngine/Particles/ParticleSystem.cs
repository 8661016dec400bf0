// Stand-in for Unity's ParticleSystem, ParticleSystemRenderer and Mesh: not the engine; only the members this
// project calls. Nothing is simulated or drawn: a playing system counts as alive, and baking gives one unit quad
// around the emitter in its simulation space.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local,
        World,
        Custom
    }

    public enum ParticleSystemAnimationMode
    {
        Grid,
        Sprites
    }

    public enum ParticleSystemRenderMode
    {
        Billboard,
        Stretch,
        HorizontalBillboard,
        VerticalBillboard,
        Mesh,
        None
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public partial class ParticleSystem : Component
    {
        // The modules below are views on these settings, as Unity's module structs are.
        [SerializeField] private ParticleSystemSimulationSpace simulationSpace;
        [SerializeField] private Transform customSimulationSpace;
        [SerializeField] private bool trailsEnabled;
        [SerializeField] private bool trailsWorldSpace;
        [SerializeField] private ParticleSystemAnimationMode animationMode;
        [SerializeField] private Rendering.UVChannelFlags uvChannelMask;

        /// <summary>
        /// Starts false and only Play sets it, with nothing clearing it, so here no system plays on
        /// awake or ever stops, unlike Unity's systems.
        /// </summary>
        public bool isPlaying { get; private set; }

        public MainModule main => new MainModule(this);
        public TrailModule trails => new TrailModule(this);
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(this);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) system.isPlaying = true;
        }

        public bool IsAlive() => isPlaying;

        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) => this.system = system;

            public ParticleSystemSimulationSpace simulationSpace { get => system.simulationSpace; set => system.simulationSpace = value; }
            public Transform customSimulationSpace { get => system.customSimulationSpace; set => system.customSimulationSpace = value; }
        }

        public struct TrailModule
        {
            private readonly ParticleSystem system;
            internal TrailModule(ParticleSystem system) => this.system = system;

            public bool enabled { get => system.trailsEnabled; set => system.trailsEnabled = value; }
            public bool worldSpace { get => system.trailsWorldSpace; set => system.trailsWorldSpace = value; }
        }

        public struct TextureSheetAnimationModule
        {
            private readonly ParticleSystem system;
            internal TextureSheetAnimationModule(ParticleSystem system) => this.system = system;

            public ParticleSystemAnimationMode mode { get => system.animationMode; set => system.animationMode = value; }
            public Rendering.UVChannelFlags uvChannelMask { get => system.uvChannelMask; set => system.uvChannelMask = value; }
        }

        /// <summary>One particle at the emitter: a unit quad in local space, or placed at the emitter in world space.</summary>
        internal void Bake(Mesh mesh)
        {
            bool world = simulationSpace == ParticleSystemSimulationSpace.World || (trailsEnabled && trailsWorldSpace);
            Vector3 center = world ? transform.position : Vector3.zero;
            // Only vertices are written here, while Unity's bake also fills triangles, UVs and
            // colours.
            mesh.SetVertices(new List<Vector3>
            {
                center + new Vector3(-0.5f, -0.5f, 0f), center + new Vector3(-0.5f, 0.5f, 0f),
                center + new Vector3(0.5f, 0.5f, 0f), center + new Vector3(0.5f, -0.5f, 0f)
            });
        }
    }

    public partial class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public partial class ParticleSystemRenderer : Renderer
    {
        /// <summary>
        /// Neither renderMode nor mesh changes the bake in this stub.
        /// </summary>
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }

        /// <summary>
        /// The camera is ignored here, while Unity turns billboards toward it.
        /// </summary>
        public void BakeMesh(Mesh mesh, Camera camera) => GetComponent<ParticleSystem>().Bake(mesh);
        /// <summary>
        /// Trails bake the same single quad as particles here, not trail strips.
        /// </summary>
        public void BakeTrailsMesh(Mesh mesh, Camera camera) => GetComponent<ParticleSystem>().Bake(mesh);
    }

    public partial class Mesh : Object
    {
        [NonSerialized] private List<Vector3> vertices = new List<Vector3>();

        public void MarkDynamic() { }
        public void Clear() => vertices.Clear();
        public void GetVertices(List<Vector3> vertices)
        {
            vertices.Clear();
            vertices.AddRange(this.vertices);
        }
        public void SetVertices(List<Vector3> inVertices) => vertices = new List<Vector3>(inVertices);
    }
}

namespace UnityEngine.Rendering
{
    [Flags]
    public enum UVChannelFlags
    {
        UV0 = 1,
        UV1 = 2,
        UV2 = 4,
        UV3 = 8
    }
}
