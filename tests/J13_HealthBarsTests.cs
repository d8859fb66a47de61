/*
 * Checks the player's screen health bar, the floating bars over other characters and the screen
 * flash. All of them are placed through a camera 20 units above the origin looking down, so the
 * origin maps to the screen centre. HoverBar sets up the HUD and a PlayerSpawner whose game mode
 * decides whether bars time out or stay, then creates and initializes a bar for an owner. Hidden
 * bars are expected at the Parked point, not only disabled, and timing comes from Engine.Run and
 * Engine.Frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static J13J19Scene;

public class J13_HealthBarsTests
{
    /// <summary>
    /// Where the tests expect a hidden or off-camera hover bar to sit.
    /// </summary>
    static readonly Vector3 Parked = new Vector3(-5000f, -4910f, 0f);

    static HealthSliderHover HoverBar(PlayerSpawner.GameMode mode, Transform owner, bool ally)
    {
        Hud();
        // The spawner stays inactive until its gameMode is set, so it wakes with that mode.
        GameObject spawner = Off("PlayerSpawner");
        spawner.AddComponent<PlayerSpawner>().gameMode = mode;
        spawner.SetActive(true);
        HealthSliderHover bar = Object.Instantiate(HoverBarPrefab()).GetComponent<HealthSliderHover>();
        bar.Initialize(owner, owner.name, ally, 0f, 0);
        return bar;
    }

    [Fact]
    public void J13_HitCharactersFillTheirBars()
    {
        Begin();
        Hud();
        // The player's screen bar, with the tag and child names the scene gives it.
        GameObject screenBar = new GameObject("PlayerHealthSlider");
        screenBar.tag = "HealthSlider";
        Slider screenSlider = Ui<Slider>("Slider", screenBar.transform);
        Ui<Image>("HealthSliderFill", screenBar.transform);
        screenBar.AddComponent<HealthSliderScreen>();
        new GameObject("CrystalsManager").AddComponent<CrystalsManager>();
        GameObject playerPrefab = Engine.CreatePrefab("Player");
        playerPrefab.AddComponent<NetworkAgent>();
        playerPrefab.AddComponent<PlayerController>();
        playerPrefab.AddComponent<CharacterStats>().maxHealth = 100f;
        playerPrefab.AddComponent<ComponentFinder>();
        Engine.RegisterResource("Player", playerPrefab);
        PlayerSpawner spawner = new GameObject("PlayerSpawner").AddComponent<PlayerSpawner>();
        spawner.playerPrefab = playerPrefab;
        // Spawns the local player from the prefab that is also registered as the Player resource.
        spawner.PlayerSpawn();
        CharacterStats enemy = Character("Enemy", 0, false, HoverBarPrefab(), new Vector3(2f, 0f, 0f));
        enemy.GetComponent<NetworkAgent>().SetCharacter(5, 1);
        HealthSliderHover hover = (HealthSliderHover)enemy.HealthSlider;
        // The hover bar stays hidden until the enemy is hit.
        Assert.False(hover.gameObject.activeSelf);

        Object.FindObjectOfType<PlayerController>().GetComponent<CharacterStats>().TakeDamage(75f, Vector3.zero, Bullet.BulletType.Ballistic, 5);
        enemy.TakeDamage(50f, Vector3.zero, Bullet.BulletType.Ballistic, 1);
        Engine.Run(0.1f);

        // 75 damage of 100 leaves 0.25 on the screen bar; 50 of 100 leaves 0.5 on the hover bar.
        Assert.Equal(0.25f, screenSlider.value, 3);
        Assert.True(hover.gameObject.activeSelf);
        Assert.Equal(0.5f, hover.GetComponentInChildren<Slider>().value, 3);
        // 2 units right of the centre, 20 below the camera: 2 / 20 of the focal length (540 / tan 30°) right, and
        // the bar's offset (1080 / 12) above.
        Near(new Vector3(960f + 0.1f * 540f / (float)System.Math.Tan(System.Math.PI / 6), 630f, 20f), hover.transform.position);
        NoErrors();
    }

    [Fact]
    public void J13_ScreenBarBlendsRedYellowGreen()
    {
        Begin();
        GameObject go = Off("PlayerHealthSlider");
        Ui<Slider>("Slider", go.transform);
        Image fill = Ui<Image>("HealthSliderFill", go.transform);
        HealthSliderScreen bar = go.AddComponent<HealthSliderScreen>();
        bar.changeColors = true;
        go.SetActive(true);

        // Green stays 1 down to half health while red climbs to 1; after that red stays 1 while
        // green falls. Alpha holds 0.5 down to half and rises to 1 at zero, so 25 health gives
        // 0.75.
        float[] health = { 100f, 75f, 50f, 25f, 0f };
        Color[] colors =
        {
            new Color(0f, 1f, 0f, 0.5f), new Color(0.5f, 1f, 0f, 0.5f), new Color(1f, 1f, 0f, 0.5f),
            new Color(1f, 0.5f, 0f, 0.75f), new Color(1f, 0f, 0f, 1f)
        };
        for (int i = 0; i < health.Length; i++)
        {
            bar.SetValue(false, health[i], 100f);
            Near(colors[i], fill.color);
        }
    }

    [Fact]
    public void J13_HoverBarShowsAfterHitAndFadesOverLastThird()
    {
        Begin();
        HealthSliderHover bar = HoverBar(PlayerSpawner.GameMode.Training, new GameObject("Drone").transform, false);
        CanvasGroup group = bar.GetComponent<CanvasGroup>();
        Assert.False(bar.gameObject.activeSelf);

        bar.SetValue(true, 50f, 100f);
        Engine.Run(1.2f);
        Assert.True(bar.gameObject.activeSelf);
        // The bar is fully opaque 1.2 seconds after the hit, and half a second later it is partly
        // faded.
        Assert.Equal(1f, group.alpha);
        Engine.Run(0.5f);
        Assert.InRange(group.alpha, 0.3f, 0.7f);

        // A new hit restores full alpha at once and restarts the timer: still opaque 1.2 seconds
        // later, then hidden and parked 2.2 seconds after the hit.
        bar.SetValue(true, 40f, 100f);
        Assert.Equal(1f, group.alpha);
        Engine.Run(1.2f);
        Assert.Equal(1f, group.alpha);
        Engine.Run(1f);
        Assert.False(bar.gameObject.activeSelf);
        Near(Parked, bar.transform.position);
    }

    [Fact]
    public void J13_TimedBarBringsBackItsNameAndKeepsAnInvisibleOwnerHidden()
    {
        Begin();
        Hud();
        GameObject prefab = HoverBarPrefab();
        HealthSliderHover bar = prefab.GetComponent<HealthSliderHover>();
        // nameText is set on the prefab before Instantiate, so the clone's field points to the
        // clone's own Name text.
        bar.nameText = Ui<Text>("Name", prefab.transform);
        bar = Object.Instantiate(prefab).GetComponent<HealthSliderHover>();
        bar.Initialize(new GameObject("Drone").transform, "Drone", false, 0f, 0);
        // The name starts hidden, and the first SetValue shows it.
        Assert.False(bar.nameText.gameObject.activeSelf);

        bar.SetValue(true, 50f, 100f);
        Assert.True(bar.nameText.gameObject.activeSelf);
        // After SetInvisible(true), a hit leaves the bar at alpha 0.
        bar.SetInvisible(true);
        bar.SetValue(true, 40f, 100f);
        Assert.Equal(0f, bar.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void J13_TimedBarDisabledMidShowFollowsFadesAndHidesAgain()
    {
        Begin();
        GameObject owner = new GameObject("Drone");
        HealthSliderHover bar = HoverBar(PlayerSpawner.GameMode.Training, owner.transform, false);
        bar.SetValue(true, 50f, 100f);
        Engine.Run(0.5f);
        GameObject canvas = bar.transform.parent.gameObject;
        // The canvas is toggled while the bar is showing; a later hit must still place, fade and
        // hide the bar.
        canvas.SetActive(false);
        canvas.SetActive(true);

        owner.transform.position = new Vector3(2f, 0f, 0f);
        bar.SetValue(true, 40f, 100f);
        Engine.Frame();
        // Same projection as the hit test: an owner 2 units right lands right of centre by 0.1 of
        // the focal length.
        Near(new Vector3(960f + 0.1f * 540f / (float)System.Math.Tan(System.Math.PI / 6), 630f, 20f), bar.transform.position);
        Engine.Run(2.5f);
        Assert.False(bar.gameObject.activeSelf);
    }

    [Fact]
    public void J13_TeamModeBarStaysAndParksBehindTheCamera()
    {
        Begin();
        GameObject owner = new GameObject("Ally");
        HealthSliderHover bar = HoverBar(PlayerSpawner.GameMode.TeamDeathmatch, owner.transform, true);
        // An ally bar's target frame takes allyColor.
        Near(bar.allyColor, bar.targetFrameImage.color);

        bar.SetValue(true, 50f, 100f);
        // In team mode the bar neither fades nor hides after 5 seconds. An owner at the origin
        // projects to the screen centre plus the bar offset.
        Engine.Run(5f);
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal(1f, bar.GetComponent<CanvasGroup>().alpha);
        Near(new Vector3(960f, 630f, 20f), bar.transform.position);

        // At height 30 the owner is above the camera at 20, so it is behind the camera and the bar
        // goes to Parked.
        owner.transform.position = new Vector3(0f, 30f, 0f);
        Engine.Frame();
        Near(Parked, bar.transform.position);
    }

    [Fact]
    public void J13_ScreenFlashFadesOverTwoSecondsAndRestartsOnNewFlash()
    {
        Begin();
        Image image = Ui<Image>("ScreenFlash");
        ScreenFlash flash = image.gameObject.AddComponent<ScreenFlash>();
        Engine.Frame();

        // Flash 1 is red at alpha 0.2. After one second both red and alpha have halved, a linear
        // fade over two seconds.
        flash.VisualiseFlash(1);
        Assert.True(image.enabled);
        Near(new Color(1f, 0f, 0f, 0.2f), image.color);
        Engine.Run(1f);
        Near(new Color(0.5f, 0f, 0f, 0.1f), image.color);

        // Flash 2 is green and restarts the fade from full: still shown 1.9 seconds later, off by
        // 2.1, nearly three seconds after the first flash.
        flash.VisualiseFlash(2);
        Engine.Frame();
        Near(new Color(0f, 1f, 0f, 0.2f), image.color);
        Engine.Run(1.9f);
        Assert.True(image.enabled);
        Engine.Run(0.2f);
        Assert.False(image.enabled);
    }
}
