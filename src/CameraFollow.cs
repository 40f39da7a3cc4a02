/*
 * Moves an orthographic camera toward a target and zooms out the farther the target runs ahead,
 * with an optional shake offset. Awake caches the transform, camera and starting ortho size. Start
 * widens or narrows a vignette sprite to fit the screen aspect. Update then eases the position and
 * ortho size each frame with SmoothDamp and rescales the vignette with the zoom. Shake starts a
 * coroutine that fades _shakeStrength to zero, and Update reads that value while following.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraFollow : MonoBehaviour
{
	private Transform _transform;
	private Vector3 _velocity;
	private Vector3 _newPosition;
	/// <summary>
	/// Ortho size captured in Awake; it is the base for both the zoom and the vignette scale.
	/// </summary>
	private float _originOrtho;
	private float _newOrtho;
	private float _orthoVelocity;
	private Vector3 _vignetteScale;
	private float _shakeStrength;

	[SerializeField] private Transform _target;
	[SerializeField] private float _time = 1.0F;
	[SerializeField] private bool _isFollowTarget;
	[SerializeField] private float _zoom = 0.1f;
	[SerializeField] private SpriteRenderer _vignette;

	public Camera Camera { get; private set; }

	private void Awake()
	{
		_transform = transform;
		Camera = camera;
		_originOrtho = OrthoSize;
	}

	private void Start()
	{
		const float baseAspect = 1.7777778F;
		_vignetteScale = _vignette.transform.localScale;
		// Scales x by aspect over 16:9, so on a 4:3 screen (1.333/1.778) the vignette keeps 0.75
		// of its authored width.
		_vignetteScale.x *= Camera.aspect/baseAspect;
		_vignette.transform.localScale = _vignetteScale;
	}

	private void Update()
	{
		if (IsFollowTarget)
		{
			_newPosition = Vector3.SmoothDamp(_transform.position, _target.position, ref _velocity, _time);
			// Keeps the camera's own depth so only x and y follow the target.
			_newPosition.z = _transform.position.z;
			if (_shakeStrength > 0 && Time.timeScale > 0) _newPosition += new Vector3(Random.Range(-_shakeStrength, _shakeStrength), Random.Range(-_shakeStrength, _shakeStrength));
			_transform.position = _newPosition;
			var dist = ((Vector2)(_target.position - _newPosition)).magnitude;
			// Zoom grows linearly with lag, e.g. origin 5, dist 10, _zoom 0.1 gives 5*(1+1) = 10.
			_newOrtho = _originOrtho*(1 + dist*_zoom);
			OrthoSize = Mathf.SmoothDamp(OrthoSize, _newOrtho, ref _orthoVelocity, _time);

		}
		// Runs even when not following, so the vignette tracks any OrthoSize change, including the
		// reset in SetPositionToTarget.
		if (!float.IsNaN(OrthoSize)) _vignette.transform.localScale = _vignetteScale*(OrthoSize/_originOrtho);
	}

	public bool IsFollowTarget { get { return _isFollowTarget; } set { _isFollowTarget = value; } }

	public float OrthoSize
	{
		get { return Camera.orthographicSize; }
		set { Camera.orthographicSize = value; }
	}

	public void SetPositionToTarget()
	{
		_newPosition = _target.position;
		_newPosition.z = _transform.position.z;
		_transform.position = _newPosition;
		OrthoSize = _originOrtho;
	}

	public void Shake(float duration, float strength) { StartCoroutine(ShakeCoroutine(duration, strength)); }
	private IEnumerator ShakeCoroutine(float duration, float strength)
	{
		var time = 0f;
		_shakeStrength = strength;
		while (time < duration)
		{
			yield return new WaitForEndOfFrame();
			// Decays strength linearly from full to zero across duration.
			_shakeStrength = Mathf.Lerp(strength, 0, time/duration);
			time += Time.deltaTime;
		}
		_shakeStrength = 0f;
	}
}
