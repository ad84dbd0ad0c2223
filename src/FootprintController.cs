using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A footprint from the level's footprint pool: it fades over its lifetime, never above its alpha
/// cap, lingers faintly for its shadow lifetime, then leaves its list and goes back to the pool.
/// </summary>
public class FootprintController : MonoBehaviour
{
	public enum FootprintType { Left, Right }

	public tk2dSprite sprite;
	public float maxLifetime = 3f;
	public float maxShadowLifetime = 2f;
	public float shadowAlpha = 0.1f;

	[HideInInspector] public float lifetime;
	[HideInInspector] public float shadowLifetime;
	[HideInInspector] public float alphaCap = 1f;
	[HideInInspector] public Color color;

	private LevelBuilder level;
	private List<FootprintController> list;

	public void Init(LevelBuilder level, List<FootprintController> list, Vector3 position, float angle, FootprintType type, Color color)
	{
		this.level = level;
		this.list = list;
		this.color = color;
		transform.position = position;
		transform.rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, Vector3.forward);
		lifetime = maxLifetime;
		shadowLifetime = maxShadowLifetime;
		alphaCap = 1f;
	}

	public void ResetLifetime()
	{
		lifetime = maxLifetime;
	}

	public void Update()
	{
		if (lifetime > 0)
		{
			lifetime -= Time.deltaTime;
		}
		else
		{
			shadowLifetime -= Time.deltaTime;
		}

		sprite.color = color;
		sprite.Alpha = Mathf.Min(alphaCap, Mathf.Max(lifetime / maxLifetime, shadowLifetime > 0 ? shadowAlpha : 0));

		if (lifetime <= 0 && shadowLifetime <= 0)
		{
			list.Remove(this);
			level.footprintPool.PutObject(gameObject);
		}
	}
}
