// Stand-in for what the Unity engine draws or animates: plain holders of the values the game sets
// (renderers, materials, textures, sprites, cameras, particle systems, animations, curves, gradients).
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Reads the size from a PNG header; other data gives Unity's 8 x 8 "missing" texture.
        internal static Texture2D FromBytes(byte[] bytes)
        {
            // Only PNG sizes are read, so a JPEG also gives 8 x 8 here, where Unity decodes it to
            // its real size. No pixels are kept in this stub.
            if (bytes != null && bytes.Length > 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                return new Texture2D(BigEndian(bytes, 16), BigEndian(bytes, 20));
            }
            return new Texture2D(8, 8);
        }

        static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

        internal static byte[] BlankPng(int width, int height)
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++)
                {
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            Put(header, 0, width);
            Put(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Put(byte[] b, int i, int v)
        {
            b[i] = (byte)(v >> 24);
            b[i + 1] = (byte)(v >> 16);
            b[i + 2] = (byte)(v >> 8);
            b[i + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            Put(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xffffffff;
            foreach (byte b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            byte[] tail = new byte[4];
            Put(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is dropped here. Unity keeps it and reports it through the sprite's
        /// pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
        }
    }

    public class Material : Object
    {
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            textures = new Dictionary<string, Texture>(source.textures);
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string property, Texture texture) { textures[property] = texture; }
        public Texture GetTexture(string property) { return textures.TryGetValue(property, out Texture t) ? t : null; }
        public void SetColor(string property, Color color) { colors[property] = color; }
        public Color GetColor(string property) { return colors.TryGetValue(property, out Color c) ? c : Color.white; }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        [NonSerialized] bool instanced;

        // As in Unity, the first read gives this renderer its own copies of the shared materials.
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray();
                    instanced = true;
                }
                return sharedMaterials;
            }
            set
            {
                sharedMaterials = value;
                instanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Camera : Behaviour { }

    public class Animation : Behaviour
    {
        public float clipLength = 0.5f;
        [NonSerialized] float playedAt = float.NegativeInfinity;

        /// <summary>
        /// A play lasts clipLength seconds of Time.time, 0.5 by default, rather than the length of
        /// a real clip.
        /// </summary>
        public bool isPlaying { get { return Time.time < playedAt + clipLength; } }

        public bool Play()
        {
            playedAt = Time.time;
            return true;
        }

        /// <summary>
        /// The clip name is ignored and true is always returned. Unity plays the named clip and
        /// returns false when it cannot.
        /// </summary>
        public bool Play(string clip) { return Play(); }
        public void Stop() { playedAt = float.NegativeInfinity; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        // Linear between keys, clamped outside them.
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];

        /// <summary>
        /// Only color keys are held, and Evaluate blends their alpha too. Unity's SetKeys also
        /// takes alpha keys and takes alpha only from those.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys) { this.colorKeys = colorKeys; }

        public Color Evaluate(float time)
        {
            if (colorKeys.Length == 0)
            {
                return Color.white;
            }
            for (int i = 1; i < colorKeys.Length; i++)
            {
                if (time <= colorKeys[i].time)
                {
                    GradientColorKey a = colorKeys[i - 1], b = colorKeys[i];
                    return Color.Lerp(a.color, b.color, (time - a.time) / (b.time - a.time));
                }
            }
            return colorKeys[colorKeys.Length - 1].color;
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop;
        public MinMaxCurve gravityModifierCurve = new MinMaxCurve(0);
        public MinMaxCurve rateOverTimeCurve = new MinMaxCurve(10);
        public Burst[] bursts = { new Burst(0, 10) };
        public float shapeRadius = 1f;
        public Color startColor = Color.white;
        public float startSpeed = 5f;
        [NonSerialized] bool playing;
        [NonSerialized] float playedAt;

        /// <summary>
        /// A system that does not loop stops counting as playing once duration has passed. Unity
        /// keeps isPlaying true while emitted particles are still alive.
        /// </summary>
        public bool isPlaying { get { return playing && (loop || Time.time < playedAt + duration); } }
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public void Play()
        {
            playing = true;
            playedAt = Time.time;
        }

        public void Stop() { playing = false; }
        public void Clear() { }

        public struct MainModule
        {
            readonly ParticleSystem ps;

            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public float duration { get { return ps.duration; } }

            public MinMaxCurve gravityModifier
            {
                get { return ps.gravityModifierCurve; }
                set { ps.gravityModifierCurve = value; }
            }

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient(ps.startColor); }
                set { ps.startColor = value.color; }
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;

            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxCurve rateOverTime
            {
                get { return ps.rateOverTimeCurve; }
                set { ps.rateOverTimeCurve = value; }
            }

            public Burst GetBurst(int index) { return ps.bursts[index]; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;

            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }

            public float radius
            {
                get { return ps.shapeRadius; }
                set { ps.shapeRadius = value; }
            }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color) { this.color = color; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        [Serializable]
        public struct Burst
        {
            public float time;
            public MinMaxCurve count;

            public Burst(float time, float count)
            {
                this.time = time;
                this.count = new MinMaxCurve(count);
            }
        }
    }
}
