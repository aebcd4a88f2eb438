/*
 * Tracks a run's score, combos and skull reward. TrickDone adds a trick's points to comboScore,
 * raises the combo multiplier and restarts the ComboCooldown coroutine. When the cooldown runs out
 * and the player is off a chain, ComboIsOver adds comboScore × combo to the static score. On
 * PlayerController.OnDead, StopCombo runs first and drops the open combo, then
 * CalculateTotalSkulls turns collected skulls, score and distance into skulls saved through
 * SkullManager. Restart.OnRestart zeroes the counters.
 */
using System;
using System.Collections;
using UnityEngine;

public class Score : MonoBehaviour
{
    public static Score instance = null;

    [SerializeField]
    private TricksPool m_tricksPool;
    /// <summary>
    /// Static copy of the serialized pool, so the static code path can reach it.
    /// </summary>
    public static TricksPool tricksPool;
    [SerializeField]
    private float comboCooldown;

    [Space(6)]
    public IntegerVariable distance;
    public IntegerVariable distanceRecord;
    [SerializeField]
    private IntegerVariable comboScore;
    [SerializeField]
    private IntegerVariable combo;
    [SerializeField]
    private IntegerVariable totalSession;

    public static int score = 0;
    public static int totalLevelCombo = 0;
    public static int totalDestroyedLets = 0;    
    public static int calculatedSkulls = 0;

    public static event Action showComboEvent;
    public static event Action hideComboEvent;

    [Space(15)]
    [SerializeField]
    private bool isDebug;

    private void Awake()
    {
        // The first instance is kept; any later one removes its own component.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }

        tricksPool = m_tricksPool;

        Restart.OnRestart += Reset;
        PlayerController.OnDead += StopCombo;
        PlayerController.OnDead += CalculateSkulls;
        // Counters start at zero before the first restart.
        Reset();
    }

    private void OnDestroy()
    {
        Restart.OnRestart -= Reset;
        PlayerController.OnDead -= StopCombo;
        PlayerController.OnDead -= CalculateSkulls;
    }

    public void TrickDone(TrickType type, bool incCombo = true)
    {
        var trick = tricksPool.GetTrick(type);
        // A trick type missing from the pool changes nothing and does not touch the cooldown.
        if (trick == null)
        {
            return;
        }
        comboScore.value += trick.score;
        if (incCombo)
        {
            combo.value++;
            // The Combo objective counts from the second trick of a chain: combo going 1→2 counts
            // once, and each trick after that counts one more.
            if (combo.value > 1)
            {
                ObjectiveManager.DetectObjective(ObjectiveType.Combo, 1);
            }
        }
        // Every trick restarts the cooldown, so a combo lasts at least comboCooldown seconds after
        // its last trick.
        SetComboCooldownActive(true);

        Log("Трюк совершен: " + type.ToString() + ". Комбо = " + combo.ToString());

        if (showComboEvent != null)
            showComboEvent();
    }

    public void RunScore()
    {
        distance.value++;
    }

    public void ComboIsOver()
    {
        Log("Комбо закончено, очков получено = "
            + comboScore.ToString() + ", комбо множитель = " + combo.ToString());
        SetComboCooldownActive(false);
        // Example: tricks worth 100 and 50 give comboScore 150 and combo 2, adding 300. If every
        // trick used incCombo = false, combo stays 0 and nothing is added.
        score += comboScore.value * combo.value;
        comboScore.value = 0;
        combo.value = 0;
        totalLevelCombo++;

        if (hideComboEvent != null)
            hideComboEvent();
    }

    void CalculateSkulls()
    {
        CalculateTotalSkulls();
    }

    /// <summary>
    /// Integer division rounds each part down. Example: 30 collected, score 250 and distance 42
    /// give 30 + 25 + 8 = 63. The saved total grows by 63 and totalSession becomes 63.
    /// </summary>
    public static int CalculateTotalSkulls()
    {
        int collectedSkulls = SkullManager.sessionSkulls;
        int scoreSkulls = Score.score / 10;
        int distanceSkulls = GameManager.playerController.GetDistance() / 5;

        int sessionTotal = collectedSkulls + scoreSkulls + distanceSkulls;

        int newTotal = sessionTotal + SkullManager.totalSkulls;
        instance.totalSession.value = sessionTotal;
        SkullManager.Save(newTotal);

        calculatedSkulls = sessionTotal;

        return sessionTotal;
    }

    /// <summary>
    /// Expects CalculateTotalSkulls to have run. The session reward is added to the saved total
    /// once more, and the shown session value is doubled. Example: 163 stored with a session of 63
    /// saves 226 and shows 126.
    /// </summary>
    public static int DoubleSkulls()
    {
        int newTotal = SkullManager.totalSkulls + instance.totalSession.value;
        instance.totalSession.value = instance.totalSession.value * 2;
        SkullManager.Save(newTotal);

        return instance.totalSession.value;
    }

    private void Reset()
    {
        score = 0;
        comboScore.value = 0;
        combo.value = 0;
        distance.value = 0;
        totalLevelCombo = 0;
        totalDestroyedLets = 0;
    }

    private void StopCombo()
    {
        SetComboCooldownActive(false);
        comboScore.value = 0;
        combo.value = 0;
    }

    private void SetComboCooldownActive(bool state)
    {
        StopCoroutine("ComboCooldown");
        if (state)
        {
            StartCoroutine("ComboCooldown");
        }
    }

    private IEnumerator ComboCooldown()
    {
        yield return new WaitForSeconds(comboCooldown);
        // While the player is on a chain, the check repeats every comboCooldown seconds. With a 2
        // s cooldown the combo ends 2, 4, 6… s after the last trick.
        while (PlayerController.onChain)
        {
            yield return new WaitForSeconds(comboCooldown);
        }
        ComboIsOver();
    }

    private void Log(string line)
    {
        // Output only when isDebug is set; the message string is still built.
        if (isDebug)
        {
            Debug.Log(line);
        }
    }
}
