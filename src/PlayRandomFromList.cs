/*
 * When the object starts, plays one randomly picked sound from the list through audioPlayer.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayRandomFromList : MonoBehaviour
{
    public AudioPlayer audioPlayer;

    public List<AudioAsset> sounds = new List<AudioAsset>(); 

    void Start()
    {
        audioPlayer.PlayAsset(sounds.PickRandom());
    }
}
