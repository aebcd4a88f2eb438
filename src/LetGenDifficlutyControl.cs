/*
 * Keeps curDifficult as the difficulty entry that matches the player's distance. Awake and every
 * restart set it back to the first entry, and Update picks the entry again each frame.
 */
using UnityEngine;

/// <summary>
/// Picks the let and gap settings by the distance the run has reached.
/// </summary>
public class LetGenDifficlutyControl : MonoBehaviour
{
    [System.Serializable]
    public class LetTypesOfDifficulty
    {
        public float startDistance;
        public MeshRuleController.MeshDistance[] meshDistances;
        public float minLetDistance;
        public float maxLetDistance;
    }

    public static LetGenDifficlutyControl instance;

    public LetTypesOfDifficulty[] difficulties;

    public LetTypesOfDifficulty curDifficult;

    private void Awake()
    {
        CreateSingleton();

        Reset();

        Restart.OnRestart += Reset;
    }

    private void OnDestroy()
    {
        Restart.OnRestart -= Reset;
    }

    private void CreateSingleton()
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

    private void Update()
    {
        // No player in the scene: the difficulty stays where it is.
        if (GameManager.playerController == null)
            return;

        int distance = GameManager.playerController.GetDistance();

        // Later entries overwrite earlier ones, so entries must be in ascending startDistance:
        // with starts 0 and 300, distance 299 keeps the first and 300 picks the second.
        for (int i = 0; i < difficulties.Length; i++)
        {
            if (distance >= difficulties[i].startDistance)
                curDifficult = difficulties[i];
        }
    }

    private void Reset()
    {
        // Needs at least one entry; the first is used until Update runs.
        curDifficult = difficulties[0];
    }
}
