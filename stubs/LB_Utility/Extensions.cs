// Replacement of the LB_Utility library's collection and coroutine extensions: the members the
// audio code calls, written for this project.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LB_Utility.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// A random element, never the excluded index where there is more than one; the picked
        /// index is written back, -1 for an empty list.
        /// </summary>
        public static T GetRandomElement<T>(this IList<T> _list, int _iExcludedIndex, ref int r_iPickedIndex)
        {
            if (_list.Count == 0)
            {
                r_iPickedIndex = -1;
                return default(T);
            }
            bool bExclude = _list.Count > 1 && _iExcludedIndex >= 0 && _iExcludedIndex < _list.Count;
            r_iPickedIndex = Random.Range(0, bExclude ? _list.Count - 1 : _list.Count);
            if (bExclude && r_iPickedIndex >= _iExcludedIndex)
            {
                ++r_iPickedIndex;
            }
            return _list[r_iPickedIndex];
        }

        /// <summary>
        /// The last element, or the default (null) for an empty list.
        /// </summary>
        public static T GetLast<T>(this IList<T> _list)
        {
            return _list.Count > 0 ? _list[_list.Count - 1] : default(T);
        }
    }
}

namespace LB_Utility.Unity.Extensions
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Stops the coroutine held in the ref, then stores and starts the new one.
        /// </summary>
        public static void StartCoroutine(this MonoBehaviour _behaviour, ref IEnumerator r_coroutine, IEnumerator _newCoroutine)
        {
            StopCoroutine(_behaviour, ref r_coroutine);
            r_coroutine = _newCoroutine;
            _behaviour.StartCoroutine(r_coroutine);
        }

        public static void StopCoroutine(this MonoBehaviour _behaviour, ref IEnumerator r_coroutine)
        {
            if (r_coroutine != null)
            {
                _behaviour.StopCoroutine(r_coroutine);
                r_coroutine = null;
            }
        }
    }
}
