using UnityEngine;

/// <summary>
/// A particle effect of the scene, found by its object's name.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticlesManager : MonoBehaviour
{
    // Particles per unit of strength.
    [SerializeField] private float _count = 100f;

    public static ParticlesManager Get(string name)
    {
        foreach (var manager in FindObjectsOfType<ParticlesManager>())
            if (manager.name == name) return manager;
        return null;
    }

    /// <summary>
    /// Emits at least one particle at position, turned by angle (z degrees).
    /// </summary>
    public void Emit(Vector3 position, float angle, float strength)
    {
        transform.position = position;
        transform.eulerAngles = new Vector3(0, 0, angle);
        GetComponent<ParticleSystem>().Emit((int)System.Math.Max(1, System.Math.Ceiling(_count * strength)));
    }
}
