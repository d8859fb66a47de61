// Stand-in for Unity Ads (UnityEngine.Advertisements): there is no ad network here, so every ad fails to show.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>
        /// For tests only: the answer of the next Show (used once, then back to null). Null: Failed.
        /// </summary>
        public static ShowResult? nextResult;

        /// <summary>Answers at once through showOptions.resultCallback: Failed, unless a test set nextResult.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = nextResult ?? ShowResult.Failed;
            nextResult = null;
            Debug.Log("Advertisement.Show(" + placementId + "): " + result);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(result);
            }
        }
    }
}
