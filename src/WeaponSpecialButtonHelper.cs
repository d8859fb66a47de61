using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen button of a special weapon: shows its ammo text and cooldown fill, and flashes on an
/// error. It is matched to its ShooterSpecial by the number in the object name.
/// </summary>
public class WeaponSpecialButtonHelper : MonoBehaviour
{
    public Text ammoText;
    public Image cooldownImage;
    public Image buttonImage;
    public Color errorColor = new Color(1f, 0f, 0f, 1f);

    int myNum;
    float cooldownStartTime;
    float cooldownTime;
    bool cooldown;
    const float errorFlashTime = 0.5f;
    bool defaultColorRead;
    Color defaultColor;

    /// <summary>
    /// The first run of digits in the object name, e.g. "SpecialButton2" gives 2, parsed the same
    /// way as ShooterSpecial.GetMyNum. A name with no digits gives 0.
    /// </summary>
    public int GetMyNum()
    {
        if (myNum == 0)
        {
            Match m = Regex.Match(gameObject.transform.name, @"(\d+)");
            if (m.Success)
            {
                myNum = int.Parse(m.Groups[1].Value);
            }
        }
        return myNum;
    }

    public void SetText(string text)
    {
        if (ammoText != null)
        {
            ammoText.text = text;
        }
    }

    /// <summary>
    /// The fill starts full and empties over the given seconds of game time, the same clock the
    /// weapon counts its cooldown with. The start time is absolute, so it stays right while the
    /// button is hidden.
    /// </summary>
    public void VisualiseCooldown(float seconds)
    {
        cooldownStartTime = Time.time;
        cooldownTime = seconds;
        cooldown = true;
        UpdateCooldown();
    }

    /// <summary>
    /// Ends a cooldown display at once.
    /// </summary>
    public void ResetCooldown()
    {
        cooldown = false;
        UpdateCooldown();
    }

    /// <summary>
    /// The button turns errorColor and eases back over half a second; a new error restarts the
    /// flash. A hidden button does not flash.
    /// </summary>
    public void VisualiseError()
    {
        if (buttonImage == null || !isActiveAndEnabled)
            return;

        if (!defaultColorRead)
        {
            defaultColor = buttonImage.color;
            defaultColorRead = true;
        }

        StopAllCoroutines();
        StartCoroutine(ErrorFlashCor());
    }

    void Update()
    {
        if (cooldown)
        {
            UpdateCooldown();
        }
    }

    void UpdateCooldown()
    {
        var timeLeft = cooldownTime - (Time.time - cooldownStartTime);
        if (timeLeft <= 0 || cooldownTime <= 0)
        {
            cooldown = false;
        }

        if (cooldownImage != null)
        {
            cooldownImage.fillAmount = cooldown ? timeLeft / cooldownTime : 0f;
        }
    }

    IEnumerator ErrorFlashCor()
    {
        var flashTime = 0f;
        while (flashTime < errorFlashTime)
        {
            buttonImage.color = Color.Lerp(errorColor, defaultColor, flashTime / errorFlashTime);
            flashTime += Time.deltaTime;
            yield return null;
        }
        buttonImage.color = defaultColor;
    }

    void OnDisable()
    {
        StopAllCoroutines();
        if (defaultColorRead)
        {
            buttonImage.color = defaultColor;
        }
    }
}
