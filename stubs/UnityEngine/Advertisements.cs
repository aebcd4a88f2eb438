// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad service; a shown ad fails before Initialize, else finishes at once.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
        }

        public static void Show(ShowOptions options)
        {
            Show(null, options);
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = isInitialized ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("Ad " + (placementId ?? "(default placement)") + ": " + result);
            options?.resultCallback?.Invoke(result);
        }

        internal static void Clear()
        {
            isInitialized = false;
        }
    }
}
