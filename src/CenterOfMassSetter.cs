/*
 * Reparents the marker under this body in Awake, then sets the rigidbody's center of mass once to
 * the marker's local position.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class CenterOfMassSetter : MonoBehaviour
{
	[SerializeField] private Transform _center;
	
	private void Awake()
	{
		if (_center == null) return;
		_center.parent = transform;
		rigidbody.centerOfMass = _center.transform.localPosition;
	}

	private void OnDrawGizmos()
	{
		if (_center == null) return;

		var col = Color.magenta;
		col.a = .5f;
		Gizmos.color = col;
		Gizmos.DrawWireSphere(_center.transform.position, .15f);
	}
}
