/// <summary>
/// A level area whose bit a sound wave carries while it is inside it.
/// </summary>
public interface ISoundArea
{
	uint AreaType { get; }
}
