/// <summary>
/// Tag name constants, so tag comparisons don't repeat string literals.
/// </summary>
public class Tags
{
    public const string Camera = "Camera";
    public const string Level = "Level";
    public const string SoundWave = "SoundWave";
    public const string Player = "Player";
    public const string Mover = "Mover";
}
