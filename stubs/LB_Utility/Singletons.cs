// Replacement of the LB_Utility library's singletons and ordered initialization: the members the
// audio code calls, written for this project.
using System.Collections.Generic;
using UnityEngine;

namespace LB_Utility.Singletons
{
    public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviourSingleton<T>
    {
        private static T s_instance;

        public static T Instance
        {
            get { return s_instance; }
        }

        protected virtual void Awake()
        {
            CreateInstance();
        }

        protected virtual void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        /// <summary>
        /// Makes this the instance unless a live one is set; safe to call before Awake.
        /// </summary>
        protected void CreateInstance()
        {
            if (s_instance == null)
            {
                s_instance = (T)this;
            }
        }
    }
}

namespace LB_Utility.Unity
{
    public interface IOrderedInitializable
    {
        void OrderedAwake(OrderedInitializer.InitializationCallback _finishedCallback);
        void OrderedStart(OrderedInitializer.InitializationCallback _finishedCallback);
    }

    /// <summary>
    /// Initializes its list in order: each one's OrderedAwake in Awake and OrderedStart in Start,
    /// the next only once the previous has called back.
    /// </summary>
    public class OrderedInitializer : MonoBehaviour
    {
        public delegate void InitializationCallback();

        [SerializeField] private List<MonoBehaviour> m_liInitializables = new List<MonoBehaviour>();

        private void Awake()
        {
            OrderedAwake(0);
        }

        private void Start()
        {
            OrderedStart(0);
        }

        private void OrderedAwake(int _iIndex)
        {
            if (_iIndex < m_liInitializables.Count)
            {
                ((IOrderedInitializable)m_liInitializables[_iIndex]).OrderedAwake(() => OrderedAwake(_iIndex + 1));
            }
        }

        private void OrderedStart(int _iIndex)
        {
            if (_iIndex < m_liInitializables.Count)
            {
                ((IOrderedInitializable)m_liInitializables[_iIndex]).OrderedStart(() => OrderedStart(_iIndex + 1));
            }
        }
    }
}
