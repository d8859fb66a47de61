using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chat feed entry: the sender's name coloured by side, the message text and icon picked by the
/// message type, then fades and destroys itself after lifeTime, like KillMessage.
/// </summary>
public class ChatMessage : MonoBehaviour
{
    public Text senderText;
    public Text messageText;
    public Image messageImage;

    /// <summary>
    /// Indexed by message type: localisation keys (a missing key is shown as written) and icons.
    /// </summary>
    public string[] messageKeys = new string[0];
    public Sprite[] messageSprites = new Sprite[0];

    public Color neutralColor,
                 enemyColor,
                 allyColor;

    public float lifeTime = 3f;

    const float effectTime = 0.5f;
    Sprite messageSprite;
    CanvasGroup canvasGroup;

    /// <summary>
    /// The icon for the last message type given to Initialize; null when the type has none.
    /// </summary>
    public Sprite MessageSprite
    {
        get { return messageSprite; }
    }

    public void Initialize(string senderName, int messageType, NetworkMsgVisualizer.SenderType senderType)
    {
        messageSprite = messageType >= 0 && messageType < messageSprites.Length ? messageSprites[messageType] : null;

        if (senderText != null)
        {
            senderText.text = senderName;

            if (senderType == NetworkMsgVisualizer.SenderType.Neutral)
            {
                senderText.color = neutralColor;
            }
            else if (senderType == NetworkMsgVisualizer.SenderType.Enemy)
            {
                senderText.color = enemyColor;
            }
            else if (senderType == NetworkMsgVisualizer.SenderType.Ally)
            {
                senderText.color = allyColor;
            }
        }

        if (messageText != null)
        {
            messageText.text = messageType >= 0 && messageType < messageKeys.Length ? LocalisationManager.Translate(messageKeys[messageType]) : string.Empty;
        }

        if (messageImage != null)
        {
            messageImage.sprite = messageSprite;
        }

        canvasGroup = GetComponent<CanvasGroup>();
        StartCoroutine(ChatMessageLifeTime());
    }

    IEnumerator ChatMessageLifeTime()
    {
        // Real time, as in KillMessage: lifeTime minus the 0.5 s fade solid, then the fade.
        float showEndTime = Time.realtimeSinceStartup + lifeTime - effectTime;

        while (Time.realtimeSinceStartup <= showEndTime)
        {
            yield return null;
        }

        showEndTime = Time.realtimeSinceStartup + effectTime;

        while (Time.realtimeSinceStartup <= showEndTime)
        {
            if (canvasGroup != null)
            {
                canvasGroup.alpha = (showEndTime - Time.realtimeSinceStartup) / effectTime;
            }

            yield return null;
        }

        Destroy(gameObject);
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
