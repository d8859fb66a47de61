/*
 * A touch or mouse joystick that writes a direction onto two CrossPlatformInputManager virtual
 * axes and, optionally, onto a CameraFollow. In static mode the knob rests at a fixed spot, and
 * only presses that start near it count. In dynamic mode the joystick appears wherever the press
 * lands. OnEnable registers the axes and waits until the end of the frame to measure the rects,
 * which set the radii. Pointer down, drag and up then update the knob, the axes and the shared
 * touched flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public class JoystickAdvanced : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public string horizontalAxisName = "h";

    public string verticalAxisName = "v";

    public float Xsensitivity = 1f;

    public float Ysensitivity = 1f;

    public bool moveCamera;

    public RectTransform joystickImageTransform, joystickBorderTransform, staticJoystickPositionTr;

    public Canvas canvas;

    private Vector2 pointerDelta;

    // Is the device running on a touch input?
    private bool touchSupported;

    /// <summary>
    /// Static, so it reflects the last pointer event on any joystick instance.
    /// </summary>
    public static bool touched = false;

    Image joystickImage;

    GameObject joystickBorderGo;

    Vector2 joyPosV2;

    Vector2 direction;

    Vector3 m_JoytickOutput;
    CrossPlatformInputManager.VirtualAxis m_HorizontalVirtualAxis;
    CrossPlatformInputManager.VirtualAxis m_VerticalVirtualAxis;

    Vector2 m_PreviousTouchPos;

    Vector2 m_Center;

    Image m_Image;

    Vector2 m_PreviousMouse;

    Vector2 prevAxisValue;

    float joystickMoveRadius,
          staticJoystickStartRadius,
          touchPadHeight;

    bool staticJoystick;

    bool correctJoystickStart;

    CameraFollow cameraFollow;

    // Use this for initialization
    private void Start()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            touchSupported = true;
        }

        joystickImage = joystickImageTransform.GetComponent<Image>();
        joystickBorderGo = joystickBorderTransform.gameObject;

        if (moveCamera)
        {
            var camera = ObjectFinder.GetCamera();

            if (camera != null)
            {
                cameraFollow = camera.GetComponent<CameraFollow>();
            }

            if (cameraFollow == null)
            {
                // Turning moveCamera off here means the handlers below reach cameraFollow under
                // moveCamera only when a component was found.
                moveCamera = false;
            }
        }
    }


    public void ResetSize()
    {
        // This is the largest knob offset in screen pixels. For example, with a border 200 wide, a
        // knob 80 wide and a scale factor of 1.5, it is (200 - 80) * 1.5 / 2 = 90. The start
        // radius for the same border is 1.15 * 200 * 1.5 / 2 = 172.5.
        joystickMoveRadius = (joystickBorderTransform.rect.width - joystickImageTransform.rect.width) * canvas.scaleFactor / 2f;

        staticJoystickStartRadius = 1.15f * joystickBorderTransform.rect.width * canvas.scaleFactor / 2f;

        SetStaticJoystick(!SettingsManager.enableDynJoystick);
    }

    public IEnumerator GetRectWidth()
    {
        // Waiting until the end of the frame lets layout settle, so the rect widths that ResetSize
        // reads are final.
        yield return new WaitForEndOfFrame();

        ResetSize();
    }

    void OnEnable()
    {
        CreateVirtualAxes();

        if (cameraFollow != null)
        {
            cameraFollow.joystickPosition = Vector3.zero;
        }
        
        StartCoroutine(GetRectWidth());
    }

    public void SetStaticJoystick(bool _static)
    {
        staticJoystick = _static;

        // Fetched lazily, since this public method can run before Start has cached these.
        if (joystickImage == null)
        {
            joystickImage = joystickImageTransform.GetComponent<Image>();
        }

        if (joystickBorderGo == null)
        {
            joystickBorderGo = joystickBorderTransform.gameObject;
        }

        if (staticJoystick)
        {
            joystickBorderGo.SetActive(true);
            joystickImage.enabled = true;

            joystickImageTransform.position = staticJoystickPositionTr.position;
            joystickBorderTransform.position = staticJoystickPositionTr.position;
        }
        else
        {
            joystickBorderGo.SetActive(false);
            joystickImage.enabled = false;
        }
    }

    public void CreateVirtualAxes()
    {
        // Axes are keyed by name, so any axis already registered under that name is removed before
        // a new one is registered on each enable.
        if (CrossPlatformInputManager.AxisExists(horizontalAxisName))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(horizontalAxisName);
        }

        m_HorizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_HorizontalVirtualAxis);

        if (CrossPlatformInputManager.AxisExists(verticalAxisName))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(verticalAxisName);
        }

        m_VerticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_VerticalVirtualAxis);
    }

    public void OnPointerDown(PointerEventData data)
    {
        touched = true;

        if (staticJoystick)
        {
            m_Center = staticJoystickPositionTr.position;

            pointerDelta = new Vector2(data.position.x - m_Center.x, data.position.y - m_Center.y);

            // Presses outside the ring around the static knob are ignored, and OnDrag then ignores
            // the drag as well.
            if (pointerDelta.magnitude < staticJoystickStartRadius)
            {
                correctJoystickStart = true;

                if (pointerDelta.magnitude > joystickMoveRadius)
                {
                    pointerDelta = pointerDelta.normalized * joystickMoveRadius;
                }

                joyPosV2 = m_Center + pointerDelta;

                joystickImageTransform.position = new Vector3(joyPosV2.x, joyPosV2.y, 0f);

                // This equals pointerDelta / joystickMoveRadius, a vector of length 0 to 1. For
                // example, a 45 px offset with radius 90 gives magnitude 0.5.
                direction = pointerDelta.normalized * pointerDelta.magnitude / joystickMoveRadius;
                UpdateVirtualAxes(direction);
                
                if (moveCamera)
                {
                    // The screen y axis becomes world z for the camera.
                    cameraFollow.joystickPosition = new Vector3(direction.x, 0f, direction.y);
                }
            }
            else
            {
                correctJoystickStart = false;
            }
        }
        else
        {
            if (touchSupported)
            {
                // The dynamic joystick centers on the press itself and sends no axis value until
                // the first drag.
                m_Center = data.position;
            }
            else
            {
                m_Center = Input.mousePosition;
            }

            joystickImage.enabled = true;
            joystickBorderGo.SetActive(true);

            joystickImageTransform.position = m_Center;
            joystickBorderTransform.position = m_Center;
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (staticJoystick && !correctJoystickStart)
        {
            return;
        }

        pointerDelta = new Vector2(data.position.x - m_Center.x, data.position.y - m_Center.y);

        // The knob is clamped to the ring, so the axis values never exceed length 1.
        if (pointerDelta.magnitude > joystickMoveRadius)
        {
            pointerDelta = pointerDelta.normalized * joystickMoveRadius;
        }

        joyPosV2 = m_Center + pointerDelta;

        joystickImageTransform.position = new Vector3(joyPosV2.x, joyPosV2.y, 0f);

        direction = pointerDelta.normalized * pointerDelta.magnitude / joystickMoveRadius;
        UpdateVirtualAxes(direction);

        if (moveCamera)
        {
            cameraFollow.joystickPosition = new Vector3(direction.x, 0f, direction.y);
        }
    }

    void UpdateVirtualAxes(Vector2 newValue)
    {
        m_HorizontalVirtualAxis.Update(newValue.x);
        m_VerticalVirtualAxis.Update(newValue.y);
    }

    public void OnPointerUp(PointerEventData data)
    {
        m_HorizontalVirtualAxis.Update(0f);
        m_VerticalVirtualAxis.Update(0f);

        touched = false;

        correctJoystickStart = false;

        if (!staticJoystick)
        {
            joystickImage.enabled = false;
            joystickBorderGo.SetActive(false);
        }
        else
        {
            // The static knob snaps back to its rest position. The dynamic joystick is hidden
            // instead.
            joystickImageTransform.position = staticJoystickPositionTr.position;
        }
        
        if (moveCamera)
        {
            cameraFollow.joystickPosition = Vector3.zero;
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();

        // A finger still holding the joystick gets no OnPointerUp once it is disabled, so the
        // axes, the touch and the camera steering are released here.
        m_HorizontalVirtualAxis.Update(0f);
        m_VerticalVirtualAxis.Update(0f);

        touched = false;

        correctJoystickStart = false;

        if (cameraFollow != null)
        {
            cameraFollow.joystickPosition = Vector3.zero;
        }
    }
}
