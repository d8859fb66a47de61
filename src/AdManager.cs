/*
 * Shows a rewarded video at the placement named in rewardedVideoPlacement and turns the result of
 * the Unity Ads callback into one static event per outcome.
 */
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows the rewarded video and reports its result through one of three static events.
/// </summary>
public class AdManager : MonoBehaviour
{
    public delegate void VideoAdEvent();
    public static event VideoAdEvent onVideoAdShowFinished;
    public static event VideoAdEvent onVideoAdShowFailed;
    public static event VideoAdEvent onVideoAdShowSkipped;

    public string rewardedVideoPlacement = "rewardedVideo";

    public void ShowVideoAds()
    {
        ShowOptions options = new ShowOptions();
        // HandleShowResult runs when the ad reports its result.
        options.resultCallback = HandleShowResult;
        Advertisement.Show(rewardedVideoPlacement, options);
    }

    void HandleShowResult(ShowResult result)
    {
        // Only Finished, Skipped and Failed raise an event; each event is checked for null because
        // raising an event with no subscribers throws.
        switch (result)
        {
            case ShowResult.Finished:
                if (onVideoAdShowFinished != null) onVideoAdShowFinished();
                break;
            case ShowResult.Skipped:
                if (onVideoAdShowSkipped != null) onVideoAdShowSkipped();
                break;
            case ShowResult.Failed:
                if (onVideoAdShowFailed != null) onVideoAdShowFailed();
                break;
        }
    }
}
