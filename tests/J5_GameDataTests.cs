/*
 * Checks GameDataContainer and MaterialCollectionManager, which serve game data through static
 * lookups. Level stats come from the data file, while item stats are the very arrays set on the
 * component. Components are built on an inactive object so their fields are filled before
 * activation, as inspector values would be.
 */
using UnityEngine;
using Xunit;
using static J1J7Scene;
using ItemType = ArmoryManager.ItemType;

public class J5_GameDataTests
{
    /// <summary>The menu's data container as its scene holds it: one weapon and one perk set in the inspector.</summary>
    static GameDataContainer Container()
    {
        GameObject go = new GameObject("GameDataContainer");
        go.SetActive(false);
        GameDataContainer data = go.AddComponent<GameDataContainer>();
        data.weaponsStats = new[] { new ItemStats { Name = "Blaster", Price = 100 } };
        data.perkStats = new[] { new ItemStats { Name = "Armour", Price = 250 } };
        // The other item lists and the scene list are empty, so level stats can only come from the
        // data file.
        data.playerModelStats = data.meleeWeaponsStats = data.dronesStats = data.materialsStats = new ItemStats[0];
        data.scenesStats = new SceneStats[0];
        go.SetActive(true);
        return data;
    }

    [Fact]
    public void J5_ContainerServesLevelStatsFromTheDataFileAndItemsFromTheScene()
    {
        Begin();
        GameDataContainer data = Container();
        Engine.Frame();

        // Level 1 has 180 s, a starting wave score of 600 and 10 waves, and items come back as the
        // same instances.
        SceneStats level1 = GameDataContainer.GetSceneStats(1);
        Assert.Equal(180, level1.MaxGameTime);
        Assert.Equal(600, level1.StartWaveScore);
        Assert.Equal(10, level1.MaxWaveNum);
        Assert.Same(data.perkStats[0], GameDataContainer.GetItemStats(ItemType.Perk, 0));
        Assert.Same(data.weaponsStats[0], GameDataContainer.GetItemStats(ItemType.Weapon, 0));
    }

    [Fact]
    public void J5_LevelStatsAreServedAfterTheStartEvenWhenTheContainerWasReachedBefore()
    {
        Begin();
        Container();
        // The static instance is already set before the first frame, and level stats are still
        // served after it.
        Assert.NotNull(GameDataContainer.instance);
        Engine.Frame();

        Assert.Equal(180, GameDataContainer.GetSceneStats(1).MaxGameTime);
    }

    [Fact]
    public void J5_IdPastTheEndGivesNull()
    {
        Begin();
        Container();
        Engine.Frame();

        // The data file holds three levels, so id 4 gives null. Weapon id 1 is past the single
        // weapon, and materials are empty.
        Assert.Equal(300, GameDataContainer.GetSceneStats(3).MaxGameTime);
        Assert.Null(GameDataContainer.GetSceneStats(4));
        Assert.Null(GameDataContainer.GetItemStats(ItemType.Weapon, 1));
        Assert.Null(GameDataContainer.GetItemStats(ItemType.Material, 0));
    }

    [Fact]
    public void J5_ActiveMaterialSetIsTheSavedOneUntilUpdated()
    {
        Begin();
        // Saved set 1 is read on activation. Changing the key alone changes GetActiveMaterialSetId
        // but not the held set until UpdateActiveMaterial runs. Mesh id 2 is past both sets and
        // gives null.
        PlayerPrefs.SetInt("ActivePlayerMatSet", 1);
        GameObject go = new GameObject("MaterialCollectionManager");
        go.SetActive(false);
        MaterialSet[] sets = { new MaterialSet { materialMesh = new Material() }, new MaterialSet { materialMesh = new Material(), materialLaser = new Material() } };
        go.AddComponent<MaterialCollectionManager>().materialSets = sets;
        go.SetActive(true);

        Assert.Same(sets[1].materialMesh, MaterialCollectionManager.GetActiveMaterialMesh());
        Assert.Same(sets[1].materialLaser, MaterialCollectionManager.GetActiveMaterialLaser());
        PlayerPrefs.SetInt("ActivePlayerMatSet", 0);
        Assert.Equal(0, MaterialCollectionManager.GetActiveMaterialSetId());
        Assert.Same(sets[1], MaterialCollectionManager.GetActiveMaterialSet());
        MaterialCollectionManager.UpdateActiveMaterial();
        Assert.Same(sets[0].materialMesh, MaterialCollectionManager.GetActiveMaterialMesh());
        Assert.Null(MaterialCollectionManager.GetMaterialMesh(2));
    }
}
