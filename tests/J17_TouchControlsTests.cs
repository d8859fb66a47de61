using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using static J13J19Scene;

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
        Engine.Frame();
        return stick;
    }

    static PointerEventData Pointer(float x, float y)
    {
        Input.mousePosition = new Vector3(x, y, 0f);
        return new PointerEventData { position = new Vector2(x, y) };
    }

    static void Axes(float horizontal, float vertical, string prefix = "")
    {
        Assert.Equal(horizontal, CrossPlatformInputManager.GetAxis(prefix + "Horizontal"), 3);
        Assert.Equal(vertical, CrossPlatformInputManager.GetAxis(prefix + "Vertical"), 3);
    }

    [Fact]
    public void J17_JoystickMovesTheAxesThroughPointerEvents()
    {
        Begin();
        JoystickAdvanced stick = Joystick();
        Assert.True(stick.joystickBorderTransform.gameObject.activeSelf);

        stick.OnPointerDown(Pointer(330f, 300f));
        Axes(0.5f, 0f);
        stick.OnDrag(Pointer(300f, 420f));
        Axes(0f, 1f);
        Near(new Vector3(300f, 360f, 0f), stick.joystickImageTransform.position);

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

        stick.OnPointerDown(Pointer(420f, 300f));
        stick.OnDrag(Pointer(330f, 300f));
        Axes(0f, 0f);
        Near(new Vector3(300f, 300f, 0f), stick.joystickImageTransform.position);
    }

    [Fact]
    public void J17_DynamicJoystickCentresWhereTheFingerLands()
    {
        Begin();
        SettingsManager.enableDynJoystick = true;
        JoystickAdvanced stick = Joystick();
        GameObject border = stick.joystickBorderTransform.gameObject;
        Assert.False(border.activeSelf);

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
        Assert.False((bool)trigger.GetValue(weapons));
        pad.OnDrag(Pointer(1040f, 554f));
        Axes(52.5f, 9f, "Look");
        pad.OnPointerUp(Pointer(1040f, 554f));

        pad.OnPointerDown(Pointer(1700f, 200f));
        Assert.True((bool)trigger.GetValue(weapons));
        pad.OnPointerUp(Pointer(1700f, 200f));
        Assert.False((bool)trigger.GetValue(weapons));
    }

    [Fact]
    public void J17_DraggedControlStaysInsideItsBorders()
    {
        Begin();
        RectTransform borders = Ui<RectTransform>("Borders");
        borders.position = new Vector3(500f, 500f, 0f);
        borders.sizeDelta = new Vector2(400f, 400f);
        GameObject go = Off("FireButton");
        go.AddComponent<RectTransform>().position = new Vector3(500f, 500f, 0f);
        go.AddComponent<ControlElementVisualizer>().borders = borders;
        go.SetActive(true);
        ControlElementVisualizer element = go.GetComponent<ControlElementVisualizer>();

        element.OnPointerDown(Pointer(510f, 500f));
        element.OnDrag(Pointer(610f, 520f));
        Near(new Vector3(600f, 520f, 0f), go.transform.position);
        element.OnDrag(Pointer(760f, 520f));
        Near(new Vector3(600f, 520f, 0f), go.transform.position);
        element.OnEndDrag(Pointer(760f, 520f));
    }
}
