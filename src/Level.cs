using System;
using UnityEngine;

/// <summary>
/// A level prefab: its price, the places for props, the camera view while placing them, and
/// spawners whose inactive children are alternatives, one of each turned on by Spawn.
/// </summary>
public class Level : MonoBehaviour
{
    private const string Clone = "(Clone)";

    [SerializeField] private int _price;
    [SerializeField] private PropPlaceholder[] _propPlaceholders = new PropPlaceholder[0];
    [SerializeField] private Vector2 _cameraPropsPosition;
    [SerializeField] private float _cameraPropsOrtho = 5f;
    [SerializeField] private Transform[] _spawners = new Transform[0];

    public static event Action<PropPlaceholder> PropPlaceholderClick;

    /// <summary>
    /// The child index turned on in each spawner by the last Spawn.
    /// </summary>
    public static int[] SpawnIds { get; private set; }

    public int Price { get { return _price; } }
    public string Name { get { return name.Replace(Clone, string.Empty); } }
    public PropPlaceholder[] PropPlaceholders { get { return _propPlaceholders; } }
    public Vector2 CameraPropsPosition { get { return _cameraPropsPosition; } }
    public float CameraPropsOrtho { get { return _cameraPropsOrtho; } }
    public Transform[] Spawners { get { return _spawners; } }

    public static void ClickPropPlaceholder(PropPlaceholder propPlaceholder)
    {
        if (PropPlaceholderClick != null) PropPlaceholderClick(propPlaceholder);
    }

    public void SetPropPlaceholdersVisibility(bool visible)
    {
        foreach (var placeholder in _propPlaceholders)
            placeholder.gameObject.SetActive(visible);
    }

    public void Spawn()
    {
        var ids = new int[_spawners.Length];
        for (var i = 0; i < ids.Length; i++)
            ids[i] = UnityEngine.Random.Range(0, _spawners[i].childCount);
        Spawn(ids);
    }

    /// <summary>
    /// Turns on the given child of each spawner, as a replay recreates a run.
    /// </summary>
    public void Spawn(int[] ids)
    {
        SpawnIds = ids;
        for (var i = 0; i < _spawners.Length && i < ids.Length; i++)
            if (ids[i] < _spawners[i].childCount)
                _spawners[i].GetChild(ids[i]).gameObject.SetActive(true);
    }
}
