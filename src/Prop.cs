using UnityEngine;

/// <summary>
/// A prop prefab that can be bought and put on a level's placeholder.
/// </summary>
public class Prop : MonoBehaviour
{
    [SerializeField] private int _price;

    public int Price { get { return _price; } }
}
