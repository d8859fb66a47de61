/*
 * Keeps the player's selected material set, chosen by an index saved in PlayerPrefs under
 * ActivePlayerMatSet, and serves its mesh and laser materials, plus any set by index, through
 * static wrappers over a found or created singleton. The active set and its two materials are
 * cached in Awake and again on each UpdateActiveMaterial call; the active getters return that
 * cache, while lookups by id read materialSets directly and give null for an id at or past its
 * length.
 */
using UnityEngine;

public class MaterialCollectionManager : MonoBehaviour {

    public MaterialSet[] materialSets;

    int activePlayerMaterialSetId;
    MaterialSet activePlayerMaterialSet;

    Material activePlayerMaterialMesh;
    Material activePlayerMaterialLaser;

    #region PUBLIC

    public static void UpdateActiveMaterial() { instance.UpdateActiveMaterialIns(); }
    public static Material GetActiveMaterialMesh() { return instance.GetActiveMaterialMeshIns(); }
    public static Material GetActiveMaterialLaser() { return instance.GetActiveMaterialLaserIns(); }
    public static Material GetMaterialMesh(int id) { return instance.GetMaterialMeshIns(id); }
    public static Material GetMaterialLaser(int id) { return instance.GetMaterialLaserIns(id); }
    public static int GetActiveMaterialSetId() { return instance.GetActiveMaterialSetIdIns(); }
    public static MaterialSet GetActiveMaterialSet() { return instance.GetActiveMaterialSetIns(); }
    public static MaterialSet GetMaterialSet(int id) { return instance.GetMaterialSetIns(id); }


    #endregion

    #region PRIVATE

    void Awake() {
        UpdateActiveMaterialIns();
    }

    public void UpdateActiveMaterialIns() {

        // Defaults to set 0 when nothing is saved; the saved index must name a non-null entry in
        // materialSets, because its materials are read right away.
        activePlayerMaterialSetId = PlayerPrefs.GetInt("ActivePlayerMatSet", 0);

        // Goes through the static wrapper, so the set comes from whichever component the singleton
        // property resolves to.
        activePlayerMaterialSet = GetMaterialSet(activePlayerMaterialSetId);

        activePlayerMaterialMesh = activePlayerMaterialSet.materialMesh;
        activePlayerMaterialLaser = activePlayerMaterialSet.materialLaser;

    }

    public Material GetActiveMaterialMeshIns() {

        return activePlayerMaterialMesh;
    }

    public Material GetActiveMaterialLaserIns() {
        return activePlayerMaterialLaser;
    }

    /// <summary>
    /// Two cases give null: an id at or past the array length, and an empty slot; ids must be
    /// non-negative.
    /// </summary>
    public Material GetMaterialMeshIns(int id) {
        if (id < materialSets.Length) {
            if (materialSets[id] != null) {
                return materialSets[id].materialMesh;
            }
            else {
                return null;
            }
        }
        else {

            return null;
        }
    }

    public Material GetMaterialLaserIns(int id) {
        if (id < materialSets.Length) {
            if (materialSets[id] != null) {
                return materialSets[id].materialLaser;
            }
            else {
                return null;
            }
        }
        else {

            return null;
        }
    }

    public int GetActiveMaterialSetIdIns() {

        // Re-reads PlayerPrefs, so after a new index is saved this returns it, even though the
        // cached set and materials change only when UpdateActiveMaterial runs.
        activePlayerMaterialSetId = PlayerPrefs.GetInt("ActivePlayerMatSet", 0);

        return activePlayerMaterialSetId;
    }

    public MaterialSet GetActiveMaterialSetIns() {
        return activePlayerMaterialSet;
    }

    public MaterialSet GetMaterialSetIns(int id) {
        if (id < materialSets.Length) {
            return materialSets[id];
        }
        else {

            return null;
        }
    }


    #endregion

    private static MaterialCollectionManager _instance;

    public static MaterialCollectionManager instance {
        get {
            if (_instance == null) {
                _instance = (MaterialCollectionManager)FindObjectOfType(typeof(MaterialCollectionManager));

                if (_instance == null) {
                    GameObject go = Instantiate(Resources.Load<GameObject>("MaterialCollectionManager"));
                    _instance = go.GetComponent<MaterialCollectionManager>();
                    go.name = "(singleton) " + typeof(MaterialCollectionManager).ToString();

                    DontDestroyOnLoad(go);

                }
            }

            return _instance;
        }
    }
}
