/*
 * Flashes the screen through an overlay renderer's shared material: FlashColor fades alpha down
 * from 1 over the lifetime, FadeIn raises it from 0, and each call enables Update.
 */
using UnityEngine;

public class ScreenFlasher : MonoBehaviour
{
	Color flashColor;
	float lifetime;
	float startLifetime;
	bool fadeIn;

	void Awake()
	{
		renderer.sortingLayerName = "Overlay";
	}

	void OnDestroy()
	{
		Material mat = renderer.sharedMaterial;

		// The material is shared, so its colour is reset to white rather than left tinted.
		mat.color = Color.white;
	}

	public void FlashColor(Color color, float lifetime = 2f)
	{
		flashColor = color;
		startLifetime = lifetime;
		this.lifetime = lifetime;
		fadeIn = false;

		renderer.enabled = true;
		enabled = true;
	}

	public void FadeIn(Color color, float duration)
	{
		flashColor = color;
		startLifetime = duration;
		this.lifetime = 0;
		fadeIn = true;

		renderer.enabled = true;
		enabled = true;
	}

	void Update()
	{
		//lerp the alpha value from flashColor.a to 0
		if (fadeIn)
		{
			lifetime += Time.deltaTime;
		}
		else
		{
			lifetime -= Time.deltaTime;
		}
		Material mat = renderer.sharedMaterial;

		// Alpha is the fraction of time left; lifetime 2 after 0.5 seconds gives 0.75, replacing
		// the colour's own alpha.
		flashColor.a = lifetime / startLifetime;

		mat.color = flashColor;
		renderer.sharedMaterial = mat;

		if (lifetime < 0)
		{
			renderer.enabled = false;
			enabled = false;
		}
	}

	[ContextMenu("Test Flash")]
	void TestFlash()
	{
		FlashColor(Color.red, 5f);
	}
}
