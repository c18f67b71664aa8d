// Stand-in for the modified LitJson the code was written against (that build can't be had; the
// NuGet LitJson has no public JsonMapper.ReadValue and can't read dictionaries keyed by long).
// Own code, written from the callers, with only the members the project calls:
// - public fields and public read/write properties map by name; indexers and static members are
//   skipped; keys absent from the JSON leave the member as it was; unknown keys are skipped.
// - enums are written and read as numbers; lists, arrays, nested classes and structs; dictionaries
//   keyed by string or an integer type (keys written as strings); numbers convert to the member's
//   type; null stays null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace LitJson
{
    /// <summary>
    /// Reads JSON values one after another from a string. A value is parsed into a plain tree:
    /// Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, ulong, double, bool or null.
    /// </summary>
    public class JsonReader
    {
        private string m_json;
        private int m_pos;

        public JsonReader(string json)
        {
            if (json == null)
                throw new ArgumentNullException("json");
            m_json = json;
        }

        // True when only white space is left.
        internal bool AtEnd
        {
            get { SkipSpace(); return m_pos >= m_json.Length; }
        }

        // Reads the next value; null at the end of the input.
        internal object ReadNext()
        {
            if (AtEnd)
                return null;
            return ReadValue();
        }

        private void SkipSpace()
        {
            while (m_pos < m_json.Length && char.IsWhiteSpace(m_json[m_pos]))
                m_pos++;
        }

        private Exception Error(string what)
        {
            return new FormatException("Invalid JSON at " + m_pos + ": " + what);
        }

        private char Next()
        {
            SkipSpace();
            if (m_pos >= m_json.Length)
                throw Error("unexpected end of input");
            return m_json[m_pos];
        }

        private void Expect(char c)
        {
            if (Next() != c)
                throw Error("expected '" + c + "'");
            m_pos++;
        }

        private object ReadValue()
        {
            char c = Next();
            if (c == '{')
            {
                m_pos++;
                Dictionary<string, object> obj = new Dictionary<string, object>();
                if (Next() == '}')
                {
                    m_pos++;
                    return obj;
                }
                while (true)
                {
                    if (Next() != '"')
                        throw Error("expected a key");
                    string key = ReadString();
                    Expect(':');
                    obj[key] = ReadValue();
                    c = Next();
                    m_pos++;
                    if (c == '}')
                        return obj;
                    if (c != ',')
                        throw Error("expected ',' or '}'");
                }
            }
            if (c == '[')
            {
                m_pos++;
                List<object> list = new List<object>();
                if (Next() == ']')
                {
                    m_pos++;
                    return list;
                }
                while (true)
                {
                    list.Add(ReadValue());
                    c = Next();
                    m_pos++;
                    if (c == ']')
                        return list;
                    if (c != ',')
                        throw Error("expected ',' or ']'");
                }
            }
            if (c == '"')
                return ReadString();
            if (c == '-' || (c >= '0' && c <= '9'))
                return ReadNumber();
            if (ReadWord("true"))
                return true;
            if (ReadWord("false"))
                return false;
            if (ReadWord("null"))
                return null;
            throw Error("unexpected '" + c + "'");
        }

        private bool ReadWord(string word)
        {
            if (string.CompareOrdinal(m_json, m_pos, word, 0, word.Length) != 0)
                return false;
            m_pos += word.Length;
            return true;
        }

        private object ReadNumber()
        {
            int start = m_pos;
            bool real = false;
            while (m_pos < m_json.Length && "+-0123456789.eE".IndexOf(m_json[m_pos]) >= 0)
            {
                if ("+.eE".IndexOf(m_json[m_pos]) >= 0)
                    real = true;
                m_pos++;
            }
            string text = m_json.Substring(start, m_pos - start);
            long l;
            ulong ul;
            double d;
            if (!real && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                return l;
            if (!real && ulong.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out ul))
                return ul;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            m_pos = start;
            throw Error("bad number '" + text + "'");
        }

        private string ReadString()
        {
            m_pos++; // opening quote
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (m_pos >= m_json.Length)
                    throw Error("unterminated string");
                char c = m_json[m_pos++];
                if (c == '"')
                    return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (m_pos >= m_json.Length)
                    throw Error("unterminated string");
                c = m_json[m_pos++];
                switch (c)
                {
                    case '"': case '\\': case '/': sb.Append(c); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (m_pos + 4 > m_json.Length || !int.TryParse(m_json.Substring(m_pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            throw Error("bad \\u escape");
                        sb.Append((char)code);
                        m_pos += 4;
                        break;
                    default:
                        throw Error("bad escape '\\" + c + "'");
                }
            }
        }
    }

    /// <summary>
    /// Collects the JSON text written by JsonMapper.ToJson; PrettyPrint adds line breaks and
    /// indentation.
    /// </summary>
    public class JsonWriter
    {
        private StringBuilder m_text = new StringBuilder();
        private int m_indent = 0;

        public bool PrettyPrint { get; set; }

        public override string ToString()
        {
            return m_text.ToString();
        }

        internal void Raw(string s)
        {
            m_text.Append(s);
        }

        // Starts a line inside an object or array (pretty print only).
        internal void NewLine(int indent_change)
        {
            m_indent += indent_change;
            if (PrettyPrint)
                m_text.Append('\n').Append(' ', m_indent * 4);
        }

        internal void String(string s)
        {
            m_text.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': m_text.Append("\\\""); break;
                    case '\\': m_text.Append("\\\\"); break;
                    case '\n': m_text.Append("\\n"); break;
                    case '\r': m_text.Append("\\r"); break;
                    case '\t': m_text.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            m_text.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            m_text.Append(c);
                        break;
                }
            }
            m_text.Append('"');
        }
    }

    /// <summary>
    /// A loosely parsed JSON value: look up object members by name, ToString gives the value.
    /// </summary>
    public class JsonData
    {
        private object m_value;

        internal JsonData(object value)
        {
            m_value = value;
        }

        // Null when the key is absent or its value is null.
        public JsonData this[string key]
        {
            // An absent key or a null value gives null here, where LitJson's JsonData throws
            // KeyNotFoundException for an absent key.
            get
            {
                object value;
                if (!((Dictionary<string, object>)m_value).TryGetValue(key, out value) || value == null)
                    return null;
                return new JsonData(value);
            }
        }

        public override string ToString()
        {
            // For an object or array this gives the .NET collection's type name, where LitJson's
            // JsonData gives "JsonData object" or "JsonData array".
            return Convert.ToString(m_value, CultureInfo.InvariantCulture);
        }
    }

    public static class JsonMapper
    {
        public static T ToObject<T>(string json)
        {
            JsonReader reader = new JsonReader(json);
            object value = ReadValue(typeof(T), reader, false, null);
            if (!reader.AtEnd)
                throw new FormatException("Invalid JSON: text after the value");
            return value == null ? default(T) : (T)value;
        }

        public static T ToObject<T>(TextReader reader)
        {
            return ToObject<T>(reader.ReadToEnd());
        }

        public static JsonData ToObject(string json)
        {
            JsonReader reader = new JsonReader(json);
            object value = reader.ReadNext();
            if (!reader.AtEnd)
                throw new FormatException("Invalid JSON: text after the value");
            return new JsonData(value);
        }

        /// <summary>
        /// Reads the next JSON value from the reader into instance (a new one of type when null)
        /// and returns it; members the JSON doesn't name keep their values. Callers pass false
        /// for the bool, which is not read.
        /// </summary>
        public static object ReadValue(Type type, JsonReader reader, bool unused, object instance)
        {
            return ConvertValue(type, reader.ReadNext(), instance);
        }

        public static string ToJson(object obj)
        {
            JsonWriter writer = new JsonWriter();
            ToJson(obj, writer);
            return writer.ToString();
        }

        public static void ToJson(object obj, JsonWriter writer)
        {
            if (obj == null)
            {
                writer.Raw("null");
                return;
            }
            Type type = obj.GetType();
            if (obj is string)
            {
                writer.String((string)obj);
            }
            else if (obj is bool)
            {
                writer.Raw((bool)obj ? "true" : "false");
            }
            else if (type.IsEnum)
            {
                writer.Raw(System.Convert.ToString(System.Convert.ChangeType(obj, Enum.GetUnderlyingType(type)), CultureInfo.InvariantCulture));
            }
            else if (obj is float)
            {
                writer.Raw(((float)obj).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (obj is double)
            {
                writer.Raw(((double)obj).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type.IsPrimitive)
            {
                writer.Raw(System.Convert.ToString(obj, CultureInfo.InvariantCulture));
            }
            else if (obj is IDictionary)
            {
                bool first = true;
                writer.Raw("{");
                foreach (DictionaryEntry entry in (IDictionary)obj)
                {
                    WriteKey(writer, System.Convert.ToString(entry.Key, CultureInfo.InvariantCulture), ref first);
                    ToJson(entry.Value, writer);
                }
                EndBlock(writer, first, "}");
            }
            else if (obj is IEnumerable)
            {
                bool first = true;
                writer.Raw("[");
                foreach (object item in (IEnumerable)obj)
                {
                    writer.Raw(first ? "" : ",");
                    writer.NewLine(first ? 1 : 0);
                    first = false;
                    ToJson(item, writer);
                }
                EndBlock(writer, first, "]");
            }
            else
            {
                bool first = true;
                writer.Raw("{");
                foreach (KeyValuePair<string, MemberInfo> member in Members(type))
                {
                    WriteKey(writer, member.Key, ref first);
                    FieldInfo field = member.Value as FieldInfo;
                    ToJson(field != null ? field.GetValue(obj) : ((PropertyInfo)member.Value).GetValue(obj, null), writer);
                }
                EndBlock(writer, first, "}");
            }
        }

        private static void WriteKey(JsonWriter writer, string key, ref bool first)
        {
            writer.Raw(first ? "" : ",");
            writer.NewLine(first ? 1 : 0);
            first = false;
            writer.String(key);
            writer.Raw(writer.PrettyPrint ? " : " : ":");
        }

        private static void EndBlock(JsonWriter writer, bool empty, string end)
        {
            if (!empty)
                writer.NewLine(-1);
            writer.Raw(end);
        }

        // Public instance fields and public read/write properties without parameters, by name
        // (the first one found wins where a derived class hides a member).
        private static Dictionary<string, MemberInfo> Members(Type type)
        {
            Dictionary<string, MemberInfo> members = new Dictionary<string, MemberInfo>();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!members.ContainsKey(field.Name))
                    members.Add(field.Name, field);
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetGetMethod() != null && property.GetSetMethod() != null
                    && property.GetIndexParameters().Length == 0 && !members.ContainsKey(property.Name))
                    members.Add(property.Name, property);
            }
            return members;
        }

        // Converts a parsed value to type, filling instance when it is given.
        private static object ConvertValue(Type type, object value, object instance)
        {
            if (value == null)
                return null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(object))
                return value;
            if (type.IsEnum)
                return Enum.ToObject(type, System.Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
            if (type.IsPrimitive || type == typeof(string))
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

            if (type.IsArray)
            {
                List<object> items = (List<object>)value;
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(ConvertValue(type.GetElementType(), items[i], null), i);
                return array;
            }
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                Type[] args = type.GetGenericArguments();
                IDictionary dict = (IDictionary)(instance ?? Activator.CreateInstance(type));
                foreach (KeyValuePair<string, object> entry in (Dictionary<string, object>)value)
                    dict[ConvertValue(args[0], entry.Key, null)] = ConvertValue(args[1], entry.Value, null);
                return dict;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)(instance ?? Activator.CreateInstance(type));
                foreach (object item in (List<object>)value)
                    list.Add(ConvertValue(element, item, null));
                return list;
            }

            object obj = instance ?? Activator.CreateInstance(type);
            Dictionary<string, MemberInfo> members = Members(type);
            foreach (KeyValuePair<string, object> entry in (Dictionary<string, object>)value)
            {
                MemberInfo member;
                if (!members.TryGetValue(entry.Key, out member))
                    continue;
                FieldInfo field = member as FieldInfo;
                if (field != null)
                    field.SetValue(obj, ConvertValue(field.FieldType, entry.Value, null));
                else
                    ((PropertyInfo)member).SetValue(obj, ConvertValue(((PropertyInfo)member).PropertyType, entry.Value, null), null);
            }
            return obj;
        }
    }
}
