// Stand-in for Unity's 2D graphics: textures (PNG through StbImageSharp/StbImageWriteSharp), sprites,
// sprite renderers, materials, shaders and render textures. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public enum TextureFormat { ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum SpriteMeshType { FullRect, Tight }
    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    // Pixels row by row from the bottom, as Unity keeps them.
    public sealed class Texture2D : Object {
        Color32[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }
        public TextureWrapMode wrapMode { get; set; }

        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public bool LoadImage(byte[] data) {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            width = img.Width;
            height = img.Height;
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) {
                    int s = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            return true;
        }

        public byte[] EncodeToPNG() {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++) {
                    var c = pixels[y * width + x];
                    int d = ((height - 1 - y) * width + x) * 4;
                    data[d] = c.r; data[d + 1] = c.g; data[d + 2] = c.b; data[d + 3] = c.a;
                }
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();

        // Reads the active render target, which a Camera.Render leaves blank.
        public void ReadPixels(Rect source, int destX, int destY) {
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                    pixels[(destY + y) * width + destX + x] = new Color32(0, 0, 0, 0);
        }

        /// <summary>
        /// This does nothing in this stub. Unity uploads the changed pixels to the GPU here.
        /// </summary>
        public void Apply(bool updateMipmaps = true) { }
    }

    public sealed class Sprite : Object {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public Vector4 border { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // pivot is given relative to the rect and kept in pixels, as Unity does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0,
            SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default, bool generateFallbackPhysicsShape = false) =>
            new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), border = border, pixelsPerUnit = pixelsPerUnit };
    }

    public sealed class SpriteRenderer : Component {
        Sprite current;
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; }
        public Material material { get; set; }

        // In Simple mode the drawn size follows the sprite.
        public Sprite sprite {
            get => current;
            set {
                current = value;
                if (value != null && drawMode == SpriteDrawMode.Simple) size = value.rect.size / value.pixelsPerUnit;
            }
        }
    }

    public sealed class Shader : Object {
        /// <summary>
        /// Any name gives a shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { nm = name };
    }

    public sealed class Material : Object {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public sealed class RenderTexture : Object {
        public static RenderTexture active { get; set; }
        /// <summary>
        /// The arguments are ignored and no size is kept. Unity allocates a texture of that size
        /// and format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }
    }
}
