// Stand-in for the SimpleJSON plug-in: JSON parser and node classes (the enums JSONNodeType/JSONTextMode are in src/SimpleJSON).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
    }

    public abstract class JSONNode
    {
        public abstract JSONNodeType Tag { get; }

        public virtual JSONNode this[string key] { get { return new JSONMissing(); } }
        public virtual JSONNode this[int index] { get { return new JSONMissing(); } }
        public virtual int Count { get { return 0; } }

        /// <summary>Text of a string, number or bool; "" on arrays, objects, null and missing nodes.</summary>
        public virtual string Value { get { return ""; } }
        public virtual double AsDouble { get { return 0; } }
        public virtual int AsInt { get { return (int)AsDouble; } }
        public virtual bool AsBool { get { return false; } }
        public virtual bool IsNull { get { return false; } }
        public JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(); } }
        public JSONObject AsObject { get { return this as JSONObject; } }

        /// <summary>True for C# null, the missing node and the JSON null node.</summary>
        internal static bool IsNullish(object o)
        {
            return o == null || o is JSONMissing || o is JSONNull;
        }

        public static implicit operator string(JSONNode d) { return IsNullish(d) ? null : d.Value; }
        public static implicit operator int(JSONNode d) { return ReferenceEquals(d, null) ? 0 : d.AsInt; }
        public static implicit operator bool(JSONNode d) { return !ReferenceEquals(d, null) && d.AsBool; }
        public static implicit operator JSONNode(string s) { return s == null ? (JSONNode)new JSONNull() : new JSONString(s); }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool an = IsNullish(a), bn = IsNullish(b);
            if (an || bn) return an && bn;
            if (a is JSONArray || a is JSONObject || b is JSONArray || b is JSONObject) return false;
            if (b is string s) return a.Value == s;
            if (b is JSONNode n) return a.Value == n.Value;
            return false;
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }
        internal abstract void WriteTo(StringBuilder sb);

        internal static void WriteString(StringBuilder sb, string s)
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
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>Parses JSON text; empty text gives a missing node, malformed text throws.</summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return new JSONMissing();
            var p = new Parser(text);
            JSONNode node = p.ParseValue();
            p.SkipWhite();
            if (p.pos < text.Length) throw new FormatException("JSON: unexpected text at " + p.pos);
            return node;
        }

        private class Parser
        {
            private readonly string s;
            internal int pos;
            internal Parser(string text) { s = text; }

            internal void SkipWhite()
            {
                while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
            }

            private char Next()
            {
                SkipWhite();
                if (pos >= s.Length) throw new FormatException("JSON: unexpected end");
                return s[pos];
            }

            private void Expect(char c)
            {
                if (Next() != c) throw new FormatException("JSON: expected '" + c + "' at " + pos);
                pos++;
            }

            internal JSONNode ParseValue()
            {
                char c = Next();
                if (c == '{')
                {
                    pos++;
                    var obj = new JSONObject();
                    if (Next() == '}') { pos++; return obj; }
                    while (true)
                    {
                        if (Next() != '"') throw new FormatException("JSON: expected key at " + pos);
                        string key = ParseString();
                        Expect(':');
                        obj.Add(key, ParseValue());
                        char d = Next();
                        pos++;
                        if (d == '}') return obj;
                        if (d != ',') throw new FormatException("JSON: expected ',' or '}' at " + (pos - 1));
                    }
                }
                if (c == '[')
                {
                    pos++;
                    var arr = new JSONArray();
                    if (Next() == ']') { pos++; return arr; }
                    while (true)
                    {
                        arr.Add(ParseValue());
                        char d = Next();
                        pos++;
                        if (d == ']') return arr;
                        if (d != ',') throw new FormatException("JSON: expected ',' or ']' at " + (pos - 1));
                    }
                }
                if (c == '"') return new JSONString(ParseString());
                if (Word("true")) return new JSONBool(true);
                if (Word("false")) return new JSONBool(false);
                if (Word("null")) return new JSONNull();
                int start = pos;
                while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0) pos++;
                double v;
                if (pos == start || !double.TryParse(s.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                    throw new FormatException("JSON: bad value at " + start);
                return new JSONNumber(v);
            }

            private bool Word(string w)
            {
                if (string.CompareOrdinal(s, pos, w, 0, w.Length) != 0) return false;
                pos += w.Length;
                return true;
            }

            private string ParseString()
            {
                pos++; // opening quote
                var sb = new StringBuilder();
                while (true)
                {
                    if (pos >= s.Length) throw new FormatException("JSON: unterminated string");
                    char c = s[pos++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    if (pos >= s.Length) throw new FormatException("JSON: unterminated string");
                    char e = s[pos++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            pos += 4;
                            break;
                        default: sb.Append(e); break; // \" \\ \/
                    }
                }
            }
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();
        public override JSONNodeType Tag { get { return JSONNodeType.Array; } }
        public override int Count { get { return items.Count; } }
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < items.Count ? items[index] : new JSONMissing(); }
        }
        public void Add(JSONNode item) { items.Add(item ?? new JSONNull()); }
        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                items[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();
        public override JSONNodeType Tag { get { return JSONNodeType.Object; } }
        public override int Count { get { return items.Count; } }
        public override JSONNode this[string key]
        {
            get
            {
                foreach (var kv in items)
                    if (kv.Key == key) return kv.Value;
                return new JSONMissing();
            }
        }
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < items.Count ? items[index].Value : new JSONMissing(); }
        }
        /// <summary>A repeated key replaces the earlier value in place.</summary>
        public void Add(string key, JSONNode item)
        {
            item = item ?? new JSONNull();
            for (int i = 0; i < items.Count; i++)
                if (items[i].Key == key) { items[i] = new KeyValuePair<string, JSONNode>(key, item); return; }
            items.Add(new KeyValuePair<string, JSONNode>(key, item));
        }
        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, items[i].Key);
                sb.Append(':');
                items[i].Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONString : JSONNode
    {
        private readonly string data;
        public JSONString(string value) { data = value ?? ""; }
        public override JSONNodeType Tag { get { return JSONNodeType.String; } }
        public override string Value { get { return data; } }
        public override double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(data, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
        }
        public override bool AsBool
        {
            get
            {
                bool b;
                if (bool.TryParse(data, out b)) return b;
                return AsDouble != 0;
            }
        }
        internal override void WriteTo(StringBuilder sb) { WriteString(sb, data); }
    }

    public class JSONNumber : JSONNode
    {
        private readonly double data;
        public JSONNumber(double value) { data = value; }
        public override JSONNodeType Tag { get { return JSONNodeType.Number; } }
        public override string Value { get { return data.ToString("R", CultureInfo.InvariantCulture); } }
        public override double AsDouble { get { return data; } }
        public override bool AsBool { get { return data != 0; } }
        internal override void WriteTo(StringBuilder sb) { sb.Append(Value); }
    }

    public class JSONBool : JSONNode
    {
        private readonly bool data;
        public JSONBool(bool value) { data = value; }
        public override JSONNodeType Tag { get { return JSONNodeType.Boolean; } }
        public override string Value { get { return data ? "true" : "false"; } }
        public override double AsDouble { get { return data ? 1 : 0; } }
        public override bool AsBool { get { return data; } }
        internal override void WriteTo(StringBuilder sb) { sb.Append(Value); }
    }

    public class JSONNull : JSONNode
    {
        public override JSONNodeType Tag { get { return JSONNodeType.NullValue; } }
        public override bool IsNull { get { return true; } }
        internal override void WriteTo(StringBuilder sb) { sb.Append("null"); }
    }

    /// <summary>
    /// What a missing key or a bad index gives: indexes to missing again, (string) null, Value "",
    /// 0, false, equal to null, AsObject null, AsArray an empty array.
    /// </summary>
    public class JSONMissing : JSONNode
    {
        public override JSONNodeType Tag { get { return JSONNodeType.None; } }
        public override bool IsNull { get { return true; } }
        internal override void WriteTo(StringBuilder sb) { sb.Append("null"); }
    }
}
