// Stand-in for the Unity engine (UnityEngine), not the engine: only the types and members that
// src/ and example/ call. This file holds the object model (objects, components, transforms,
// behaviours, Instantiate and Destroy) and Engine.Frame, the player loop that runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        /// <summary>Takes effect at the end of the frame, or t seconds later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) Engine.doomed.Add((obj, Time.time + t));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copy = (GameObject)Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Deep-copies a GameObject, its children and their components into a root object: fields
        /// that point into the copied hierarchy point at the copies, arrays and lists are copied,
        /// other references are shared.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            // Unlike Unity, where Instantiate also takes a component and returns the copy's
            // matching component, this stub casts to GameObject, so anything else throws
            // InvalidCastException.
            var source = (GameObject)original;
            var map = new Dictionary<object, object>();
            Copy(source, map);
            foreach (var clone in map.Values)
                for (var type = clone.GetType(); type != typeof(object); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(clone, Remap(field.GetValue(clone), map));
            var copy = (GameObject)map[source];
            copy.name += "(Clone)";
            copy.transform.parentT = null;
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            Engine.Enable(copy);
            return copy;
        }

        static void Copy(GameObject source, Dictionary<object, object> map)
        {
            var clone = (GameObject)source.MemberwiseClone();
            GameObject.all.Add(clone);
            map[source] = clone;
            foreach (var component in source.components)
            {
                var copy = (Component)component.MemberwiseClone();
                if (copy is MonoBehaviour behaviour) behaviour.startCalled = false;
                map[component] = copy;
            }
            foreach (var child in source.transform.children) Copy(child.gameObject, map);
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object obj) return map.TryGetValue(obj, out var copy) ? copy : obj;
            if (value is Array array)
            {
                array = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
                return array;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(list.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>Every live object, in the order they were made.</summary>
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; private set; }
        public bool activeInHierarchy => activeSelf && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Renderer renderer => GetComponent<Renderer>();

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            // Deactivating calls no OnDisable in this stub, unlike Unity, which calls OnDisable on
            // each enabled behaviour that leaves the active hierarchy.
            if (!was) Engine.Enable(this);
        }

        /// <summary>The script's class is loaded with it: its static fields are set before any call.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
            var component = new T { go = this };
            components.Add(component);
            // Unity calls Awake on a new behaviour before OnEnable; this stub never calls Awake,
            // here or in Instantiate.
            if (component is MonoBehaviour behaviour && activeInHierarchy) Engine.Call(behaviour, "OnEnable");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public Renderer renderer => go.renderer;
        public Rigidbody rigidbody => go.rigidbody;
        public Collider collider => GetComponent<Collider>();

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(string type) => go.components.Find(c => c.GetType().Name == type);
        public bool CompareTag(string tag) => go.tag == tag;

        public void SendMessage(string methodName, object value)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToArray()) Engine.Call(behaviour, methodName, value);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool startCalled;

        /// <summary>Runs to the first yield at once; does nothing on an inactive or destroyed object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // On an inactive object Unity logs an error and starts nothing; this stub starts
            // nothing silently and still returns a Coroutine.
            if (this && gameObject.activeInHierarchy) Engine.Step(this, routine);
            return new Coroutine();
        }
    }

    public class Coroutine { }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public enum Space { Self }

    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        internal Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, localPosition);
            set => localPosition = parentT == null ? value : Vector3.Unscale(Quaternion.Inverse(parentT.rotation) * (value - parentT.position), parentT.lossyScale);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        /// <summary>Setting it keeps the world position and rotation.</summary>
        public Transform parent
        {
            get => parentT;
            set
            {
                var p = position;
                var r = rotation;
                parentT?.children.Remove(this);
                parentT = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Transform FindChild(string name) => children.Find(c => c.gameObject.name == name);
        public Transform GetChild(int index) => children[index];

        /// <summary>Moves along the object's own axes (Space.Self, the only space src/ uses).</summary>
        public void Translate(float x, float y, float z, Space relativeTo) => position += rotation * new Vector3(x, y, z);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    }

    /// <summary>The player loop: the host calls Frame once a frame.</summary>
    internal static class Engine
    {
        internal static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame, float at, bool endOfFrame)> routines = new List<(MonoBehaviour, IEnumerator, int, float, bool)>();
        static int frame;
        static double clock;

        internal static void Frame()
        {
            // Unity measures deltaTime from the real clock; here it is always 1/targetFrameRate,
            // and Time.time advances by that same step each frame.
            Time.deltaTime = 1f / Application.targetFrameRate;
            // Only Start, Update and coroutines run in this loop; Unity's frame also runs
            // FixedUpdate and LateUpdate, which no behaviour gets here.
            foreach (var b in Live()) if (!b.startCalled && Alive(b)) { b.startCalled = true; Call(b, "Start"); }
            foreach (var b in Live()) if (b.startCalled && Alive(b)) Call(b, "Update");
            Resume(false);
            Resume(true);
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToList())
            {
                doomed.Remove(d);
                Kill(d.obj);
            }
            frame++;
            clock += 1.0 / Application.targetFrameRate;
            Time.time = (float)clock;
        }

        static MonoBehaviour[] Live() => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
        static bool Alive(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>Calls a behaviour's method by name, private or not; an error is logged as the engine would.</summary>
        internal static void Call(MonoBehaviour b, string name, params object[] args)
        {
            var method = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { method?.Invoke(b, method.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        internal static void Enable(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) if (b.enabled) Call(b, "OnEnable");
            foreach (var child in g.transform.children.ToArray()) Enable(child.gameObject);
        }

        /// <summary>Runs a coroutine to its next yield and books when it resumes.</summary>
        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            try { if (!routine.MoveNext()) return; }
            catch (Exception e) { Console.Error.WriteLine(e); return; }
            var y = routine.Current;
            routines.Add((owner, routine, frame, Time.time + (y is WaitForSeconds w ? w.seconds : 0f), y is WaitForEndOfFrame));
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var r in routines.Where(r => r.endOfFrame == endOfFrame && (endOfFrame || r.frame < frame && r.at <= Time.time)).ToList())
            {
                routines.Remove(r);
                if (r.owner && r.owner.gameObject.activeInHierarchy) Step(r.owner, r.routine);
            }
        }

        static void Kill(Object obj)
        {
            // Unity calls OnDisable and OnDestroy on destroyed behaviours; this stub only marks
            // them destroyed and unlinks them.
            obj.destroyed = true;
            if (obj is Component component) component.go.components.Remove(component);
            if (obj is GameObject g)
            {
                GameObject.all.Remove(g);
                g.transform.parentT?.children.Remove(g.transform);
                foreach (var child in g.transform.children.ToList()) Kill(child.gameObject);
                foreach (var c in g.components) c.destroyed = true;
            }
        }
    }
}
