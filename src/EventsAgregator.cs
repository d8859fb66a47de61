/*
 * Static relay between the parts of the controls settings screen: each raise method calls its
 * event's handlers with the arguments unchanged, or does nothing while none are attached. Because
 * the events are static, handlers stay attached across scene loads until they are removed with -=.
 */
using UnityEngine;

/// <summary>
/// Static events for the controls settings screen: the screen opening, and a control element
/// being picked and moved.
/// </summary>
public static class EventsAgregator
{
    public delegate void ControlElementsSettingsScreenActivatedEvent();
    public static event ControlElementsSettingsScreenActivatedEvent OnControlElementsSettingsScreenActivated;

    public delegate void ControlElementSelectedEvent(RectTransform element, bool selected);
    public static event ControlElementSelectedEvent OnControlElementSelected;

    public delegate void ControlElementPositionChangeEvent(Vector3 position);
    public static event ControlElementPositionChangeEvent OnControlElementPositionChange;

    public static void ControlElementsSettingsScreenActivated()
    {
        // An event with no handlers is null, and calling it would throw a NullReferenceException.
        if (OnControlElementsSettingsScreenActivated != null) OnControlElementsSettingsScreenActivated();
    }

    public static void ControlElementSelected(RectTransform element, bool selected)
    {
        if (OnControlElementSelected != null) OnControlElementSelected(element, selected);
    }

    public static void ControlElementPositionChange(Vector3 position)
    {
        if (OnControlElementPositionChange != null) OnControlElementPositionChange(position);
    }
}
