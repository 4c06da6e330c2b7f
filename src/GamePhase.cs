/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class GamePhase : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
