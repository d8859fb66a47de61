using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen button of one weapon slot type: shows the shots left, the heat as a fill, whether
/// the slot is the active one, and flashes when the slot cannot shoot.
/// </summary>
public class WeaponButtonHelper : MonoBehaviour
{
    public WeaponManager.WeaponType weaponType;

    public Text ammoText;
    public Image heatImage;
    public Image buttonImage;

    public Color activeColor = Color.white;
    public Color inactiveColor = new Color(1f, 1f, 1f, 0.5f);
    public Color errorColor = new Color(1f, 0f, 0f, 1f);

    const float errorFlashTime = 0.5f;
    Color lookColor = Color.white;

    public void SetText(int shots)
    {
        if (ammoText != null)
        {
            ammoText.text = shots.ToString();
        }
    }

    /// <summary>
    /// Heat can go above 1 (the slot locks above 1.1); the fill stays within 0 to 1.
    /// </summary>
    public void SetHeat(float heat)
    {
        if (heatImage != null)
        {
            heatImage.fillAmount = heat > 1f ? 1f : (heat < 0f ? 0f : heat);
        }
    }

    public void ActivateButton(bool active)
    {
        lookColor = active ? activeColor : inactiveColor;
        if (buttonImage != null)
        {
            buttonImage.color = lookColor;
        }
    }

    /// <summary>
    /// The button turns errorColor and eases back to its look over half a second; a new error
    /// restarts the flash. A hidden button does not flash.
    /// </summary>
    public void VisualiseError()
    {
        if (buttonImage == null || !isActiveAndEnabled)
            return;

        StopAllCoroutines();
        StartCoroutine(ErrorFlashCor());
    }

    IEnumerator ErrorFlashCor()
    {
        var flashTime = 0f;
        while (flashTime < errorFlashTime)
        {
            buttonImage.color = Color.Lerp(errorColor, lookColor, flashTime / errorFlashTime);
            flashTime += Time.deltaTime;
            yield return null;
        }
        buttonImage.color = lookColor;
    }

    void OnDisable()
    {
        StopAllCoroutines();
        if (buttonImage != null)
        {
            buttonImage.color = lookColor;
        }
    }
}
