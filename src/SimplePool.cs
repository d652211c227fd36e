/*
 * Reuses instances per prefab: Spawn takes the last despawned instance, moves and reactivates it,
 * or instantiates one and records its prefab; Despawn deactivates a recorded instance and returns
 * it to the free list, destroying anything Spawn never made. The tables are static and outlive
 * scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

// Keeps despawned instances of each prefab inactive and hands them out again on the next Spawn.
public static class SimplePool
{
    private static Dictionary<GameObject, List<GameObject>> freeInstances = new Dictionary<GameObject, List<GameObject>>();
    private static Dictionary<GameObject, GameObject> prefabOfInstance = new Dictionary<GameObject, GameObject>();

    public static GameObject Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
    {
        List<GameObject> free;
        if (!freeInstances.TryGetValue(prefab, out free))
        {
            free = new List<GameObject>();
            freeInstances[prefab] = free;
        }
        // Drops instances destroyed elsewhere, such as by a scene load, which Unity's == null
        // reports.
        free.RemoveAll(g => g == null);
        if (free.Count > 0)
        {
            GameObject go = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            go.transform.position = pos;
            go.transform.rotation = rot;
            go.SetActive(true);
            return go;
        }
        GameObject instance = Object.Instantiate(prefab, pos, rot);
        prefabOfInstance[instance] = prefab;
        return instance;
    }

    public static void Despawn(GameObject go)
    {
        GameObject prefab;
        if (!prefabOfInstance.TryGetValue(go, out prefab))
        {
            Object.Destroy(go);
            return;
        }
        go.SetActive(false);
        // Despawning the same instance twice adds it only once, so Spawn cannot hand it out twice.
        if (!freeInstances[prefab].Contains(go))
        {
            freeInstances[prefab].Add(go);
        }
    }
}
