/// <summary>
/// Tweens one float from a value to another and hands each step to the setter.
/// </summary>
public class SimpleTween
{
	public GoTween Tween;

	private System.Action<float> setter;
	private float value;

	public float Value
	{
		get { return value; }
		set
		{
			this.value = value;
			setter(value);
		}
	}

	public SimpleTween(float duration, System.Action<float> setter, GoEaseType easeType, float delay, float from, float to)
	{
		this.setter = setter;
		Value = from;
		Tween = Go.to(this, duration, new GoTweenConfig().floatProp("Value", to).setEaseType(easeType).setDelay(delay));
	}
}
