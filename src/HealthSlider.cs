/*
 * Base health bar: Awake finds a child Slider and sets its maximum to 1, and SetValue shows health
 * as a fraction of maxHealth. The other virtual members are empty hooks for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthSlider : MonoBehaviour
{
    protected Slider slider;
        
    void Awake()
    {
        FindComponents();
    }
    
    public virtual void Initialize(Transform owner, string ownerName, bool isAlly, float healthBarOffset, int level)
    {        
    }
    
    public virtual void UpdateProps(bool _isAlly, int _level)
    {
    }
    
    public virtual void SetInvisible(bool invisible)
    {
    }
    
    public virtual void ShowChatMessageIcon(Sprite _sprite)
    {        
    }
    
    protected virtual void FindComponents()
    {
        slider = GetComponentInChildren<Slider>();
        slider.maxValue = 1f;
    }
    
    public virtual void SetValue(bool show, float health, float maxHealth)
    {
        // 30 health of 120 sets the slider to 0.25; the show flag is not used here.
        slider.value = health / maxHealth;
    }

    public virtual void DisableHealthSlider()
    {
    }
        
    public virtual void DestroyHealthSlider()
    {
    }
}
