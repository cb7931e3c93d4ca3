// Stand-in for Unity's Object.Instantiate: deep-clones a GameObject hierarchy with its components,
// copies the fields Unity would serialize (public or [SerializeField], of serializable types; all
// of the stand-in's own component state), and remaps references to objects inside the original
// hierarchy onto their copies. Assets (materials, meshes, scriptable objects) are copied whole.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityStandIn
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;
        private static readonly Assembly StandIn = typeof(UnityEngine.Object).Assembly;

        public static UnityEngine.Object Instantiate(UnityEngine.Object original, Transform parent)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<UnityEngine.Object, UnityEngine.Object>(ReferenceEqualityComparer.Instance);
                GameObject root = Shell(source, map);
                foreach (KeyValuePair<UnityEngine.Object, UnityEngine.Object> pair in map)
                    if (pair.Key is Component)
                        CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
                root.name = source.name + "(Clone)";
                if (parent != null)
                    root.transform.SetParent(parent, false);
                else
                {
                    root.transform.localPosition = source.transform.position;
                    root.transform.localRotation = source.transform.rotation;
                }
                Engine.OnInstantiated(root);
                return map[original];
            }
            UnityEngine.Object copy = original.CloneAsset();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject Shell(GameObject source, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            var clone = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.activeSelfField = source.activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = clone;
                clone.components.Add(copy);
                Engine.Register(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = Shell(child.gameObject, map);
                Engine.roots.Remove(childClone);
                childClone.transform.parentTransform = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        private static void CopyFields(object source, object target, Type type, Dictionary<UnityEngine.Object, UnityEngine.Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsCopied(f))
                        f.SetValue(target, CloneValue(f.GetValue(source), map, depth));
        }

        private static bool IsCopied(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral)
                return false;
            if (f.DeclaringType.Assembly == StandIn)
                return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType);
        }

        /// <summary>The types Unity serializes: primitives, enums, strings, engine objects and structs,
        /// [Serializable] classes of the game, and one-dimensional arrays and lists of those.</summary>
        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            if (t.IsGenericType)
                return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            if (t.Assembly == StandIn)
                return t.IsValueType;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && t.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        private static object CloneValue(object value, Dictionary<UnityEngine.Object, UnityEngine.Object> map, int depth)
        {
            if (value == null)
                return null;
            if (value is UnityEngine.Object o)
                return map.TryGetValue(o, out UnityEngine.Object mapped) ? mapped : o;
            Type t = value.GetType();
            // A struct is returned whole, so a reference it holds to an object inside the cloned
            // hierarchy still points at the original, and a list inside it is shared with the
            // original. Unity copies a serialized struct field by field and remaps such references
            // to the copies.
            if (t.IsValueType || value is string || value is Delegate)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry entry in dictionary)
                    copy[entry.Key] = CloneValue(entry.Value, map, depth);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    copy.Add(CloneValue(item, map, depth));
                return copy;
            }
            if (depth >= MaxDepth || !IsSerializable(t))
                return t.Assembly == StandIn ? value : null;
            object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, instance, t, map, depth + 1);
            return instance;
        }
    }
}
