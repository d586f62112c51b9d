// Stands in for the Unity engine: objects, components, the hierarchy and the player loop,
// only as far as src/ and the example (the host) use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as the engine's objects do.
        static bool Gone(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => this == (other as Object);
        public override int GetHashCode() => base.GetHashCode();

        // Clones the whole hierarchy; the clone's references point at its own objects, its events start empty.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(map);
            foreach (Component c in map.Values.OfType<Component>()) c.Relink(map);
            copy.transform.SetParent(parent, false);
            if (copy.activeInHierarchy) copy.transform.Propagate(true);
            return copy;
        }

        /// <summary>
        /// Unlike Unity, which destroys at the end of the frame and also accepts components, this
        /// destroys at once, casts to GameObject so a component argument throws, and never sends
        /// OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var go = (GameObject)obj;
            if (go.activeInHierarchy) go.transform.Propagate(false);
            go.transform.SetParent(null);
            go.Kill();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) transform.Propagate(value);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Adding a RectTransform replaces the Transform.
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            if (c is Transform && components.Count > 0) components[0] = c;
            else components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Wake();
            return c;
        }

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            var go = (GameObject)MemberwiseClone();
            map[this] = go;
            all.Add(go);
            go.components = components.Select(c => map[c] = c.Clone()).Cast<Component>().ToList();
            go.transform.children = transform.children.Select(child => child.gameObject.Copy(map).transform).ToList();
            return go;
        }

        internal void Kill()
        {
            destroyed = true;
            all.Remove(this);
            foreach (Component c in components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) MonoBehaviour.live.Remove(mb);
            }
            foreach (Transform child in transform.children) child.gameObject.Kill();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        internal Component Clone()
        {
            var c = (Component)MemberwiseClone();
            if (c is MonoBehaviour mb) mb.awake = mb.started = false;
            return c;
        }

        internal void Relink(Dictionary<Object, Object> map)
        {
            for (Type t = GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(this);
                    if (value is Object o && map.TryGetValue(o, out Object own)) f.SetValue(this, own);
                    else if (value is UnityEventBase) f.SetValue(this, Activator.CreateInstance(value.GetType()));
                }
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        /// <summary>
        /// No rotation exists in this stub, so position is the parent's position plus the local
        /// position scaled by the parent's lossyScale; Unity also applies the parent's rotation.
        /// </summary>
        public Vector3 position => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);

        /// <summary>
        /// worldPositionStays is ignored, so the local position and scale are kept either way,
        /// whereas Unity, when it is true, changes them so the world position stays the same.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
        }

        /// <summary>
        /// A root object has a null parent here, so this and SetSiblingIndex throw
        /// NullReferenceException, where Unity works on the order of the scene's roots.
        /// </summary>
        public int GetSiblingIndex() => parent.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(Math.Clamp(index, 0, parent.children.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // Sends Awake/OnEnable or OnDisable down the part of the hierarchy whose activity changed.
        internal void Propagate(bool on)
        {
            foreach (MonoBehaviour mb in gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (on) mb.Wake();
                else mb.Send("OnDisable");
            foreach (Transform child in children.ToArray())
                if (child.gameObject.activeSelf) child.Propagate(on);
        }
    }

    // The pivot is the top centre: rect runs from 0 down to -height.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y, sizeDelta.x, sizeDelta.y);

        /// <summary>
        /// Here this is just the local position; in Unity it is measured from the anchor reference
        /// point.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal bool awake, started;

        internal void Wake()
        {
            if (!awake)
            {
                awake = true;
                live.Add(this);
                Send("Awake");
            }
            if (!destroyed) Send("OnEnable");
        }

        internal void Send(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);

        public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add((this, methodName, Time.time + time));
    }

    // The host's side of the player loop: the example and the tests call it.
    public static class PlayerLoop
    {
        internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        public static bool quitRequested;

        static bool Running(MonoBehaviour mb) => mb != null && mb.gameObject.activeInHierarchy;

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            MonoBehaviour[] now = MonoBehaviour.live.ToArray();
            foreach (MonoBehaviour mb in now)
                if (Running(mb) && !mb.started)
                {
                    mb.started = true;
                    mb.Send("Start");
                }
            foreach (MonoBehaviour mb in now)
                if (Running(mb)) mb.Send("Update");
            foreach (var call in invokes.Where(c => c.due <= Time.time).ToArray())
            {
                invokes.Remove(call);
                if (call.target != null) call.target.Send(call.method);
            }
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.activeInHierarchy && go.GetComponent<VerticalLayoutGroup>() != null) Layout((RectTransform)go.transform);
            Input.keys.Clear();
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in MonoBehaviour.live.ToArray())
                if (Running(mb)) mb.Send("OnApplicationPause", paused);
        }

        // The scene's layout group and content size fitter: stacks the children top-down and takes their height.
        static void Layout(RectTransform content)
        {
            // Unlike Unity's layout group, there is no padding, spacing or child alignment: each
            // counted child is put at x 0, directly under the one before it.
            float y = 0;
            foreach (Transform child in content.children)
            {
                LayoutElement element = child.GetComponent<LayoutElement>();
                if (!child.gameObject.activeSelf || element != null && element.ignoreLayout) continue;
                child.localPosition = new Vector3(0, -y, child.localPosition.z);
                y += element != null && element.preferredHeight >= 0 ? element.preferredHeight : ((RectTransform)child).rect.height;
            }
            content.sizeDelta = new Vector2(content.sizeDelta.x, y);
        }
    }
}
