/*
 * Pulls coins toward the player while a working flag is on. The flag is read from the saved magnet
 * setting at each running start and on Continue, and cleared on death. Each frame it moves every
 * active child of SkullsPool that is within radius toward the player.
 */
using UnityEngine;

/// <summary>
/// With the magnet skill bought, pulls the active skull coins near the player toward it while running.
/// </summary>
public class MagnetRaycaster : MonoBehaviour
{
    public static MagnetRaycaster instance = null;

    public Transform player;
    public float radius = 5f;
    public float pullSpeed = 15f;

    private bool working;

    private void Awake()
    {
        CreateSingleton();
        PlayerState.OnRunningStart += StartWork;
        PlayerController.OnDead += StopWork;
    }

    private void OnDestroy()
    {
        PlayerState.OnRunningStart -= StartWork;
        PlayerController.OnDead -= StopWork;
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

    /// <summary>
    /// A missing key reads 0, so the magnet stays off until the key is saved as 1.
    /// </summary>
    private void StartWork()
    {
        // Skills.BoughtMagnet saves this key.
        working = PlayerPrefs.GetInt("MAGNET", 0) == 1;
    }

    private void StopWork()
    {
        working = false;
    }

    public void Continue()
    {
        StartWork();
    }

    private void Update()
    {
        if (!working)
            return;

        Transform pool = SkullsPool.instance.transform;
        for (int i = 0; i < pool.childCount; i++)
        {
            Transform coin = pool.GetChild(i);
            // MoveTowards never overshoots: at 60 fps a step is 15/60 = 0.25, so a coin 4 units
            // from a still player arrives in 16 frames.
            if (coin.gameObject.activeSelf && Vector3.Distance(coin.position, player.position) <= radius)
                coin.position = Vector3.MoveTowards(coin.position, player.position, pullSpeed * Time.deltaTime);
        }
    }
}
