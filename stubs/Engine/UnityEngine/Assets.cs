// Stand-ins for Unity's asset types (Texture, Texture2D, RenderTexture, Sprite, Material, Shader,
// TextAsset, ScriptableObject): they hold their values; nothing is drawn.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
    public enum FilterMode { Point = 0, Bilinear = 1 }
    public enum TextureFormat { RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mip chain arguments are dropped, whereas Unity's texture keeps its format
        /// and builds mipmaps when asked to.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        internal Texture2D() : this(2, 2) { }

        // No image decoding: the texture keeps its size; any data counts as loaded.
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }

    public class RenderTexture : Texture {
        private static RenderTexture current;
        private bool created;

        // Drawing into a texture (making it active) creates it.
        public static RenderTexture active { get { return current; } set { current = value; if (value != null) value.created = true; } }
        internal RenderTexture() { }
        public bool IsCreated() { return created; }
        /// <summary>
        /// Each call makes a new texture, ignoring depth and format, and ReleaseTemporary frees
        /// nothing; Unity hands out textures from a pool and takes them back.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture { width = width, height = height }; }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object {
        public Sprite() { texture = new Texture2D(2, 2); rect = new Rect(0, 0, 2, 2); }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        /// <summary>
        /// Pivot and pixelsPerUnit are dropped, and the sprite takes the texture's name (empty
        /// without a texture); a Unity sprite keeps its pivot and pixels per unit.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public class Shader : Object { }

    public class Material : Object {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) : this(source.shader) {
            properties = new Dictionary<string, object>(source.properties);
            keywords = new HashSet<string>(source.keywords);
            name = source.name;
        }
        internal Material() : this(new Shader()) { }

        public Shader shader { get; set; }

        public void SetTexture(string n, Texture value) { properties[n] = value; }
        public void SetFloat(string n, float value) { properties[n] = value; }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        // Drawing does nothing: the pass is ready.
        public bool SetPass(int pass) { return true; }
        internal override Object CloneAsset() { return new Material(this); }
    }

    public class TextAsset : Object {
        private readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object { }
}
