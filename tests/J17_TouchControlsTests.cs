/*
 * Tests for the touch controls: joystick, look pad, and draggable control elements. Pointer
 * handlers are called directly with events built by Pointer, and results are read from the
 * CrossPlatformInputManager axes, from transforms, and from a private weapon field. Joystick
 * builds a standalone stick on its own canvas. TrainingPlayer loads the training level and
 * respawns the player, so those tests exercise the scene's own controls, player and camera.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using static J13J19Scene;
using Object = UnityEngine.Object;

public class J17_TouchControlsTests
{
    // A joystick on a canvas at scale 1: border 200 px, knob 80 px (60 px of travel), static centre at (300, 300).
    static JoystickAdvanced Joystick()
    {
        Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
        GameObject go = Off("Joystick", canvas.transform);
        go.AddComponent<RectTransform>();
        JoystickAdvanced stick = go.AddComponent<JoystickAdvanced>();
        stick.canvas = canvas;
        stick.horizontalAxisName = "Horizontal";
        stick.verticalAxisName = "Vertical";
        stick.staticJoystickPositionTr = Ui<RectTransform>("StaticPosition", go.transform);
        stick.staticJoystickPositionTr.position = new Vector3(300f, 300f, 0f);
        stick.joystickBorderTransform = Ui<RectTransform>("Border", go.transform);
        stick.joystickBorderTransform.sizeDelta = new Vector2(200f, 200f);
        stick.joystickImageTransform = Ui<Image>("Knob", go.transform).GetComponent<RectTransform>();
        stick.joystickImageTransform.sizeDelta = new Vector2(80f, 80f);
        go.SetActive(true);
        // One frame runs the stick's start-up before any pointer event reaches it.
        Engine.Frame();
        return stick;
    }

    static PointerEventData Pointer(float x, float y)
    {
        // The mouse position and the event position are set to the same point, so a control that
        // reads either sees the same touch.
        Input.mousePosition = new Vector3(x, y, 0f);
        return new PointerEventData { position = new Vector2(x, y) };
    }

    static void Axes(float horizontal, float vertical, string prefix = "")
    {
        // Axis values are compared to three decimal places. The prefix selects axes such as
        // "LookHorizontal" instead of the movement ones.
        Assert.Equal(horizontal, CrossPlatformInputManager.GetAxis(prefix + "Horizontal"), 3);
        Assert.Equal(vertical, CrossPlatformInputManager.GetAxis(prefix + "Vertical"), 3);
    }

    // The training level after the respawn button: its main screen holds the joystick and the touch pad.
    static PlayerController TrainingPlayer()
    {
        // The level is registered and loaded, and runs briefly before the respawn. A player exists
        // only after RespawnPlayer, so FindObjectOfType must come after the second short run.
        Begin();
        TrainingLevel.Register();
        TrainingLevel.Load();
        Engine.Run(0.1f);
        Object.FindObjectOfType<GameManager>().RespawnPlayer();
        Engine.Run(0.1f);
        return Object.FindObjectOfType<PlayerController>();
    }

    [Fact]
    public void J17_JoystickMovesThePlayerThePadTurnsItsGunsAndTheCameraFollows()
    {
        PlayerController player = TrainingPlayer();
        Transform camera = Object.FindObjectOfType<CameraFollow>().transform;
        Vector3 offset = camera.position - player.transform.position;
        JoystickAdvanced stick = Object.FindObjectOfType<JoystickAdvanced>();

        // Static centre (250, 250), 60 px of travel: 30 px up is half the stick, half of 5 units a second.
        stick.OnPointerDown(Pointer(250f, 250f));
        stick.OnDrag(Pointer(250f, 280f));
        Vector3 start = player.transform.position;
        Engine.Run(1f);
        // Half the stick at 5 units a second gives 2.5 units along z in one second.
        Vector3 moved = start + new Vector3(0f, 0f, 2.5f);
        Near(moved, player.transform.position);
        // While the stick is held, the camera leads by an extra 1.5 units along z. Half a second
        // after release it is back to the plain offset, and the player has not moved.
        Near(moved + offset + new Vector3(0f, 0f, 1.5f), camera.position);
        stick.OnPointerUp(Pointer(250f, 280f));
        Engine.Run(0.5f);
        Near(moved, player.transform.position);
        Near(moved + offset, camera.position);

        // Half the screen's width is 360 degrees: 80 px turn the guns 30 degrees.
        MyTouchPad pad = Object.FindObjectOfType<MyTouchPad>();
        pad.OnPointerDown(Pointer(1000f, 600f));
        pad.OnDrag(Pointer(1080f, 600f));
        Engine.Frame();
        Assert.Equal(30f, player.GetComponent<ComponentFinder>().WeaponPlatform().localEulerAngles.y, 2);
        NoErrors();
    }

    /// <summary>
    /// Disabling the stick mid-drag must drop the touch. The player stays put, the shared touched
    /// flag clears, and the camera's joystick offset returns to zero.
    /// </summary>
    [Fact]
    public void J17_DisablingAHeldJoystickReleasesIt()
    {
        PlayerController player = TrainingPlayer();
        JoystickAdvanced stick = Object.FindObjectOfType<JoystickAdvanced>();
        stick.OnPointerDown(Pointer(250f, 250f));
        stick.OnDrag(Pointer(250f, 280f));
        stick.gameObject.SetActive(false);

        Vector3 start = player.transform.position;
        Engine.Run(1f);
        Near(start, player.transform.position);
        Assert.False(JoystickAdvanced.touched);
        Assert.Equal(Vector3.zero, Object.FindObjectOfType<CameraFollow>().joystickPosition);
    }

    [Fact]
    public void J17_AFrozenPlayerMovesSlowerByTheFreezePower()
    {
        PlayerController player = TrainingPlayer();
        GameObject ice = Engine.CreatePrefab("IceCube");
        ice.AddComponent<HitEffect>();
        SpecialBulletEffectApplyer applyer = player.gameObject.AddComponent<SpecialBulletEffectApplyer>();
        applyer.iceCubePrefab = ice;
        Engine.Frame();
        // Frost of power 0.6 is applied to the player.
        applyer.ApplyEffect(Bullet.BulletSpecialEffect.Frost, 0.6f, 5f, 7);

        // A press 30 px right of the centre is half the stick, 2.5 units a second. Scaled by 1 −
        // 0.6, that gives the expected 1 unit in one second.
        Object.FindObjectOfType<JoystickAdvanced>().OnPointerDown(Pointer(280f, 250f));
        Vector3 start = player.transform.position;
        Engine.Run(1f);
        Near(start + new Vector3(1f, 0f, 0f), player.transform.position);
    }

    [Fact]
    public void J17_OnlyTheLocalPlayerFollowsAndOnlyTheControlsTheSceneHolds()
    {
        Begin();
        // The local ship with no input stays at the origin, and its platform keeps the 40 degrees
        // set on it.
        Transform local = Character("Local", 0, true, null, Vector3.zero).transform;
        Transform platform = Off("WeaponPlatform", local).transform;
        platform.gameObject.SetActive(true);
        platform.localRotation = Quaternion.Euler(0f, 40f, 0f);
        local.GetComponent<ComponentFinder>().weaponPlatform = platform;
        Engine.Run(0.5f);
        Near(Vector3.zero, local.position);
        Assert.Equal(40f, platform.localEulerAngles.y, 2);

        Transform remote = Character("Remote", 2, true, null, new Vector3(5f, 0f, 0f)).transform;
        // These named axes are registered and set, "v" to 0 and the others to 1. The test expects
        // the local ship to cover 5 units along x in one second, the remote one to stay at its
        // spawn, and the platform angle to change.
        foreach (string name in new[] { "h", "v", "Horizontal" })
        {
            CrossPlatformInputManager.VirtualAxis axis = new CrossPlatformInputManager.VirtualAxis(name);
            CrossPlatformInputManager.RegisterVirtualAxis(axis);
            axis.Update(name == "v" ? 0f : 1f);
        }
        Engine.Run(1f);
        Near(new Vector3(5f, 0f, 0f), remote.position);
        Near(new Vector3(5f, 0f, 0f), local.position);
        Assert.Equal(1f, platform.localEulerAngles.y, 2);
    }

    [Fact]
    public void J17_JoystickMovesTheAxesThroughPointerEvents()
    {
        Begin();
        JoystickAdvanced stick = Joystick();
        Assert.True(stick.joystickBorderTransform.gameObject.activeSelf);

        // A press 30 px right of the (300, 300) centre, over 60 px of travel, gives 0.5
        // horizontally.
        stick.OnPointerDown(Pointer(330f, 300f));
        Axes(0.5f, 0f);
        // The finger is 120 px up, but the knob stops at the 60 px limit. The vertical axis is
        // therefore 1 and the knob sits at (300, 360).
        stick.OnDrag(Pointer(300f, 420f));
        Axes(0f, 1f);
        Near(new Vector3(300f, 360f, 0f), stick.joystickImageTransform.position);

        // Release zeroes both axes and returns the knob to the centre.
        stick.OnPointerUp(Pointer(300f, 420f));
        Axes(0f, 0f);
        Near(new Vector3(300f, 300f, 0f), stick.joystickImageTransform.position);
        NoErrors();
    }

    [Fact]
    public void J17_StaticJoystickIgnoresPressOutsideItsStartRadius()
    {
        Begin();
        JoystickAdvanced stick = Joystick();

        // This press is 120 px from the centre, outside the start radius. The stick ignores it and
        // the later drag, even though that drag lands within reach.
        stick.OnPointerDown(Pointer(420f, 300f));
        stick.OnDrag(Pointer(330f, 300f));
        Axes(0f, 0f);
        Near(new Vector3(300f, 300f, 0f), stick.joystickImageTransform.position);
    }

    [Fact]
    public void J17_DynamicJoystickCentresWhereTheFingerLands()
    {
        Begin();
        // The setting is switched on before the stick is built, so the border starts hidden.
        SettingsManager.enableDynJoystick = true;
        JoystickAdvanced stick = Joystick();
        GameObject border = stick.joystickBorderTransform.gameObject;
        Assert.False(border.activeSelf);

        // The border jumps to the finger, and later drags are measured from there: 30 px right
        // gives 0.5. Release hides the border again.
        stick.OnPointerDown(Pointer(800f, 200f));
        Assert.True(border.activeSelf);
        Near(new Vector3(800f, 200f, 0f), border.transform.position);
        stick.OnDrag(Pointer(830f, 200f));
        Axes(0.5f, 0f);
        stick.OnPointerUp(Pointer(830f, 200f));
        Assert.False(border.activeSelf);
    }

    [Fact]
    public void J17_TouchPadAccumulatesItsAxesAndFiresFromTheFireArea()
    {
        Begin();
        GameObject player = Off("Player");
        player.AddComponent<NetworkAgent>();
        player.AddComponent<PlayerController>();
        player.AddComponent<ComponentFinder>();
        WeaponManager weapons = player.AddComponent<WeaponManager>();
        player.SetActive(true);
        // The private shooting flag is read by reflection to see whether the pad has pulled the
        // trigger.
        FieldInfo trigger = typeof(WeaponManager).GetField("shooting", BindingFlags.Instance | BindingFlags.NonPublic);

        GameObject go = Off("TouchPad");
        go.AddComponent<RectTransform>();
        go.AddComponent<Image>();
        MyTouchPad pad = go.AddComponent<MyTouchPad>();
        pad.horizontalAxisName = "LookHorizontal";
        pad.verticalAxisName = "LookVertical";
        pad.fireButtonArea = Ui<RectTransform>("FireArea");
        pad.fireButtonArea.position = new Vector3(1700f, 200f, 0f);
        pad.fireButtonArea.sizeDelta = new Vector2(300f, 300f);
        pad.buttonListener = new GameObject("ButtonsListener").AddComponent<ButtonsListener>();
        go.SetActive(true);
        Engine.Frame();

        // Half the screen's width turns 360 degrees, its height 180.
        pad.OnPointerDown(Pointer(1000f, 500f));
        pad.OnDrag(Pointer(1100f, 500f));
        pad.OnPointerUp(Pointer(1100f, 500f));
        Axes(37.5f, 0f, "Look");
        pad.OnPointerDown(Pointer(1000f, 500f));
        // A press outside the fire area does not shoot.
        Assert.False((bool)trigger.GetValue(weapons));
        pad.OnDrag(Pointer(1040f, 554f));
        Axes(52.5f, 9f, "Look");
        pad.OnPointerUp(Pointer(1040f, 554f));

        // A press at the fire area's centre sets the trigger, and release clears it.
        pad.OnPointerDown(Pointer(1700f, 200f));
        Assert.True((bool)trigger.GetValue(weapons));
        pad.OnPointerUp(Pointer(1700f, 200f));
        Assert.False((bool)trigger.GetValue(weapons));
    }

    [Fact]
    public void J17_DraggedControlStaysInsideItsBorders()
    {
        Begin();
        // The borders are centred at (500, 500) with a size of 400, so they span 300 to 700 on
        // each axis.
        RectTransform borders = Ui<RectTransform>("Borders");
        borders.position = new Vector3(500f, 500f, 0f);
        borders.sizeDelta = new Vector2(400f, 400f);
        GameObject go = Off("FireButton");
        go.AddComponent<RectTransform>().position = new Vector3(500f, 500f, 0f);
        go.AddComponent<ControlElementVisualizer>().borders = borders;
        go.SetActive(true);
        ControlElementVisualizer element = go.GetComponent<ControlElementVisualizer>();

        // The element is grabbed 10 px right of its centre. The drag to (610, 520) keeps that grab
        // offset, putting the element at (600, 520).
        element.OnPointerDown(Pointer(510f, 500f));
        element.OnDrag(Pointer(610f, 520f));
        Near(new Vector3(600f, 520f, 0f), go.transform.position);
        // This drag would put the element at x 750, past the right edge at 700. It stays where the
        // last accepted drag left it rather than moving to the edge.
        element.OnDrag(Pointer(760f, 520f));
        Near(new Vector3(600f, 520f, 0f), go.transform.position);
        element.OnEndDrag(Pointer(760f, 520f));
    }
}
