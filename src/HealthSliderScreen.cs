/*
 * Colors a screen health bar's fill by the health fraction when changeColors is set, blending
 * between the min, middle and max colors. FindComponents locates the fill image by its child name,
 * which SetValue needs.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthSliderScreen : HealthSlider
{
    public Color MaxHealthColor = new Color(0f, 1f, 0f, 0.5f),
                 MiddleHealthColor = new Color(1f, 1f, 0f, 0.5f),
                 MinHealthColor = new Color(1f, 0f, 0f, 1f);

    public bool changeColors;

    Image healthSliderUiFillImage;

    public override void SetValue(bool show, float health, float maxHealth)
    {
        base.SetValue(show, health, maxHealth);

        if (changeColors)
        {
            // Each half of the range maps onto 0 to 1. For example, with health 75 of 100, t =
            // 0.75 * 2 - 1 = 0.5, giving a color midway between middle and max. With health 25, t
            // = 0.5 between min and middle.
            if (health > maxHealth / 2f)
            {
                healthSliderUiFillImage.color = Color.Lerp(MiddleHealthColor, MaxHealthColor, health / maxHealth * 2f - 1f);
            }
            else
            {
                healthSliderUiFillImage.color = Color.Lerp(MinHealthColor, MiddleHealthColor, health / maxHealth * 2f);
            }
        }
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        
        if (changeColors)
        {
            // Inactive children are searched too. If several children share the name, the last one
            // found is used.
            var transforms = transform.GetComponentsInChildren<Transform>(true);

            foreach (var tr in transforms)
            {
                if (tr.name == "HealthSliderFill")
                {
                    healthSliderUiFillImage = tr.GetComponent<Image>();
                }
            }
        }
    }
}
