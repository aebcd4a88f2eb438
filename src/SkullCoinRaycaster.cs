/*
 * Drops skull coins onto the ground below this object while the player runs.
 * PlayerState.OnRunningStart starts a loop that is stopped by death or restart. The loop has a
 * work period of random length, spawning one skull every skullsPerTime seconds, then a random rest
 * period, and repeats.
 */
using System.Collections;
using UnityEngine;


public class SkullCoinRaycaster : MonoBehaviour 
{
	public LayerMask mask;
	RaycastHit hit;
    Transform myTransform;

    [SerializeField]
    float skullsPerTime = 1f;
    [SerializeField]
    float minWorkPeriod = 5f;
    [SerializeField]
    float maxWorkPeriod = 10f;
    [SerializeField]
    float minRestPeriod = 1f;
    [SerializeField]
    float maxRestPeriod = 2f;

    void Start()
    {
        myTransform = transform;
        PlayerState.OnRunningStart += StartWork;
        PlayerController.OnDead += StopWork;
        Restart.OnRestart += StopWork;
    }

    void OnDestroy()
    {
        PlayerState.OnRunningStart -= StartWork;
        PlayerController.OnDead -= StopWork;
        Restart.OnRestart -= StopWork;
    }

    void StartWork()
    {
        StartCoroutine("RaycastForSkull");
    }

    void StopWork()
    {
        StopCoroutine("RaycastForSkull");
    }

    IEnumerator RaycastForSkull()
    {
        float timer = 0f;
        // One wait object is built and reused for every spawn.
        WaitForSeconds skullTime = new WaitForSeconds(skullsPerTime);

        while (true)
        {
            timer = Random.Range(minWorkPeriod, maxWorkPeriod);
            // The spawn comes before the wait. Example: a 7.3 s period with skullsPerTime 1 spawns
            // at 7.3, 6.3 … 0.3 left, which is 8 skulls.
            while (timer > 0)
            {
                // Create Skull
                ShootToCreateSkullCoin();
                timer -= skullsPerTime;
                yield return skullTime;
            }

            timer = Random.Range(minRestPeriod, maxRestPeriod);
            yield return new WaitForSeconds(timer);
        }
    }

    /// <summary>
    /// The first ray starts 4 units ahead in z. On a hit, the skull goes 1 unit above the hit and
    /// back at this object's z. On a miss, a second ray is cast from this object's own position. A
    /// collider named IgnoreRaycast cancels the spawn in either case.
    /// </summary>
    void ShootToCreateSkullCoin()
    {
        Vector3 rayStart = myTransform.position;
        rayStart.z += 4f;

        if (Physics.Raycast(rayStart, Vector3.down, out hit, 100f, mask.value))
        {
            if (hit.collider.name == "IgnoreRaycast")
                return;

            Vector3 pos = hit.point;
            pos.y += 1f;
            pos.z -= 4f;
            SkullsPool.SetSkull(pos);
        }
        else
        {
            rayStart.z -= 4f;
            if (Physics.Raycast(rayStart, Vector3.down, out hit, 100f, mask.value))
            {
                if (hit.collider.name == "IgnoreRaycast")
                    return;

                Vector3 pos = hit.point;
                pos.y += 1f;
                SkullsPool.SetSkull(pos);
            }
        }
    }
}
