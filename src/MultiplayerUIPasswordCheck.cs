/*
 * Gates joining a password-protected room. The expected password is set from outside through
 * SetPassword, and the player's text arrives through the input field's end-edit event.
 * CheckPassword then either asks the NetworkLauncher to join or flashes the field red.
 * FindComponents wires the event, finds the launcher and records the field's starting colour,
 * which activation restores while clearing both passwords.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MultiplayerUIPasswordCheck : UISingleScreenBase
{
    public InputField passwordInputField;

    string roomPassword;
    string enteredPassword;

    NetworkLauncher networkLauncher;

    Image inputFieldImage;
    Color wrongPasswordColor = new Color(1f, 0f, 0f);
    Color defaultColor;
    /// <summary>
    /// Elapsed and total seconds of the wrong-password flash.
    /// </summary>
    float flasShowTime;
    float flasMaxShowTime = 0.5f;

    //********************************PUBLIC METHODS************************************

    protected override void ActionsOnActivation()
    {
        // Both passwords are cleared on every activation, so SetPassword must be called again
        // after each activation before a check can match.
        inputFieldImage.color = defaultColor;
        passwordInputField.text = null;
        roomPassword = null;
        enteredPassword = null;
    }

    protected override void ActionsOnDeactivation()
    {

    }

    public void SetPassword(string newPassWord)
    {
        roomPassword = newPassWord;
    }

    public void EnterPassword(string passWord)
    {
        enteredPassword = passWord;
    }

    public void CheckPassword()
    {
        // Ordinal string comparison of the last end-edit text with the room password.
        if (enteredPassword == roomPassword)
        {
            networkLauncher.JoinRoomWithPassword();
        }
        else
        {
            StartCoroutine(WrongPasswordVisualisationCor());
        }
    }

    //********************************PROTECTED METHODS**********************************

    protected IEnumerator WrongPasswordVisualisationCor()
    {
        // Example at 60 fps: deltaTime is about 0.0167, so the colour starts pure red and reaches
        // the default after about 30 frames (0.5 / 0.0167).
        flasShowTime = 0;

        while (flasShowTime < flasMaxShowTime)
        {
            inputFieldImage.color = Color.Lerp(wrongPasswordColor, defaultColor, flasShowTime / flasMaxShowTime);
            flasShowTime += Time.deltaTime; 
            yield return null;
        }

        // The loop stops before the blend factor reaches 1, so the exact default colour is written
        // afterwards.
        inputFieldImage.color = defaultColor;
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        // Assigning a fresh event to onEndEdit drops any listeners set on it earlier, leaving
        // EnterPassword as the only handler.
        InputField.SubmitEvent onSubmitEvent = new InputField.SubmitEvent();
        onSubmitEvent.AddListener(EnterPassword);
        passwordInputField.onEndEdit = onSubmitEvent;

        networkLauncher = FindObjectOfType<NetworkLauncher>();
        inputFieldImage = passwordInputField.GetComponent<Image>();
        // Captured once here, so activation and the flash coroutine both return to the field's
        // original colour.
        defaultColor = inputFieldImage.color;
    }
}
