using UnityEngine;

/// <summary>
/// Makes objects from prefabs under Resources (or from a prefab object) and removes them again.
/// </summary>
public static class _Spawner
{
    public static GameObject Spawn(string path)
    {
        return (GameObject)Object.Instantiate(Resources.Load(path));
    }

    public static GameObject Spawn(string path, Vector3 position, Quaternion rotation)
    {
        return (GameObject)Object.Instantiate(Resources.Load(path), position, rotation);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return (GameObject)Object.Instantiate(prefab, position, rotation);
    }

    public static void Recovery(GameObject go)
    {
        Object.Destroy(go);
    }
}
