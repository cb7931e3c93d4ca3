// Stand-in for Unity's data access: PlayerPrefs kept in a JSON file under
// Application.persistentDataPath, Resources.Load over the Resources folder copied next to the
// build (a TextAsset from a text file, a Sprite or Texture2D from a PNG, a ScriptableObject from
// <path>.json holding its serialized fields), and the PNG reading and writing both need.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityStandIn;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        /// <summary>Drops what is in memory, so the next read comes from the data folder's file.</summary>
        internal static void Unload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value ?? ""); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv" };
        private static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        private static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load<Object>(path); }

        public static T Load<T>(string path) where T : Object
        {
            if (cache.TryGetValue((path, typeof(T)), out Object cached) && cached != null)
                return (T)cached;
            Object asset = Read(path, typeof(T));
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                cache[(path, typeof(T))] = asset;
            }
            return asset as T;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var pair in new List<KeyValuePair<(string, Type), Object>>(cache))
                if (ReferenceEquals(pair.Value, assetToUnload))
                    cache.Remove(pair.Key);
        }

        internal static void ClearCache() { cache.Clear(); }

        private static Object Read(string path, Type type)
        {
            string basePath = Path.Combine(Folder, path);
            // Only a concrete ScriptableObject subtype reaches the .json file, so Load(path),
            // Load<Object> and Load<ScriptableObject> never return one here. Unity returns the
            // asset at that path for any requested type it derives from.
            if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
            {
                if (!File.Exists(basePath + ".json"))
                    return null;
                object asset = Activator.CreateInstance(type, true);
                Json.Fill(asset, type, JsonDocument.Parse(File.ReadAllText(basePath + ".json")).RootElement);
                return (Object)asset;
            }
            // Here any PNG loads both as a Sprite and as a Texture2D, and an untyped Load(path)
            // gets the Sprite. In Unity, whether a texture yields a Sprite depends on its import
            // settings, and an untyped load gives the Texture2D that is the file's main asset.
            if (File.Exists(basePath + ".png"))
            {
                byte[] png = File.ReadAllBytes(basePath + ".png");
                var texture = new Texture2D(2, 2);
                texture.LoadImage(png);
                if (type.IsAssignableFrom(typeof(Sprite)))
                    return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                if (type.IsAssignableFrom(typeof(Texture2D)))
                    return texture;
            }
            // Unity also imports .html, .htm, .yaml and .fnt files as TextAsset, and those are
            // never found here. A .bytes file is read as text, so binary content is decoded as
            // UTF-8 rather than kept as raw bytes.
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string extension in TextExtensions)
                    if (File.Exists(basePath + extension))
                        return new TextAsset(File.ReadAllText(basePath + extension));
            return null;
        }
    }
}

namespace UnityStandIn
{
    /// <summary>Fills an object's serialized fields from JSON, the way Unity restores an asset.</summary>
    internal static class Json
    {
        public static void Fill(object target, Type type, JsonElement json)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(UnityEngine.SerializeField)))
                        && json.TryGetProperty(f.Name, out JsonElement value))
                        f.SetValue(target, Read(value, f.FieldType));
        }

        private static object Read(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null)
                return null;
            if (type == typeof(string))
                return json.GetString();
            if (type.IsEnum)
                return json.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, json.GetInt32()) : Enum.Parse(type, json.GetString());
            if (type == typeof(bool))
                return json.GetBoolean();
            if (type.IsPrimitive)
                return Convert.ChangeType(json.GetDouble(), type);
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), json.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in json.EnumerateArray())
                    array.SetValue(Read(item, type.GetElementType()), i++);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in json.EnumerateArray())
                    list.Add(Read(item, type.GetGenericArguments()[0]));
                return list;
            }
            object instance = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            if (type.Assembly == typeof(UnityEngine.Object).Assembly && type.IsValueType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (json.TryGetProperty(f.Name, out JsonElement value))
                        f.SetValue(instance, Read(value, f.FieldType));
                }
            else
                Fill(instance, type, json);
            return instance;
        }
    }

    /// <summary>The size of a PNG, and a blank PNG of a given size.</summary>
    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static bool TryReadSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(Signature))
                return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        public static byte[] Blank(int width, int height)
        {
            var output = new MemoryStream();
            output.Write(Signature);
            var header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(output, "IHDR", header.ToArray());
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * 4];
                for (int y = 0; y < height; y++)
                    zlib.Write(row);
            }
            Chunk(output, "IDAT", pixels.ToArray());
            Chunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            byte[] typeAndData = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            s.Write(typeAndData);
            WriteInt(s, (int)Crc(typeAndData));
        }

        private static void WriteInt(Stream s, int value)
        {
            s.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }

        private static uint Crc(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return crc ^ 0xFFFFFFFF;
        }
    }
}
