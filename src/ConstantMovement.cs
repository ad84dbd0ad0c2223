/*
 * Moves the object by movement each second, scaled by deltaTime so speed ignores frame rate.
 */
using UnityEngine;

public class ConstantMovement : MonoBehaviour 
{
	public Vector3 movement;

	Transform _transform;

	void Start()
	{
		_transform = transform;
	}

	void Update()
	{
		_transform.position += movement * Time.deltaTime;
	}
}
