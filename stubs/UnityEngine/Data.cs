// Stand-in for Unity's saved preferences (PlayerPrefs), JSON utility, Resources and the
// application/platform info (Application, Screen, SystemInfo, Handheld): written for this project
// from the way the game's scripts call them, not Unity's code.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>GAME_DATA_PATH when set, else LocalApplicationData/PuzzleGame; made on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PuzzleGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Only stored: frames always advance in steps of Engine.frameTime, whereas Unity uses this
        /// value to cap how often frames run.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only sets a flag for the host to check, and the program keeps running; Unity closes the
        /// player instead.
        /// </summary>
        public static void Quit() { Engine.quitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes that callers may set, whereas Unity's Screen.width and Screen.height are
        /// read-only and report the real window size.
        /// </summary>
        public static int width { get; set; } = 800;
        public static int height { get; set; } = 800;
        /// <summary>
        /// Only stored, whereas Unity passes it to the device to decide whether the screen may dim
        /// and sleep.
        /// </summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        private static string _id;
        /// <summary>A hash of the machine and user names: stable on one machine, 40 hex digits.</summary>
        public static string deviceUniqueIdentifier
        {
            get { return _id ??= Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))); }
        }
    }

    public enum FullScreenMovieControlMode { CancelOnInput }
    public enum FullScreenMovieScalingMode { AspectFill }

    public static class Handheld
    {
        /// <summary>There is no video device here: nothing plays.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            return false;
        }
    }

    /// <summary>
    /// An empty class: it has none of the members of Unity's WWW, so it can be named but cannot
    /// fetch anything.
    /// </summary>
    public class WWW { }

    /// <summary>Values are kept in memory, read from persistentDataPath/PlayerPrefs.json on first
    /// access and written back only by Save(). Each value keeps its type: asking for a key with a
    /// Get of another type gives the default.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null) _values = Read(FilePath);
                return _values;
            }
        }

        /// <summary>Drops the values in memory; the next access reads the file again.</summary>
        internal static void Reload() { _values = null; }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        // File shape: {"int":{key:n}, "float":{key:x}, "string":{key:"s"}}.
        public static void Save()
        {
            // Unity keeps these values in a platform store, such as the registry on Windows, and
            // also saves them when the application quits. Here they reach the disk only through
            // this method.
            var buffer = new ArrayBufferWriter<byte>();
            using (var w = new Utf8JsonWriter(buffer, JsonUtility.WriterOptions(true)))
            {
                w.WriteStartObject();
                foreach (string section in new[] { "int", "float", "string" })
                {
                    w.WriteStartObject(section);
                    foreach (var kv in Values)
                    {
                        if (kv.Value is int i && section == "int") w.WriteNumber(kv.Key, i);
                        else if (kv.Value is float f && section == "float") { w.WritePropertyName(kv.Key); JsonUtility.WriteReal(w, f, true); }
                        else if (kv.Value is string s && section == "string") w.WriteString(kv.Key, s);
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            string path = FilePath, temp = path + ".tmp";
            File.WriteAllBytes(temp, buffer.WrittenSpan.ToArray());
            File.Move(temp, path, true);
        }

        private static Dictionary<string, object> Read(string path)
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(path)) return values;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
                if (doc.RootElement.ValueKind != JsonValueKind.Object) return values;
                foreach (JsonProperty section in doc.RootElement.EnumerateObject())
                {
                    if (section.Value.ValueKind != JsonValueKind.Object) continue;
                    foreach (JsonProperty p in section.Value.EnumerateObject())
                    {
                        if (section.Name == "int" && p.Value.ValueKind == JsonValueKind.Number && p.Value.TryGetInt32(out int i)) values[p.Name] = i;
                        else if (section.Name == "float" && JsonUtility.ReadReal(p.Value, out double d)) values[p.Name] = (float)d;
                        else if (section.Name == "string" && p.Value.ValueKind == JsonValueKind.String) values[p.Name] = p.Value.GetString();
                    }
                }
            }
            catch (JsonException) { Debug.LogWarning("PlayerPrefs: ignoring unreadable " + path); }
            return values;
        }
    }

    /// <summary>Unity's JSON rules: only the fields Unity serializes, no properties or dictionaries;
    /// nested classes must be [Serializable]; object references are written as instance IDs and never
    /// read back. System.Text.Json only parses and writes the text.</summary>
    public static class JsonUtility
    {
        private enum Kind { None, Bool, Integer, Real, String, Enum, Struct, Ref, Array, List, Class }

        // Nested serializable classes deeper than this are left out, as a null one would recurse forever.
        private const int MaxDepth = 10;
        private static readonly object Skip = new object();
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            var buffer = new ArrayBufferWriter<byte>();
            using (var w = new Utf8JsonWriter(buffer, WriterOptions(prettyPrint))) WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(buffer.WrittenSpan);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        /// <summary>Empty text gives null (the default of a struct); a top level that is not a JSON
        /// object, or text that does not parse, throws ArgumentException.</summary>
        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            Kind k = KindOf(type);
            if (k != Kind.None && k != Kind.Struct && k != Kind.Class || type.IsAbstract || type.IsInterface)
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            object target = New(type);
            using (JsonDocument doc = Parse(json)) ReadFields(doc.RootElement, target, 0);
            return target;
        }

        // ---- shared with PlayerPrefs ------------------------------------------------------------

        internal static JsonWriterOptions WriterOptions(bool pretty)
        {
            return new JsonWriterOptions { Indented = pretty, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        }

        /// <summary>Shortest text that reads back the same value; NaN and the infinities, which JSON
        /// numbers cannot hold, are written as strings.</summary>
        internal static void WriteReal(Utf8JsonWriter w, double d, bool single)
        {
            if (!double.IsFinite(d)) w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
            else if (single) w.WriteNumberValue((float)d);
            else w.WriteNumberValue(d);
        }

        internal static bool ReadReal(JsonElement e, out double d)
        {
            d = 0;
            if (e.ValueKind == JsonValueKind.Number) return e.TryGetDouble(out d);
            return e.ValueKind == JsonValueKind.String && double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        // ---- types and fields -------------------------------------------------------------------

        private static Kind KindOf(Type t)
        {
            if (t == typeof(bool)) return Kind.Bool;
            if (t.IsEnum) return Kind.Enum;
            if (t == typeof(float) || t == typeof(double)) return Kind.Real;
            if (t.IsPrimitive) return t == typeof(char) || t == typeof(IntPtr) || t == typeof(UIntPtr) ? Kind.None : Kind.Integer;
            if (t == typeof(string)) return Kind.String;
            // Only these five engine structs are written and read. Other engine structs that
            // Unity's JsonUtility handles, such as Rect or Color32, get Kind.None and are left
            // out.
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Quaternion) || t == typeof(Color)) return Kind.Struct;
            if (typeof(Object).IsAssignableFrom(t)) return Kind.Ref;
            Type element = ElementType(t);
            if (element != null)
            {
                Kind e = KindOf(element);
                if (e == Kind.None || e == Kind.Array || e == Kind.List) return Kind.None; // no nested collections
                return t.IsArray ? Kind.Array : Kind.List;
            }
            // IsSerializableClass requires a class, so a user struct marked [Serializable] gets
            // Kind.None and its field is skipped. Unity serializes such structs.
            return Engine.IsSerializableClass(t) ? Kind.Class : Kind.None;
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        /// <summary>Whether a field of this type is written and read by an object at this depth.</summary>
        private static bool Supported(Type t, int depth)
        {
            Kind k = KindOf(t);
            if (k == Kind.None) return false;
            if (k == Kind.Array || k == Kind.List) k = KindOf(ElementType(t));
            return k != Kind.Class || depth < MaxDepth;
        }

        // Base class fields first. For scripts, the engine's own fields (such as enabled) are left out.
        private static FieldInfo[] Fields(Type type)
        {
            return fieldCache.GetOrAdd(type, t => Engine.SerializedFields(t)
                .Where(f => !(f.DeclaringType.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(f.DeclaringType)))
                .OrderBy(f => BaseCount(f.DeclaringType))
                .ToArray());
        }

        private static int BaseCount(Type t)
        {
            int n = 0;
            for (Type b = t.BaseType; b != null; b = b.BaseType) n++;
            return n;
        }

        private static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ---- writing ----------------------------------------------------------------------------

        private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!Supported(f.FieldType, depth)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj), depth);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            switch (KindOf(t))
            {
                case Kind.Bool: w.WriteBooleanValue((bool)v); break;
                case Kind.Integer:
                    if (v is ulong u) w.WriteNumberValue(u);
                    else w.WriteNumberValue(Convert.ToInt64(v));
                    break;
                case Kind.Real: WriteReal(w, Convert.ToDouble(v), v is float); break;
                case Kind.String: w.WriteStringValue((string)v ?? ""); break;
                case Kind.Enum:
                    if (Enum.GetUnderlyingType(t) == typeof(ulong)) w.WriteNumberValue(Convert.ToUInt64(v));
                    else w.WriteNumberValue(Convert.ToInt64(v));
                    break;
                case Kind.Struct: WriteObject(w, v, depth); break;
                case Kind.Ref:
                    w.WriteStartObject();
                    w.WriteNumber("instanceID", ReferenceEquals(v, null) ? 0 : ((Object)v).GetInstanceID());
                    w.WriteEndObject();
                    break;
                case Kind.Array:
                case Kind.List:
                    w.WriteStartArray();
                    if (v != null) foreach (object e in (IEnumerable)v) WriteValue(w, ElementType(t), e, depth);
                    w.WriteEndArray();
                    break;
                case Kind.Class: WriteObject(w, v ?? New(t), depth + 1); break; // null: an object of defaults
            }
        }

        // ---- reading ----------------------------------------------------------------------------

        private static JsonDocument Parse(string json)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
            {
                doc.Dispose();
                throw new ArgumentException("JSON must represent an object type.");
            }
            return doc;
        }

        // Fields missing from the JSON keep their value; keys that name no field are ignored.
        private static void ReadFields(JsonElement e, object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (!Supported(f.FieldType, depth) || !e.TryGetProperty(f.Name, out JsonElement v)) continue;
                object r = ReadValue(v, f.FieldType, f.GetValue(target), depth);
                if (r != Skip) f.SetValue(target, r);
            }
        }

        /// <summary>The value for a field of type t, or Skip when the JSON does not fit the type.</summary>
        private static object ReadValue(JsonElement e, Type t, object existing, int depth)
        {
            Kind k = KindOf(t);
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType || k == Kind.Ref ? Skip : null;
            switch (k)
            {
                case Kind.Bool:
                    return e.ValueKind == JsonValueKind.True ? true : e.ValueKind == JsonValueKind.False ? false : Skip;
                case Kind.Integer:
                    if (e.ValueKind != JsonValueKind.Number) return Skip;
                    if (t == typeof(ulong)) return e.TryGetUInt64(out ulong u) ? u : Skip;
                    if (!e.TryGetInt64(out long l)) return Skip;
                    try { return Convert.ChangeType(l, t, CultureInfo.InvariantCulture); }
                    catch (OverflowException) { return Skip; }
                case Kind.Real:
                    if (!ReadReal(e, out double d)) return Skip;
                    return t == typeof(float) ? (object)(float)d : d;
                case Kind.String:
                    return e.ValueKind == JsonValueKind.String ? e.GetString() : Skip;
                case Kind.Enum:
                    if (e.ValueKind == JsonValueKind.Number)
                    {
                        if (e.TryGetInt64(out long n)) return Enum.ToObject(t, n);
                        return e.TryGetUInt64(out ulong un) ? Enum.ToObject(t, un) : Skip;
                    }
                    return e.ValueKind == JsonValueKind.String && Enum.TryParse(t, e.GetString(), out object named) ? named : Skip;
                case Kind.Struct:
                    if (e.ValueKind != JsonValueKind.Object) return Skip;
                    object box = existing ?? Activator.CreateInstance(t);
                    ReadFields(e, box, depth); // sets the fields of the boxed copy
                    return box;
                case Kind.Array:
                case Kind.List:
                {
                    Type et = ElementType(t);
                    if (e.ValueKind != JsonValueKind.Array || KindOf(et) == Kind.Ref) return Skip;
                    var items = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        object r = ReadValue(item, et, null, depth);
                        items.Add(r == Skip ? (et.IsValueType ? Activator.CreateInstance(et) : null) : r);
                    }
                    if (t.IsArray)
                    {
                        Array a = Array.CreateInstance(et, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        return a;
                    }
                    IList list = (IList)Activator.CreateInstance(t);
                    foreach (object item in items) list.Add(item);
                    return list;
                }
                case Kind.Class:
                    if (e.ValueKind != JsonValueKind.Object) return Skip;
                    object target = existing ?? New(t);
                    ReadFields(e, target, depth + 1);
                    return target;
                default:
                    return Skip; // object references are never read back
            }
        }
    }

    /// <summary>Assets come from Engine.RegisterResource first, then from files under the program's
    /// Resources folder: text files give a TextAsset, audio files a blank AudioClip.</summary>
    public static class Resources
    {
        private static readonly string[] textExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv" };
        private static readonly string[] audioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
        private static readonly Dictionary<string, Object> fileCache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (path == null) return null;
            if (Engine.resources.TryGetValue(path, out Object registered)) return registered;
            return LoadFile(path);
        }

        /// <summary>The asset if it is of this type; for a prefab and a component type, that component.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            if (Object.IsNull(asset) || systemTypeInstance == null) return null;
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance)) return g.GetComponent(systemTypeInstance);
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        private static Object LoadFile(string path)
        {
            // Files are looked up at run time in a Resources folder next to the program, whereas
            // Unity packs the project's Resources folders into the build.
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('\\', '/').Trim('/'));
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (Path.GetFileNameWithoutExtension(file) != name) continue;
                if (fileCache.TryGetValue(file, out Object cached) && !Object.IsNull(cached)) return cached;
                string ext = Path.GetExtension(file).ToLowerInvariant();
                Object asset = null;
                if (textExtensions.Contains(ext)) asset = new TextAsset(File.ReadAllText(file)) { name = name };
                else if (audioExtensions.Contains(ext)) asset = AudioClip.Create(name, 0, 1, 44100, false);
                if (asset == null) continue;
                fileCache[file] = asset;
                return asset;
            }
            return null;
        }
    }
}
