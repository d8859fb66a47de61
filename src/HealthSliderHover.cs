/*
 * A world-anchored health bar that follows its owner on screen, with an optional name label,
 * team-colored target frames, a level icon and a chat icon. Initialize moves the bar onto the
 * health bar canvas and the name onto the text canvas, then starts following at once when
 * maxLifeTime is zero, or hides the bar until SetValue shows it. FollowOwner projects the owner
 * into screen space each frame while showCorRunning is set and parks both elements far off screen
 * when the owner is behind the camera or outside the screen margin. Show fades a timed bar out and
 * then calls DisableHealthSlider. OnEnable restarts the coroutines that OnDisable stopped, using
 * the running flags.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HealthSliderHover : HealthSlider
{
    public Text nameText;
    public Image sliderImage, targetFrameImage, targetFrameImageThirdPerson, chatIconImage, levelIconImage;

    /// <summary>
    /// Multipliers on one twelfth of the screen height, applied in FindComponents.
    /// </summary>
    public float baseHealthBarOffset = 1f, baseNameOffset = 1.05f;
    /// <summary>
    /// Added to the owner's Initialize offset to get a world-space height above the owner for
    /// third-person mode.
    /// </summary>
    public float thirdPersonOffset = 1f;

    float lifeTime,
          fadeTime,
          stayTime,
          showChatIconTime;

    /// <summary>
    /// Zero means the bar stays shown at all times, as in team modes. A positive value makes each
    /// SetValue(show) display the bar for that many seconds.
    /// </summary>
    public float maxLifeTime = 2f;

    public Color allyColor = new Color(0f, 1f, 0f, 0.5f),
                enemyColor = new Color(1f, 0f, 0f, 0.5f);
    
    float screenLeftBorder,
          screenRightBorder,
          screenTopBorder,
          screenBottomBorder;

    Transform ownerTransform,
              myTransform,
              textTransform;
    
    CanvasGroup canvasGroup;

    Vector3 healthBarOffset,
            twinStickNameOffset;
    
    Vector3 worldPos,
            screenPos;
    
    Coroutine followOwnerCor,
              showCor,
              showChatIconCor;

    bool initialized;

    bool showCorRunning,
         followCorRunning,
         showChatIconCorRunning;

    /// <summary>
    /// Set while the bar sits at the off-screen park position. It lets FollowOwner park only once,
    /// and ShowChatMessageIcon ignores messages while it is set.
    /// </summary>
    bool sliderParked = false;

    /// <summary>
    /// Upper alpha limit that Show and SetValue use, so an invisible owner's bar stays transparent
    /// even when it is hit.
    /// </summary>
    private float maxAlpha = 1f;

    Camera mainCamera;

    public override void Initialize(Transform owner, string ownerName, bool isAlly, float _healthBarOffset, int _level)
    {
        ownerTransform = owner;

        var hpCanvasTr = ObjectFinder.GetHealthBarCanvasTransform();
        var textCanvasTr = ObjectFinder.GetTextCanvasTransform();

        mainCamera = ObjectFinder.GetCamera();
        cameraTransform = mainCamera.transform;

        // Destroy is deferred to the end of the frame, so it returns at once: the name text stays
        // under this object and goes with it.
        if (hpCanvasTr == null)
        {
            Destroy(gameObject);
            return;
        }

        // The name text is moved to the text canvas later, so from here on it no longer follows
        // this object's hierarchy.
        myTransform.SetParent(hpCanvasTr);
        myTransform.localScale = new Vector3(1f, 1f, 1f);

        ParkSlider();

        //Team based game modes
        if (PlayerSpawner.TeamBasedGameMode)
        {
            // Team modes keep bars permanently visible, which sends control to the else branch
            // below that starts FollowOwner.
            maxLifeTime = 0f;

            if (targetFrameImage != null)
            {
                targetFrameImage.color = isAlly ? allyColor : enemyColor;
            }

            if (targetFrameImageThirdPerson != null)
            {
                targetFrameImageThirdPerson.color = isAlly ? allyColor : enemyColor;
            }
        }
        else
        {
            if (targetFrameImage != null)
            {
                targetFrameImage.enabled = false;
            }

            if (targetFrameImageThirdPerson != null)
            {
                targetFrameImageThirdPerson.enabled = false;
            }
        }


        if (nameText != null)
        {
            textTransform = nameText.transform;
            textTransform.SetParent(textCanvasTr);
            nameText.text = ownerName;
        }

        sliderImage.color = isAlly ? allyColor : enemyColor;

        if (maxLifeTime > 0f)
        {
            // Runs before initialized is set. Its SetActive(false) therefore fires OnDisable, and
            // the OnEnable triggered later by SetValue restarts FollowOwner.
            DisableHealthSlider();
        }
        else
        {
            // In permanent mode, no Show coroutine runs. This flag alone is what allows
            // FollowOwner to position the bar.
            showCorRunning = true;
            followOwnerCor = StartCoroutine(FollowOwner());
        }

        SetThirdPersonMode(SettingsManager.enableThirdPersonMode);
        thirdPersonOffsetV3 = new Vector3(0f, thirdPersonOffset + _healthBarOffset, 0f);

        if (levelIconImage != null)
        {
            levelIconImage.sprite = ExperienceVisualizer.GetLevelSprite(_level);
        }

        initialized = true;
    }

    /// <summary>
    /// Shows at most one target frame, the one that matches the camera mode, and only in team
    /// modes. Outside team modes both frames stay off. The method is also a SettingsManager event
    /// handler while the object is enabled.
    /// </summary>
    void SetThirdPersonMode(bool _thirdPersonMode)
    {
        thirdPersonMode = _thirdPersonMode;
        if (thirdPersonMode)
        {
            if (targetFrameImage != null)
            {
                targetFrameImage.enabled = false;
            }

            if (targetFrameImageThirdPerson != null)
            {
                targetFrameImageThirdPerson.enabled = PlayerSpawner.TeamBasedGameMode;
            }
        }
        else
        {
            if (targetFrameImage != null)
            {
                targetFrameImage.enabled = PlayerSpawner.TeamBasedGameMode;
            }

            if (targetFrameImageThirdPerson != null)
            {
                targetFrameImageThirdPerson.enabled = false;
            }
        }
    }

    public override void ShowChatMessageIcon(Sprite _sprite)
    {
        base.ShowChatMessageIcon(_sprite);

        if (sliderParked)
        {
            return;
        }

        if (chatIconImage != null)
        {
            chatIconImage.sprite = _sprite;

            // A message that arrives while the icon is showing resets the shared timer, so the
            // same coroutine counts a fresh 3 seconds.
            if (showChatIconCorRunning)
            {
                showChatIconTime = 0f;
            }
            else
            {
                showChatIconCor = StartCoroutine(ShowChatIcon());
            }
        }
    }

    void ParkSlider()
    {
        // Moving the bar off screen keeps it active, unlike deactivating it. The offsets keep the
        // bar and name in the same relative layout.
        myTransform.position = new Vector3(-5000f, -5000f, 0f) + healthBarOffset;

        if (textTransform != null)
        {
            textTransform.position = new Vector3(-5000f, -5000f, 0f) + twinStickNameOffset;
        }

        sliderParked = true;
    }

    public override void UpdateProps(bool _isAlly, int _level)
    {
        sliderImage.color = _isAlly ? allyColor : enemyColor;

        if (targetFrameImage != null)
        {
            targetFrameImage.color = _isAlly ? allyColor : enemyColor;
        }

        if (targetFrameImageThirdPerson != null)
        {
            targetFrameImageThirdPerson.color = _isAlly ? allyColor : enemyColor;
        }

        if (levelIconImage != null)
        {
            levelIconImage.sprite = ExperienceVisualizer.GetLevelSprite(_level);
        }
    }

    void OnEnable()
    {
        // Coroutines are stopped on disable, so following must restart when the object is
        // re-enabled after Initialize has run, and so must a timed Show or chat icon cut short.
        if (!followCorRunning && initialized)
        {
            followOwnerCor = StartCoroutine(FollowOwner());
        }

        if (showCorRunning && maxLifeTime > 0f)
        {
            showCor = StartCoroutine(Show());
        }

        if (showChatIconCorRunning)
        {
            showChatIconCor = StartCoroutine(ShowChatIcon());
        }

        // Paired with the unsubscribe in OnDisable, so a disabled bar does not react to camera
        // mode changes.
        SettingsManager.OnThirdPersonModeChange += SetThirdPersonMode;
    }
    
    void OnDisable()
    {
        // Also ends Show and the chat icon; their running flags stay set so OnEnable restarts them.
        StopAllCoroutines();

        followCorRunning = false;

        SettingsManager.OnThirdPersonModeChange -= SetThirdPersonMode;
    }

    public override void SetValue(bool show, float health, float maxHealth)
    {
        base.SetValue(show, health, maxHealth);

        if (show)
        {
            // A permanent bar (maxLifeTime 0) is already visible, so only timed bars need
            // reactivating here.
            if (maxLifeTime > 0f)
            {
                if (!myTransform.gameObject.activeSelf)
                {
                    // Reactivation fires OnEnable, which restarts FollowOwner because
                    // followCorRunning was cleared. Show is then started just below.
                    myTransform.gameObject.SetActive(true);

                    // DisableHealthSlider hid the name text on its own canvas with the bar.
                    if (nameText != null)
                    {
                        textTransform.gameObject.SetActive(true);
                    }
                }

                if (!showCorRunning)
                {
                    showCor = StartCoroutine(Show());
                }
                else
                {
                    // A hit during an active show keeps the one coroutine and restarts its
                    // lifetime at maxAlpha.
                    canvasGroup.alpha = maxAlpha;
                    lifeTime = 0f;
                }
            }
        }
    }
    
    public override void SetInvisible(bool invisible)
    {
        if (invisible)
        {
            maxAlpha = 0f;

            // With no Show coroutine to apply maxAlpha, a permanent bar gets the alpha directly.
            if (maxLifeTime == 0f)
            {
                canvasGroup.alpha = 0f;
            }
        }
        else
        {
            maxAlpha = 1f;

            if (maxLifeTime == 0f)
            {
                canvasGroup.alpha = 1f;
            }
        }

        if (nameText != null)
        {
            nameText.enabled = !invisible;
        }
    }

    IEnumerator ShowChatIcon()
    {
        showChatIconCorRunning = true;

        chatIconImage.enabled = true;
        showChatIconTime = 0f;

        Color color = chatIconImage.color;
        color.a = 1f;

        float showTime = 3f;
        float fadeTime = 0.2f;

        // Full alpha for the first 2.8 s, then a linear fade over the last 0.2 s. For example, at
        // 2.9 s the alpha is (3 - 2.9) / 0.2 = 0.5.
        while (showChatIconTime < showTime)
        {
            if (showChatIconTime > showTime - fadeTime)
            {
                color.a = (showTime - showChatIconTime) / fadeTime;
            }
            else
            {
                color.a = 1f;
            }

            chatIconImage.color = color;

            showChatIconTime += Time.deltaTime;

            yield return null;
        }

        showChatIconCorRunning = false;
        chatIconImage.enabled = false;
    }

    IEnumerator Show()
    {
        showCorRunning = true;
        lifeTime = 0f;
        // With the default maxLifeTime of 2, fadeTime is about 0.667 and stayTime about 1.333. At
        // lifeTime 1.667 the alpha is maxAlpha - (1.667 - 1.333) / 0.667, which is 0.5.
        fadeTime = maxLifeTime / 3f;
        stayTime = maxLifeTime - fadeTime;
        
        canvasGroup.alpha = maxAlpha;
        
        // The lifetime starts counting only after two frames have passed.
        yield return null;
        yield return null;

        while (lifeTime < maxLifeTime)
        {
            lifeTime += Time.deltaTime;

            if (lifeTime > maxLifeTime - fadeTime)
            {
                canvasGroup.alpha = maxAlpha - (lifeTime - stayTime) / fadeTime;
            }

            yield return null;
        }

        showCorRunning = false;

        // Stops every coroutine, FollowOwner included, and hides the bar until the next
        // SetValue(show).
        DisableHealthSlider();
    }
    
    IEnumerator FollowOwner()
    {
        followCorRunning = true;

        while (true)
        {
            if (showCorRunning)
            {
                if (thirdPersonMode)
                {
                    // Third-person bars sit at a world point above the owner. Twin-stick bars
                    // project the owner's own position and add screen-pixel offsets instead.
                    worldPos = ownerTransform.position + thirdPersonOffsetV3;
                }
                else
                {
                    worldPos = ownerTransform.position;
                }

                screenPos = mainCamera.WorldToScreenPoint(worldPos);
                directionToTarget = worldPos - cameraTransform.position;

                // The dot test rejects points behind the camera, which WorldToScreenPoint would
                // otherwise mirror onto the screen. Borders allow a margin outside the screen so
                // bars slide off edges. screenBottomBorder is the lower limit since screen y grows
                // upward.
                if ((Vector3.Dot(cameraTransform.forward, directionToTarget) > 0f)
                    && screenPos.x < screenRightBorder && screenPos.x > screenLeftBorder
                    && screenPos.y < screenTopBorder && screenPos.y > screenBottomBorder)
                {
                    sliderParked = false;

                    if (thirdPersonMode)
                    {
                        myTransform.position = screenPos;

                        if (textTransform != null)
                        {
                            textTransform.position = screenPos + thirdPersonNameOffset;
                        }
                    }
                    else
                    {
                        myTransform.position = screenPos + healthBarOffset;

                        if (textTransform != null)
                        {
                            textTransform.position = screenPos + twinStickNameOffset;
                        }
                    }
                }
                else
                {
                    if (!sliderParked)
                    {
                        ParkSlider();
                    }
                }
            }

            yield return null;
        }
    }

    public override void DisableHealthSlider()
    {
        base.DisableHealthSlider();

        // Ends FollowOwner, Show and the chat icon together. The chat flag is cleared by hand
        // below so OnEnable does not restart the icon. showCorRunning is already false when Show
        // calls this.
        StopAllCoroutines();

        followCorRunning = false;

        // myTransform is this object's own transform, so this also fires OnDisable.
        myTransform.gameObject.SetActive(false);

        if (nameText != null)
        {
            textTransform.gameObject.SetActive(false);
        }

        showChatIconCorRunning = false;

        if (chatIconImage != null)
        {
            chatIconImage.enabled = false;
        }

        ParkSlider();
    }

    public override void DestroyHealthSlider()
    {
        base.DestroyHealthSlider();

        StopAllCoroutines();

        if (textTransform != null)
        {
            // The name text lives on another canvas. Reparenting it back lets the Destroy below
            // remove it along with the bar.
            textTransform.SetParent(myTransform);
        }

        Destroy(gameObject);
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = transform;

        canvasGroup = GetComponent<CanvasGroup>();

        float screenHeight = Screen.height;

        // The offsets are in screen pixels. At a height of 1080, the bar sits 1080 / 12 * 1 = 90
        // px above the owner, the twin-stick name 94.5 px, and the third-person name 1080 / 12 *
        // 0.55 = 49.5 px.
        healthBarOffset = new Vector3(0f, screenHeight / 12f * baseHealthBarOffset, 0f);
        twinStickNameOffset = new Vector3(0f, screenHeight / 12f * baseNameOffset, 0f);
        thirdPersonNameOffset = new Vector3(0f, screenHeight / 12f * (baseNameOffset - 0.5f), 0f);

        // These borders give a margin outside the visible screen. At a width of 1920, x must lie
        // between about -231 and 2304 for the bar to be placed.
        screenLeftBorder = -Screen.width / 8.3f;
        screenRightBorder = Screen.width * 1.2f;
        screenBottomBorder = -Screen.height / 8.3f;
        screenTopBorder = Screen.height * 1.2f;
    }

    private float coeff;
    Vector3 thirdPersonNameOffset;
    Vector3 thirdPersonOffsetV3;
    Transform cameraTransform;
    Vector3 directionToTarget;
    bool thirdPersonMode;

    private float targetSizeCoeff;
}
