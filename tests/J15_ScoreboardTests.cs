/*
 * Checks the score bars, the frag-limit end of a match and the team scoreboard panels. Match goes
 * online in a room that takes the mode string and frag limit as properties. It then builds
 * ObjectFinder, the Director, a PlayerSpawner and a NetworkScoreManager, activated after its
 * sliders and texts are set, and hands the director back through an out parameter. Counter fakes
 * other players' score lines, and OwnerSends feeds a remote character's state as its owner would.
 * Mode "1" gives the personal deathmatch bar and "0" the red and blue team bars; most checks
 * follow Engine.Run(0.4f).
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static J13J19Scene;

public class J15_ScoreboardTests
{
    // Online in a room of that mode and frag limit: ObjectFinder, the director, the spawner and the score bars.
    static NetworkScoreManager Match(string mode, int fragLimit, out Director director)
    {
        PhotonNetwork.playerName = "Me";
        Online(mode, fragLimit);
        new GameObject("ObjectFinder").AddComponent<ObjectFinder>();
        director = new GameObject("Director").AddComponent<Director>();
        new GameObject("PlayerSpawner").AddComponent<PlayerSpawner>();
        GameObject go = Off("ScoreBars");
        NetworkScoreManager bars = go.AddComponent<NetworkScoreManager>();
        bars.redTeamScoreSlider = Ui<Slider>("Red", go.transform);
        bars.blueTeamScoreSlider = Ui<Slider>("Blue", go.transform);
        bars.individualScoreSlider = Ui<Slider>("Mine", go.transform);
        bars.redTeamScoreText = Ui<Text>("RedText", go.transform);
        bars.blueTeamScoreText = Ui<Text>("BlueText", go.transform);
        bars.individualScoreText = Ui<Text>("MineText", go.transform);
        go.SetActive(true);
        return bars;
    }

    // The score line of another player in the room, as the spawner keeps one per player.
    static NetworkScoreCounter Counter(int playerId, int teamId, string name, int score)
    {
        // Fields are set directly; the tests expect the bars and scoreboard to pick up such
        // counters and their later changes.
        NetworkScoreCounter counter = new GameObject("ScoreCounter" + playerId).AddComponent<NetworkScoreCounter>();
        counter.playerId = playerId;
        counter.teamId = teamId;
        counter.playerName = name;
        counter.score = score;
        return counter;
    }

    // What the owner of a remote player's character publishes, in NetworkAgent's order.
    static void OwnerSends(NetworkAgent copy, float health)
    {
        // PhotonStream(false, ...) is a reading stream, so the values are read in NetworkAgent's
        // order, with health third.
        copy.OnPhotonSerializeView(new PhotonStream(false, new object[] { 2, 2, health, 100f, 0f, 0, 0f }), new PhotonMessageInfo());
    }

    [Fact]
    public void J15_DeathmatchKillsFillMyBarAndEndTheMatchAtTheLimit()
    {
        Begin();
        NetworkScoreManager bars = Match("1", 2, out Director director);
        new GameObject("Managers").AddComponent<ScoreManager>().gameObject.AddComponent<CrystalsManager>();
        for (int i = 0; i < 2; i++)
        {
            // Owner 2 makes each enemy a remote player's character.
            CharacterStats enemy = Character("Enemy" + i, 2, true, null, Vector3.zero);
            NetworkAgent remote = enemy.GetComponent<NetworkAgent>();
            // Full health first, then local player 1 hits it, then the owner reports 0 health; the
            // test expects the kill to be credited to this client.
            OwnerSends(remote, 100f);
            enemy.TakeDamage(30f, Vector3.zero, Bullet.BulletType.Ballistic, 1);
            OwnerSends(remote, 0f);
            Engine.Run(0.4f);

            Assert.True(bars.individualScoreSlider.gameObject.activeSelf);
            // Each kill raises my bar by one; the second reaches the limit of 2 and the director
            // ends the match.
            Assert.Equal(i + 1, bars.individualScoreSlider.value);
            Assert.Equal(i + 1 + "/2", bars.individualScoreText.text);
            Assert.Equal(i == 1, director.GameOver);
        }
        // Deathmatch hides the team bars.
        Assert.False(bars.redTeamScoreSlider.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void J15_DeathmatchLeaderIsTheTopKillerNotTheLocalPlayer()
    {
        Begin();
        NetworkScoreManager bars = Match("1", 3, out Director director);
        // My counter, player 1, has one kill; Lea has two, below the limit of 3.
        NetworkScoreCounter.GetCounter(1).kills = 1;
        NetworkScoreCounter leader = Counter(7, 7, "Lea", 0);
        leader.kills = 2;
        Engine.Run(0.4f);
        Assert.False(director.GameOver);

        // Lea reaching 3 ends the match, though my own bar still reads 1/3.
        leader.kills = 3;
        Engine.Run(0.4f);
        Assert.True(director.GameOver);
        Assert.Equal("1/3", bars.individualScoreText.text);
    }

    [Fact]
    public void J15_TeamBarsShowRedAndBlueTotalsOverTheLimit()
    {
        Begin();
        NetworkScoreManager bars = Match("0", 5, out Director director);
        director.TeamRedScore = 3;
        director.TeamBlueScore = 1;
        Engine.Run(0.4f);

        Assert.True(bars.redTeamScoreSlider.gameObject.activeSelf);
        Assert.True(bars.blueTeamScoreSlider.gameObject.activeSelf);
        Assert.False(bars.individualScoreSlider.gameObject.activeSelf);
        // Both team sliders take the frag limit 5 as their maximum.
        Assert.Equal(5f, bars.redTeamScoreSlider.maxValue);
        Assert.Equal(3f, bars.redTeamScoreSlider.value);
        Assert.Equal("3/5", bars.redTeamScoreText.text);
        Assert.Equal(1f, bars.blueTeamScoreSlider.value);
        Assert.Equal("1/5", bars.blueTeamScoreText.text);
        Assert.False(director.GameOver);

        // Setting blue to the limit ends the match at once, with no frame run.
        director.TeamBlueScore = 5;
        Assert.True(director.GameOver);
    }

    [Fact]
    public void J15_TeamPanelsShowTheirOwnPlayersSortedAndNumberedFromOne()
    {
        Begin();
        Match("0", 10, out Director director);
        director.TeamRedScore = 4;
        // The local player 1 has 1000 points. Cid is on red (team 0); Bea and Dan are on blue
        // (team 1).
        NetworkScoreCounter.GetCounter(1).score = 1000;
        Counter(2, 1, "Bea", 500);
        Counter(3, 0, "Cid", 3000);
        NetworkScoreCounter dan = Counter(4, 1, "Dan", 100);

        GameObject rowPrefab = Engine.CreatePrefab("ScoreRow");
        ScoreRow row = rowPrefab.AddComponent<ScoreRow>();
        row.backgroundImage = Ui<Image>("Background", rowPrefab.transform);
        row.levelImage = Ui<Image>("Level", rowPrefab.transform);
        row.regularColor = Color.black;
        row.highlightedColor = Color.yellow;
        row.positionText = Ui<Text>("Position", rowPrefab.transform);
        row.levelText = Ui<Text>("LevelText", rowPrefab.transform);
        row.nameText = Ui<Text>("Name", rowPrefab.transform);
        row.killsText = Ui<Text>("Kills", rowPrefab.transform);
        row.deathsText = Ui<Text>("Deaths", rowPrefab.transform);
        row.scoreText = Ui<Text>("Score", rowPrefab.transform);
        GameObject go = Off("Scoreboard");
        NetworkScoreVisualizer board = go.AddComponent<NetworkScoreVisualizer>();
        NetworkScoreVisualizerPanel[] panels = new NetworkScoreVisualizerPanel[3];
        // 999 is the default panel's team, and teams 0 and 1 map to the red and blue panels.
        int[] teamIds = { 999, 0, 1 };
        for (int i = 0; i < 3; i++)
        {
            panels[i] = Ui<NetworkScoreVisualizerPanel>("Panel" + teamIds[i], go.transform);
            panels[i].panelTeamId = teamIds[i];
            panels[i].scorePanel = Ui<RectTransform>("Rows", panels[i].transform);
            panels[i].scoreRowPrefab = rowPrefab;
            panels[i].teamScoreText = Ui<Text>("TeamScore", panels[i].transform);
        }
        board.scoreVisualizerPanelDefault = panels[0];
        board.scoreVisualizerPanelRed = panels[1];
        board.scoreVisualizerPanelBlue = panels[2];
        go.SetActive(true);
        Engine.Run(0.4f);

        // Lists each row as position.name=score, with * for the yellow highlight.
        System.Func<NetworkScoreVisualizerPanel, string> shown = panel =>
        {
            string rows = "";
            foreach (ScoreRow r in panel.scorePanel.GetComponentsInChildren<ScoreRow>())
            {
                rows += r.positionText.text + "." + r.nameText.text + "=" + r.scoreText.text + (r.backgroundImage.color == Color.yellow ? "*" : "") + " ";
            }
            return rows;
        };
        // Team mode hides the default panel. Red lists Cid above Me, numbered from one, with the
        // local row highlighted.
        Assert.False(panels[0].gameObject.activeSelf);
        Assert.Equal("1.Cid=3000 2.Me=1000* ", shown(panels[1]));
        Assert.Equal("1.Bea=500 2.Dan=100 ", shown(panels[2]));
        // The red panel's team score shows the director's 4.
        Assert.Equal("4", panels[1].teamScoreText.text);

        // Raising Dan to 900 re-sorts the blue panel within 0.2 seconds.
        dan.score = 900;
        Engine.Run(0.2f);
        Assert.Equal("1.Dan=900 2.Bea=500 ", shown(panels[2]));
    }
}
