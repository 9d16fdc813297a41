// Stand-in for Unity's renderers, materials, lights, animator, audio source and particle systems:
// components that hold the values the game sets and reads, and draw or play nothing (there is no
// device here). Written for this project, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        private int _renderQueue = 2000;

        /// <summary>The stand-in's own way to make a blank material (Unity makes one from a Shader,
        /// which does not exist here). Its "_Color" starts white, as a standard shader's does.</summary>
        public Material() { _colors["_Color"] = Color.white; }

        public Material(Material source)
        {
            if (ReferenceEquals(source, null)) throw new ArgumentNullException(nameof(source));
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors);
            _offsets = new Dictionary<string, Vector2>(source._offsets);
            _renderQueue = source._renderQueue;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public int renderQueue { get { return _renderQueue; } set { _renderQueue = value; } }

        public void SetColor(string name, Color value) { _colors[name] = value; }
        /// <summary>A colour never set reads as clear (all zero).</summary>
        public Color GetColor(string name) { return _colors.TryGetValue(name, out Color c) ? c : default(Color); }
        public void SetTextureOffset(string name, Vector2 value) { _offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return _offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        /// <summary>A filter with no mesh makes an empty one the first time it is read.</summary>
        public Mesh mesh
        {
            get { if (m_Mesh == null) m_Mesh = new Mesh { name = "Mesh" }; return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        // Copies this renderer made of its materials; a slot holding one of them is not copied again.
        [NonSerialized] private readonly HashSet<Material> _instances = new HashSet<Material>(ReferenceEqualityComparer.Instance);

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetSlot0(value); }
        }
        /// <summary>Reads and writes copies of the array; the materials themselves are shared.</summary>
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>Reading gives this renderer its own copy of the first material (made once, then
        /// reused), so changing it leaves other renderers that shared the original alone. Setting puts
        /// the given material in the first slot as it is; a later read copies it.</summary>
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set { SetSlot0(value); }
        }
        /// <summary>Like material, for every slot.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        private Material Instance(int i)
        {
            Material m = m_Materials[i];
            if (m == null || _instances.Contains(m)) return m;
            Material copy = new Material(m) { name = m.name + " (Instance)" };
            _instances.Add(copy);
            return m_Materials[i] = copy;
        }

        private void SetSlot0(Material m)
        {
            if (m_Materials.Length == 0) m_Materials = new Material[1];
            m_Materials[0] = m;
        }
    }

    public class MeshRenderer : Renderer { }

    public enum LineTextureMode { Stretch, Tile }

    public class LineRenderer : Renderer
    {
        [SerializeField] private List<Vector3> m_Positions = new List<Vector3>();
        [SerializeField] private bool m_Loop;
        [SerializeField] private LineTextureMode m_TextureMode;

        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public LineTextureMode textureMode { get { return m_TextureMode; } set { m_TextureMode = value; } }

        /// <summary>Growing adds points at the origin; shrinking drops the last ones.</summary>
        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                int n = Math.Max(0, value);
                if (n < m_Positions.Count) m_Positions.RemoveRange(n, m_Positions.Count - n);
                while (m_Positions.Count < n) m_Positions.Add(Vector3.zero);
            }
        }

        /// <summary>An index outside the positions logs an error and changes nothing.</summary>
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
    }

    public class Light : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;
        internal AnimatorStateInfo(string name) { _name = name; }
        /// <summary>Every clip is taken to last one second.</summary>
        public float length { get { return 1f; } }
    }

    /// <summary>There is no state graph: Play makes the named state current, and a trigger stands for
    /// the transition it fires, so it becomes the current state too. Recorded whether or not the
    /// animator is enabled.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] private string _current;
        [NonSerialized] private readonly List<string> _played = new List<string>();

        /// <summary>The stand-in's own record (Unity has no such member): every state played and
        /// trigger set, in order, for the example and the tests to see what played.</summary>
        public IReadOnlyList<string> playedStates { get { return _played; } }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(stateName); }
        public void SetTrigger(string name) { Enter(name); }
        /// <summary>Play and SetTrigger take effect at once here, so there is nothing left to update.</summary>
        public void Update(float deltaTime) { }
        /// <summary>There is one layer, so every layer reports the current state.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(_current); }

        private void Enter(string state)
        {
            _current = state;
            _played.Add(state);
        }
    }

    /// <summary>Plays nothing: it tracks how long its clip would play in game time (Time.time).
    /// playOnAwake is only held; a source starts only on Play().</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_PlayOnAwake = true;
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _startedAt;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        /// <summary>Starts the clip from the beginning; with no clip nothing plays.</summary>
        public void Play()
        {
            _playing = m_Clip != null;
            _startedAt = Time.time;
        }
        public void Stop() { _playing = false; }

        /// <summary>A looping source plays until Stop. One that does not loop is over once clip.length
        /// seconds of game time have passed since Play; a blank clip (length 0) plays only while
        /// Time.time has not moved on from the moment it started.</summary>
        public bool isPlaying
        {
            get
            {
                if (!_playing || m_Clip == null) return false;
                if (m_Loop) return true;
                float elapsed = Time.time - _startedAt;
                // The same small tolerance as WaitForSeconds, for the sum of frame times.
                if (elapsed > 0 && elapsed >= m_Clip.length - 1e-4f) _playing = false;
                return _playing;
            }
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    /// <summary>Emits nothing: it holds its settings.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] private MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        [SerializeField] private bool m_EmissionEnabled = true;

        /// <summary>Module structs hold the system, so setting a property on a copy changes it.</summary>
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play(bool withChildren = true) { }
        /// <summary>Both stop behaviours come to the same here: there are no particles to clear.</summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { }
        /// <summary>Removes live particles; there are none here, so nothing changes.</summary>
        public void Clear(bool withChildren = true) { }

        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public MinMaxGradient startColor { get { return _system.m_StartColor; } set { _system.m_StartColor = value; } }
            public MinMaxCurve startLifetime { get { return _system.m_StartLifetime; } set { _system.m_StartLifetime = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public bool enabled { get { return _system.m_EmissionEnabled; } set { _system.m_EmissionEnabled = value; } }
        }

        /// <summary>A single colour (Unity's constant-colour mode).</summary>
        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private Color m_Color;
            public MinMaxGradient(Color color) { m_Color = color; }
            public Color color { get { return m_Color; } set { m_Color = value; } }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        /// <summary>A single value (Unity's constant mode).</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private float m_Constant;
            public MinMaxCurve(float constant) { m_Constant = constant; }
            public float constant { get { return m_Constant; } set { m_Constant = value; } }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }
}
