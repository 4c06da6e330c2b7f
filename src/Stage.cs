/*
 * Serializable stage entry keyed by stageId. Its name and scene name come from GameStages. It is
 * playable when marked playable by default, or when SessionManager reports the item with the stage
 * id's integer value as available.
 */
using System;
using UnityEngine;

[Serializable]
public class Stage
{
    public GameStagesEnum stageId;
    public bool playableByDefault = false;
    public Texture2D levelThumb;

    public bool IsPlayable { get { return playableByDefault || SessionManager.IsItemAvailable((int)stageId); } }
    public string Name { get { return GameStages.GetStageName(stageId); } }
    public string SceneName { get { return GameStages.GetStageSceneName(stageId); } }
}
