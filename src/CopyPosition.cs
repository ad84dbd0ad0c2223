/*
 * Snaps this object's world position to the target's every frame; target must be assigned before
 * Start.
 */
using UnityEngine;

public class CopyPosition : MonoBehaviour
{
	Transform _transform;
	Transform _targetTransform;
	public Transform target;

	void Start ()
	{
		_transform = transform;
		_targetTransform = target.transform;
	}

	void Update()
	{
		_transform.position = _targetTransform.position;
	}

}
