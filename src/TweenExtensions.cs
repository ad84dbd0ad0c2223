/*
 * Extension methods that build tweens with Go.to: the sprite and text fades find every
 * tk2dBaseSprite and tk2dTextMesh under an object and start one tween per component on its member
 * named Alpha, while the transform helpers tween localScale or localPosition. The single-target
 * methods return their GoTween so a caller can keep or end it; the fades return nothing.
 */
using UnityEngine;

/// <summary>
/// Tweens of sprite and text alpha and of transforms, run by GoKit.
/// </summary>
public static class TweenExtensions
{
	public static void FadeOutSprites(this GameObject obj, float duration, GoEaseType easeType)
	{
		FadeSprites(obj, 0, duration, easeType);
	}

	public static void FadeInSprites(this GameObject obj, float duration, GoEaseType easeType)
	{
		FadeSprites(obj, 1, duration, easeType);
	}

	/// <summary>
	/// Only components on active objects are found, because GetComponentsInChildren without
	/// includeInactive skips inactive ones.
	/// </summary>
	private static void FadeSprites(GameObject obj, float alpha, float duration, GoEaseType easeType)
	{
		foreach (tk2dBaseSprite sprite in obj.GetComponentsInChildren<tk2dBaseSprite>())
		{
			sprite.TweenAlpha(alpha, duration, easeType);
		}
		foreach (tk2dTextMesh text in obj.GetComponentsInChildren<tk2dTextMesh>())
		{
			text.TweenAlpha(alpha, duration, easeType);
		}
	}

	public static GoTween TweenAlpha(this tk2dBaseSprite sprite, float alpha, float duration, GoEaseType easeType)
	{
		return TweenAlpha((object)sprite, alpha, duration, easeType);
	}

	public static GoTween TweenAlpha(this tk2dTextMesh text, float alpha, float duration, GoEaseType easeType)
	{
		return TweenAlpha((object)text, alpha, duration, easeType);
	}

	/// <summary>
	/// The public overloads cast their argument to object so that the call lands here and does not
	/// recurse into themselves.
	/// </summary>
	private static GoTween TweenAlpha(object target, float alpha, float duration, GoEaseType easeType)
	{
		return Go.to(target, duration, new GoTweenConfig().floatProp("Alpha", alpha).setEaseType(easeType));
	}

	/// <summary>
	/// The scale is uniform: a scale of 2 tweens localScale to (2, 2, 2).
	/// </summary>
	public static GoTween TweenLocalScale(this Transform transform, float scale, float duration, GoEaseType easeType)
	{
		return Go.to(transform, duration, new GoTweenConfig().vector3Prop("localScale", Vector3.one * scale).setEaseType(easeType));
	}

	/// <summary>
	/// The completion wrapper checks for null, so passing null still gives a tween that simply
	/// ends.
	/// </summary>
	public static GoTween TweenLocalPosition(this Transform transform, Vector3 position, float duration, GoEaseType easeType, System.Action onComplete)
	{
		return Go.to(transform, duration, new GoTweenConfig().vector3Prop("localPosition", position).setEaseType(easeType)
			.onComplete(tween => { if (onComplete != null) onComplete(); }));
	}

	/// <summary>
	/// The anchor as a point of a unit box: 0 is the lower or left edge, 1 the upper or right one.
	/// </summary>
	public static Vector3 GetNormalizedAnchor(this tk2dBaseSprite.Anchor anchor)
	{
		// The result depends on the enum's order, read as rows of three from the lower left: index
		// 5 gives x = 5 % 3 * 0.5 = 1 and y = 5 / 3 * 0.5 = 0.5; z is always 0.5.
		int index = (int)anchor;
		return new Vector3((index % 3) * 0.5f, (index / 3) * 0.5f, 0.5f);
	}
}
