// Stand-in for the SimpleJSON library: written for this project from its callers, with only the
// members they use. Parsing is handed on to System.Text.Json (JsonDocument).
// A missing key, an out-of-range index and a JSON null literal all give a node that compares
// equal to null with ==/!=, has Value "", Count 0, and can be indexed again without throwing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        private static readonly JsonDocumentOptions sOptions = new JsonDocumentOptions
        {
            CommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };

        /// <summary>Parses JSON text. Invalid text throws System.Text.Json.JsonException.</summary>
        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument lDoc = JsonDocument.Parse(aJSON, sOptions))
            {
                return JSONNode.FromElement(lDoc.RootElement);
            }
        }
    }

    public class JSONNode
    {
        private enum Kind { Missing, Null, String, Number, Bool, Array, Object }

        private readonly Kind mKind;
        private readonly string mText;                                  // string, number, bool
        private readonly List<JSONNode> mItems;                         // array values, object values
        private readonly List<string> mKeys;                            // object keys, in file order
        private readonly Dictionary<string, int> mIndex;                // object key -> position

        private JSONNode(Kind pKind, string pText = null)
        {
            mKind = pKind;
            mText = pText;
            if (pKind == Kind.Array || pKind == Kind.Object) mItems = new List<JSONNode>();
            if (pKind == Kind.Object)
            {
                mKeys = new List<string>();
                mIndex = new Dictionary<string, int>();
            }
        }

        internal static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONNode lObj = new JSONNode(Kind.Object);
                    foreach (JsonProperty p in e.EnumerateObject()) lObj[p.Name] = FromElement(p.Value);
                    return lObj;
                case JsonValueKind.Array:
                    JSONNode lArr = new JSONNode(Kind.Array);
                    foreach (JsonElement c in e.EnumerateArray()) lArr.mItems.Add(FromElement(c));
                    return lArr;
                case JsonValueKind.String: return new JSONNode(Kind.String, e.GetString());
                case JsonValueKind.Number: return new JSONNode(Kind.Number, e.GetRawText());
                case JsonValueKind.True: return new JSONNode(Kind.Bool, "true");
                case JsonValueKind.False: return new JSONNode(Kind.Bool, "false");
                default: return new JSONNode(Kind.Null);
            }
        }

        private bool IsNullish => mKind == Kind.Missing || mKind == Kind.Null;

        /// <summary>Object: the value of the key (missing node if absent). Set works on objects only.</summary>
        public JSONNode this[string aKey]
        {
            get
            {
                if (mKind == Kind.Object && aKey != null && mIndex.TryGetValue(aKey, out int i)) return mItems[i];
                return new JSONNode(Kind.Missing);
            }
            set
            {
                if (mKind != Kind.Object) throw new InvalidOperationException("JSONNode: only an object node accepts a key.");
                if (aKey == null) throw new ArgumentNullException(nameof(aKey));
                JSONNode lValue = value ?? new JSONNode(Kind.Null);
                if (mIndex.TryGetValue(aKey, out int i)) { mItems[i] = lValue; return; }
                mIndex[aKey] = mItems.Count;
                mKeys.Add(aKey);
                mItems.Add(lValue);
            }
        }

        /// <summary>Array: the element; object: the value at that position in key order.</summary>
        public JSONNode this[int aIndex]
        {
            get
            {
                if (mItems != null && aIndex >= 0 && aIndex < mItems.Count) return mItems[aIndex];
                return new JSONNode(Kind.Missing);
            }
        }

        /// <summary>Number of children of an array or object; 0 otherwise.</summary>
        public int Count => mItems?.Count ?? 0;

        /// <summary>Text of a string, number (original text) or bool; "" for anything else.</summary>
        public string Value => mText ?? "";

        public int AsInt
        {
            get
            {
                string s = Value.Trim();
                if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)
                    && !double.IsNaN(d))
                    return d >= int.MaxValue ? int.MaxValue : d <= int.MinValue ? int.MinValue : (int)d;
                return 0;
            }
        }

        public float AsFloat
        {
            get
            {
                float.TryParse(Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float f);
                return f;
            }
        }

        /// <summary>true/false (any case) as written; a number is true when not 0; else false.</summary>
        public bool AsBool
        {
            get
            {
                string s = Value.Trim();
                if (bool.TryParse(s, out bool b)) return b;
                return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && d != 0;
            }
        }

        /// <summary>Values of an array's or object's children (empty for other nodes).</summary>
        public ValueEnumerator Values => new ValueEnumerator(mItems);

        /// <summary>Keys of an object, in file order (empty for other nodes).</summary>
        public IEnumerable<string> Keys => mKeys != null ? mKeys.ToArray() : Array.Empty<string>();

        public struct ValueEnumerator
        {
            private readonly List<JSONNode> mList;
            private int mPos;

            internal ValueEnumerator(List<JSONNode> pList) { mList = pList; mPos = -1; }

            public JSONNode Current => mList != null && mPos >= 0 && mPos < mList.Count ? mList[mPos] : null;

            public bool MoveNext() => mList != null && ++mPos < mList.Count;
        }

        /// <summary>Node's Value; null for a C# null, a missing node or a JSON null.</summary>
        public static implicit operator string(JSONNode d) => d is null || d.IsNullish ? null : d.Value;

        /// <summary>A missing node, a JSON null and a C# null are all equal; real nodes only by
        /// reference. With a string on the right (node == "abc"), compares the node's string form.</summary>
        public static bool operator ==(JSONNode a, object b) => b is string s ? (string)a == s : Same(a, b);

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        private static bool Same(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool lANull = a is null || a.IsNullish;
            bool lBNull = b is null || (b is JSONNode n && n.IsNullish);
            return lANull && lBNull;
        }

        public override bool Equals(object obj) => Same(this, obj);

        public override int GetHashCode() => IsNullish ? 0 : RuntimeHelpers.GetHashCode(this);

        /// <summary>JSON text of the node ("" for a missing node).</summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        private void Write(StringBuilder sb)
        {
            switch (mKind)
            {
                case Kind.Null: sb.Append("null"); break;
                case Kind.Number:
                case Kind.Bool: sb.Append(mText); break;
                case Kind.String: Quote(sb, mText); break;
                case Kind.Array:
                    sb.Append('[');
                    for (int i = 0; i < mItems.Count; i++) { if (i > 0) sb.Append(','); mItems[i].Write(sb); }
                    sb.Append(']');
                    break;
                case Kind.Object:
                    sb.Append('{');
                    for (int i = 0; i < mItems.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Quote(sb, mKeys[i]);
                        sb.Append(':');
                        mItems[i].Write(sb);
                    }
                    sb.Append('}');
                    break;
            }
        }

        private static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
