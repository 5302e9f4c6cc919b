// Stand-in for Unity.Entities (legacy hybrid ECS): component systems fed from the live GameObjects, run once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Unity.Entities
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class InjectAttribute : Attribute
    {
    }

    /// <summary>The components of one type, one per matching entity, in entity order.</summary>
    public struct ComponentArray<T> where T : Component
    {
        private readonly T[] items;

        internal ComponentArray(T[] items)
        {
            this.items = items;
        }

        public int Length
        {
            get { return items.Length; }
        }

        public T this[int index]
        {
            get { return items[index]; }
        }
    }

    /// <summary>What GetEntities returns: one filled filter struct per matching entity.</summary>
    public struct ComponentGroupArray<T> : IEnumerable<T> where T : struct
    {
        private readonly T[] items;

        internal ComponentGroupArray(T[] items)
        {
            this.items = items;
        }

        public int Length
        {
            get { return items.Length; }
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class ComponentSystem
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        protected abstract void OnUpdate();

        /// <summary>One filter struct per live entity holding every component type the struct's fields name.</summary>
        protected ComponentGroupArray<T> GetEntities<T>() where T : struct
        {
            FieldInfo[] fields = typeof(T).GetFields(InstanceFields);
            List<Type> types = new List<Type>();
            foreach (FieldInfo field in fields)
            {
                if (typeof(Component).IsAssignableFrom(field.FieldType))
                {
                    types.Add(field.FieldType);
                }
            }
            List<GameObject> matches = EntityRunner.Matching(types);
            T[] items = new T[matches.Count];
            for (int i = 0; i < items.Length; i++)
            {
                object boxed = new T();
                foreach (FieldInfo field in fields)
                {
                    if (typeof(Component).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(boxed, matches[i].GetComponent(field.FieldType));
                    }
                }
                items[i] = (T)boxed;
            }
            return new ComponentGroupArray<T>(items);
        }

        /// <summary>Fills every [Inject] group; true when at least one of them has entities (or there are none).</summary>
        private bool Inject()
        {
            bool any = false;
            bool run = false;
            for (Type type = GetType(); type != typeof(ComponentSystem); type = type.BaseType)
            {
                foreach (FieldInfo group in type.GetFields(InstanceFields | BindingFlags.DeclaredOnly))
                {
                    if (group.GetCustomAttribute<InjectAttribute>() == null)
                    {
                        continue;
                    }
                    any = true;
                    FieldInfo[] fields = group.FieldType.GetFields(InstanceFields);
                    List<Type> types = new List<Type>();
                    foreach (FieldInfo field in fields)
                    {
                        // Only ComponentArray fields decide which entities match, and only they
                        // and Length get filled. Unity's injection also fills fields such as
                        // ComponentDataArray and EntityArray, but here those stay at their default
                        // values.
                        if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(ComponentArray<>))
                        {
                            types.Add(field.FieldType.GetGenericArguments()[0]);
                        }
                    }
                    List<GameObject> matches = EntityRunner.Matching(types);
                    object boxed = Activator.CreateInstance(group.FieldType);
                    foreach (FieldInfo field in fields)
                    {
                        if (field.Name == "Length" && field.FieldType == typeof(int))
                        {
                            field.SetValue(boxed, matches.Count);
                        }
                        else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(ComponentArray<>))
                        {
                            Type element = field.FieldType.GetGenericArguments()[0];
                            Array components = Array.CreateInstance(element, matches.Count);
                            for (int i = 0; i < matches.Count; i++)
                            {
                                components.SetValue(matches[i].GetComponent(element), i);
                            }
                            field.SetValue(boxed, Activator.CreateInstance(field.FieldType, InstanceFields, null, new object[] { components }, null));
                        }
                    }
                    group.SetValue(this, boxed);
                    run |= matches.Count > 0;
                }
            }
            return run || !any;
        }

        internal void Update()
        {
            if (Inject())
            {
                OnUpdate();
            }
        }
    }

    /// <summary>Finds the systems and the entities: every live, active GameObject is an entity.</summary>
    internal static class EntityRunner
    {
        private static readonly List<ComponentSystem> systems = new List<ComponentSystem>();
        private static readonly HashSet<Assembly> seen = new HashSet<Assembly>();
        private static bool scanned;

#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Initialize()
        {
            Engine.systemsUpdate = UpdateSystems;
            AppDomain.CurrentDomain.AssemblyLoad += (sender, args) => scanned = false;
        }

        /// <summary>Creates each non-abstract ComponentSystem subclass of the loaded assemblies once; they run
        /// in full-name order (so the game's DetectionSystem runs before its MagnetSystem).</summary>
        private static void Scan()
        {
            scanned = true;
            Assembly own = typeof(ComponentSystem).Assembly;
            string ownName = own.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Only this assembly and those built against it can hold systems.
                bool related = assembly == own || Array.Exists(assembly.GetReferencedAssemblies(), name => name.Name == ownName);
                if (!seen.Add(assembly) || !related)
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && !type.IsAbstract && !type.ContainsGenericParameters && typeof(ComponentSystem).IsAssignableFrom(type))
                    {
                        systems.Add((ComponentSystem)Activator.CreateInstance(type, true));
                    }
                }
            }
            systems.Sort((a, b) => string.CompareOrdinal(a.GetType().FullName, b.GetType().FullName));
        }

        private static void UpdateSystems()
        {
            if (!scanned)
            {
                Scan();
            }
            foreach (ComponentSystem system in systems)
            {
                // As in Unity, one system's exception is logged and the others still run.
                try
                {
                    system.Update();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>The active scene GameObjects (creation order) that hold a component of every given type.</summary>
        internal static List<GameObject> Matching(List<Type> types)
        {
            List<GameObject> matches = new List<GameObject>();
            foreach (GameObject gameObject in Engine.objects)
            {
                // Here every live GameObject counts as an entity. Unity's hybrid ECS sees a
                // GameObject only when it carries a GameObjectEntity component.
                if (!gameObject.IsLiveForQuery())
                {
                    continue;
                }
                bool all = true;
                foreach (Type type in types)
                {
                    if (gameObject.GetComponent(type) == null)
                    {
                        all = false;
                        break;
                    }
                }
                if (all)
                {
                    matches.Add(gameObject);
                }
            }
            return matches;
        }
    }
}
