/*
 * Turns pointer presses and drags on a UI image into values on cross-platform virtual axes, acting
 * as an accumulating look pad rather than a self-centring stick. OnEnable registers the axes and
 * sets scale factors from the screen size. A press records an anchor point and starts automatic
 * fire if it lands in the fire area. Each drag sends the scaled offset from that anchor, added to
 * the total kept from earlier drags. Release stores that total and stops firing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(Image))]
public class MyTouchPad : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public enum AxisOption
    {
        Both, // Use both
        OnlyHorizontal, // Only horizontal
        OnlyVertical // Only vertical
    }

    public string horizontalAxisName = "Horizontal"; // The name given to the horizontal axis for the cross platform input
    public string verticalAxisName = "Vertical"; // The name given to the vertical axis for the cross platform input
    public float Xsensitivity = 1f;
    public float Ysensitivity = 1f;
    public RectTransform fireButtonArea;
    public ButtonsListener buttonListener;

    public AxisOption axesToUse = AxisOption.Both; // The options for the axes that the still will use

    Vector2 pointerDelta;

    bool touchSupported;
    /// <summary>
    /// Because this is static, all instances share it, and the last press or release on any pad
    /// sets it.
    /// </summary>
    public static bool touched;

    Vector3 m_StartPos;
    Vector2 m_PreviousDelta;
    Vector3 m_JoytickOutput;
    bool m_UseX; // Toggle for using the x axis
    bool m_UseY; // Toggle for using the Y axis
    CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis; // Reference to the joystick in the cross platform input
    CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis; // Reference to the joystick in the cross platform input

    Vector2 m_PreviousTouchPos; // Used for relative movement    
    Vector2 m_Center;
    Image m_Image;
    Vector2 m_PreviousMouse;

    Vector2 prevAxisValue;
    Vector2 axisValue;
    float touchPadWidth;
    float touchPadHeight;

    float horizontalContolCoeff;
    float verticalControlCoeff;


    void OnEnable()
    {
        // On other platforms the anchor comes from the mouse position instead of the event
        // position.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            touchSupported = true;
        }

        CreateVirtualAxes();

        // The pad is taken as half the screen wide and the full screen high, whatever the image's
        // size, and this is read only on enable. Example on 1920x1080: the coefficients are
        // 360/960 = 0.375 and 180/1080 ≈ 0.167, so at sensitivity 1 a drag across the full pad
        // width moves the horizontal axis by 360.
        touchPadWidth = Screen.width / 2f;
        touchPadHeight = Screen.height;
        horizontalContolCoeff = 360 / touchPadWidth;
        verticalControlCoeff = 180 / touchPadHeight;

        // Pushes the stored total, which is zero right after CreateVirtualAxes, so the axes start
        // from a known value.
        UpdateVirtualAxes(Vector2.zero);
    }


    void Start()
    {
        m_Image = GetComponent<Image>();
        // This is only an initial anchor; OnPointerDown replaces it before any drag.
        m_Center = (Vector2)m_Image.transform.position;
    }

    public void CreateVirtualAxes()
    {
        // set axes to use
        m_UseX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
        m_UseY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);

        if (m_UseX)
        {
            // The old axis under the same name is removed first, so each enable registers fresh
            // axis objects.
            if (CrossPlatformInputManager.AxisExists(horizontalAxisName))
            {
                CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
            }

            // create new axes based on axes to use
            m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
            CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);
        }
        if (m_UseY)
        {
            if (CrossPlatformInputManager.AxisExists(verticalAxisName))
            {
                CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
            }

            m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
            CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
        }

        // Resets the accumulated value, so re-enabling the pad returns both axes to zero.
        prevAxisValue = Vector2.zero;
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (touchSupported)
        {
            m_Center = data.position;
        }
        else
        {
            m_Center = Input.mousePosition;
        }
       
        // The fire-area test uses the event position on every platform, not the mouse position.
        if(RectTransformUtility.RectangleContainsScreenPoint(fireButtonArea, data.position, data.pressEventCamera))
        {
            buttonListener.PlayerWeaponFireAuto(true);
        }
        touched = true;
    }

    //------------------------------------
    public void OnDrag(PointerEventData data)
    {
        // The offset is measured from the press point, not from the previous drag event. Example
        // with the 1920x1080 factors: a 100-pixel rightward drag adds 37.5 to the stored total.
        pointerDelta = new Vector2(data.position.x - m_Center.x, data.position.y - m_Center.y);
        pointerDelta.x = pointerDelta.x * Xsensitivity * horizontalContolCoeff;
        pointerDelta.y = pointerDelta.y * Ysensitivity * verticalControlCoeff;

        UpdateVirtualAxes(pointerDelta);
    }

    void UpdateVirtualAxes(Vector2 newValue)
    {
        // The axis value is the total kept at the last release plus the current drag offset.
        axisValue = prevAxisValue + newValue;
        if (m_UseX)
        {
            m_HorizontalVirtualAxis.Update(axisValue.x);
        }

        if (m_UseY)
        {
            m_VerticalVirtualAxis.Update(axisValue.y);
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        // The last output becomes the new base, so the next drag continues from it instead of
        // snapping back.
        prevAxisValue = axisValue;
        // This is called on every release, even when the press started outside the fire area.
        buttonListener.PlayerWeaponFireAuto(false);
        touched = false;
    }
}
