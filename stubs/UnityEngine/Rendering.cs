// Stand-in for the Unity engine: materials, renderers, cameras, lights and terrain. Nothing is drawn: these keep
// the state the game sets on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a shader here, made on first request and reused after. In Unity,
        /// Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader s))
                shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            keywords = new HashSet<string>(source.keywords);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0;
        public void SetColor(string property, Color value) => colors[property] = value;
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.white;
        public void SetTexture(string property, Texture value) => textures[property] = value;
        public Texture GetTexture(string property) => textures.TryGetValue(property, out Texture t) ? t : null;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class Texture : Object { }

    public class Cubemap : Texture { }

    public class RenderTexture : Texture
    {
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

        public int width { get; set; }
        public int height { get; set; }
    }

    public class Sprite : Object { }

    public class MeshRenderer : Component
    {
        Material[] materials = new Material[0];
        [NonSerialized] bool ownCopy;

        public Material[] sharedMaterials { get => materials.ToArray(); set => materials = value.ToArray(); }

        public Material sharedMaterial
        {
            get => materials.Length > 0 ? materials[0] : null;
            set
            {
                if (materials.Length == 0) materials = new Material[1];
                materials[0] = value;
                ownCopy = false;
            }
        }

        /// <summary>The renderer's own copy of its first material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownCopy && sharedMaterial != null)
                {
                    // The copy keeps the source's name here. Unity appends " (Instance)" to the
                    // name of a material a renderer instantiates.
                    materials[0] = new Material(materials[0]);
                    ownCopy = true;
                }
                return sharedMaterial;
            }
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main =>
            Host.Breadth().Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => !(c is null) && c.enabled);

        public float fieldOfView { get; set; } = 60;
        public float farClipPlane { get; set; } = 1000;
        public int cullingMask { get; set; } = -1;

        /// <summary>
        /// Draws nothing and always reports success here. In Unity, this renders the camera's view
        /// into the six faces of the cubemap.
        /// </summary>
        public bool RenderToCubemap(Cubemap cubemap) => true;
        public void Render() { }
    }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightShadows shadows { get; set; }
    }

    public class Projector : Behaviour
    {
        public float farClipPlane { get; set; } = 100;
        public float fieldOfView { get; set; } = 60;
    }

    public static class RenderSettings
    {
        public static float fogEndDistance { get; set; } = 300;
        public static float reflectionIntensity { get; set; } = 1;
    }

    public static class QualitySettings
    {
        static int level;

        public static int antiAliasing { get; set; }
        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class Terrain : Behaviour
    {
        public static Terrain activeTerrain => Object.FindObjectOfType<Terrain>();

        public TerrainData terrainData { get; set; }
    }

    /// <summary>Alphamaps are indexed [z, x, texture], as the engine keeps them.</summary>
    public class TerrainData : Object
    {
        float[,,] alphamaps = new float[0, 0, 0];

        public Vector3 size { get; set; }
        public int alphamapResolution { get; set; }
        public int alphamapWidth => alphamapResolution;
        public int alphamapHeight => alphamapResolution;

        /// <summary>
        /// The x and y offsets are ignored here, so the given map replaces the whole stored map. In
        /// Unity, SetAlphamaps writes the given block into the existing maps starting at (x, y).
        /// </summary>
        public void SetAlphamaps(int x, int y, float[,,] map) => alphamaps = map;

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            int layers = alphamaps.GetLength(2);
            var result = new float[height, width, layers];
            for (int z = 0; z < height; z++)
                for (int i = 0; i < width; i++)
                    for (int n = 0; n < layers; n++)
                        result[z, i, n] = alphamaps[y + z, x + i, n];
            return result;
        }
    }
}
