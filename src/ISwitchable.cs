/// <summary>
/// A level object that switches and triggers turn on and off.
/// </summary>
public interface ISwitchable
{
	bool IsActive { get; set; }
}
