// Stand-in for UnityEngine's Renderer, SpriteRenderer, MeshRenderer, Material, Shader, Sprite, SortingLayer and LayerMask (engine, not rebuilt): drawing state only, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material[] _sharedMaterials = new Material[0];
        [SerializeField] private int _sortingLayerID;
        [SerializeField] private int _sortingOrder;
        [System.NonSerialized] private bool _instanced;

        // As in Unity, reading material(s) gives this renderer its own copies of the shared materials, so changes
        // do not touch the shared asset. A renderer without materials gets a blank one, like the engine's default.
        public Material material
        {
            get => materials[0];
            set => materials = new[] { value };
        }

        public Material[] materials
        {
            get
            {
                if (_sharedMaterials.Length == 0) _sharedMaterials = new[] { new Material(Shader.Find("Default")) };
                if (!_instanced)
                {
                    for (var i = 0; i < _sharedMaterials.Length; i++)
                        if (_sharedMaterials[i] != null) _sharedMaterials[i] = new Material(_sharedMaterials[i]);
                    _instanced = true;
                }
                return (Material[])_sharedMaterials.Clone();
            }
            set
            {
                _sharedMaterials = (Material[])value.Clone();
                _instanced = false;
            }
        }

        public int sortingLayerID
        {
            get => _sortingLayerID;
            set => _sortingLayerID = value;
        }

        public string sortingLayerName
        {
            get => SortingLayer.IDToName(_sortingLayerID);
            set => _sortingLayerID = SortingLayer.NameToID(value);
        }

        public int sortingOrder
        {
            get => _sortingOrder;
            set => _sortingOrder = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private Vector2 _size = Vector2.one;
        [SerializeField] private bool _flipX;

        public Color color
        {
            get => _color;
            set => _color = value;
        }

        public Vector2 size
        {
            get => _size;
            set => _size = value;
        }

        public bool flipX
        {
            get => _flipX;
            set => _flipX = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out var value) ? value : 0f;
        public void SetInt(string name, int value) => _floats[name] = value;
        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) => _colors.TryGetValue(name, out var value) ? value : default;
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, float> _globalFloats = new Dictionary<string, float>();

        // No shader files here: every name finds a placeholder shader, the same one each time.
        public static Shader Find(string name)
        {
            if (!_shaders.TryGetValue(name, out var shader))
            {
                shader = new Shader { name = name };
                _shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalFloat(string name, float value) => _globalFloats[name] = value;
    }

    // Art is not shipped; a sprite is a named placeholder.
    public class Sprite : Object
    {
    }

    public struct SortingLayer
    {
        // Layers the project settings would list; "Default" has id 0, each new name gets the next id when first asked.
        private static readonly List<string> _names = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            if (!_names.Contains(name)) _names.Add(name);
            return _names.IndexOf(name);
        }

        public static string IDToName(int id) => id >= 0 && id < _names.Count ? _names[id] : "";
    }

    public struct LayerMask
    {
        // Unity's built-in layers; the project's own layers take the free slots from 8 on when first named.
        private static readonly List<string> _layers = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null
        };

        public int value { get; set; }

        public static int NameToLayer(string layerName)
        {
            var index = _layers.IndexOf(layerName);
            if (index >= 0) return index;
            if (_layers.Count >= 32) return -1;
            _layers.Add(layerName);
            return _layers.Count - 1;
        }
    }
}
