// The host's asset loading: the data assets in Assets/Data made into ScriptableObjects, as Unity loads a build's assets.
//
// Each file Assets/Data/<Name>.json is one asset: { "type": "<full type name>", "fields": { ... } }
// - <Name> (the file name without .json) is the asset's name, and the name other files refer to it by.
// - "type": a ScriptableObject type, found by full name in the game's and the stubs' assemblies; or an art type
//   (UnityEngine.AudioClip, with "fields": { "length": seconds }) for art that has its own file (music).
// - "fields": the serialized field names (public, or [SerializeField], base classes included); for a
//   [field: SerializeField] auto-property write the property name. Fields left out keep their initial value.
//   OnValidate is editor-only, so it is not called: IDs (and Setting PPKeys) are written in the files.
// - values: numbers, strings, true/false, null; enums by member name; structs by their fields, e.g. Vector2
//   {"x": 1, "y": 2}, Color {"r": 1, "g": 1, "b": 1, "a": 1}; [Serializable] classes as objects of their
//   fields; lists and arrays as arrays; another asset as {"$ref": "<Name>"}.
// - missing art is a blank placeholder with a name, one per name in a load: {"$sprite": "name"},
//   {"$clip": "name", "length": seconds}, {"$tile": "name"}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using CALLENEX.Data;
using UnityEngine;
using UnityEngine.Tilemaps;
using Object = UnityEngine.Object;

namespace Host
{
    public static class AssetLoader
    {
        private const BindingFlags FIELD_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int CLIP_FREQUENCY = 1000;

        private static readonly Dictionary<string, Type> _placeholderTypes = new Dictionary<string, Type>
        {
            { "$sprite", typeof(Sprite) },
            { "$clip", typeof(AudioClip) },
            { "$tile", typeof(Tile) }
        };

        private static Dictionary<string, Object> _assets;

        /// <summary>
        /// Loads every asset afresh (new objects each call) and makes them the set that Get reads.
        /// </summary>
        public static Dictionary<string, Object> LoadAll()
        {
            var assets = new Dictionary<string, Object>();
            var files = new List<(string Name, JsonElement Root)>();
            var folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Data");

            foreach (var path in Directory.GetFiles(folder, "*.json").OrderBy(i => i, StringComparer.Ordinal))
            {
                var name = Path.GetFileNameWithoutExtension(path);
                using var document = JsonDocument.Parse(File.ReadAllText(path));
                files.Add((name, document.RootElement.Clone()));
            }

            // Every asset exists before any field is set, so references resolve in one pass.
            foreach (var (name, root) in files)
            {
                var type = FindType(root.GetProperty("type").GetString());
                if (_placeholderTypes.ContainsValue(type))
                {
                    Placeholder(assets, type, name, Fields(root));
                    continue;
                }

                var asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
                assets.Add(name, asset);
            }

            foreach (var (name, root) in files)
            {
                if (_placeholderTypes.ContainsValue(assets[name].GetType())) continue;
                try
                {
                    SetFields(assets[name], Fields(root), assets);
                }
                catch (Exception exception)
                {
                    throw new InvalidDataException($"Assets/Data/{name}.json: {exception.Message}", exception);
                }
            }

            _assets = assets;
            return assets;
        }

        /// <summary>
        /// The asset of that name from the last LoadAll (loading once if nothing is loaded yet).
        /// </summary>
        public static Object Get(string name)
        {
            if (_assets == null) LoadAll();
            if (!_assets.TryGetValue(name, out var asset))
            {
                throw new KeyNotFoundException($"No asset \"{name}\" in Assets/Data");
            }

            return asset;
        }

        public static T Get<T>(string name) where T : Object => (T)Get(name);

        private static JsonElement Fields(JsonElement root) =>
            root.TryGetProperty("fields", out var fields) ? fields : default;

        private static Type FindType(string fullName)
        {
            var assemblies = new[] { typeof(DataStorage).Assembly, typeof(ScriptableObject).Assembly }
                .Concat(AppDomain.CurrentDomain.GetAssemblies());
            return assemblies.Select(i => i.GetType(fullName)).FirstOrDefault(i => i != null)
                   ?? throw new InvalidDataException($"Unknown asset type \"{fullName}\"");
        }

        private static void SetFields(object target, JsonElement fields, Dictionary<string, Object> assets)
        {
            if (fields.ValueKind != JsonValueKind.Object) return;

            foreach (var property in fields.EnumerateObject())
            {
                var field = FindField(target.GetType(), property.Name);
                field.SetValue(target, Convert(property.Value, field.FieldType, assets));
            }
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name, FIELD_FLAGS) ?? t.GetField($"<{name}>k__BackingField", FIELD_FLAGS);
                if (field != null && (field.IsPublic && !field.IsNotSerialized || field.IsDefined(typeof(SerializeField))))
                {
                    return field;
                }
            }

            throw new InvalidDataException($"{type.Name} has no serialized field \"{name}\"");
        }

        private static object Convert(JsonElement value, Type type, Dictionary<string, Object> assets)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.Array:
                    var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var items = value.EnumerateArray().Select(i => Convert(i, elementType, assets)).ToList();
                    if (type.IsArray)
                    {
                        var array = Array.CreateInstance(elementType, items.Count);
                        for (var i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                        return array;
                    }

                    var list = (IList)Activator.CreateInstance(type);
                    items.ForEach(i => list.Add(i));
                    return list;
                case JsonValueKind.Object:
                    return ConvertObject(value, type, assets);
                case JsonValueKind.String when type.IsEnum:
                    return Enum.Parse(type, value.GetString());
                case JsonValueKind.String:
                    return value.GetString();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return value.GetBoolean();
                default:
                    return System.Convert.ChangeType(value.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private static object ConvertObject(JsonElement value, Type type, Dictionary<string, Object> assets)
        {
            if (value.TryGetProperty("$ref", out var reference))
            {
                return assets.TryGetValue(reference.GetString(), out var asset)
                    ? asset
                    : throw new InvalidDataException($"No asset \"{reference.GetString()}\" to refer to");
            }

            foreach (var (key, placeholderType) in _placeholderTypes)
            {
                if (value.TryGetProperty(key, out var name))
                {
                    return Placeholder(assets, placeholderType, name.GetString(), value);
                }
            }

            // Unity fills a serialized class without calling a constructor when it has no parameterless one.
            var hasDefaultConstructor = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            var target = hasDefaultConstructor ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            SetFields(target, value, assets);
            return target;
        }

        private static Object Placeholder(Dictionary<string, Object> assets, Type type, string name, JsonElement spec)
        {
            if (assets.TryGetValue(name, out var existing)) return existing;

            Object art;
            if (type == typeof(AudioClip))
            {
                var length = spec.ValueKind == JsonValueKind.Object && spec.TryGetProperty("length", out var seconds) ? seconds.GetDouble() : 0;
                art = AudioClip.Create(name, (int)Math.Round(length * CLIP_FREQUENCY), 1, CLIP_FREQUENCY, false);
            }
            else
            {
                art = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            }

            art.name = name;
            assets.Add(name, art);
            return art;
        }
    }
}
