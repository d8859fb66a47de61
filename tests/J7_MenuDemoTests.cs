/*
 * Checks the enemy demo behind the main menu with offline mode on: team 777 enemies appearing in
 * turn at the Respawn-tagged points, one per elapsed second, no more than three alive, and a
 * killed enemy's object reused at full health at the first point.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static J1J7Scene;

public class J7_MenuDemoTests
{
    /// <summary>The menu after a local match, which leaves offline mode on.</summary>
    static GameObject[] StartMenu()
    {
        Begin();
        RegisterMenu();
        PhotonNetwork.offlineMode = true;
        SceneManager.LoadScene("menu");
        return GameObject.FindGameObjectsWithTag("Respawn");
    }

    [Fact]
    public void J7_MenuDemoSpawnsEnemiesInTurnAtTheRespawnPointsEverySecond()
    {
        GameObject[] points = StartMenu();
        Engine.Run(2.1f);
        Assert.Equal(2, Targets().Length);
        Engine.Run(1f);

        NetworkAgent[] enemies = Targets();
        Assert.Equal(3, enemies.Length);
        for (int i = 0; i < points.Length; i++)
        {
            Assert.True(Vector3.Distance(points[i].transform.position, enemies[i].transform.position) < 0.001f);
            Assert.Equal(777, enemies[i].TeamId);
        }
        // The demo enemies carry no hover health bar.
        Assert.Null(Object.FindObjectOfType<HealthSliderHover>());
        AssertNoErrors();
    }

    [Fact]
    public void J7_NoMoreThanTheMaximumEnemiesLiveAtOnce()
    {
        StartMenu();
        for (int frame = 0; frame < 600; frame++)
        {
            Engine.Frame();
            Assert.True(Targets().Length <= 3);
        }
        Assert.Equal(3, Targets().Length);
    }

    [Fact]
    public void J7_CountRecoversAfterADeathWithTheRecycledEnemyAtFullHealth()
    {
        GameObject[] points = StartMenu();
        Engine.Run(3.1f);
        NetworkAgent enemy = Targets()[0];
        CharacterStats stats = enemy.GetComponent<CharacterStats>();

        Kill(enemy, 778);
        Engine.Frame();
        Assert.Equal(2, Targets().Length);
        Engine.Run(1f);

        Assert.Equal(3, Targets().Length);
        // The same object comes back: it is reactivated at the first point with its health
        // restored, and a 10-point hit afterwards leaves it alive.
        Assert.True(enemy.gameObject.activeSelf);
        Assert.True(Vector3.Distance(points[0].transform.position, enemy.transform.position) < 0.001f);
        Assert.Equal(stats.maxHealth, stats.currentHealth);
        stats.TakeDamage(10f, enemy.transform.position, Bullet.BulletType.Ballistic, 778);
        Engine.Frame();
        Assert.Equal(3, Targets().Length);
        AssertNoErrors();
    }
}
