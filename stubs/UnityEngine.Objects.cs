// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform, MonoBehaviour
// and Instantiate, with Unity's null semantics and lifecycle messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o == null); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>
        /// The delay t is not used, unlike Unity, which destroys the object after t seconds.
        /// Passing a Transform does nothing and logs nothing, while Unity reports an error because
        /// a Transform cannot be destroyed.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is GameObject go)
            {
                Host.DestroyLater(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Host.DestroyComponentLater(c);
            }
        }

        /// <summary>
        /// For a child object, this stub marks the child's root to be kept. Unity instead warns
        /// that DontDestroyOnLoad only works for root GameObjects or their components.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return Cloner.Clone(original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Cloner.Clone(original, null, false, true);
            Transform t = clone is Component c ? c.transform : (clone as GameObject).transform;
            t.position = position;
            t.rotation = rotation;
            Cloner.Activate(t.gameObject);
            return clone;
        }

    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal Transform transformRef;
        [NonSerialized] internal bool activeSelfFlag = true;
        [NonSerialized] internal bool keepOnLoad;
        [NonSerialized] internal bool isAsset;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            bool rect = types.Contains(typeof(RectTransform));
            transformRef = rect ? new RectTransform() : new Transform();
            transformRef.gameObjectRef = this;
            components.Add(transformRef);
            Host.AddRoot(this);
            foreach (Type t in types)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool bare)
        {
            this.name = name;
        }

        public Transform transform { get { return transformRef; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfFlag || destroyed)
                {
                    return false;
                }
                Transform p = transformRef.parentRef;
                return p == null ? !isAsset : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (!was && now)
            {
                Host.Activate(this);
            }
            else if (was && !now)
            {
                Host.Deactivate(this);
            }
        }

        /// <summary>
        /// Any string is compared as plain text here. Unity reports an error when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return transformRef.Descendants(true).Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .Select(t => t.gameObject.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transformRef is RectTransform))
                {
                    transformRef.ReplaceWith(new RectTransform());
                }
                return transformRef;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = this;
            components.Add(c);
            Host.Register(c);
            if (activeInHierarchy && !Host.building)
            {
                Host.Awaken(c);
            }
            return c;
        }

        // Only active objects are found; a path such as "Canvas/Home/Play" is followed through active children.
        public static GameObject Find(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject root in Host.Roots())
            {
                if (root.activeInHierarchy && root.name == parts[0])
                {
                    Transform t = root.transform;
                    for (int i = 1; i < parts.Length && t != null; i++)
                    {
                        t = t.children.FirstOrDefault(c => c.name == parts[i] && c.gameObject.activeInHierarchy);
                    }
                    if (t != null)
                    {
                        return t.gameObject;
                    }
                }
            }
            if (parts.Length == 1)
            {
                foreach (GameObject root in Host.Roots())
                {
                    Transform t = root.transform.Descendants(false).FirstOrDefault(d => d.name == path && d.gameObject.activeInHierarchy);
                    if (t != null)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        public override string name
        {
            get { return base.name; }
            set { base.name = value; }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectRef;

        public GameObject gameObject { get { return gameObjectRef; } }
        public Transform transform { get { return gameObjectRef.transform; } }

        public override string name
        {
            get { return gameObjectRef.name; }
            set { gameObjectRef.name = value; }
        }

        public string tag
        {
            get { return gameObjectRef.tag; }
            set { gameObjectRef.tag = value; }
        }

        public bool CompareTag(string t) { return gameObjectRef.tag == t; }
        public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObjectRef.GetComponentInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.awoken)
                {
                    Host.Invoke(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Host.CheckMainThread("StartCoroutine");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.Where(c => c.root == routine).ToList())
            {
                co.Stop();
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                co.Stop();
            }
        }

    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentRef;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentRef; }
            set { SetParent(value, true); }
        }

        public Transform root { get { return parentRef == null ? this : parentRef.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// The scales are multiplied axis by axis up the parent chain, and any rotations in between
        /// are ignored. Unity derives lossyScale from the world matrix, so the two can differ under
        /// a rotated parent with non-uniform scale.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return parentRef == null ? localScale : Vector3.Scale(parentRef.lossyScale, localScale); }
        }

        public Quaternion rotation
        {
            get { return parentRef == null ? localRotation : parentRef.rotation * localRotation; }
            set { localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        public Vector3 position
        {
            get { return parentRef == null ? localPosition : parentRef.TransformPoint(localPosition); }
            set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                localRotation = localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentRef)
            {
                return;
            }
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (parentRef != null)
            {
                parentRef.children.Remove(this);
            }
            else
            {
                Host.RemoveRoot(gameObject);
            }
            parentRef = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else
            {
                Host.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now)
            {
                Host.Activate(gameObject);
            }
            else if (was && !now)
            {
                Host.Deactivate(gameObject);
            }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal IEnumerable<Transform> Descendants(bool self)
        {
            if (self)
            {
                yield return this;
            }
            foreach (Transform c in children.ToList())
            {
                foreach (Transform d in c.Descendants(true))
                {
                    yield return d;
                }
            }
        }

        internal void ReplaceWith(Transform t)
        {
            t.gameObjectRef = gameObjectRef;
            t.localPosition = localPosition;
            t.localRotation = localRotation;
            t.localScale = localScale;
            t.parentRef = parentRef;
            t.children = children;
            foreach (Transform c in children)
            {
                c.parentRef = t;
            }
            if (parentRef != null)
            {
                parentRef.children[parentRef.children.IndexOf(this)] = t;
            }
            gameObjectRef.components[gameObjectRef.components.IndexOf(this)] = t;
            gameObjectRef.transformRef = t;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Anchors are not modelled in this stub, so anchoredPosition is simply the x and y of
        /// localPosition. In Unity it is the pivot's offset from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// The size is always sizeDelta in this stub, whereas in Unity it also depends on the
        /// anchor spread. For example, sizeDelta (100, 50) with pivot (0.5, 0.5) gives Rect(-50,
        /// -25, 100, 50).
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }

        /// <summary>
        /// Without anchors, this sets sizeDelta to size directly. Unity instead adjusts sizeDelta
        /// so that the size measured with the current anchors equals the given value.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                sizeDelta.x = size;
            }
            else
            {
                sizeDelta.y = size;
            }
        }
    }

    // Copies a GameObject hierarchy the way Instantiate does: public and [SerializeField] fields of each
    // component, with references inside the copied hierarchy pointing at the copy.
    static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent, bool worldPositionStays, bool deferActivation = false) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            Host.AddRoot(copy);
            Transform t = copy.transform;
            t.localPosition = source.transform.position;
            t.localRotation = source.transform.rotation;
            t.localScale = source.transform.localScale;
            if (parent != null)
            {
                bool building = Host.building;
                Host.building = true;
                t.SetParent(parent, worldPositionStays);
                Host.building = building;
                if (!worldPositionStays)
                {
                    t.localPosition = source.transform.localPosition;
                    t.localRotation = source.transform.localRotation;
                }
            }
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            if (!deferActivation)
            {
                Activate(copy);
            }
            return (T)map[original];
        }

        internal static void Activate(GameObject copy)
        {
            if (copy.activeInHierarchy && !Host.building)
            {
                Host.Activate(copy);
            }
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, true);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfFlag = source.activeSelfFlag;
            map[source] = go;
            foreach (Component c in source.components)
            {
                if (c.destroyed)
                {
                    continue;
                }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObjectRef = go;
                go.components.Add(n);
                map[c] = n;
                if (n is Transform tr)
                {
                    go.transformRef = tr;
                    Transform st = (Transform)c;
                    tr.localPosition = st.localPosition;
                    tr.localRotation = st.localRotation;
                    tr.localScale = st.localScale;
                }
                else
                {
                    Host.Register(n);
                }
                if (n is Behaviour b)
                {
                    b.enabledFlag = ((Behaviour)c).enabledFlag;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed)
                {
                    continue;
                }
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.parentRef = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            bool engine = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || f.DeclaringType == typeof(Object))
                    {
                        continue;
                    }
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    if (f.DeclaringType == typeof(Transform) || f.DeclaringType == typeof(Component))
                    {
                        continue;
                    }
                    object value = f.GetValue(from);
                    if (Serializable(f.FieldType, engine))
                    {
                        f.SetValue(to, CopyValue(value, map, engine));
                    }
                }
            }
        }

        static bool Serializable(Type t, bool engine)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), engine);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0], engine);
            }
            if (t.IsValueType)
            {
                return engine || t.Assembly == typeof(Object).Assembly || t.IsSerializable;
            }
            if (typeof(Delegate).IsAssignableFrom(t))
            {
                return engine;
            }
            if (t.IsInterface || typeof(ICollection).IsAssignableFrom(t))
            {
                return false;
            }
            return t.IsSerializable;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, bool engine)
        {
            // A null field of a [Serializable] class stays null in the copy. Unity's serializer
            // does not keep null for such plain classes, so a Unity clone gets a
            // default-constructed instance there.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map, engine), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, engine));
                }
                return copy;
            }
            if (value.GetType().IsValueType && value.GetType().Assembly != typeof(Object).Assembly && !value.GetType().IsSerializable)
            {
                return value;
            }
            object clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
            if (!value.GetType().IsValueType)
            {
                ConstructorInfo ctor = value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null)
                {
                    clone = ctor.Invoke(null);
                }
            }
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
