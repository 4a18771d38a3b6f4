// Stand-in for UnityEngine's asset types: Texture/Texture2D/Sprite (blank placeholders with a size, keeping the
// bytes they are given), TextAsset, AudioClip, Material, Mesh, AnimationCurve.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        byte[] _bytes;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// textureFormat and mipChain are ignored here, whereas Unity allocates the texture in that
        /// format, with or without mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        internal byte[] RawBytes => _bytes;

        // Keeps the bytes; reads the size from a PNG or JPEG header when there is one (no decoding).
        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            _bytes = data;
            if (ImageSize.TryRead(data, out int w, out int h))
            {
                width = w;
                height = h;
            }
            else
            {
                width = 8;
                height = 8;
            }
            return true;
        }

    }

    internal static class ImageSize
    {
        internal static bool TryRead(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF)
                    {
                        i++;
                        continue;
                    }
                    byte marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        Sprite()
        {
        }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
        }

        /// <summary>
        /// Only rect and the texture's name are kept. Unity uses pivot, pixelsPerUnit, extrude,
        /// meshType and border to build the sprite, but they are ignored here.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null)
            {
                return null;
            }
            return new Sprite
            {
                rect = rect,
                name = texture.name
            };
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        public TextAsset()
            : this("")
        {
        }

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes ?? new byte[0];
        }

        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }

        public byte[] bytes => _bytes;

        public override string ToString()
        {
            return text;
        }
    }

    public sealed class AudioClip : Object
    {
        float[] _data;

        AudioClip()
        {
        }

        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        /// <summary>
        /// This is fixed true here, whereas in Unity it reflects the clip's import setting.
        /// </summary>
        public bool preloadAudioData => true;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[Math.Max(0, lengthSamples * channels)] };
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (_data == null || _data.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = _data[(offsetSamples * channels + i) % _data.Length];
            }
            return true;
        }

        // Stand-in only: the microphone's recording writes its samples here.
        internal void Fill(Func<int, float> sample)
        {
            for (int i = 0; i < _data.Length; i++)
            {
                _data[i] = sample(i);
            }
        }

        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
    }

    public class Material : Object
    {
        public int renderQueue { get; set; } = 2000;
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// These getters return the stored arrays themselves, so editing a returned array changes
        /// the mesh, whereas Unity's getters return copies. Setting triangles also skips Unity's
        /// check of indices against the vertex count.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] m_Curve;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Curve = keys ?? new Keyframe[0];
        }

        public AnimationCurve()
            : this(new Keyframe[0])
        {
        }

        // Cubic Hermite interpolation between keys, clamped outside the key range.
        public float Evaluate(float time)
        {
            Keyframe[] k = m_Curve;
            if (k.Length == 0)
            {
                return 0f;
            }
            if (time <= k[0].time)
            {
                return k[0].value;
            }
            if (time >= k[k.Length - 1].time)
            {
                return k[k.Length - 1].value;
            }
            int i = 0;
            while (i < k.Length - 2 && time > k[i + 1].time)
            {
                i++;
            }
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f)
            {
                return b.value;
            }
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            // An infinite tangent counts as a zero slope here, which gives a smooth ease. Unity
            // treats it as a step that holds the key's value until the next key.
            float m0 = float.IsInfinity(a.outTangent) ? 0f : a.outTangent * dt;
            float m1 = float.IsInfinity(b.inTangent) ? 0f : b.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * m1;
        }

    }
}
