/*
 * Stand-in for the Unity engine: textures, sprites, materials, cameras and sounds. Nothing is
 * rendered or played; a texture keeps its size and pixels (so it can be written as PNG), a
 * material its properties, an audio source what it was last asked to play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// These types hold state only, so what a script sets can be read back or printed. Texture2D
    /// stores four RGBA bytes per pixel, and EncodeToPNG writes them bottom row first as an
    /// unfiltered, zlib-wrapped PNG.
    /// </summary>
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private byte[] pixels;

        /// <summary>
        /// Each call makes a new 1x1 texture whose pixel stays zero, so it reads back as
        /// transparent black. Unity's white texture reads back as white.
        /// </summary>
        public static Texture2D whiteTexture { get { return new Texture2D(1, 1) { name = "white" }; } }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        internal static Texture2D FromFile(string file)
        {
            var head = new byte[24];
            using (var stream = File.OpenRead(file))
                stream.Read(head, 0, head.Length);
            // A PNG names its size in the IHDR chunk, big-endian, at bytes 16 to 23.
            var png = head[1] == 'P' && head[2] == 'N' && head[3] == 'G';
            return png
                ? new Texture2D(head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19], head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23])
                : new Texture2D(1, 1);
        }

        private byte[] Pixels { get { return pixels ?? (pixels = new byte[width * height * 4]); } }

        public void SetPixel(int x, int y, Color color)
        {
            var i = (y * width + x) * 4;
            Pixels[i] = (byte)(Mathf.Clamp01(color.r) * 255);
            Pixels[i + 1] = (byte)(Mathf.Clamp01(color.g) * 255);
            Pixels[i + 2] = (byte)(Mathf.Clamp01(color.b) * 255);
            Pixels[i + 3] = (byte)(Mathf.Clamp01(color.a) * 255);
        }

        public Color GetPixel(int x, int y)
        {
            var i = (y * width + x) * 4;
            return new Color(Pixels[i] / 255f, Pixels[i + 1] / 255f, Pixels[i + 2] / 255f, Pixels[i + 3] / 255f);
        }

        public void Apply() { }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = null;
            return true;
        }

        /// <summary>
        /// With no renderer, the screen reads back as black.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (var y = 0; y < Math.Min(height, (int)source.height); y++)
                for (var x = 0; x < Math.Min(width, (int)source.width); x++)
                    SetPixel(x, y, Color.black);
        }

        /// <summary>
        /// Only a PNG's size is read; the pixels are not decoded and start as zero. Unity loads the
        /// image's pixels.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, data);
            var read = FromFile(file);
            File.Delete(file);
            return Resize(read.width, read.height);
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (var y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                raw.Write(Pixels, y * width * 4, width * 4);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            Big(header, (uint)width);
            Big(header, (uint)height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", Zlib(raw.ToArray()));
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte[] Zlib(byte[] data)
        {
            var output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                deflate.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            foreach (var d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            Big(output, b << 16 | a);
            return output.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            Big(png, (uint)data.Length);
            var body = Encoding.ASCII.GetBytes(type);
            var crc = Crc(Crc(0xFFFFFFFF, body), data) ^ 0xFFFFFFFF;
            png.Write(body, 0, 4);
            png.Write(data, 0, data.Length);
            Big(png, crc);
        }

        private static uint Crc(uint crc, byte[] data)
        {
            foreach (var d in data)
            {
                crc ^= d;
                for (var k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }

        private static void Big(Stream s, uint v)
        {
            s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
        }
    }

    public class Font : Object
    {
    }

    public class Shader : Object
    {
        /// <summary>
        /// Gives a shader for any name, unlike Unity, which gives null when no shader of that name
        /// is found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Shader shader { get; set; }
        public Color color { get; set; }

        public void SetTexture(string property, Texture texture) { properties[property] = texture; }

        public Texture GetTexture(string property) { object v; return properties.TryGetValue(property, out v) ? v as Texture : null; }

        public void SetFloat(string property, float value) { properties[property] = value; }

        public float GetFloat(string property) { object v; return properties.TryGetValue(property, out v) && v is float ? (float)v : 0f; }

        public void SetTextureOffset(string property, Vector2 offset) { properties[property + "_Offset"] = offset; }
    }

    public class Renderer : Component
    {
        private Material[] owned;

        public bool enabled { get; set; } = true;

        public Material[] materials
        {
            get { return owned ?? (owned = new[] { new Material(), new Material() }); }
            set { owned = value; }
        }

        public Material material
        {
            get { return materials[0]; }
            set { materials[0] = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Gives any Camera found, unlike Unity, which looks for a camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Matrix4x4 projectionMatrix { get; set; }
        public void ResetProjectionMatrix() { projectionMatrix = Matrix4x4.identity; }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float minDistance { get; set; }
        public float spatialBlend { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// What was last played, and at what volume.
        /// </summary>
        public string LastPlayed { get; private set; }

        /// <summary>
        /// Nothing is played, and isPlaying stays true until Stop. In Unity it turns false when a
        /// clip that does not loop ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            LastPlayed = (clip == null ? "nothing" : clip.name) + " at " + volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
        }

        public void Stop() { isPlaying = false; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }
}
