using UnityEngine;

/// <summary>
/// Marks the game mode panel of the "lobby" scene, which ObjectFinder looks up.
/// </summary>
public class GameModePanelHelper : MonoBehaviour
{
}
