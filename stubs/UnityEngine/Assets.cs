// Stand-in for the Unity engine: asset types (Texture, AudioClip, AnimationClip, Material, TextAsset). There is
// no art: these are blank objects that only hold their values.
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> m_Floats = new System.Collections.Generic.Dictionary<string, float>();

        public Texture mainTexture { get; set; }

        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
    }

    public class TextAsset : Object
    {
        byte[] m_Bytes = new byte[0];

        public TextAsset() { }
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes ?? new byte[0]; }

        public byte[] bytes { get { return m_Bytes; } }

        // The file's text, UTF-8 (a byte order mark is dropped).
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public override string ToString() { return text; }
    }
}
