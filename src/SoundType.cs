/// <summary>
/// What made a sound wave; the type decides whether the wave alerts monsters and may reveal them.
/// </summary>
public enum SoundType
{
	FOOTSTEP,
	SNEAK,
	ENEMY,
	DEATH,
	WATER
}
