// Stand-in for the Unity engine (UnityEngine.TextAsset): a text file loaded with Resources.Load.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        // For Instantiate, which makes the copy with the constructor without parameters.
        private TextAsset()
            : this(new byte[0])
        {
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
