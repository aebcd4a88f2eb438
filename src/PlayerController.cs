using System.Collections;
using UnityEngine;

/// <summary>
/// Runs right while Running, keeps to the ground under it, jumps on a tap when grounded and does a
/// salto on a tap in the air; counts whole units run and dies when it falls deathDepth below the
/// last ground.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public delegate void PlayerEvent();
    public static event PlayerEvent OnJumped;
    public static event PlayerEvent OnGrounded;
    public static event PlayerEvent OnSaltoStart;
    public static event PlayerEvent OnSaltoOver;
    public static event PlayerEvent OnDead;

    public static bool onChain;

    public PlayerState playerState;
    public Transform skin;

    public float speed = 10f;
    public float jumpSpeed = 12f;
    public float gravity = 30f;
    public float saltoTime = 0.5f;
    public float deathDepth = 10f;
    [Tooltip("Height of the pivot above the ground it stands on.")]
    public float height = 0.7f;
    [Tooltip("Height above the pivot the ground ray starts from: the highest step it climbs.")]
    public float rayHeight = 1f;
    public LayerMask groundMask;

    private float velocityY;
    private bool grounded;
    private bool salto;
    private bool started;
    private float startX;
    private float lastGroundY;
    private int distance;

    private void Update()
    {
        if (playerState.state != PlayerActualState.Running)
            return;

        Vector3 pos = transform.position;
        if (!started)
        {
            // Continues the count kept by ResetContinue (0 after Reset).
            started = true;
            startX = pos.x - distance;
            lastGroundY = pos.y;
        }

        float dt = Time.deltaTime;
        pos.x += speed * dt;
        if (!grounded)
        {
            velocityY -= gravity * dt;
            pos.y += velocityY * dt;
        }

        // Grounded it follows ground up to rayHeight below; in the air it lands once it comes down to height above the ground.
        RaycastHit hit;
        if (velocityY <= 0f
            && Physics.Raycast(pos + Vector3.up * rayHeight, Vector3.down, out hit, Mathf.Infinity, groundMask.value)
            && hit.point.y + height >= pos.y - (grounded ? rayHeight : 0f))
        {
            pos.y = hit.point.y + height;
            lastGroundY = pos.y;
            onChain = hit.collider.CompareTag("Chain");
            if (!grounded)
                Land();
        }
        else if (grounded)
        {
            grounded = false;
            onChain = false;
        }
        transform.position = pos;

        int units = Mathf.FloorToInt(pos.x - startX);
        while (distance < units)
        {
            distance++;
            Score.instance.RunScore();
        }

        if (!grounded && pos.y < lastGroundY - deathDepth)
            Die();
    }

    private void Land()
    {
        grounded = true;
        velocityY = 0f;
        if (OnGrounded != null)
            OnGrounded();
        if (onChain)
            Score.instance.TrickDone(TrickType.Chain);
    }

    private void Die()
    {
        StopSalto();
        playerState.state = PlayerActualState.Dead;
        if (OnDead != null)
            OnDead();
    }

    /// <summary>
    /// Called by InputCustom: jumps when grounded, otherwise starts a salto if none is running.
    /// </summary>
    public void Tap()
    {
        if (grounded)
        {
            grounded = false;
            onChain = false;
            velocityY = jumpSpeed;
            if (OnJumped != null)
                OnJumped();
        }
        else if (!salto)
        {
            salto = true;
            StartCoroutine("Salto");
        }
    }

    private IEnumerator Salto()
    {
        if (OnSaltoStart != null)
            OnSaltoStart();
        for (float t = 0f; t < saltoTime; t += Time.deltaTime)
        {
            skin.localEulerAngles = new Vector3(360f * t / saltoTime, 90f, 0f);
            yield return null;
        }
        skin.localEulerAngles = new Vector3(0f, 90f, 0f);
        salto = false;
        if (OnSaltoOver != null)
            OnSaltoOver();
        Score.instance.TrickDone(TrickType.Salto);
    }

    private void StopSalto()
    {
        StopCoroutine("Salto");
        salto = false;
    }

    /// <summary>Whole units run this run.</summary>
    public int GetDistance()
    {
        return distance;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Skull"))
        {
            other.gameObject.SetActive(false);
            SkullManager.instance.AddSkulls(1);
        }
    }

    /// <summary>Clears everything for a new run.</summary>
    public void Reset()
    {
        ResetContinue();
        distance = 0;
    }

    /// <summary>Like Reset, but the distance count goes on from the new position.</summary>
    public void ResetContinue()
    {
        StopSalto();
        velocityY = 0f;
        grounded = false;
        onChain = false;
        started = false;
    }
}
