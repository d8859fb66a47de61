/*
 * Shows a kill feed entry with the killer and victim names colored by the killer's side. After
 * lifeTime seconds, less a short fade, it fades out and destroys itself. Timing uses real time, so
 * the time scale does not affect it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class KillMessage : MonoBehaviour
{
    public GameObject messageTextGo;

    public Text killerText,
        killedText;

    public enum KillMessageType
    {
        Regular,
        MyFrag,
        MeFragged
    }

    public Color neutralColor, 
                 enemyColor, 
                 allyColor;
    
    float showEndTime;
    float effectTime = 0.5f;

    public float lifeTime = 3f;

    CanvasGroup canvasGroup;

    void Awake()
    {
        if (messageTextGo != null)
        {
            // Localisation is set up on the message text before Initialize fills in the names.
            LocalisationManager.Initialise(messageTextGo);
        }
    }

    public void Initialize(string killerName, string killedName, NetworkMsgVisualizer.SenderType killerNameType)
    {
        if (killerText != null)
        {
            killerText.text = killerName;

            if (killerNameType == NetworkMsgVisualizer.SenderType.Neutral)
            {
                killerText.color = neutralColor;
            }
            else if (killerNameType == NetworkMsgVisualizer.SenderType.Enemy)
            {
                killerText.color = enemyColor;
            }
            else if (killerNameType == NetworkMsgVisualizer.SenderType.Ally)
            {
                killerText.color = allyColor;
            }
        }

        if (killedText != null)
        {
            killedText.text = killedName;

            if (killerNameType == NetworkMsgVisualizer.SenderType.Neutral)
            {
                killedText.color = neutralColor;
            }
            else if (killerNameType == NetworkMsgVisualizer.SenderType.Enemy)
            {
                // The victim takes the opposite side's color: an enemy killer's victim shows
                // allyColor, and an ally killer's victim shows enemyColor.
                killedText.color = allyColor;
            }
            else if (killerNameType == NetworkMsgVisualizer.SenderType.Ally)
            {
                killedText.color = enemyColor;
            }
        }

        StartCoroutine(KillMessageLifeTime());

        canvasGroup = GetComponent<CanvasGroup>();
    }

    IEnumerator KillMessageLifeTime()
    {
        // With the defaults, the entry holds at full alpha for 3 - 0.5 = 2.5 s.
        showEndTime = Time.realtimeSinceStartup + lifeTime - effectTime;

        while (Time.realtimeSinceStartup <= showEndTime)
        {
            yield return null;
        }

        showEndTime = Time.realtimeSinceStartup + effectTime;

        while(Time.realtimeSinceStartup <= showEndTime)
        {
            // Alpha falls linearly to 0 over effectTime. For example, with 0.25 s remaining, the
            // alpha is 0.25 / 0.5 = 0.5.
            canvasGroup.alpha = (showEndTime - Time.realtimeSinceStartup) / effectTime;

            yield return null;
        }

        Destroy(gameObject);
    }

    void OnDisable()
    {
        // Disabling stops the lifetime. This class never restarts it, so the entry stays until
        // something else removes it.
        StopAllCoroutines();
    }
}
