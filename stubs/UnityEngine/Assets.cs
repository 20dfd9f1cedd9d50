// Stand-in for the Unity engine: Resources, PlayerPrefs, JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv" };

        public static Object Load(string path)
        {
            if (path == null) return null;
            if (EngineHost.prefabs.TryGetValue(path, out var prefab) && prefab) return prefab;
            return LoadText(path);
        }
        public static Object Load(string path, Type type)
        {
            if (type == typeof(AudioClip)) return LoadWav(path);
            var o = Load(path);
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(EngineHost.ResourcesPath, path ?? "");
            if (!Directory.Exists(dir)) return new Object[0];
            var files = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal);
            if (type == typeof(AudioClip))
                return files.Where(f => f.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)).Select(ReadWav).Where(c => c != null).ToArray<Object>();
            if (type == typeof(TextAsset))
                return files.Where(f => textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                    .Select(f => new TextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f))).ToArray<Object>();
            return new Object[0];
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        static TextAsset LoadText(string path)
        {
            foreach (var ext in textExtensions)
            {
                string f = Path.Combine(EngineHost.ResourcesPath, path + ext);
                if (File.Exists(f)) return new TextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f));
            }
            return null;
        }

        static AudioClip LoadWav(string path)
        {
            string f = Path.Combine(EngineHost.ResourcesPath, path + ".wav");
            return File.Exists(f) ? ReadWav(f) : null;
        }

        // RIFF/WAVE: 16-bit or 8-bit PCM to float samples; other formats give silence.
        static AudioClip ReadWav(string file)
        {
            try
            {
                byte[] b = File.ReadAllBytes(file);
                int channels = 1, rate = 44100, bits = 16, pos = 12;
                byte[] data = null; int dataStart = 0, dataLen = 0;
                while (pos + 8 <= b.Length)
                {
                    string id = System.Text.Encoding.ASCII.GetString(b, pos, 4);
                    int len = BitConverter.ToInt32(b, pos + 4);
                    int body = pos + 8;
                    if (id == "fmt ")
                    {
                        channels = BitConverter.ToInt16(b, body + 2);
                        rate = BitConverter.ToInt32(b, body + 4);
                        bits = BitConverter.ToInt16(b, body + 14);
                    }
                    else if (id == "data")
                    {
                        data = b; dataStart = body; dataLen = Math.Min(len, b.Length - body);
                        break;
                    }
                    pos = body + len + (len & 1);
                }
                channels = Math.Max(1, channels);
                int bytesPer = Math.Max(1, bits / 8);
                int frames = data == null ? 0 : dataLen / (bytesPer * channels);
                var clip = new AudioClip(Path.GetFileNameWithoutExtension(file), frames, channels, rate);
                var samples = new float[frames * channels];
                for (int i = 0; i < samples.Length && data != null; i++)
                {
                    int at = dataStart + i * bytesPer;
                    samples[i] = bits == 16 ? BitConverter.ToInt16(data, at) / 32768f : bits == 8 ? (data[at] - 128) / 128f : 0f;
                }
                clip.SetData(samples, 0);
                return clip;
            }
            catch (Exception e)
            {
                EngineHost.Log("Error: cannot read " + file + ": " + e.Message);
                return null;
            }
        }
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store;
        static Store S { get { if (store == null) Reload(); return store; } }
        static string FilePath => Path.Combine(EngineHost.DataPath, "playerprefs.json");

        internal static void Reload()
        {
            store = new Store();
            try
            {
                if (File.Exists(FilePath)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store();
            }
            catch (Exception e) { EngineHost.Log("Error: cannot read " + FilePath + ": " + e.Message); }
        }

        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value ?? ""; Save(); }
        public static void DeleteKey(string key) { Remove(key); Save(); }
        static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }

        public static void Save()
        {
            try
            {
                Directory.CreateDirectory(EngineHost.DataPath);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
            }
            catch (Exception e) { EngineHost.Log("Error: cannot write " + FilePath + ": " + e.Message); }
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = MakeOptions(false), pretty = MakeOptions(true);

        static JsonSerializerOptions MakeOptions(bool indent)
        {
            var o = new JsonSerializerOptions
            {
                IncludeFields = true,
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                WriteIndented = indent,
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals,
                TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
            };
            o.Converters.Add(new ByteArrayConverter());
            o.Converters.Add(new StringConverter());
            return o;
        }

        // Fields only (public, or private with [SerializeField]); no properties, no [NonSerialized].
        static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                var member = info.Properties[i].AttributeProvider as MemberInfo;
                if (!(member is FieldInfo f) || f.IsDefined(typeof(NonSerializedAttribute))) info.Properties.RemoveAt(i);
            }
            for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(SerializeField)) || info.Properties.Any(p => p.Name == f.Name)) continue;
                    var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    var field = f;
                    p.Get = obj => field.GetValue(obj);
                    p.Set = (obj, v) => field.SetValue(obj, v);
                    info.Properties.Add(p);
                }
            // The engine never writes null lists or arrays: they go out as [].
            foreach (var p in info.Properties)
            {
                var get = p.Get; var ft = p.PropertyType;
                if (get == null) continue;
                if (ft.IsArray && ft.GetArrayRank() == 1) p.Get = o => get(o) ?? Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) p.Get = o => get(o) ?? Activator.CreateInstance(ft);
            }
            if (info.CreateObject == null && !info.Type.IsAbstract && !info.Type.IsValueType && info.Type.GetConstructor(Type.EmptyTypes) == null)
            {
                var type = info.Type;
                try { info.CreateObject = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); } catch { }
            }
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null || obj is string || obj.GetType().IsPrimitive || obj.GetType().IsEnum) return "{}";
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            try
            {
                var result = JsonSerializer.Deserialize(json, type, options) ?? Activator.CreateInstance(type, true);
                FillNulls(result, 0);
                return result;
            }
            catch (Exception e) when (e is JsonException || e is NotSupportedException || e is InvalidOperationException || e is FormatException)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // As the engine does: missing nested serializable objects, lists and arrays come back empty, strings "".
        static void FillNulls(object obj, int depth)
        {
            if (obj == null || depth > 10 || obj is string || obj.GetType().IsPrimitive) return;
            if (obj is IList list) { foreach (var x in list) FillNulls(x, depth + 1); return; }
            if (obj is IEnumerable || obj.GetType().IsValueType && !obj.GetType().IsDefined(typeof(SerializableAttribute))) return;
            foreach (var f in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                var ft = f.FieldType;
                var v = f.GetValue(obj);
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute)) && !typeof(Object).IsAssignableFrom(ft)
                             && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && depth < 7)
                        v = Activator.CreateInstance(ft);
                    if (v != null) f.SetValue(obj, v);
                }
                FillNulls(v, depth + 1);
            }
        }

        // byte[] as a JSON array of numbers (read also base64).
        class ByteArrayConverter : JsonConverter<byte[]>
        {
            public override byte[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions o)
            {
                if (reader.TokenType == JsonTokenType.Null) return null;
                if (reader.TokenType == JsonTokenType.String) return reader.GetBytesFromBase64();
                var list = new List<byte>();
                if (reader.TokenType != JsonTokenType.StartArray) throw new JsonException("byte[] expected");
                while (reader.Read() && reader.TokenType != JsonTokenType.EndArray) list.Add((byte)reader.GetInt32());
                return list.ToArray();
            }
            public override void Write(Utf8JsonWriter writer, byte[] value, JsonSerializerOptions o)
            {
                writer.WriteStartArray();
                foreach (var b in value) writer.WriteNumberValue(b);
                writer.WriteEndArray();
            }
        }

        // Null strings are written as ""; numbers and booleans read into strings as their text.
        class StringConverter : JsonConverter<string>
        {
            public override bool HandleNull => true;
            public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions o)
            {
                switch (reader.TokenType)
                {
                    case JsonTokenType.Null: return null;
                    case JsonTokenType.String: return reader.GetString();
                    case JsonTokenType.Number: return System.Text.Encoding.UTF8.GetString(reader.ValueSpan);
                    case JsonTokenType.True: return "true";
                    case JsonTokenType.False: return "false";
                    default: throw new JsonException("string expected");
                }
            }
            public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions o) => writer.WriteStringValue(value ?? "");
        }
    }
}
