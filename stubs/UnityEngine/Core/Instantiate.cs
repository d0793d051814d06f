// Stand-in for UnityEngine's Instantiate (engine, not rebuilt): clones a hierarchy and its serialized fields, re-pointing references inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        private static readonly HashSet<Type> _coreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject),
            typeof(GameObject), typeof(Transform), typeof(RectTransform)
        };

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var asset = (Object)CreateEmpty(original.GetType());
                asset.name = original.name + "(Clone)";
                map[original] = asset;
                CopyFields(original, asset, original.GetType(), map, 0);
                if (asset is ScriptableObject scriptable) Lifecycle.Awaken(scriptable);
                return asset;
            }

            var source = original as GameObject ?? ((Component)original).gameObject;
            var root = CloneObject(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component component && !(component is Transform)) CopyFields(component, pair.Value, component.GetType(), map, 0);
            }

            var rootTransform = root.transform;
            if (parent != null)
            {
                rootTransform._parent = parent;
                parent._children.Add(rootTransform);
            }
            else if (position == null)
            {
                rootTransform.position = source.transform.position;
                rootTransform.rotation = source.transform.rotation;
            }
            if (position != null)
            {
                rootTransform.position = position.Value;
                rootTransform.rotation = rotation.Value;
            }
            Lifecycle.RefreshHierarchy(root);
            return original is GameObject ? root : (Object)map[original];
        }

        // Fresh objects and components (field initializers run), no messages yet.
        private static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            if (source.transform is RectTransform sourceRect) RectTransform.Upgrade(go).CopyLayout(sourceRect);
            go.transform.CopyLocal(source.transform);
            go.layer = source.layer;
            go.SetActiveQuietly(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var component in source._components)
            {
                if (component is Transform || component._destroyed) continue;
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                go.Attach(copy);
                if (component is Behaviour behaviour) ((Behaviour)copy)._enabled = behaviour._enabled;
                map[component] = copy;
            }
            foreach (var child in source.transform._children)
            {
                if (child.gameObject._destroyed) continue;
                var childCopy = CloneObject(child.gameObject, map).transform;
                childCopy._parent = go.transform;
                go.transform._children.Add(childCopy);
            }
            return go;
        }

        // Serialized fields of the game's types (public or [SerializeField]); every field of a stand-in's own types,
        // whose engine state Unity would serialize. Readonly and [NonSerialized] fields are left as the fresh object has them.
        private static void CopyFields(object source, object target, Type type, Dictionary<object, object> map, int depth)
        {
            for (var current = type; current != null && current != typeof(object) && !_coreTypes.Contains(current); current = current.BaseType)
            {
                bool standIn = current.Assembly == typeof(Object).Assembly;
                foreach (var field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!standIn && !field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsCopyable(field.FieldType, depth)) continue;
                    field.SetValue(target, Copy(field.GetValue(source), field.FieldType, map, depth));
                }
            }
        }

        private static bool IsCopyable(Type type, int depth)
        {
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string)) return true;
            // Fields typed object are copied here. Unity's default serializer skips them unless
            // they are marked [SerializeReference].
            if (typeof(Object).IsAssignableFrom(type) || type == typeof(object)) return true;
            if (depth >= MaxDepth) return false;
            // Jagged arrays and arrays or lists of lists pass this check and are copied level by
            // level. Unity's serializer does not serialize such nested collections, so in Unity
            // the clone would keep its own initial value for them.
            if (type.IsArray) return type.GetArrayRank() == 1 && IsCopyable(type.GetElementType(), depth + 1);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsCopyable(type.GetGenericArguments()[0], depth + 1);
            return IsSerializableClass(type);
        }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
                && !(type.Namespace ?? string.Empty).StartsWith("System") && !typeof(Delegate).IsAssignableFrom(type);
        }

        private static object Copy(object value, Type type, Dictionary<object, object> map, int depth)
        {
            // A null field of a [Serializable] class type stays null in the clone. Unity's
            // serializer never leaves such a field null; it gives the clone a new default instance
            // instead.
            if (value == null || type.IsValueType || type == typeof(string)) return value;
            if (value is Object reference) return map.TryGetValue(reference, out var mapped) ? mapped : reference;
            if (value is Array array)
            {
                var element = type.GetElementType();
                var arrayCopy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(Copy(array.GetValue(i), element, map, depth + 1), i);
                return arrayCopy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.GetGenericArguments()[0];
                var listCopy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) listCopy.Add(Copy(item, element, map, depth + 1));
                return listCopy;
            }
            if (type == typeof(object) && !IsSerializableClass(value.GetType())) return null;
            // When the value's own class is serializable, that class is what gets copied, so a
            // subclass survives here. Unity's default serializer copies by the field's declared
            // type and drops the subclass data unless the field is marked [SerializeReference].
            var runtimeType = IsSerializableClass(value.GetType()) ? value.GetType() : type;
            var copy = CreateEmpty(runtimeType);
            CopyFields(value, copy, runtimeType, map, depth + 1);
            return copy;
        }

        private static object CreateEmpty(Type type)
        {
            var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
