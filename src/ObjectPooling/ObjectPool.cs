/*
 * Reuses instances of one prefab. Create reactivates a free instance or instantiates a new child
 * of this object, and Dispose deactivates an instance and marks it free. Each instance sits in one
 * of two sets, which Awake must create before either call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace ObjectPooling
{
    public class ObjectPool : MonoBehaviour
    {
        public GameObject prefab;

        private HashSet<GameObject> used;

        private HashSet<GameObject> available;

        protected void Awake()
        {
            used = new HashSet<GameObject>();
            available = new HashSet<GameObject>();
        }

        public int ActiveObjects { get => used.Count; }

        // Getting an element from the pool puts it in the 'used' queue. You should be nice and call Dispose once you're done with it.
        public GameObject Create()
        {
            // The loop returns on its first pass, so the set is never enumerated again after being
            // changed.
            foreach (var u in available)
            {
                used.Add(u);
                available.Remove(u);
                u.SetActive(true);
                return u;
            }

            var o = Instantiate(prefab);
            o.transform.SetParent(transform);
            used.Add(o);
            return o;
        }

        public void Dispose(GameObject o)
        {
            // Unknown or already-disposed objects are logged as errors and left untouched.
            if (used.Contains(o))
            {
                used.Remove(o);
                o.SetActive(false);
                available.Add(o);
            }
            else
            {
                Debug.LogError($"{o} is not a part of this object pool! Only use Destroy to dispose objects yielded from Create!");
            }
        }
    }
}
