/*
 * Checks how kills add score and experience and how score reads in the UI. A target destroyed by
 * the local player's automatic fire pays 100 of each. Kills credited to another player id, or to
 * the target itself, pay nothing. Score changes update both score texts and reset on a new load.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static J1J7Scene;

public class J4_ScoreTests
{
    [Fact]
    public void J4_LocalPlayersShotsKillATargetForItsRewardScoreAndExperience()
    {
        Begin();
        TrainingLevel.Load();
        Engine.Run(0.1f);
        Object.FindObjectOfType<GameManager>().RespawnPlayer();
        Engine.Run(0.5f);
        Transform target = Targets()[0].transform;
        Transform player = Player().transform;
        player.rotation = Quaternion.LookRotation(target.position - player.position);
        Object.FindObjectOfType<ButtonsListener>().PlayerWeaponFireAuto(true);

        // Fires for at most 600 frames, stopping at the first frame with any score.
        for (int frame = 0; frame < 600 && ScoreManager.GetScore() == 0; frame++)
        {
            Engine.Frame();
        }

        Assert.Equal(100, ScoreManager.GetScore());
        Assert.Equal("100", Find<Text>("MainScoreText").text);
        Assert.Equal(100, CrystalsManager.GetExperienceCount());
        Assert.True(target == null || !target.gameObject.activeInHierarchy);
        AssertNoErrors();
    }

    [Fact]
    public void J4_KillByAnotherPlayerOrByItselfAddsNothing()
    {
        Begin();
        Load();
        Engine.Run(1f);
        NetworkAgent[] targets = Targets();

        Kill(targets[0], 5);
        // Id 5 is another player, and the target's own PlayerId is a self kill. Both targets die,
        // yet score and experience stay 0.
        Kill(targets[1], targets[1].PlayerId);
        Engine.Frame();

        Assert.Equal(targets.Length - 2, Targets().Length);
        Assert.Equal(0, ScoreManager.GetScore());
        Assert.Equal(0, CrystalsManager.GetExperienceCount());
    }

    [Fact]
    public void J4_ScoreShowsInBothTextsAndANegativeTotalReadsAsItsDigits()
    {
        Begin();
        Load();
        Text main = Find<Text>("MainScoreText");
        Text gameOver = Find<Text>("GameOverScoreText");

        ScoreManager.ChangeScore(300);
        Assert.Equal("300", main.text);
        Assert.Equal("300", gameOver.text);
        // 300 minus 305 is -5, yet GetScore returns 5 while the main text shows -5.
        ScoreManager.ChangeScore(-305);
        Assert.Equal(5, ScoreManager.GetScore());
        Assert.Equal("-5", main.text);

        Load();
        Assert.Equal(0, ScoreManager.GetScore());
        Assert.Equal("0", Find<Text>("GameOverScoreText").text);
    }
}
