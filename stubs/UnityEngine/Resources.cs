// Stand-in for Unity's Resources and JsonUtility. Assets are JSON files under Resources/ beside
// the program (copied from src/Resources): "m_Script" names the asset's class, the other keys are
// its serialized fields; an engine-object field given as a string is the Resources path of what it
// points at. A path with no file names a prefab: an object under the scene's root "Resources".
// JsonUtility hands on to Newtonsoft.Json with Unity's field rules. Written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Clear() => loaded.Clear();

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var asset)) return asset;
            string file = Path.Combine(Root, path + ".json");
            if (File.Exists(file)) asset = LoadFile(file, path);
            else asset = Engine.Find("Resources/" + path);
            if (asset != null) loaded[path] = asset;
            return asset;
        }

        /// <summary>Every asset of the type in the folder and its sub-folders (and a file of that
        /// name), in path order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var paths = new List<string>();
            if (File.Exists(Path.Combine(Root, path + ".json"))) paths.Add(path);
            string folder = Path.Combine(Root, path);
            if (Directory.Exists(folder))
                foreach (var file in Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    paths.Add(Path.GetRelativePath(Root, file).Replace('\\', '/')[..^5]);
            return paths.Select(Load).OfType<T>().ToArray();
        }

        static Object LoadFile(string file, string path)
        {
            string json = File.ReadAllText(file);
            string script = (string)JObject.Parse(json)["m_Script"];
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => t.Name == script && typeof(ScriptableObject).IsAssignableFrom(t));
            var asset = ScriptableObject.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            JsonUtility.FromJsonOverwrite(json, asset);
            var onEnable = Engine.FindMethod(type, "OnEnable");
            onEnable?.Invoke(asset, null);
            return asset;
        }
    }

    public static class JsonUtility
    {
        class UnityContract : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                Serialization.Fields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                if (typeof(Object).IsAssignableFrom(property.PropertyType)) property.Converter = new ObjectReference();
                return property;
            }
        }

        /// <summary>An engine object field: written as null, read from a Resources path.</summary>
        class ObjectReference : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteNull();
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                return token.Type == JTokenType.String ? Resources.Load<Object>((string)token) : null;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContract(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        /// <summary>Null or empty text gives null.</summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            var obj = JsonConvert.DeserializeObject<T>(json, settings);
            Serialization.Materialize(obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
            Serialization.Materialize(objectToOverwrite);
        }
    }
}
