// Stand-in for the engine's scene: the live objects, the calls it makes on their behaviours
// (Awake, Start, FixedUpdate, OnDestroy, found by reflection), copying and removing objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameStandIn
{
    public static class Scene
    {
        private static readonly List<GameObject> live = new List<GameObject>();
        private static readonly HashSet<Component> started = new HashSet<Component>();

        internal static void Add(GameObject gameObject)
        {
            gameObject.live = true;
            live.Add(gameObject);
        }

        /// <summary>The components of that type on live objects.</summary>
        public static T[] Find<T>() => live.Where(g => g).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal static void Awake(Component component) => Call(component, "Awake");

        /// <summary>One fixed step: Start for behaviours that have not started, then FixedUpdate for all.</summary>
        public static void Step()
        {
            MonoBehaviour[] behaviours = live.Where(g => g).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour && behaviour.enabled && started.Add(behaviour)) Call(behaviour, "Start");
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour && behaviour.enabled) Call(behaviour, "FixedUpdate");
        }

        /// <summary>Removes every live object.</summary>
        public static void Clear()
        {
            foreach (GameObject gameObject in live.ToArray()) Destroy(gameObject);
            live.Clear();
            started.Clear();
        }

        private static void Call(Component component, string method)
        {
            for (Type type = component.GetType(); type != typeof(Behaviour) && type != null; type = type.BaseType)
            {
                MethodInfo info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (info == null) continue;
                ((Action)Delegate.CreateDelegate(typeof(Action), component, info))();
                return;
            }
        }

        /// <summary>
        /// A Transform given here is silently left in place, whereas Unity refuses to destroy a
        /// Transform and logs an error.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject gameObject)
            {
                foreach (GameObject part in gameObject.Hierarchy().ToArray())
                {
                    if (part.live) foreach (Component component in part.components.ToArray()) Call(component, "OnDestroy");
                    part.destroyed = true;
                    foreach (Component component in part.components) component.destroyed = true;
                    live.Remove(part);
                }
                gameObject.transform.SetParent(null, false);
            }
            else if (obj is Component component && !(component is Transform))
            {
                if (component.gameObject.live) Call(component, "OnDestroy");
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
        }

        /// <summary>
        /// Deep-copies a GameObject with its children and components. References that point inside
        /// the copied hierarchy point to the copies.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool makeLive)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            if (parent) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (makeLive)
            {
                GameObject[] parts = copy.Hierarchy().ToArray();
                foreach (GameObject part in parts) Add(part);
                foreach (GameObject part in parts)
                    foreach (Component component in part.components.ToArray()) Awake(component);
            }
            return map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name, whereas Unity's Instantiate appends "(Clone)" to
            // the name of the root copy.
            var copy = new GameObject(source.name, false) { tag = source.tag };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                var made = (Component)Activator.CreateInstance(component.GetType());
                made.gameObject = copy;
                copy.components.Add(made);
                map[component] = made;
            }
            foreach (Transform child in source.transform.children)
                CopyHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        /// <summary>
        /// Every instance field is copied, including private and non-serialized ones, whereas
        /// Unity's Instantiate copies only serialized fields.
        /// </summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(to, Remap(field.GetValue(from), map));
        }

        /// <summary>
        /// Reference-type values that are not engine objects, arrays or generic lists are returned
        /// as they are, so the original and the copy share them. Unity instead gives the copy its
        /// own instances of serializable classes.
        /// </summary>
        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(Remap(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) listCopy.Add(Remap(item, map));
                    return listCopy;
            }
            Type valueType = value.GetType();
            if (!valueType.IsValueType || valueType.IsPrimitive || valueType.IsEnum) return value;
            foreach (FieldInfo field in valueType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                field.SetValue(value, Remap(field.GetValue(value), map));
            return value;
        }
    }
}
