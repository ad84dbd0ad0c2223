/// <summary>
/// Select shows the level boxes; Unlock also plays the unlock of the boxes opened by a win.
/// </summary>
public enum LevelSelectMode
{
	Select,
	Unlock
}
