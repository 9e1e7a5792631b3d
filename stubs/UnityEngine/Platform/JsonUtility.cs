// Stand-in for UnityEngine's JsonUtility (real: public and [SerializeField] fields of [Serializable] types, arrays, List<T>,
// enums as integers, nested objects; fields holding UnityEngine.Object references are skipped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

#pragma warning disable SYSLIB0050 // NonSerialized and Serializable are the markers Unity reads too

namespace UnityEngine
{
    public static class JsonUtility
    {
        #region Public API
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            if (!IsComposite(obj.GetType()) && !(obj is Object))
            {
                throw new ArgumentException("JsonUtility.ToJson needs an object of a serializable class or struct");
            }
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, options))
            {
                WriteObject(writer, obj);
            }
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}'; use FromJsonOverwrite");
            }
            if (string.IsNullOrWhiteSpace(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            object target = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (string.IsNullOrWhiteSpace(json))
            {
                return;
            }
            try
            {
                using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                ReadObject(doc.RootElement, objectToOverwrite);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
        #endregion

        #region Field rules
        // The serialized fields, base class first; engine base types (MonoBehaviour, ScriptableObject, ...) add none.
        private static IEnumerable<FieldInfo> Fields(Type _type)
        {
            var chain = new List<Type>();
            for (Type t = _type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (typeof(Object).IsAssignableFrom(t) && (t.Namespace ?? "").StartsWith("UnityEngine"))
                {
                    break;
                }
                chain.Insert(0, t);
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            return chain.SelectMany(t => t.GetFields(flags)).Where(f => EngineSerialization.IsSerializedField(f) && IsSupported(f.FieldType));
        }

        private static bool IsLeaf(Type _t) => _t.IsPrimitive || _t.IsEnum || _t == typeof(string);

        private static bool IsComposite(Type _t) =>
            !IsLeaf(_t) && !typeof(Object).IsAssignableFrom(_t) && _t.Assembly != typeof(object).Assembly
            && (_t.Attributes & TypeAttributes.Serializable) != 0 && !_t.IsArray;

        private static Type ElementType(Type _t) =>
            _t.IsArray && _t.GetArrayRank() == 1 ? _t.GetElementType()
            : _t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>) ? _t.GetGenericArguments()[0] : null;

        private static bool IsSupported(Type _t)
        {
            Type element = ElementType(_t);
            Type item = element ?? _t;
            return (IsLeaf(item) || IsComposite(item)) && (element == null || ElementType(element) == null);
        }

        private static object NewInstance(Type _t) => _t == typeof(string) ? "" : EngineSerialization.NewInstance(_t);
        #endregion

        #region Writing
        private static void WriteObject(Utf8JsonWriter _w, object _obj)
        {
            _w.WriteStartObject();
            foreach (FieldInfo f in Fields(_obj.GetType()))
            {
                _w.WritePropertyName(f.Name);
                WriteValue(_w, f.GetValue(_obj), f.FieldType);
            }
            _w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter _w, object _value, Type _type)
        {
            Type element = ElementType(_type);
            if (element != null)
            {
                _w.WriteStartArray();
                foreach (object item in (IEnumerable)_value ?? Array.Empty<object>())
                {
                    WriteValue(_w, item, element);
                }
                _w.WriteEndArray();
            }
            else if (_type == typeof(string))
            {
                _w.WriteStringValue((string)_value ?? "");
            }
            else if (_type == typeof(bool))
            {
                _w.WriteBooleanValue((bool)_value);
            }
            else if (_type == typeof(float) || _type == typeof(double))
            {
                double d = Convert.ToDouble(_value, CultureInfo.InvariantCulture);
                if (double.IsFinite(d))
                {
                    _w.WriteRawValue(((IFormattable)_value).ToString("R", CultureInfo.InvariantCulture));
                }
                else
                {
                    _w.WriteStringValue(((IFormattable)_value).ToString(null, CultureInfo.InvariantCulture));
                }
            }
            else if (_type == typeof(ulong))
            {
                _w.WriteNumberValue((ulong)_value);
            }
            else if (IsLeaf(_type))
            {
                _w.WriteNumberValue(Convert.ToInt64(_value, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteObject(_w, _value ?? NewInstance(_type));
            }
        }
        #endregion

        #region Reading
        private static void ReadObject(JsonElement _json, object _target)
        {
            foreach (FieldInfo f in Fields(_target.GetType()))
            {
                if (_json.TryGetProperty(f.Name, out JsonElement value))
                {
                    f.SetValue(_target, ReadValue(value, f.FieldType, f.GetValue(_target)));
                }
            }
        }

        private static object ReadValue(JsonElement _json, Type _type, object _existing)
        {
            Type element = ElementType(_type);
            if (element != null)
            {
                if (_json.ValueKind != JsonValueKind.Array)
                {
                    return _existing;
                }
                var items = _json.EnumerateArray().Select(e => ReadValue(e, element, null)).ToList();
                IList result = _type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(_type);
                for (int i = 0; i < items.Count; i++)
                {
                    if (_type.IsArray) result[i] = items[i];
                    else result.Add(items[i]);
                }
                return result;
            }
            if (_type == typeof(string))
            {
                return _json.ValueKind == JsonValueKind.String ? _json.GetString() : _json.ValueKind == JsonValueKind.Null ? "" : _json.GetRawText();
            }
            if (_type == typeof(bool))
            {
                return _json.ValueKind == JsonValueKind.True || (_json.ValueKind == JsonValueKind.Number && _json.GetDouble() != 0);
            }
            if (_type.IsEnum)
            {
                return _json.ValueKind == JsonValueKind.String ? Enum.Parse(_type, _json.GetString(), true) : Enum.ToObject(_type, _json.GetInt64());
            }
            if (IsLeaf(_type))
            {
                if (_json.ValueKind == JsonValueKind.String)
                {
                    return Convert.ChangeType(double.Parse(_json.GetString(), CultureInfo.InvariantCulture), _type, CultureInfo.InvariantCulture);
                }
                if (_json.ValueKind != JsonValueKind.Number)
                {
                    return _existing ?? NewInstance(_type);
                }
                return _json.TryGetInt64(out long l) && _type != typeof(float) && _type != typeof(double)
                    ? Convert.ChangeType(l, _type, CultureInfo.InvariantCulture)
                    : Convert.ChangeType(_json.GetDouble(), _type, CultureInfo.InvariantCulture);
            }
            if (_json.ValueKind != JsonValueKind.Object)
            {
                return _existing ?? NewInstance(_type);
            }
            object target = _existing ?? NewInstance(_type);
            ReadObject(_json, target);
            return target;
        }
        #endregion
    }
}
