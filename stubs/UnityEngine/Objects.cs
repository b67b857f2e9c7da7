// Stand-in for the engine (not rebuilt): objects, components and transforms, with Instantiate and Destroy.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }
        internal virtual bool Alive => true;

        // A destroyed object tests false, as in the engine.
        public static implicit operator bool(Object o) => o is not null && o.Alive;

        // Clones the object with its components' field values and its children, named "X(Clone)"; the clone is active.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            GameObject clone = original.CloneTree(parent, original.name + "(Clone)");
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // The clone is always activated here; in Unity a clone keeps the original's active
            // state, so an inactive original gives an inactive clone.
            clone.SetActive(true);
            Host.Log($"Instantiate {clone.name} {Host.F(position.x)} {Host.F(position.z)}");
            return clone;
        }

        public static void Destroy(GameObject obj, float t = 0f) => Host.destroys.Add((obj, Time.time + t));
        public static void DestroyImmediate(GameObject obj) => obj.Remove();
        public static void DontDestroyOnLoad(GameObject target) => target.kept = true;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed, kept;
        bool active = true;

        public string tag = "Untagged";
        public bool isStatic;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            all.Add(this);
        }

        internal override bool Alive => !destroyed;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Depth first over this object and its children, active ones only.
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
                if (found == null) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        public static GameObject Find(string name) => all.Find(g => g.name == name && g.activeInHierarchy);
        /// <summary>
        /// Any tag string works here, and an unmatched tag gives null; Unity throws for a tag not
        /// defined in the project.
        /// </summary>
        public static GameObject FindWithTag(string tag) => all.Find(g => g.tag == tag && g.activeInHierarchy);

        // Awake for the components of an active object that have not had it yet.
        void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToArray())
                if (!c.awoken)
                {
                    c.awoken = true;
                    Host.Send(c, "Awake");
                }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Wake();
        }

        internal GameObject CloneTree(Transform parent, string cloneName)
        {
            GameObject clone = new GameObject(cloneName) { tag = tag, isStatic = isStatic, active = false };
            clone.transform.parent = parent;
            clone.transform.localPosition = transform.localPosition;
            clone.transform.rotation = transform.rotation;
            foreach (Component c in components) clone.components.Add(c.CopyTo(clone));
            foreach (Transform child in transform.children) child.gameObject.CloneTree(clone.transform, child.name).active = child.gameObject.active;
            return clone;
        }

        internal void Remove()
        {
            if (destroyed) return;
            destroyed = true;
            all.Remove(this);
            transform.parent = null;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Remove();
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool Alive => gameObject.Alive;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal Component CopyTo(GameObject owner)
        {
            // A shallow copy: fields that point at the original's objects or components still
            // point at them, whereas Unity's Instantiate redirects references within the copied
            // hierarchy to the clone's own parts.
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.awoken = copy.started = false;
            return copy;
        }
    }

    public class MonoBehaviour : Component { }

    // The position is the parent's position plus a local offset, so children follow.
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Vector3 position
        {
            // Rotation and scale are not applied here: the local offset is only added, while Unity
            // turns and scales it by the parent's rotation and scale.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public class HideInInspectorAttribute : System.Attribute { }
}
