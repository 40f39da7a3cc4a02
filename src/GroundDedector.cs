using UnityEngine;

/// <summary>
/// A body that knows whether it touches the ground now, by counting the contacts it has with
/// colliders marked Ground.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class GroundDedector : MonoBehaviour
{
    private int _groundContacts;

    public Rigidbody Rigidbody { get; private set; }

    protected virtual void Awake()
    {
        Rigidbody = GetComponent<Rigidbody>();
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.GetComponent<Ground>() != null) _groundContacts++;
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.collider.GetComponent<Ground>() != null) _groundContacts--;
    }

    public bool CheckForGrounded()
    {
        return _groundContacts > 0;
    }
}
