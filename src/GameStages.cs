/*
 * Maps stage enum values to scene names and to localized, upper-cased display names, and holds one
 * static current stage shared by all callers; IsCurrentlyPlaying checks a name against both the
 * loaded Unity level and that stored stage.
 */
using UnityEngine;

public class GameStages {
    public const string STAGE_DEBUG = "Game";
    public const string STAGE_SPACE = "GameSpace";
    public const string STAGE_CITY = "GameCity";
    public const string STAGE_CANYON = "GameCanyon";
    /// <summary>
    /// Stays null until something assigns currentStage, which IsCurrentlyPlaying guards against.
    /// </summary>
    private static Stage _currentStage = null;

    public static Stage currentStage {
        get { return _currentStage; }
        set { _currentStage = value; }
    }

    /// <summary>
    /// An enum value without a case gets a message string back instead of a scene name, so it
    /// matches no scene.
    /// </summary>
    public static string GetStageSceneName (GameStagesEnum stage) {
        switch (stage) {
            case GameStagesEnum.STAGE_CANYON :
                return STAGE_CANYON;
            case GameStagesEnum.STAGE_CITY :
                return STAGE_CITY;
            case GameStagesEnum.STAGE_SPACE :
                return STAGE_SPACE;
            default:
                return "Cannot find stage scene name";
        }
    }

    public static bool IsCurrentlyPlaying (string stageName) {
        // Either source is enough: "GameCity" matches while that level is loaded even if
        // currentStage is still null.
        return Application.loadedLevelName == stageName ||
            (currentStage != null && currentStage.SceneName == stageName);
    }

    /// <summary>
    /// Each name is looked up at call time and then upper-cased.
    /// </summary>
    public static string GetStageName(GameStagesEnum stage) {
        switch (stage) {
        case GameStagesEnum.STAGE_CANYON:
            return Localization.Translate("level_name_canyon").ToUpper();
        case GameStagesEnum.STAGE_CITY:
            return Localization.Translate("level_name_city").ToUpper();
        case GameStagesEnum.STAGE_SPACE:
            return Localization.Translate("level_name_space").ToUpper();
        default:
            return "Cannot find stage name";
        }
    }
}
