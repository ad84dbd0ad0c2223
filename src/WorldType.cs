/// <summary>
/// The two worlds; each level has separate unlocks and stars in each.
/// </summary>
public enum WorldType
{
	Darkworld,
	Lightworld
}
