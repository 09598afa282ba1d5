// Stand-in for Unity's Resources.Load: prefabs are JSON files, Resources/<path>.json next to the
// running program, built into an inactive copy that is not in the scene (it runs no messages) and
// kept per path. The format is this stand-in's own:
//   { "name": "...", "tag": "...", "active": true, "position": [x,y,z], "scale": [x,y,z],
//     "components": [ { "type": "ClassName", "field": value, ... } ],
//     "children": [ { ...the same... } or { "prefab": "other/path", "name": ..., "position": ... } ] }
// A value is a number, string, bool, [x,y,z] vector, [r,g,b,a] colour (0..255 for Color32), array,
// object of fields, { "res": "path" } for another resource (art such as clips and sprites becomes a
// blank placeholder named after the path) or { "ref": "Child/Grandchild" } for an object inside the
// same prefab ("" is its root), given as the GameObject, Transform or component the field needs.
// A button's On Click is { "calls": [ { "target": { "ref": ... }, "method": "Name", "argument": "..." } ] }.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static void ClearCache() => cache.Clear();

        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out var loaded)) return loaded;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            JsonElement data = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            var fills = new List<(Component, JsonElement)>();
            GameObject root = Build(data, Path.GetFileName(path), fills);
            cache[path] = root;
            foreach (var (component, values) in fills)
                foreach (var member in values.EnumerateObject())
                    if (member.Name != "type") SetMember(component, member.Name, member.Value, root);
            return root;
        }

        static GameObject Build(JsonElement data, string name, List<(Component, JsonElement)> fills)
        {
            GameObject go = data.TryGetProperty("prefab", out var prefab)
                ? (GameObject)Engine.Clone(Load(prefab.GetString()), false)
                : new GameObject(name, false);
            if (data.TryGetProperty("name", out var n)) go.name = n.GetString();
            if (data.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (data.TryGetProperty("active", out var active)) go.SetActive(active.GetBoolean());
            if (data.TryGetProperty("position", out var position)) go.transform.localPosition = (Vector3)Convert(position, typeof(Vector3), go);
            if (data.TryGetProperty("scale", out var scale)) go.transform.localScale = (Vector3)Convert(scale, typeof(Vector3), go);
            if (data.TryGetProperty("components", out var components))
                foreach (var c in components.EnumerateArray())
                {
                    Type type = FindType(c.GetProperty("type").GetString());
                    fills.Add((go.GetComponent(type) ?? go.AddComponent(type), c));
                }
            if (data.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray())
                    Build(child, "GameObject", fills).transform.parent = go.transform;
            return go;
        }

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var found)) return found;
            try { Assembly.Load("Assembly-CSharp"); } catch (IOException) { }
            found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
                ?? throw new InvalidDataException("No component type " + name);
            return types[name] = found;
        }

        static void SetMember(object target, string name, JsonElement value, GameObject root)
        {
            // Non-public fields and writable properties are filled too, unlike Unity's own
            // serialization, which sets only public or SerializeField fields and never properties.
            // DeclaredOnly, together with the loop over base types, reaches private members
            // declared in base classes.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, flags);
                if (field != null) { field.SetValue(target, Convert(value, field.FieldType, root)); return; }
                PropertyInfo property = t.GetProperty(name, flags);
                if (property != null && property.CanWrite) { property.SetValue(target, Convert(value, property.PropertyType, root)); return; }
            }
            // A name that no class in the chain declares throws here, where Unity quietly drops
            // serialized data for fields a script no longer has.
            throw new InvalidDataException(target.GetType().Name + " has no member " + name);
        }

        static object Convert(JsonElement value, Type type, GameObject root)
        {
            if (value.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return value.GetString();
            if (type == typeof(bool)) return value.GetBoolean();
            if (type.IsEnum) return Enum.Parse(type, value.ToString());
            if (type.IsPrimitive) return System.Convert.ChangeType(value.GetDouble(), type);
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color) || type == typeof(Color32))
            {
                float[] f = value.EnumerateArray().Select(e => (float)e.GetDouble()).ToArray();
                if (type == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (type == typeof(Vector3)) return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
                if (type == typeof(Color)) return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
                return new Color32((byte)f[0], (byte)f[1], (byte)f[2], (byte)(f.Length > 3 ? f[3] : 255));
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value.TryGetProperty("ref", out var path)) return As(Find(root, path.GetString()), type);
                string res = value.GetProperty("res").GetString();
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return As((GameObject)Load(res), type);
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = Path.GetFileName(res);
                return asset;
            }
            if (type.IsArray || type.IsGenericType)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = value.EnumerateArray().Select(e => Convert(e, element, root)).ToList();
                IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                    if (type.IsArray) list[i] = items[i]; else list.Add(items[i]);
                return list;
            }
            object fields = Activator.CreateInstance(type);
            foreach (var member in value.EnumerateObject()) SetMember(fields, member.Name, member.Value, root);
            return fields;
        }

        static GameObject Find(GameObject root, string path)
        {
            Transform t = root.transform;
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                t = t.children.First(c => c.name == part);
            return t.gameObject;
        }

        static object As(GameObject go, Type type) => go == null || type == typeof(GameObject) ? go : go.GetComponent(type);
    }
}
