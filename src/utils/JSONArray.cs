/*
 * Keeps an array's child nodes in order for the parser and builders, and writes them back as a
 * bracketed, comma-separated list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace utils
{
    /// <summary>
    /// A JSON array. Reading outside its bounds gives null.
    /// </summary>
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= _list.Count)
                {
                    return null;
                }
                return _list[aIndex];
            }
        }

        public override int Count
        {
            get { return _list.Count; }
        }

        public override string Value
        {
            // Empty rather than null, so AsInt and AsFloat give 0 and GetKey goes on to return the
            // array's JSON text instead of its default.
            get { return string.Empty; }
        }

        public override void Add(JSONNode aItem)
        {
            // Null items are kept: ParseArray adds null for a JSON null, and WriteTo writes each
            // one back as null.
            _list.Add(aItem);
        }

        public override IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (var i = 0; i < _list.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                WriteNode(sb, _list[i]);
            }
            sb.Append(']');
        }
    }
}
