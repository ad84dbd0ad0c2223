/*
 * Places this object at an anchor point of the merged world bounds of all renderers under the
 * listed objects, plus offset. With onlyInEditor set, it runs only in the editor outside play
 * mode; selecting the object also runs it and draws the bounds.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AnchorToBounds : MonoBehaviour
{
	public Vector3 offset;
	public tk2dBaseSprite.Anchor anchorPoint = tk2dBaseSprite.Anchor.LowerCenter;
	public List<GameObject> objects = new List<GameObject>();

	[Tooltip("Very expensive at runtime!")]
	public bool onlyInEditor = true;

	void Update()
	{
		if (objects.Count == 0)
		{
			return;
		}

		if(onlyInEditor)
		{
			if (Application.isPlaying || !Application.isEditor)
			{
				return;
			}
		}

		Anchor();
	}

	Bounds Anchor()
	{
		var allRenderers = new List<Renderer>();
		foreach (GameObject obj in objects)
		{
			foreach (Renderer r in obj.GetComponentsInChildren<Renderer>())
			{
				allRenderers.Add(r);
			}
		}

		if (allRenderers.Count == 0)
		{
			return new Bounds();
		}

		Bounds bounds = allRenderers[0].bounds;

		for (var i = 1; i < allRenderers.Count; i++)
		{
			bounds.Encapsulate(allRenderers[i].bounds);
		}

		// Normalized anchor components 0, 0.5 and 1 map to the bounds minimum, centre and maximum;
		// e.g. centre y 4, extent 2 and component 0 give y 2.
		transform.position = bounds.center + Vector3.Scale(bounds.extents,
			(anchorPoint.GetNormalizedAnchor() - new Vector3(0.5f, 0.5f, 0.5f)) * 2f) + offset;

		return bounds;
	}

	void OnDrawGizmosSelected()
	{
		Bounds b = Anchor();

		Gizmos.color = Color.magenta;
		Gizmos.DrawWireCube(b.center, b.extents * 2);
	}
}
