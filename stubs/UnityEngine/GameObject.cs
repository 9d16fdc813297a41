// Stand-in for Unity's GameObject, Transform and RectTransform: a plain host written for this
// project, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Engine.SceneData sceneData;
        private bool _activeSelf = true;
        private Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneData = Engine.CreationScene;
            Engine.objects.Add(this);
            _transform = new Transform();
            Attach(_transform);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return _activeSelf; } }
        /// <summary>Active itself and all its parents; a prefab that is in no scene is never active.</summary>
        public bool activeInHierarchy { get { return sceneData != null && ActiveChain; } }
        internal bool ActiveChain { get { return _activeSelf && ((object)_transform.parent == null || _transform.parent.gameObject.ActiveChain); } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            List<GameObject> before = Engine.Hierarchy(this).Where(g => g.activeInHierarchy).ToList();
            _activeSelf = value;
            Engine.ActivationChanged(this, before);
        }

        internal void SetActiveQuietly(bool value) { _activeSelf = value; }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        internal void SwapTransform(Transform t)
        {
            Transform old = _transform;
            t.go = this;
            t.CopyFrom(old);
            components[components.IndexOf(old)] = t;
            _transform = t;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (type == typeof(RectTransform))
            {
                if (!(_transform is RectTransform)) SwapTransform(new RectTransform());
                return _transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Engine.InitSerialized(c, 0);
            Attach(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Engine.Hierarchy(this).Where(g => includeInactive || g.ActiveChain).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
        /// <summary>
        /// Every object up the parent chain is searched here whatever its active state; Unity's
        /// GetComponentInParent&lt;T&gt;() skips inactive objects unless includeInactive is passed
        /// as true.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>Finds an active object by name, or by a path of names such as "Canvas/Title".</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject g in Engine.objects.ToList())
            {
                if (g.destroyed || !g.activeInHierarchy || g.name != path[path.Length - 1]) continue;
                Transform t = g.transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == path[i];
                }
                if (match) return g;
            }
            return null;
        }

        /// <summary>Calls the named method on every script of this object.</summary>
        public void SendMessage(string methodName)
        {
            bool found = false;
            foreach (MonoBehaviour m in GetComponents<MonoBehaviour>())
                found |= Engine.Call(m, methodName);
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    /// <summary>
    /// Only Self is declared here, so Translate always moves along the object's own axes; Unity's
    /// Space also has World.
    /// </summary>
    public enum Space { Self }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        /// <summary>Takes another transform's local values and, when relink is set, its place in the
        /// hierarchy.</summary>
        internal virtual void CopyFrom(Transform t, bool relink = true)
        {
            _localPosition = t._localPosition;
            _localRotation = t._localRotation;
            _localScale = t._localScale;
            if (!relink) return;
            _parent = t._parent;
            if ((object)_parent != null) _parent.children[_parent.children.IndexOf(t)] = this;
            children.AddRange(t.children);
            foreach (Transform c in children) c._parent = this;
        }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return (object)_parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return (object)_parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return (object)_parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return (object)_parent == null ? local : _parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = (object)_parent == null ? p : _parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }
        private static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public Transform root { get { return (object)_parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal void AttachQuietly(Transform newParent)
        {
            if ((object)_parent != null) _parent.children.Remove(this);
            _parent = newParent;
            newParent.children.Add(this);
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            List<GameObject> before = Engine.Hierarchy(gameObject).Where(g => g.activeInHierarchy).ToList();
            if ((object)_parent != null) _parent.children.Remove(this);
            _parent = newParent;
            if ((object)_parent != null) _parent.children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                Vector3 ps = (object)_parent == null ? Vector3.one : _parent.lossyScale;
                _localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
            }
            Engine.ParentChanged(gameObject, before);
        }

        /// <summary>Finds a direct child by name, or a path of names through the children.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d);
        }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }
    }

    /// <summary>Anchors sit at the parent's centre, so the anchored position is the local x and y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// anchorMin and anchorMax are only stored here: changing them never shifts
        /// anchoredPosition or localPosition, whereas in Unity the anchored position is measured
        /// from the anchors' reference point.
        /// </summary>
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        internal override void CopyFrom(Transform t, bool relink = true)
        {
            base.CopyFrom(t, relink);
            if (t is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
                pivot = r.pivot;
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
            }
        }
    }
}
