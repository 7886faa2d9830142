// Stand-in for Unity (the engine), written for this project from what the game's scripts call:
// objects, GameObjects, components and the transform hierarchy. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Base of what the engine owns. A destroyed object compares equal to null.</summary>
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        /// <summary>Clones a GameObject with its children and components (see Engine.Clone).</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Engine.Clone(go);
            throw new NotSupportedException("Unity stand-in: only a GameObject can be instantiated");
        }

        /// <summary>The components of type T on active objects of the scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            Engine.components.Where(c => !c.destroyed && (includeInactive ? !c.go.InPrefab : c.go.activeInHierarchy)).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, prefab;

        public GameObject() : this("New Game Object") { }

        /// <summary>A new active object, a root of the current scene; its transform is a RectTransform.</summary>
        public GameObject(string name)
        {
            this.name = name;
            components.Add(new RectTransform { go = this });
            Engine.Created(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;

        /// <summary>False for a prefab (it belongs to no scene) and under an inactive parent.</summary>
        public bool activeInHierarchy =>
            active && !destroyed && (transform.parentT != null ? transform.parentT.go.activeInHierarchy : !prefab);

        internal bool InPrefab => transform.parentT != null ? transform.parentT.go.InPrefab : prefab;

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            active = value;
            Engine.ActiveChanged(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default(T);
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>The components of type T on this object and its descendants that are active.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children) Collect(child.go, found);
        }

        /// <summary>The first active object of the scene with this tag, or null.</summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        /// <summary>Enabling or disabling a MonoBehaviour sends OnEnable or OnDisable while its object is active.</summary>
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour behaviour) Engine.Sync(behaviour);
            }
        }

        public bool isActiveAndEnabled => isEnabled && !destroyed && go != null && go.activeInHierarchy;
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 euler;

        public Transform parent => parentT;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>Each angle is kept within 0..360.</summary>
        public Vector3 eulerAngles
        {
            get => euler;
            set => euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
        }

        static float Wrap(float angle)
        {
            angle %= 360f;
            if (angle < 0) angle += 360f;
            return angle >= 360f ? 0f : angle;
        }

        /// <summary>Turns by angle degrees about axis; exact for a turn about one axis, as the game's.</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            float length = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            if (length > 0) eulerAngles = euler + axis * (angle / length);
        }

        /// <summary>UI has no world positions, so worldPositionStays changes nothing here.</summary>
        public void SetParent(Transform parent, bool worldPositionStays) => Engine.Reparent(this, parent);

        /// <summary>The descendant at a path of names ("a/b/c"), active or not; null when none.</summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found.children.FirstOrDefault(c => c.name == part);
                if (found == null) return null;
            }
            return found;
        }

        internal void CopyFrom(Transform other)
        {
            euler = other.euler;
            localScale = other.localScale;
            if (this is RectTransform rect && other is RectTransform from) rect.anchoredPosition = from.anchoredPosition;
        }
    }

    /// <summary>Every GameObject's transform: all of this game is UI.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
    }
}
