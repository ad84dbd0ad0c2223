/// <summary>
/// Inspector-set duration, ease type and delay of one tween; linear by default.
/// </summary>
[System.Serializable]
public class TweenSettings
{
	public float duration = 1f;
	public GoEaseType easeType = GoEaseType.Linear;
	public float delay;
}
