/*
 * Shows Unity Ads videos and turns finished rewarded videos into game events. A flag read from the
 * PlayerPrefs key "ADS" gates the automatic skippable ad shown on every fifth restart, and
 * RemoveADS stores it as off. Callers choose a reward through ShowUnskippedVideo, which keeps it
 * in awardType until HandleShowResult sees a finished video and Reward raises the matching static
 * event. Only one pending award exists at a time, because each show call overwrites awardType.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class ADSManager : MonoBehaviour
{
    public static ADSManager instance;

    public string gameId = "YOUR_GAME_ID";

    ADSAwardType awardType;
    /// <summary>
    /// Counts restarts since the last automatic ad and goes back to zero after each one.
    /// </summary>
    int playerDeathCount;

    public static bool isAvailable = true;

    public static event System.Action OnDoubleSkullsADSComplete;
    public static event System.Action OnContinueADSComplete;

    void Awake()
    {
        CreateSingleton();

        playerDeathCount = 0;

        // A missing key defaults to 1, so ads stay on until RemoveADS saves 0.
        isAvailable = GetBool(PlayerPrefs.GetInt("ADS", 1));

        Restart.OnRestart += RestartEvent;
    }

    void OnDestroy()
    {
        Restart.OnRestart -= RestartEvent;
    }

    bool GetBool(int value)
    {
        if (value == 1)
            return true;

        return false;
    }

    int GetInteger(bool value)
    {
        if (value)
            return 1;

        return 0;
    }

    public void RemoveADS()
    {
        isAvailable = false;
        PlayerPrefs.SetInt("ADS", GetInteger(isAvailable));
    }

    void Start()
    {
        Advertisement.Initialize(gameId);
    }

    void CreateSingleton()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Only this component is destroyed, not its GameObject.
            Destroy(this);
        }
    }

    void RestartEvent()
    {
        playerDeathCount += 1;

        // On the fifth restart the count reaches 5, resets and shows an ad, and restarts six to
        // nine count up from 1 again.
        if (playerDeathCount >= 5)
        {
            playerDeathCount = 0;

            ShowSkippedVideo();
        }
    }

    public void ShowSkippedVideo()
    {
        if (!isAvailable)
            return;

        // None makes Reward return early even when the video is watched to the end.
        awardType = ADSAwardType.None;
        ShowRewardedVideo(true);
    }

    public void ShowUnskippedVideo(ADSAwardType _awardType = ADSAwardType.None)
    {
        awardType = _awardType;

        ShowRewardedVideo();
    }

    public void ShowRewardedVideo(bool skipped = false)
    {
        var options = new ShowOptions { resultCallback = HandleShowResult };

        // With no placement id, the default placement is shown.
        if (skipped)
            Advertisement.Show(options);
        else
            Advertisement.Show("rewardedVideo", options);
    }

    public void HandleShowResult(ShowResult result)
    {
        // Only Finished leads to Reward, so skipped or failed videos raise no event.
        if (result == ShowResult.Finished)
        {
            Debug.Log("Video completed - Offer a reward to the player");
            Reward();
        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("Video was skipped - Do NOT reward the player");

        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("Video failed to show");
        }
    }

    void Reward()
    {
        if (awardType == ADSAwardType.None)
            return;

        if (awardType == ADSAwardType.DoubleSkulls)
            if (OnDoubleSkullsADSComplete != null)
                OnDoubleSkullsADSComplete();

        if (awardType == ADSAwardType.Continue)
            if (OnContinueADSComplete != null)
                OnContinueADSComplete();
    }
}
