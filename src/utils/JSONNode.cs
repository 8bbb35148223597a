/*
 * Parses JSON text into a tree of nodes and writes trees back as compact text. Parse walks the
 * string with one position passed by ref through ParseValue and the per-kind parsers, each leaving
 * it just past what it read. Every value is kept as text in JSONValue and converted only when
 * read, by the typed getters through ParseInt, ParseLong and ParseFloat, which fall back to a
 * default instead of throwing. The implicit conversions build nodes from C# values for Add, and
 * WriteTo, overridden per kind, produces the output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace utils
{
    /// <summary>
    /// A node of a JSON tree: JSONClass (object), JSONArray, or a value (string, number, bool).
    /// JSON null and missing keys read as C# null, so callers test nodes with == null. A plain
    /// JSONNode holds nothing: its indexers read null and its getters give their defaults.
    /// ToString gives compact JSON text.
    /// </summary>
    public class JSONNode : IEnumerable
    {
        #region Tree

        /// <summary>
        /// Reads null on every node that is not an object; JSONClass overrides it.
        /// </summary>
        public virtual JSONNode this[string aKey]
        {
            get { return null; }
        }

        /// <summary>
        /// Reads null on every node that is not an array; JSONArray overrides it with a bounds
        /// check.
        /// </summary>
        public virtual JSONNode this[int aIndex]
        {
            get { return null; }
        }

        /// <summary>
        /// Zero for values and plain nodes, so loops bounded by Count do not run for them.
        /// </summary>
        public virtual int Count
        {
            get { return 0; }
        }

        /// <summary>
        /// The text of a string, number or bool; empty for objects and arrays, null for a plain
        /// JSONNode.
        /// </summary>
        public virtual string Value
        {
            get { return null; }
        }

        /// <summary>
        /// Adding a member to an array or a value throws; JSONClass overrides this.
        /// </summary>
        public virtual void Add(string aKey, JSONNode aItem)
        {
            throw new InvalidOperationException("JSON: not an object");
        }

        /// <summary>
        /// Adding an item to an object or a value throws; JSONArray overrides this overload.
        /// </summary>
        public virtual void Add(JSONNode aItem)
        {
            throw new InvalidOperationException("JSON: not an array");
        }

        /// <summary>
        /// Removing from anything but an object does nothing and gives null.
        /// </summary>
        public virtual JSONNode Remove(string aKey)
        {
            return null;
        }

        /// <summary>
        /// An empty sequence, so a foreach over a value or plain node runs zero times.
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            yield break;
        }

        /// <summary>
        /// Null for anything but an array; GetArray gives an empty array instead.
        /// </summary>
        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        /// <summary>
        /// Parses the text, so the string "12" reads 12 as well, and "1.9" reads 1 by truncation;
        /// objects, arrays and unreadable text give 0.
        /// </summary>
        public int AsInt
        {
            get { return ParseInt(Value, 0); }
        }

        /// <summary>
        /// The same text parse with 0 on failure; "1e3" reads 1000.
        /// </summary>
        public float AsFloat
        {
            get { return ParseFloat(Value, 0f); }
        }

        #endregion

        #region Typed getters

        /// <summary>
        /// Unreadable text under a present key also gives def, and so does a value outside int,
        /// such as 3000000000, instead of wrapping.
        /// </summary>
        public int GetInt(string key, int def = 0)
        {
            var node = this[key];
            return node == null ? def : ParseInt(node.Value, def);
        }

        /// <summary>
        /// Uses the full long range; a fractional number is truncated toward zero.
        /// </summary>
        public long GetLong(string key, long def = 0)
        {
            var node = this[key];
            return node == null ? def : ParseLong(node.Value, def);
        }

        /// <summary>
        /// Read in invariant culture, so "1.5" works and "1,5" gives def.
        /// </summary>
        public float GetFloat(string key, float def = 0f)
        {
            var node = this[key];
            return node == null ? def : ParseFloat(node.Value, def);
        }

        /// <summary>
        /// Reads true/false, or a number (non-zero is true).
        /// </summary>
        public bool GetBool(string key, bool def = false)
        {
            var node = this[key];
            // Value is null only for a plain JSONNode; objects and arrays pass with empty text and
            // end at def.
            if (node == null || node.Value == null)
            {
                return def;
            }
            bool result;
            // bool.TryParse ignores case, so "TRUE" reads true.
            if (bool.TryParse(node.Value.Trim(), out result))
            {
                return result;
            }
            double number;
            // Numbers come next: "0" and "0.0" read false, "2" and "-1" read true; any other text
            // gives def.
            if (double.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number != 0;
            }
            return def;
        }

        /// <summary>
        /// The text of a value; an object or array gives its JSON text.
        /// </summary>
        public string GetKey(string key, string def = "")
        {
            var node = this[key];
            if (node == null || node.Value == null)
            {
                return def;
            }
            // Tested after the null check because objects and arrays have empty Value, which would
            // otherwise come back as "".
            if (node is JSONClass || node is JSONArray)
            {
                return node.ToString();
            }
            // A number read as 1.50 comes back as "1.50", not "1.5".
            return node.Value;
        }

        /// <summary>
        /// Enums travel as their member names; a number text is accepted too.
        /// </summary>
        public T GetEnum<T>(string key, T def = default(T)) where T : struct
        {
            var node = this[key];
            // Empty text, which objects and arrays have, gives def without parsing.
            if (node == null || string.IsNullOrEmpty(node.Value))
            {
                return def;
            }
            T result;
            // Matching is case-sensitive, so "boss" does not match Boss; a number text parses even
            // when no member has that value, so "99" gives (T)99.
            return Enum.TryParse(node.Value.Trim(), out result) ? result : def;
        }

        /// <summary>
        /// Never null: a missing key or a value that is not an array gives an empty array.
        /// </summary>
        public JSONArray GetArray(string key)
        {
            // The as cast makes a non-array value, such as a string, count as missing.
            var array = this[key] as JSONArray;
            // A fresh array each time; adding to it does not change this node.
            return array ?? new JSONArray();
        }

        public Vector3 GetVector(string key)
        {
            return GetVector(key, Vector3.zero);
        }

        /// <summary>
        /// Reads [x, y, z] (the form written by Add), or an object {"x", "y", "z"}.
        /// </summary>
        public Vector3 GetVector(string key, Vector3 def)
        {
            var node = this[key];
            // Items past the third are ignored; an array of two items falls through to def.
            if (node is JSONArray && node.Count >= 3)
            {
                return new Vector3(node[0].AsFloat, node[1].AsFloat, node[2].AsFloat);
            }
            if (node is JSONClass)
            {
                // Each missing axis falls back to that axis of def, so {"x":1} with def (5,5,5)
                // gives (1,5,5).
                return new Vector3(node.GetFloat("x", def.x), node.GetFloat("y", def.y), node.GetFloat("z", def.z));
            }
            return def;
        }

        public int[] GetIntArray(string key)
        {
            var array = GetArray(key);
            var result = new int[array.Count];
            for (var i = 0; i < result.Length; i++)
            {
                // Null items and unreadable text become 0, and "2.7" becomes 2 by truncation.
                result[i] = array[i] == null ? 0 : ParseInt(array[i].Value, 0);
            }
            return result;
        }

        /// <summary>
        /// Always gives count items; those missing or unreadable are def.
        /// </summary>
        public long[] GetLongArray(string key, long def, int count)
        {
            var array = GetArray(key);
            // Sized by count, not by the array: with count 3, a five-item array keeps its first
            // three, and a two-item array leaves the third at def.
            var result = new long[count];
            for (var i = 0; i < count; i++)
            {
                // The array's indexer reads null past its end, which is how short arrays reach
                // def.
                result[i] = array[i] == null ? def : ParseLong(array[i].Value, def);
            }
            return result;
        }

        /// <summary>
        /// Builds every row of the array under key, keyed by the row's int field idKey. A later row
        /// with the same id replaces the earlier one.
        /// </summary>
        public Dictionary<int, T> GetDict<T>(string key, string idKey, Func<JSONNode, T> factory)
        {
            var result = new Dictionary<int, T>();
            var array = GetArray(key);
            for (var i = 0; i < array.Count; i++)
            {
                // JSON null rows are skipped, so the factory is never given null.
                if (array[i] != null)
                {
                    // A row whose id field is missing or unreadable is keyed under 0, GetInt's
                    // default, so several such rows overwrite one another.
                    result[array[i].GetInt(idKey)] = factory(array[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds every row of the array under key, in array order.
        /// </summary>
        public List<T> GetList<T>(string key, Func<JSONNode, T> factory)
        {
            var result = new List<T>();
            var array = GetArray(key);
            for (var i = 0; i < array.Count; i++)
            {
                // Skipping null rows can make the list shorter than the array: [{},null,{}] gives
                // two items.
                if (array[i] != null)
                {
                    result.Add(factory(array[i]));
                }
            }
            return result;
        }

        #endregion

        #region Conversions

        public static implicit operator JSONNode(string aValue)
        {
            // A null string becomes C# null, which Add stores and WriteTo writes as null.
            return aValue == null ? null : new JSONValue(aValue, JSONValue.Kind.String);
        }

        public static implicit operator JSONNode(int aValue)
        {
            // Invariant culture keeps the text valid JSON in any locale, with a plain minus sign
            // and no digit grouping.
            return new JSONValue(aValue.ToString(CultureInfo.InvariantCulture), JSONValue.Kind.Number);
        }

        public static implicit operator JSONNode(long aValue)
        {
            return new JSONValue(aValue.ToString(CultureInfo.InvariantCulture), JSONValue.Kind.Number);
        }

        public static implicit operator JSONNode(float aValue)
        {
            // The "R" format keeps enough digits to read back the same float, with a dot as the
            // decimal point; 0.1f is written as 0.1.
            return new JSONValue(aValue.ToString("R", CultureInfo.InvariantCulture), JSONValue.Kind.Number);
        }

        public static implicit operator JSONNode(bool aValue)
        {
            // Lower-case words, as JSON needs and as GetBool reads back.
            return new JSONValue(aValue ? "true" : "false", JSONValue.Kind.Bool);
        }

        public static implicit operator JSONNode(int[] aValue)
        {
            if (aValue == null)
            {
                // A null array becomes C# null and is written as null.
                return null;
            }
            var array = new JSONArray();
            foreach (var item in aValue)
            {
                array.Add(item);
            }
            return array;
        }

        /// <summary>
        /// Written as a three-item array, the form GetVector tries first.
        /// </summary>
        public static implicit operator JSONNode(Vector3 aValue)
        {
            var array = new JSONArray();
            array.Add(aValue.x);
            array.Add(aValue.y);
            array.Add(aValue.z);
            return array;
        }

        public static implicit operator string(JSONNode aNode)
        {
            // A missing node converts to a null string instead of throwing, so string s =
            // node["k"] works on missing keys; objects and arrays convert to "".
            return ReferenceEquals(aNode, null) ? null : aNode.Value;
        }

        #endregion

        #region Text and files

        public override string ToString()
        {
            var sb = new StringBuilder();
            // WriteTo dispatches on the node kind, so one StringBuilder collects the whole tree
            // with no whitespace.
            WriteTo(sb);
            return sb.ToString();
        }

        public void SaveToFile(string path)
        {
            // Writes the same compact text as ToString, replacing any existing file.
            File.WriteAllText(path, ToString());
        }

        /// <summary>
        /// Throws when the file is missing or holds no JSON value, so callers fall back in their
        /// catch.
        /// </summary>
        public static JSONNode LoadFromFile(string path)
        {
            // File.ReadAllText throws for a missing file and Parse throws for malformed text; both
            // reach the caller.
            var node = Parse(File.ReadAllText(path));
            // Text that is only spaces, or the bare word null, ends here too.
            if (node == null)
            {
                throw new FormatException("JSON: no value in " + path);
            }
            return node;
        }

        /// <summary>
        /// Empty text or "null" gives null; malformed text throws FormatException.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            // Null text is treated like empty text.
            if (aJSON == null)
            {
                return null;
            }
            var pos = 0;
            // Leading spaces and a byte order mark are skipped before the value.
            SkipSpace(aJSON, ref pos);
            if (pos >= aJSON.Length)
            {
                return null;
            }
            var node = ParseValue(aJSON, ref pos);
            SkipSpace(aJSON, ref pos);
            // Anything after the value, even a second value as in "1 2", is an error, not ignored.
            if (pos < aJSON.Length)
            {
                throw Error(aJSON, pos, "unexpected text after the value");
            }
            return node;
        }

        internal virtual void WriteTo(StringBuilder sb)
        {
            // A plain JSONNode writes as null, the same as a missing child.
            sb.Append("null");
        }

        internal static void WriteNode(StringBuilder sb, JSONNode node)
        {
            // Children can be C# null, from JSON nulls, null strings or null arrays, and have no
            // WriteTo to call.
            if (node == null)
            {
                sb.Append("null");
            }
            else
            {
                node.WriteTo(sb);
            }
        }

        internal static void WriteString(StringBuilder sb, string text)
        {
            sb.Append('"');
            // Only the quote, backslash and control characters are escaped; every other character,
            // non-ASCII included, and the slash are written as they are.
            foreach (var c in text)
            {
                switch (c)
                {
                    case '"':
                        sb.Append("\\\"");
                        break;
                    case '\\':
                        sb.Append("\\\\");
                        break;
                    case '\b':
                        sb.Append("\\b");
                        break;
                    case '\f':
                        sb.Append("\\f");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        #endregion

        #region Parser

        private static JSONNode ParseValue(string text, ref int pos)
        {
            // Spaces before each value are skipped here, so callers need not skip them first.
            SkipSpace(text, ref pos);
            if (pos >= text.Length)
            {
                throw Error(text, pos, "value expected");
            }
            // The first character decides the kind; a number must start with a minus or a digit,
            // so +1 and .5 are rejected.
            var c = text[pos];
            if (c == '{')
            {
                return ParseObject(text, ref pos);
            }
            if (c == '[')
            {
                return ParseArray(text, ref pos);
            }
            if (c == '"')
            {
                return new JSONValue(ParseString(text, ref pos), JSONValue.Kind.String);
            }
            if (c == '-' || (c >= '0' && c <= '9'))
            {
                return ParseNumber(text, ref pos);
            }
            // Words are tried last, at the current position only; ParseWord leaves pos unchanged
            // when it fails.
            if (ParseWord(text, ref pos, "true"))
            {
                return new JSONValue("true", JSONValue.Kind.Bool);
            }
            if (ParseWord(text, ref pos, "false"))
            {
                return new JSONValue("false", JSONValue.Kind.Bool);
            }
            // A JSON null becomes C# null, and the object or array holding it stores null in that
            // slot.
            if (ParseWord(text, ref pos, "null"))
            {
                return null;
            }
            // Reached for any other start, such as a single-quoted string or an unknown word like
            // undefined.
            throw Error(text, pos, "unexpected character '" + c + "'");
        }

        private static JSONClass ParseObject(string text, ref int pos)
        {
            var obj = new JSONClass();
            pos++;
            SkipSpace(text, ref pos);
            // An empty object is taken before the loop, since the loop needs a key first; this
            // also makes a trailing comma, as in {"a":1,}, a "key expected" error.
            if (pos < text.Length && text[pos] == '}')
            {
                pos++;
                return obj;
            }
            while (true)
            {
                SkipSpace(text, ref pos);
                if (pos >= text.Length || text[pos] != '"')
                {
                    throw Error(text, pos, "key expected");
                }
                var key = ParseString(text, ref pos);
                SkipSpace(text, ref pos);
                if (pos >= text.Length || text[pos] != ':')
                {
                    throw Error(text, pos, "':' expected");
                }
                pos++;
                // ParseValue skips the spaces after the colon itself; JSONClass.Add decides what a
                // repeated key does.
                obj.Add(key, ParseValue(text, ref pos));
                SkipSpace(text, ref pos);
                if (pos < text.Length && text[pos] == ',')
                {
                    pos++;
                    continue;
                }
                if (pos < text.Length && text[pos] == '}')
                {
                    pos++;
                    return obj;
                }
                // Also reached at the end of the text, so an unclosed {"a":1 fails here.
                throw Error(text, pos, "',' or '}' expected");
            }
        }

        private static JSONArray ParseArray(string text, ref int pos)
        {
            var array = new JSONArray();
            pos++;
            SkipSpace(text, ref pos);
            // The empty array is taken before the loop, since the loop always parses one value;
            // [1,] therefore fails in ParseValue on the ']'.
            if (pos < text.Length && text[pos] == ']')
            {
                pos++;
                return array;
            }
            while (true)
            {
                // A null element is added as null, so later indexes stay where they are.
                array.Add(ParseValue(text, ref pos));
                SkipSpace(text, ref pos);
                if (pos < text.Length && text[pos] == ',')
                {
                    pos++;
                    continue;
                }
                if (pos < text.Length && text[pos] == ']')
                {
                    pos++;
                    return array;
                }
                throw Error(text, pos, "',' or ']' expected");
            }
        }

        private static string ParseString(string text, ref int pos)
        {
            var sb = new StringBuilder();
            // Skips the opening quote; both callers have checked that it is there.
            pos++;
            while (pos < text.Length)
            {
                // pos moves past each character as it is read, so on return it points just after
                // the closing quote.
                var c = text[pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                // A backslash as the last character leaves the loop and is reported as an
                // unterminated string.
                if (pos >= text.Length)
                {
                    break;
                }
                c = text[pos++];
                switch (c)
                {
                    case 'b':
                        sb.Append('\b');
                        break;
                    case 'f':
                        sb.Append('\f');
                        break;
                    case 'n':
                        sb.Append('\n');
                        break;
                    case 'r':
                        sb.Append('\r');
                        break;
                    case 't':
                        sb.Append('\t');
                        break;
                    case 'u':
                        int code;
                        if (pos + 4 > text.Length ||
                            !int.TryParse(text.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                        {
                            throw Error(text, pos, "bad \\u escape");
                        }
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default:
                        // \" \\ \/ and any other escaped character stand for themselves.
                        sb.Append(c);
                        break;
                }
            }
            throw Error(text, pos, "unterminated string");
        }

        private static JSONNode ParseNumber(string text, ref int pos)
        {
            var start = pos;
            // Takes the longest run of number characters without checking their order, then lets
            // double.TryParse judge it: "1.5e3" passes, while "1-2" is read as one token and
            // fails.
            while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0)
            {
                pos++;
            }
            var number = text.Substring(start, pos - start);
            double check;
            if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out check))
            {
                throw Error(text, start, "bad number '" + number + "'");
            }
            // The text is kept exactly as written, so a large integer like 9007199254740993 keeps
            // every digit for GetLong even though a double could not hold it.
            return new JSONValue(number, JSONValue.Kind.Number);
        }

        private static bool ParseWord(string text, ref int pos, string word)
        {
            // Matches a prefix only: in "truex" the word true is taken and the x is left for the
            // caller to reject.
            if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
            {
                return false;
            }
            pos += word.Length;
            return true;
        }

        private static void SkipSpace(string text, ref int pos)
        {
            // The byte order mark counts as space, so text with a leading U+FEFF still parses.
            while (pos < text.Length && (char.IsWhiteSpace(text[pos]) || text[pos] == '\uFEFF'))
            {
                pos++;
            }
        }

        private static FormatException Error(string text, int pos, string message)
        {
            // The message gives the character offset where parsing stopped, not a line: {"a" 1}
            // gives "JSON: ':' expected at 5".
            return new FormatException("JSON: " + message + " at " + pos);
        }

        private static int ParseInt(string text, int def)
        {
            // Parsed as long first so an out-of-range value can be caught: "2147483648" gives def,
            // not a wrapped negative.
            var result = ParseLong(text, def);
            return result >= int.MinValue && result <= int.MaxValue ? (int)result : def;
        }

        private static long ParseLong(string text, long def)
        {
            if (string.IsNullOrEmpty(text))
            {
                return def;
            }
            long result;
            // Integer text is tried first; text such as "1e2" or "-3.9" falls back to double and
            // is truncated toward zero, giving 100 and -3.
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            double number;
            // Numbers outside the long range, such as "1e30", give def.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) &&
                number >= long.MinValue && number <= long.MaxValue)
            {
                return (long)number;
            }
            return def;
        }

        private static float ParseFloat(string text, float def)
        {
            float result;
            if (!string.IsNullOrEmpty(text) &&
                float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return def;
        }

        #endregion

        /// <summary>
        /// A string, number or bool. Numbers keep the text they were read or made with.
        /// </summary>
        private class JSONValue : JSONNode
        {
            /// <summary>
            /// Kind only decides how WriteTo writes the text; the getters read every kind's text
            /// the same way.
            /// </summary>
            public enum Kind
            {
                String,
                Number,
                Bool
            }

            private readonly string _text;
            private readonly Kind _kind;

            public JSONValue(string text, Kind kind)
            {
                _text = text;
                _kind = kind;
            }

            public override string Value
            {
                get { return _text; }
            }

            internal override void WriteTo(StringBuilder sb)
            {
                // Only strings are quoted and escaped; numbers and bools are written as raw text,
                // which is why the conversions and ParseNumber store number text in JSON form.
                if (_kind == Kind.String)
                {
                    WriteString(sb, _text);
                }
                else
                {
                    sb.Append(_text);
                }
            }
        }
    }
}
