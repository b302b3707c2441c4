// A stand-in for the Unity engine: Object, GameObject, Component and Transform. The transform tree
// keeps local position, rotation and scale and derives world space up the parent chain; Instantiate
// deep-copies a tree and re-points its references; Destroy takes effect at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a is null || a.destroyed ? null : a, b is null || b.destroyed ? null : b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Copy(original, parent, null, Quaternion.identity);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Copy(original, parent, position, rotation);

        /// <summary>Only GameObjects are destroyed here; the object and its children go at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // A component passed in is ignored here, while Unity removes just that component.
            if (obj is GameObject gameObject) Engine.dying.Add(gameObject);
        }

        internal virtual void OnCopied() { }

        static T Copy<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
        {
            GameObject root = original as GameObject ?? ((Component)(object)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            void Clone(GameObject g)
            {
                // MemberwiseClone copies only the top level of each object. Repoint gives
                // Unity-object fields and lists of them their copies, but other reference fields,
                // such as lists of plain values, stay shared with the original, while Unity copies
                // serialized lists.
                copies[g] = (Object)g.MemberwiseClone();
                foreach (Component c in g.components) copies[c] = (Object)c.MemberwiseClone();
                foreach (Transform child in g.transform.children) Clone(child.gameObject);
            }
            Clone(root);
            foreach (Object copy in copies.Values)
            {
                Repoint(copy, copies);
                copy.OnCopied();
                if (copy is GameObject g) Engine.objects.Add(g);
            }
            Transform t = ((GameObject)copies[root]).transform;
            t.name = root.name + "(Clone)";
            t.parentTransform = null;
            t.SetParent(parent, false);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation;
            }
            Engine.Wake(t.gameObject);
            return (T)copies[original];
        }

        /// <summary>Points every field, array and list entry that refers into the copied tree at its copy.</summary>
        static void Repoint(object copy, Dictionary<Object, Object> copies)
        {
            for (Type type = copy.GetType(); type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(copy);
                    if (value is Object o && copies.TryGetValue(o, out Object pointed))
                    {
                        field.SetValue(copy, pointed);
                    }
                    else if (value is IList && typeof(Object).IsAssignableFrom(value is Array array
                        ? array.GetType().GetElementType() : value.GetType().GetGenericArguments()[0]))
                    {
                        IList list = value is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(value.GetType(), value);
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i] is Object entry && copies.TryGetValue(entry, out Object pointedEntry)) list[i] = pointedEntry;
                        }
                        field.SetValue(copy, list);
                    }
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active) return;
            active = value;
            if (value)
            {
                Engine.Wake(this);
            }
            else
            {
                // Deactivating stops the coroutines below, as in Unity.
                foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(true)) behaviour.StopAllCoroutines();
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            void Collect(GameObject g)
            {
                if (!includeInactive && !g.activeInHierarchy) return;
                foreach (Component c in g.components)
                {
                    if (c is T t) found.Add(t);
                }
                foreach (Transform child in g.transform.children) Collect(child.gameObject);
            }
            Collect(this);
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Wake(this);
            return component;
        }

        /// <summary>Calls the method of that name, private or public, on every component here.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray()) Engine.Call(c, methodName, value);
        }

        /// <summary>Finds an active object by name.</summary>
        public static GameObject Find(string name) =>
            Engine.objects.Find(g => g.name == name && !g.destroyed && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default;
        }

        internal virtual void Tick() { }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;
        public int childCount => children.Count;

        /// <summary>Throws past the last child.</summary>
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 oldPosition = position;
            Quaternion oldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            // Only position and rotation are kept here, and local scale is left as it was, while
            // Unity also changes the local scale to keep the world scale.
            if (worldPositionStays)
            {
                position = oldPosition;
                rotation = oldRotation;
            }
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform is null ? inParent : parentTransform.TransformPoint(inParent);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentTransform != null) point = parentTransform.InverseTransformPoint(point);
            Vector3 local = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion turn = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * turn;
            else rotation = turn * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) =>
            Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRotation * turn;
            else rotation = turn * rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction, Vector3.up);
        }
    }
}
