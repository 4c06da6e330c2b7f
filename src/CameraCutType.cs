/// <summary>
/// How a cutscene switches to a shot's camera (see Cutscene).
/// </summary>
public enum CameraCutType
{
	hardcut,
	crossfade
}
