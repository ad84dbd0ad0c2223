/*
 * Slides a quad into place in the light world and out of view in the dark world. Awake applies the
 * current world at once. The OnWorldChange handler, subscribed only while enabled, animates the
 * change over tweenTime. Toggle only flips GameModel's world type.
 */
using UnityEngine;

public class InversionQuad : MonoBehaviour
{
	bool _engaged = false;
	public Transform offTransform;
	public Transform targetTransform;
	public MeshRenderer targetRenderer;
	Vector3 startPos;

	public float tweenTime = 1f;
    public GoEaseType easeType = GoEaseType.ExpoOut;

	void Awake()
	{
		// The authored position is cached as the engaged position before anything moves the quad.
		startPos = targetTransform.localPosition;
		targetRenderer.enabled = GameModel.instance.CurrentWorldType == WorldType.Lightworld;
		_engaged = targetRenderer.enabled;
		targetTransform.localPosition = _engaged ? startPos : offTransform.localPosition;
	}

	private void OnEnable()
	{
		GameModel.instance.OnWorldChange += OnWorldChange;
	}

	private void OnDisable()
	{
		GameModel.instance.OnWorldChange -= OnWorldChange;
	}

	[ContextMenu("Toggle")]
	public void Toggle()
	{
		GameModel.instance.CurrentWorldType = GameModel.instance.CurrentWorldType == WorldType.Lightworld
											   ? WorldType.Darkworld : WorldType.Lightworld;
	}

    GoTween engageTween;

	public void SetEnabled(bool enabled, float time)
	{

        // A zero time applies the state immediately, with no tween.
        if (time == 0)
        {
            time = 0f;
            _engaged = enabled;
            targetRenderer.enabled = _engaged;
            targetTransform.localPosition = _engaged ? startPos : offTransform.localPosition;
            return;
        }

		if (enabled)
		{
			// _engaged makes repeat requests for the current state no-ops; an older tween is
			// destroyed so two tweens never drive the position at once.
			if (!_engaged)
			{
				_engaged = true;
				targetRenderer.enabled = true;
                if(engageTween != null)
                {
                    engageTween.destroy();
                }

                engageTween = targetTransform.TweenLocalPosition(startPos, time, easeType, null);

			}
		}
		else
		{
			if (_engaged)
			{
				_engaged = false;
                if (engageTween != null)
                {
                    engageTween.destroy();
                }

                // The renderer stays on while the quad slides out; on completion it is hidden,
                // snapped to the off position and given a random roll about z.
                engageTween = targetTransform.TweenLocalPosition(-offTransform.localPosition, time, easeType,
                    () =>
                    {
                        targetRenderer.enabled = false;
                        targetTransform.localPosition = offTransform.localPosition;
                        transform.localRotation = Quaternion.AngleAxis(Random.value * 360f, Vector3.forward);
                    });
			}
		}
	}

	private void OnWorldChange()
	{
		SetEnabled(GameModel.instance.CurrentWorldType == WorldType.Lightworld, tweenTime);
	}
}
