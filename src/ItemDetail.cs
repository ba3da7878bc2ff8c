using UnityEngine;

/// <summary>
/// THE TILE PREFAB AND A NAME FOR EACH KIND
/// </summary>
[System.Serializable]
public class ItemDetail
{
    public GameObject itemPrefab;
    public string[] listNames;
}
