/// <summary>
/// The playable stages. The number is the level id sent to the server and the unlock id of the
/// stage; City, Canyon and Space are levels 1, 2 and 3 in analytics. STAGE_DEBUG has no scene name.
/// </summary>
public enum GameStagesEnum
{
	STAGE_DEBUG = 0,
	STAGE_CITY = 1,
	STAGE_CANYON = 2,
	STAGE_SPACE = 3
}
