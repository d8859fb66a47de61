// Stand-in for the outside object-pool script (ObjectPoolExtensions): recycled instances of a prefab are reused by Spawn.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolExtensions
{
    // The recycled (inactive) instances of each prefab, and the prefab of every instance the pool made.
    static readonly Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);
    static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);

    public static void CreatePool(this GameObject prefab)
    {
        CreatePool(prefab, 0);
    }

    /// <summary>Fills the prefab's pool with inactive instances until it has made initialPoolSize that still exist, so a
    /// repeat call adds nothing.</summary>
    public static void CreatePool(this GameObject prefab, int initialPoolSize)
    {
        if (prefab == null)
        {
            return;
        }
        List<GameObject> pool = Pool(prefab);
        int made = 0;
        foreach (KeyValuePair<GameObject, GameObject> pair in prefabOf)
        {
            if (object.ReferenceEquals(pair.Value, prefab))
            {
                made++;
            }
        }
        for (; made < initialPoolSize; made++)
        {
            pool.Add(InstantiateInactive(prefab));
        }
    }

    public static GameObject Spawn(this GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return Spawn(prefab, null, position, rotation);
    }

    public static GameObject Spawn(this GameObject prefab, Vector3 position)
    {
        return Spawn(prefab, null, position, Quaternion.identity);
    }

    /// <summary>Under the parent, at its local origin.</summary>
    public static GameObject Spawn(this GameObject prefab, Transform parent)
    {
        return Spawn(prefab, parent, Vector3.zero, Quaternion.identity);
    }

    /// <summary>Deactivates a spawned instance and returns it to its pool; an object the pool did not make is destroyed.</summary>
    public static void Recycle(this GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        GameObject prefab;
        if (!prefabOf.TryGetValue(obj, out prefab))
        {
            Object.Destroy(obj);
            return;
        }
        List<GameObject> pool = Pool(prefab);
        if (pool.Contains(obj))
        {
            return;
        }
        obj.SetActive(false);
        pool.Add(obj);
    }

    // Takes a recycled instance or makes one, places it, then activates it, so its OnEnable (and Awake, the first
    // time) runs in place.
    static GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
    {
        List<GameObject> pool = Pool(prefab);
        GameObject obj;
        if (pool.Count > 0)
        {
            obj = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        else
        {
            obj = InstantiateInactive(prefab);
        }
        Transform t = obj.transform;
        if (t.parent != parent)
        {
            t.SetParent(parent);
        }
        if (parent != null)
        {
            t.localPosition = position;
            t.localRotation = rotation;
        }
        else
        {
            t.position = position;
            t.rotation = rotation;
        }
        obj.SetActive(true);
        return obj;
    }

    // The prefab's pool, without the instances destroyed since (for example by a scene load).
    static List<GameObject> Pool(GameObject prefab)
    {
        List<GameObject> pool;
        if (!pooledObjects.TryGetValue(prefab, out pool))
        {
            pool = new List<GameObject>();
            pooledObjects.Add(prefab, pool);
        }
        pool.RemoveAll(o => o == null);
        List<GameObject> destroyed = new List<GameObject>();
        foreach (GameObject made in prefabOf.Keys)
        {
            if (made == null)
            {
                destroyed.Add(made);
            }
        }
        foreach (GameObject made in destroyed)
        {
            prefabOf.Remove(made);
        }
        return pool;
    }

    // An inactive clone. A prefab is switched off while it is copied (no message runs on a prefab), so the clone's
    // Awake and OnEnable wait for its activation; a scene object used as the template is copied as it is, then switched off.
    static GameObject InstantiateInactive(GameObject prefab)
    {
        GameObject obj;
        if (prefab.IsPrefab)
        {
            bool prefabActive = prefab.activeSelf;
            prefab.SetActive(false);
            obj = Object.Instantiate(prefab);
            prefab.SetActive(prefabActive);
        }
        else
        {
            obj = Object.Instantiate(prefab);
            obj.SetActive(false);
        }
        prefabOf.Add(obj, prefab);
        return obj;
    }
}
