/// <summary>
/// Layer numbers; they must match the layers set up in the project.
/// </summary>
public class Layers
{
	public const int Default_int = 0;
	public const int SingleObject_int = 8;
}
