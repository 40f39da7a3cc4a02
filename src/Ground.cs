using UnityEngine;

/// <summary>
/// Marks a collider as the ground.
/// </summary>
public class Ground : MonoBehaviour
{
}
