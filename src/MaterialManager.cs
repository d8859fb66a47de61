using UnityEngine;

/// <summary>
/// Swaps the materials of every renderer under a character: its default set from
/// MaterialCollectionManager, a temporary one (a cloak), and back.
/// </summary>
public class MaterialManager : MonoBehaviour
{
    private Renderer[] renderers;
    private Material[][] defaultMaterials;

    void Awake()
    {
        // Laser sights are line renderers; the rest is the body.
        renderers = GetComponentsInChildren<Renderer>(true);
        defaultMaterials = new Material[renderers.Length][];
        for (int i = 0; i < renderers.Length; i++)
        {
            defaultMaterials[i] = renderers[i].materials;
        }
    }

    /// <summary>
    /// Makes the set of that id the default and shows it. A set without a body or laser material
    /// keeps the current one for those renderers.
    /// </summary>
    public void SetDefaultMaterial(int materialId)
    {
        Material mesh = MaterialCollectionManager.GetMaterialMesh(materialId);
        Material laser = MaterialCollectionManager.GetMaterialLaser(materialId);
        for (int i = 0; i < renderers.Length; i++)
        {
            Material material = renderers[i] is LineRenderer ? laser : mesh;
            if (material != null)
            {
                defaultMaterials[i] = Filled(defaultMaterials[i].Length, material);
            }
        }
        ResetMaterials();
    }

    /// <summary>
    /// Shows one material on every body renderer, and on the laser sights too when withLasers.
    /// </summary>
    public void ChangeMaterials(Material material, bool withLasers)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            if (withLasers || !(renderers[i] is LineRenderer))
            {
                renderers[i].materials = Filled(defaultMaterials[i].Length, material);
            }
        }
    }

    /// <summary>
    /// Shows the default materials again.
    /// </summary>
    public void ResetMaterials()
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].materials = defaultMaterials[i];
        }
    }

    Material[] Filled(int length, Material material)
    {
        Material[] result = new Material[length > 0 ? length : 1];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = material;
        }
        return result;
    }
}
