/*
 * Adds no behaviour, because its only Unity message, Start, is empty.
 */
using UnityEngine;

public class DebugRandomSeed : MonoBehaviour
{
	void Start ()
	{
	}
}
