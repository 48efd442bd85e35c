// Stand-in for Unity's UnityEngine.TextAsset: the text or bytes of a file read by Resources or an AssetBundle.
using System;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;
        private string m_text;

        public TextAsset()
            : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            m_text = text ?? string.Empty;
            m_bytes = Encoding.UTF8.GetBytes(m_text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_bytes = bytes ?? Array.Empty<byte>();
        }

        public string text => m_text ??= Decode(m_bytes);

        public byte[] bytes => m_bytes;

        public override string ToString()
        {
            return text;
        }

        internal static string Decode(byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            if (data.Length >= 2 && ((data[0] == 0xFF && data[1] == 0xFE) || (data[0] == 0xFE && data[1] == 0xFF)))
            {
                return (data[0] == 0xFF ? Encoding.Unicode : Encoding.BigEndianUnicode).GetString(data, 2, data.Length - 2);
            }
            int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, start, data.Length - start);
        }
    }
}
