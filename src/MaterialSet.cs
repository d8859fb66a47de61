using UnityEngine;

/// <summary>
/// One choosable look: the material of the body and the one of the laser sights.
/// </summary>
[System.Serializable]
public class MaterialSet
{
    public Material materialMesh;
    public Material materialLaser;
}
