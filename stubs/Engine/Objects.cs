// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject, Transform, RectTransform). Written from the game's calls and
// Unity's documented behaviour: destroyed objects compare equal to null, Destroy waits for the end
// of the frame, Instantiate deep-clones a hierarchy and remaps references inside it, and the
// messages (Awake, OnEnable, Start, ...) are sent by UnityStandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        private string objectName = "";

        public string name { get { return NameCore; } set { NameCore = value; } }
        internal virtual string NameCore { get { return objectName; } set { objectName = value ?? ""; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        /// <summary>
        /// Plain reference equality in this stub; Unity's Equals, like ==, treats a destroyed
        /// object as equal to null.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }
        /// <summary>
        /// The delay t is ignored here and the object is queued like Destroy(obj); Unity destroys
        /// it only after t seconds.
        /// </summary>
        public static void Destroy(Object obj, float t) { Engine.QueueDestroy(obj); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
                return;
            if (go.transform.parent != null)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else
                go.persistent = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent); }

        /// <summary>Copy for assets (materials, meshes, scriptable objects); GameObjects clone through Cloner.</summary>
        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform transformComponent;
        [NonSerialized] internal bool activeSelfField = true;
        [NonSerialized] internal bool persistent;
        [NonSerialized] internal bool isAsset;

        /// <summary>
        /// No range check in this stub; Unity logs an error when a layer outside 0 to 31 is set.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t));
            transformComponent = rect ? new RectTransform() : new Transform();
            transformComponent.owner = this;
            this.components.Add(transformComponent);
            Engine.roots.Add(this);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t))
                    AddComponent(t);
        }

        public Transform transform { get { return transformComponent; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformComponent; t != null; t = t.parentTransform)
                    if (!t.owner.activeSelfField)
                        return false;
                return true;
            }
        }

        /// <summary>True for prefabs and their children: assets that get no messages and are not in the scene.</summary>
        internal bool IsAsset { get { return transformComponent.root.owner.isAsset; } }

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
                return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            Engine.OnActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            // Only the first type of each RequireComponent is added here; Unity also adds its
            // second and third types.
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.m_Type0) == null)
                    AddComponent(required.m_Type0);
            var component = (Component)Activator.CreateInstance(type, true);
            component.owner = this;
            components.Add(component);
            Engine.OnComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found && !c.destroyed)
                    return found;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>() { return transformComponent.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transformComponent.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>The first active object in the loaded scenes with exactly this name.</summary>
        public static GameObject Find(string name)
        {
            // A name containing '/' is compared whole here, while Unity's GameObject.Find walks it
            // as a path.
            foreach (GameObject root in Engine.roots.ToArray())
            {
                if (root.destroyed || root.isAsset || !root.activeSelfField)
                    continue;
                GameObject found = FindActive(root, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static GameObject FindActive(GameObject go, string name)
        {
            if (go.name == name)
                return go;
            foreach (Transform child in go.transformComponent.children)
            {
                if (!child.owner.activeSelfField || child.owner.destroyed)
                    continue;
                GameObject found = FindActive(child.owner, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        internal override string NameCore
        {
            get { return owner != null ? owner.name : base.NameCore; }
            set { if (owner != null) owner.name = value; else base.NameCore = value; }
        }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner?.transformComponent; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in owner.components)
                if (c is T found && !c.destroyed)
                    list.Add(found);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, list, includeInactive);
            return list.ToArray();
        }

        private static void Collect<T>(Transform t, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !t.owner.activeInHierarchy)
                return;
            list.AddRange(t.GetComponents<T>());
            foreach (Transform child in t.children)
                Collect(child, list, includeInactive);
        }
    }

    public class Behaviour : Component
    {
        private bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value)
                    return;
                enabledField = value;
                Engine.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && owner != null && owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnableSent;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = Messages.Find(GetType(), methodName);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.owner == this && c.routine == routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(c => c == routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(c => c.owner == this); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPositionField;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }
        public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPositionField : parentTransform.TransformPoint(localPositionField); }
            set { localPositionField = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotationField : parentTransform.rotation * localRotationField; }
            set { localRotationField = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScaleField : Vector3.Scale(parentTransform.lossyScale, localScaleField); }
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                    t = t.parentTransform;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform)
                return;
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            bool was = owner.activeInHierarchy;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            else
                Engine.roots.Remove(owner);
            parentTransform = p;
            if (p != null)
                p.children.Add(this);
            else
                Engine.roots.Add(owner);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = p == null ? Vector3.one : p.lossyScale;
                localScaleField = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            Engine.OnActiveChanged(owner, was);
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.children.Find(c => c.name == part && !c.destroyed);
                if (current == null)
                    return null;
            }
            return current;
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void SetSiblingIndex(int index)
        {
            // A root keeps its place in this stub; Unity also reorders root objects in the scene.
            if (parentTransform == null)
                return;
            List<Transform> siblings = parentTransform.children;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPositionField + localRotationField * Vector3.Scale(localScaleField, p);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotationField) * (inParent - localPositionField);
            return new Vector3(Divide(v.x, localScaleField.x), Divide(v.y, localScaleField.y), Divide(v.z, localScaleField.z));
        }

        /// <summary>Moves in the transform's own axes (Space.Self).</summary>
        public void Translate(Vector3 translation) { position += rotation * translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        private static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }
    }

    /// <summary>
    /// Adds nothing to Transform here, unlike Unity's RectTransform, which carries anchors, pivot
    /// and size.
    /// </summary>
    public class RectTransform : Transform
    {
    }
}
