using UnityEngine;

/// <summary>
/// Marks a weapon's laser sight, a LineRenderer beside it; DisableLaserSights turns it off for
/// characters that are not active.
/// </summary>
public class LaserSightScript : MonoBehaviour
{
}
