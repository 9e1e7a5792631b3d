// Stand-in extra (no Unity counterpart): the engine's serialization rules shared by JsonUtility and Instantiate's copy.
#pragma warning disable SYSLIB0050 // NonSerialized is the marker Unity reads too
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class EngineSerialization
    {
        /// <summary>A field the engine writes, as far as the field goes (its type has rules of its own per serializer).</summary>
        internal static bool IsSerializedField(FieldInfo field) =>
            !field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), true));

        /// <summary>A new instance through the parameterless constructor when there is one (initialisers run), as the engine makes them.</summary>
        internal static object NewInstance(Type type) =>
            type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
    }
}
