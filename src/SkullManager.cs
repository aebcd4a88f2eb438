/*
 * Holds the skull currency. The static totalSkulls is stored in PlayerPrefs under skullTag, and
 * sessionSkulls counts this run's pickups. Both values are mirrored into two shared
 * IntegerVariable assets. Save updates all of these and flushes PlayerPrefs, and it needs instance
 * set. A hard reset saves 0, and a restart clears the session count.
 */
using UnityEngine;

public class SkullManager : MonoBehaviour
{
    public static SkullManager instance = null;
	public static int totalSkulls;
	public static int sessionSkulls;
    
    public IntegerVariable totalSkullsShared;
    public IntegerVariable sessionSkullsShared;

    string skullTag = "SKULLS";

    void Awake()
    {
        CreateSingleton();

        sessionSkulls = 0;
		Load();

        HardReset.OnHardReset += HardResetLocal;
        Restart.OnRestart += Reset;
    }

    void OnDestroy()
    {
        HardReset.OnHardReset -= HardResetLocal;
        Restart.OnRestart -= Reset;
    }

    public bool SpendSkulls(int cost)
    {
        // The check uses the shared value. A cost equal to the balance is allowed and leaves 0.
        if(cost > totalSkullsShared.value)
        {
            return false;
        }

        totalSkullsShared.value -= cost;
        Save(totalSkullsShared.value);
        return true;
    }

    void CreateSingleton()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

	void Load()
	{
		totalSkulls = PlayerPrefs.GetInt(skullTag, 0);
        sessionSkullsShared.value = totalSkulls;
        totalSkullsShared.value = totalSkulls;
    }

    public void SetActualSkulls(int count)
    {
        totalSkulls = count;
        Save(count);
    }

	public static void Save(int total)
	{
		totalSkulls = total;
        instance.totalSkullsShared.value = total;
        instance.sessionSkullsShared.value = total;
		PlayerPrefs.SetInt(instance.skullTag, totalSkulls);
		PlayerPrefs.Save();
	}

	void HardResetLocal()
	{
		Save( 0 );
	}

	public void AddSkulls(int count)
	{
		sessionSkulls += count;
        // The shared session value shows the stored total plus this run's pickups, e.g. 100 + 3 =
        // 103. The stored total only changes when Save runs.
        sessionSkullsShared.value = totalSkulls + sessionSkulls;

        ObjectiveManager.DetectObjective(ObjectiveType.CollectSculls, count);
    }

	void Reset()
	{
		sessionSkulls = 0;
	}

    void OnApplicationQuit()
    {
        // On quit, the shared session value falls back to the stored total, dropping unsaved
        // pickups.
        sessionSkullsShared.value = totalSkullsShared.value;
    }
}
