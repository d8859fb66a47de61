/*
 * Checks the crystal balance and experience kept by CrystalsManager. Crystals are earned from
 * score, spent on a repair or ammo, or paid for a finished rewarded video. The tests also cover
 * the encrypted save, migration of the older encrypted key, the refusal of changes that would go
 * below zero, the experience cap and the cloud level. They read the balance, the crystal text and
 * the shown screen after driving GameManager.
 */
using Assets.Scripts.Common;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using static J1J7Scene;
using ScreenType = UIScreen.UIScreenType;

public class J3_CrystalsTests
{
    [Fact]
    public void J3_MatchScorePaysCrystalsThatBuyTheDamagedPlayerARepair()
    {
        Begin();
        GameManager gameManager = Load();
        gameManager.RespawnPlayer();
        Engine.Run(0.1f);
        CharacterStats player = Player();
        player.TakeDamage(300f, player.transform.position, Bullet.BulletType.Ballistic, 777);
        // 25000 score pays 2 crystals. The repair spends 1, restores health from 200 to the full
        // 500, returns to the main screen and leaves the orbital support button disabled.
        ScoreManager.ChangeScore(25000);
        gameManager.GameOver(true, PlayerSpawner.TeamId);

        Assert.Equal(2, gameManager.GetReward());
        Assert.Equal("2", Find<Text>("CrystalCoutText").text);
        gameManager.Repair();

        Assert.Equal(1, CrystalsManager.GetCrystalsCount());
        Assert.Equal(500f, player.currentHealth);
        Assert.Equal(ScreenType.GameMainUI, Shown());
        Assert.False(Object.FindObjectOfType<OrbitalSupportButtonHelper>().button.interactable);
        AssertNoErrors();
    }

    [Fact]
    public void J3_EncryptedBalanceSurvivesASaveAndAFreshLoad()
    {
        Begin();
        Load();
        CrystalsManager.changeCrystalsCount(7);
        // The stored value does not contain the legacy format's marker in the clear. After
        // Engine.Reset and a new load, the balance of 7 reads back.
        Assert.DoesNotContain("DxtgfQybF", PlayerPrefs.GetString("networkPingStats"));

        Engine.Reset();
        TrainingLevel.Register();
        Load();
        Assert.Equal(7, CrystalsManager.GetCrystalsCount());
        Assert.Equal("7", Find<Text>("CrystalCoutText").text);
    }

    [Fact]
    public void J3_ChangeBelowZeroIsDropped()
    {
        Begin();
        Load();
        CrystalsManager.changeCrystalsCount(2);
        // Taking 5 from 2 would go below zero, so the change is not applied.
        CrystalsManager.changeCrystalsCount(-5);
        Assert.Equal(2, CrystalsManager.GetCrystalsCount());
        Assert.Equal("2", Find<Text>("CrystalCoutText").text);
    }

    [Fact]
    public void J3_WithoutCrystalsRepairAndAmmoOpenTheGetCrystalsScreenAndGiveNothing()
    {
        Begin();
        GameManager gameManager = Load();
        gameManager.RespawnPlayer();
        Engine.Run(0.1f);
        CharacterStats player = Player();
        player.TakeDamage(300f, player.transform.position, Bullet.BulletType.Ballistic, 777);
        int bonuses = 0;
        // Counts OnRecieveBonus events. With no crystals, neither repair nor ammo raises one, and
        // health stays at 200.
        GameManager.RecieveBonusEvent count = () => bonuses++;
        GameManager.OnRecieveBonus += count;

        gameManager.Repair();
        Assert.Equal(ScreenType.GameGetCrystalsUI, Shown());
        gameManager.ChangeMode(ScreenType.GameMainUI);
        gameManager.RecieveAmmoPack();
        GameManager.OnRecieveBonus -= count;

        Assert.Equal(ScreenType.GameGetCrystalsUI, Shown());
        Assert.Equal(200f, player.currentHealth);
        Assert.Equal(0, bonuses);
        Assert.Equal(0, CrystalsManager.GetCrystalsCount());
    }

    [Fact]
    public void J3_ScorePaysCrystalsOnceFromTheFullPrice()
    {
        Begin();
        GameManager gameManager = Load();
        ScoreManager.ChangeScore(9999);
        Assert.Equal(0, gameManager.GetReward());
        // 9999 pays 0. The total of 25000 then pays 2, because the reward is taken from the full
        // score, and a further call pays 0.
        ScoreManager.ChangeScore(15001);
        Assert.Equal(2, gameManager.GetReward());
        Assert.Equal(0, gameManager.GetReward());
        Assert.Equal(2, CrystalsManager.GetCrystalsCount());
    }

    [Fact]
    public void J3_FailedVideoOpensTheNoAdScreenAndAFinishedOnePaysACrystal()
    {
        Begin();
        GameManager gameManager = Load();
        gameManager.RespawnPlayer();

        // By default the video fails and the no-ad screen opens. Once Advertisement.nextResult is
        // Finished, the video pays 1 crystal and returns to the main screen.
        gameManager.ShowAd("rewardedVideo");
        Assert.Equal(ScreenType.GameNoAdUI, Shown());
        Assert.Equal(0, CrystalsManager.GetCrystalsCount());

        Advertisement.nextResult = ShowResult.Finished;
        gameManager.ShowAd("rewardedVideo");
        Assert.Equal(1, CrystalsManager.GetCrystalsCount());
        Assert.Equal(ScreenType.GameMainUI, Shown());
    }

    [Fact]
    public void J3_LegacyBalanceIsMigratedUnlessOverAMillion()
    {
        // The old key holds the marker, a colon and the count, encrypted with CrystalsManager.ccp.
        // A count of 1000000 migrates, while 1000001 leaves a balance of 0, and the old key is
        // deleted either way.
        foreach ((int legacy, int balance) in new[] { (1000000, 1000000), (1000001, 0) })
        {
            Begin();
            PlayerPrefs.SetString("CrystalsCountEncrypted", B64X.Encrypt("DxtgfQybF:" + legacy, CrystalsManager.ccp));
            Load();
            Assert.Equal(balance, CrystalsManager.GetCrystalsCount());
            Assert.False(PlayerPrefs.HasKey("CrystalsCountEncrypted"));
        }
    }

    [Fact]
    public void J3_ExperienceIsCappedAndTheCloudLevelOnlyRaisesIt()
    {
        Begin();
        Load();
        // Adding past ExperienceVisualizer.maxExperience clamps to it. With experience then set to
        // level 2, cloud level 1.5 is ignored and 3.5 raises it.
        CrystalsManager.ChangeExperienceCount(ExperienceVisualizer.maxExperience - 10);
        CrystalsManager.ChangeExperienceCount(50);
        Assert.Equal(ExperienceVisualizer.maxExperience, CrystalsManager.GetExperienceCount());

        CrystalsManager.SetExperienceCount(ExperienceVisualizer.GetExpCount(2f));
        CrystalsManager.ReadCloudData("1.5");
        Assert.Equal(2f, ExperienceVisualizer.GetLevelFloat());
        CrystalsManager.ReadCloudData("3.5");
        Assert.Equal(3.5f, ExperienceVisualizer.GetLevelFloat());
    }

    [Fact]
    public void J3_ASetOrCloudExperienceShowsItsOwnLevel()
    {
        Begin();
        Load();
        Text level = new GameObject("LevelText").AddComponent<Text>();
        new GameObject("ExperienceVisualizer").AddComponent<ExperienceVisualizer>().levelText = level;
        // Level 2.5 shows as 3 and cloud level 4.5 shows as 5 in the level text.
        CrystalsManager.SetExperienceCount(ExperienceVisualizer.GetExpCount(2.5f));
        Assert.Equal("3", level.text);
        CrystalsManager.ReadCloudData("4.5");
        Assert.Equal("5", level.text);
    }
}
