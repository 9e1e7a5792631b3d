// Stand-in for the engine's Instantiate copy (real work: deep clone of a hierarchy with references remapped into the clone).
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Copies what the engine would serialize: for the game's types their public and [SerializeField] fields of
    /// serializable types (others keep their initialiser values); for the stand-ins' own types every field but
    /// delegates. References to objects of the copied hierarchy point into the clone, in arrays and lists too.
    /// </summary>
    internal static class ObjectCloner
    {
        private static readonly Assembly s_engine = typeof(Object).Assembly;
        private static readonly HashSet<Type> s_coreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(object), typeof(ValueType)
        };
        private static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3 position, Quaternion rotation, bool placed = false)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                // An asset (ScriptableObject, Material, ...): a field copy of its own.
                var copy = (Object)EngineSerialization.NewInstance(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                (copy as ScriptableObject)?.SendCreated();
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var components = new List<(Component from, Component to)>();
            GameObject root = CloneHierarchy(source, false, map, components);
            foreach (var (from, to) in components)
            {
                CopyFields(from, to, map);
            }
            root.name = source.name + "(Clone)";
            Transform t = root.transform;
            if (parent == null || worldSpace)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            t.SetParent(parent, worldSpace);
            if (placed)
            {
                t.position = position;
                t.rotation = rotation;
            }
            root.SetActive(source.activeSelf);
            return (Object)map[original];
        }

        /// <summary>Builds the copy of the objects and components (inactive root, no messages yet).</summary>
        private static GameObject CloneHierarchy(GameObject source, bool active, Dictionary<object, object> map, List<(Component, Component)> components)
        {
            var go = new GameObject(source.name, source.transform.GetType(), active) { tag = source.tag, layer = source.layer };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.CopyLocalFrom(source.transform);
            foreach (Component from in source.m_components)
            {
                if (from is Transform || from.m_destroyed)
                {
                    continue;
                }
                Component to = go.CreateComponent(from.GetType());
                go.m_components.Add(to);
                map[from] = to;
                components.Add((from, to));
                if (to is Behaviour behaviour)
                {
                    behaviour.enabled = ((Behaviour)from).enabled;
                    PlayerLoopHost.Register(behaviour);
                }
            }
            foreach (Transform child in source.transform.m_children)
            {
                Transform copy = CloneHierarchy(child.gameObject, child.gameObject.activeSelf, map, components).transform;
                Transform.s_roots.Remove(copy);
                copy.m_parent = go.transform;
                go.transform.m_children.Add(copy);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo field in FieldsOf(from.GetType()))
            {
                field.SetValue(to, CloneValue(field.GetValue(from), map));
            }
        }

        private static List<FieldInfo> FieldsOf(Type type)
        {
            if (s_fields.TryGetValue(type, out List<FieldInfo> cached))
            {
                return cached;
            }
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && !s_coreTypes.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    bool serialized = EngineSerialization.IsSerializedField(f) && IsSerializable(f.FieldType);
                    if (t.Assembly == s_engine || serialized)
                    {
                        fields.Add(f);
                    }
                }
            }
            s_fields[type] = fields;
            return fields;
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.Assembly == s_engine)
            {
                return true;
            }
            // A nested collection such as int[][] or a List of arrays passes this check and is
            // copied. Unity does not serialize a collection whose elements are themselves arrays
            // or lists, so its Instantiate leaves such a field at its initialiser value.
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            return !type.IsAbstract && type.Assembly != typeof(object).Assembly && (type.Attributes & TypeAttributes.Serializable) != 0;
        }

        private static object CloneValue(object value, Dictionary<object, object> map)
        {
            // A null field whose type is a [Serializable] class stays null in the clone. Unity's
            // serializer instead gives such a serialized field a new default instance.
            if (value == null || value is Delegate)
            {
                return null;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out object mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (!type.IsValueType && map.TryGetValue(value, out object done))
            {
                return done;
            }
            switch (value)
            {
                case Array array when array.Rank == 1:
                    Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
                    map[value] = newArray;
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CloneValue(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list when type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(type);
                    map[value] = newList;
                    foreach (object item in list)
                    {
                        newList.Add(CloneValue(item, map));
                    }
                    return newList;
                case IDictionary dictionary:
                    var newDictionary = (IDictionary)Activator.CreateInstance(type);
                    map[value] = newDictionary;
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        newDictionary[CloneValue(entry.Key, map)] = CloneValue(entry.Value, map);
                    }
                    return newDictionary;
                case IEnumerable set when type.IsGenericType && type.GetGenericTypeDefinition() == typeof(HashSet<>):
                    return map[value] = Activator.CreateInstance(type, set);
                // The clone gets a new, empty event, so the original's persistent listeners are
                // not carried over. Unity's Instantiate copies persistent listeners along with the
                // event.
                case UnityEventBase _:
                    return Activator.CreateInstance(type, true);
            }
            if ((type.Attributes & TypeAttributes.Serializable) == 0 || type.Assembly == typeof(object).Assembly)
            {
                return value;
            }
            if (type.IsValueType)
            {
                // GetValue handed us a boxed copy: its fields can be remapped in place.
                if (type.Assembly != s_engine)
                {
                    CopyFields(value, value, map);
                }
                return value;
            }
            object copy = EngineSerialization.NewInstance(type);
            // Recording the copy before filling it keeps two fields that share one plain object
            // pointing at one shared copy, and lets reference cycles end. Unity serializes such
            // objects by value, so shared references turn into separate copies.
            map[value] = copy;
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
