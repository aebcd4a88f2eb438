using UnityEngine;

public class ObjectiveManager : MonoBehaviour
{
    [SerializeField]
    private Objective[] m_objectives;

    public static Objective[] objectives;

    private void Awake()
    {
        objectives = m_objectives;
    }

    /// <summary>
    /// Adds count to every open objective of that type; a completed one adds its award to the
    /// saved skulls.
    /// </summary>
    public static void DetectObjective(ObjectiveType type, int count)
    {
        if (objectives == null)
            return;

        for (int i = 0; i < objectives.Length; i++)
        {
            Objective objective = objectives[i];

            if (objective.type != type || objective.complete)
                continue;

            objective.curState += count;

            if (objective.curState >= objective.howMuch)
            {
                objective.complete = true;
                SkullManager.Save(SkullManager.totalSkulls + objective.award);
                // Save shows the stored total; the shown session value keeps this run's pickups.
                SkullManager.instance.sessionSkullsShared.value = SkullManager.totalSkulls + SkullManager.sessionSkulls;
            }
        }
    }
}
