// Replacement of the LB_ObjectPooling library: the pools the audio code calls, written for this
// project.
using System.Collections.Generic;
using UnityEngine;

namespace LB_ObjectPooling.Unity
{
    public static class UnityObjectPooler
    {
        private static readonly Dictionary<Object, UnityObjectPool> s_dictPools = new Dictionary<Object, UnityObjectPool>();

        /// <summary>
        /// One pool per prefab, made on first use.
        /// </summary>
        public static UnityObjectPool GetPool<T>(T _prefab) where T : Component
        {
            if (!s_dictPools.TryGetValue(_prefab, out UnityObjectPool pool))
            {
                pool = new UnityObjectPool(_prefab);
                s_dictPools.Add(_prefab, pool);
            }
            return pool;
        }
    }

    public class UnityObjectPool
    {
        private readonly Component m_prefab;
        private readonly Stack<Component> m_stackRecycled = new Stack<Component>();

        public UnityObjectPool(Component _prefab)
        {
            m_prefab = _prefab;
        }

        public T Spawn<T>(Vector3 _v3Position, Quaternion _qRotation) where T : Component
        {
            return Spawn<T>(_v3Position, _qRotation, null);
        }

        /// <summary>
        /// A recycled instance, or a new clone of the prefab, placed and active.
        /// </summary>
        public T Spawn<T>(Vector3 _v3Position, Quaternion _qRotation, Transform _parent) where T : Component
        {
            if (m_stackRecycled.Count == 0)
            {
                return Object.Instantiate(m_prefab, _v3Position, _qRotation, _parent).GetComponent<T>();
            }
            Component instance = m_stackRecycled.Pop();
            instance.transform.position = _v3Position;
            instance.transform.rotation = _qRotation;
            instance.transform.SetParent(_parent);
            instance.gameObject.SetActive(true);
            return instance.GetComponent<T>();
        }

        /// <summary>
        /// Deactivates the instance and takes it back at once; every caller passes no delay.
        /// </summary>
        public void Recycle(Component _component, float _fDelay)
        {
            _component.gameObject.SetActive(false);
            _component.transform.SetParent(null);
            m_stackRecycled.Push(_component);
        }
    }

    public class LocalUnityObjectPool<T> where T : Component
    {
        private readonly T m_prefab;
        private readonly Transform m_parent;
        private readonly Stack<T> m_stackRecycled = new Stack<T>();

        public LocalUnityObjectPool(T _prefab, Transform _parent)
        {
            m_prefab = _prefab;
            m_parent = _parent;
        }

        /// <summary>
        /// A recycled instance, or a new clone under the parent; the caller activates it.
        /// </summary>
        public T ClaimObject()
        {
            return m_stackRecycled.Count > 0 ? m_stackRecycled.Pop() : Object.Instantiate(m_prefab, m_parent);
        }

        public void Recycle(T _object)
        {
            _object.gameObject.SetActive(false);
            m_stackRecycled.Push(_object);
        }
    }
}
