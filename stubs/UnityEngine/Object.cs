// Stand-in for the Unity engine: objects, game objects, components and their messages, as the
// engine runs them. It is not Unity; StandIn.StepFrame plays the engine's frame loop.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        private string m_strName = "";
        internal bool m_bDestroying;
        internal bool m_bDestroyed;

        // Unity's null rules: a destroyed object compares equal to null and reads as false.
        public static bool operator ==(Object _a, Object _b)
        {
            bool bANull = ReferenceEquals(_a, null) || _a.m_bDestroyed;
            bool bBNull = ReferenceEquals(_b, null) || _b.m_bDestroyed;
            return (bANull || bBNull) ? (bANull && bBNull) : ReferenceEquals(_a, _b);
        }

        public static bool operator !=(Object _a, Object _b)
        {
            return !(_a == _b);
        }

        public static implicit operator bool(Object _object)
        {
            return _object != null;
        }

        public override bool Equals(object _other)
        {
            return base.Equals(_other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T _original, Transform _parent) where T : Object
        {
            Transform tOriginal = GameObjectOf(_original).transform;
            return Instantiate(_original, tOriginal.position, tOriginal.rotation, _parent);
        }

        /// <summary>
        /// Clones the whole game object with its components and children; references to objects
        /// inside the original point at their copies. Awake and OnEnable run once all is copied.
        /// </summary>
        public static T Instantiate<T>(T _original, Vector3 _v3Position, Quaternion _qRotation, Transform _parent) where T : Object
        {
            Dictionary<Object, Object> dictClones = new Dictionary<Object, Object>();
            GameObject goClone = GameObject.CloneHierarchy(GameObjectOf(_original), dictClones);
            foreach (KeyValuePair<Object, Object> pair in dictClones)
            {
                if (pair.Key is GameObject goOriginal)
                {
                    ((GameObject)pair.Value).m_bActiveSelf = goOriginal.activeSelf;
                }
                else if (!(pair.Key is Transform))
                {
                    StandIn.CopySerializedFields(pair.Key, pair.Value, dictClones);
                }
            }
            goClone.name += "(Clone)";
            goClone.transform.position = _v3Position;
            goClone.transform.rotation = _qRotation;
            goClone.transform.SetParent(_parent);
            return (T)dictClones[_original];
        }

        private static GameObject GameObjectOf(Object _object)
        {
            return _object as GameObject ?? ((Component)_object).gameObject;
        }

        /// <summary>
        /// Destroys at once: OnDisable and OnDestroy run, then the object reads as null.
        /// </summary>
        public static void Destroy(Object _object)
        {
            if (_object == null)
            {
                return;
            }
            // Unity's Destroy waits until after the current Update loop. Here all of it happens
            // before returning, so the caller already reads the object as null.
            _object.m_bDestroying = true;
            if (_object is GameObject go)
            {
                foreach (Transform tChild in go.transform.m_liChildren.ToArray())
                {
                    Destroy(tChild.gameObject);
                }
                go.Refresh();
                foreach (Component component in go.m_liComponents)
                {
                    component.SendDestroy();
                    component.m_bDestroyed = true;
                }
                go.transform.SetParent(null);
                GameObject.s_liSceneObjects.Remove(go);
            }
            else if (_object is Component component)
            {
                component.Refresh();
                component.SendDestroy();
                component.gameObject.m_liComponents.Remove(component);
            }
            _object.m_bDestroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_liSceneObjects = new List<GameObject>();
        internal readonly List<Component> m_liComponents = new List<Component>();
        internal bool m_bActiveSelf = true;
        private readonly bool m_bInScene;

        public GameObject(string _strName) : this(_strName, true)
        {
        }

        internal GameObject(string _strName, bool _bInScene)
        {
            name = _strName;
            m_bInScene = _bInScene;
            transform = AddComponent<Transform>();
            if (_bInScene)
            {
                s_liSceneObjects.Add(this);
            }
        }

        public Transform transform { get; }

        public bool activeSelf
        {
            get { return m_bActiveSelf; }
        }

        /// <summary>
        /// A prefab asset is never active in the hierarchy, so it gets no messages.
        /// </summary>
        public bool activeInHierarchy
        {
            get
            {
                Transform tParent = transform.parent;
                return m_bActiveSelf && !m_bDestroying && (tParent == null ? m_bInScene : tParent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool _bActive)
        {
            m_bActiveSelf = _bActive;
            Refresh();
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)System.Activator.CreateInstance(typeof(T), true);
            component.m_gameObject = this;
            StandIn.FillSerializableFields(component, 0);
            m_liComponents.Add(component);
            component.Refresh();
            return component;
        }

        public T GetComponent<T>()
        {
            return m_liComponents.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            // Inactive objects are included here; Unity's GetComponentsInChildren<T>() leaves them
            // out unless includeInactive is true.
            return m_liComponents.OfType<T>().Concat(transform.m_liChildren.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        internal static GameObject CloneHierarchy(GameObject _original, Dictionary<Object, Object> _dictClones)
        {
            GameObject goClone = new GameObject(_original.name) { m_bActiveSelf = false };
            _dictClones[_original] = goClone;
            _dictClones[_original.transform] = goClone.transform;
            foreach (Component component in _original.m_liComponents.Where(c => !(c is Transform)))
            {
                Component clone = (Component)System.Activator.CreateInstance(component.GetType(), true);
                clone.m_gameObject = goClone;
                goClone.m_liComponents.Add(clone);
                _dictClones[component] = clone;
            }
            foreach (Transform tChild in _original.transform.m_liChildren)
            {
                Transform tChildClone = CloneHierarchy(tChild.gameObject, _dictClones).transform;
                tChildClone.SetParent(goClone.transform);
                tChildClone.position = tChild.position;
                tChildClone.rotation = tChild.rotation;
            }
            return goClone;
        }

        /// <summary>
        /// Sends Awake, OnEnable and OnDisable where this object's or its children's state changed.
        /// </summary>
        internal void Refresh()
        {
            foreach (Component component in m_liComponents.ToArray())
            {
                component.Refresh();
            }
            foreach (Transform tChild in transform.m_liChildren.ToArray())
            {
                tChild.gameObject.Refresh();
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>();
        }

        internal virtual void Refresh()
        {
        }

        internal virtual void SendDestroy()
        {
        }
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> m_liChildren = new List<Transform>();
        private Transform m_parent;

        internal Transform()
        {
        }

        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return m_parent; }
        }

        public void SetParent(Transform _parent)
        {
            m_parent?.m_liChildren.Remove(this);
            m_parent = _parent;
            m_parent?.m_liChildren.Add(this);
            gameObject.Refresh();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_bEnabled = true;

        public bool enabled
        {
            get { return m_bEnabled; }
            set
            {
                m_bEnabled = value;
                Refresh();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(System.Type, string), MethodInfo> s_dictMessages = new Dictionary<(System.Type, string), MethodInfo>();
        private readonly List<CoroutineState> m_liCoroutines = new List<CoroutineState>();
        private bool m_bAwoken;
        internal bool m_bActiveAndEnabled;
        internal bool m_bStarted;

        private class CoroutineState
        {
            public IEnumerator m_routine;
            public int m_iYieldFrame;
            public float m_fResumeRealtime;
        }

        /// <summary>
        /// Runs the routine at once up to its first yield; StandIn.StepFrame resumes it.
        /// </summary>
        public void StartCoroutine(IEnumerator _routine)
        {
            // Starts on an inactive object too; Unity refuses there and logs an error.
            CoroutineState coroutine = new CoroutineState { m_routine = _routine };
            if (MoveNext(coroutine))
            {
                m_liCoroutines.Add(coroutine);
            }
        }

        public void StopCoroutine(IEnumerator _routine)
        {
            m_liCoroutines.RemoveAll(c => c.m_routine == _routine);
        }

        private static bool MoveNext(CoroutineState _coroutine)
        {
            if (!_coroutine.m_routine.MoveNext())
            {
                return false;
            }
            _coroutine.m_iYieldFrame = Time.frameCount;
            WaitForSecondsRealtime wait = _coroutine.m_routine.Current as WaitForSecondsRealtime;
            _coroutine.m_fResumeRealtime = Time.realtimeSinceStartup + (wait != null ? wait.waitTime : 0.0F);
            return true;
        }

        internal void ResumeCoroutines()
        {
            foreach (CoroutineState coroutine in m_liCoroutines.ToArray())
            {
                if (m_liCoroutines.Contains(coroutine) && Time.frameCount > coroutine.m_iYieldFrame
                    && Time.realtimeSinceStartup >= coroutine.m_fResumeRealtime && !MoveNext(coroutine))
                {
                    m_liCoroutines.Remove(coroutine);
                }
            }
        }

        internal override void Refresh()
        {
            bool bActive = gameObject.activeInHierarchy;
            if (bActive && !m_bAwoken)
            {
                m_bAwoken = true;
                SendMessage("Awake");
            }
            bool bActiveAndEnabled = gameObject.activeInHierarchy && enabled && !m_bDestroying;
            if (bActiveAndEnabled != m_bActiveAndEnabled)
            {
                m_bActiveAndEnabled = bActiveAndEnabled;
                SendMessage(bActiveAndEnabled ? "OnEnable" : "OnDisable");
            }
            if (!gameObject.activeInHierarchy)
            {
                m_liCoroutines.Clear();
            }
        }

        internal override void SendDestroy()
        {
            if (m_bAwoken)
            {
                SendMessage("OnDestroy");
            }
        }

        /// <summary>
        /// Finds the message by name as Unity does, private or protected, in this class or a base.
        /// </summary>
        internal void SendMessage(string _strMessage)
        {
            (System.Type, string) key = (GetType(), _strMessage);
            if (!s_dictMessages.TryGetValue(key, out MethodInfo method))
            {
                for (System.Type type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(_strMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                }
                s_dictMessages[key] = method;
            }
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Sends no Awake or OnEnable to the new instance; Unity sends both.
            T instance = (T)System.Activator.CreateInstance(typeof(T), true);
            StandIn.FillSerializableFields(instance, 0);
            return instance;
        }
    }
}
