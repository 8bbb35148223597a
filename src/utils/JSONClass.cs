/*
 * Stores an object's members twice: in a dictionary for lookup and in a key list for order. Add
 * and Remove keep the two in step, and both WriteTo and the enumerator walk the list, so output
 * follows insertion order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace utils
{
    /// <summary>
    /// A JSON object. Keys keep the order they were added in; adding an existing key replaces its
    /// value in place, and a missing key reads as null.
    /// </summary>
    public class JSONClass : JSONNode
    {
        private readonly Dictionary<string, JSONNode> _dict = new Dictionary<string, JSONNode>();
        private readonly List<string> _keys = new List<string>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                // A null key reads null here instead of reaching the dictionary, which would throw
                // on it.
                if (aKey != null && _dict.TryGetValue(aKey, out node))
                {
                    return node;
                }
                return null;
            }
        }

        public override int Count
        {
            get { return _keys.Count; }
        }

        public override string Value
        {
            get { return string.Empty; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            // Only a new key goes onto the list, so a repeated key keeps its first position:
            // parsing {"a":1,"b":2,"a":3} gives a then b, with a holding 3.
            if (!_dict.ContainsKey(aKey))
            {
                _keys.Add(aKey);
            }
            _dict[aKey] = aItem;
        }

        public override JSONNode Remove(string aKey)
        {
            JSONNode node;
            if (aKey == null || !_dict.TryGetValue(aKey, out node))
            {
                return null;
            }
            // Both stores must drop the key, or WriteTo would look up a listed key the dictionary
            // no longer holds and throw.
            _dict.Remove(aKey);
            _keys.Remove(aKey);
            return node;
        }

        /// <summary>
        /// Gives KeyValuePair&lt;string, JSONNode&gt; in key order.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            foreach (var key in _keys)
            {
                yield return new KeyValuePair<string, JSONNode>(key, _dict[key]);
            }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            for (var i = 0; i < _keys.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                WriteString(sb, _keys[i]);
                sb.Append(':');
                WriteNode(sb, _dict[_keys[i]]);
            }
            sb.Append('}');
        }
    }
}
