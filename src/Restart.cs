/*
 * Resets a run to its start and resumes a run after a continue ad. Reset runs Restart_Proc, which
 * puts the game and player into Prepare, moves the player and camera back to their start points,
 * raises OnRestart and replaces the endless terrain with a fresh prefab instance. Play waits for
 * that coroutine, then switches to Running and raises gameStartedEvent. Continue runs when
 * ADSManager reports the ad finished: it keeps the run, moves the player forward onto solid
 * ground, holds Prepare for half a second and resumes. lifeSaved is set by Continue_Proc and
 * cleared by Restart_Proc.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Restart : MonoBehaviour 
{
    public delegate void RestartEvent();
    /// <summary>
    /// Raised by Restart_Proc after the player and camera are back at the start, before the terrain
    /// is replaced; Score, SkullManager and SkullCoinRaycaster clear their run state on it.
    /// </summary>
    public static RestartEvent OnRestart;

	public Transform camStartPoint;
	public Transform playerStartPoint;
	public new Transform player;
    public GameObject aliveSkin;
	public Death deathScript;	

	public GameObject EndlessTerrain;
    public GameObject EndlessTerrainPref;
    public static Vector3 origCamPos;

    [Space(6)]
	public TreeGenerator firstPlan;
	public TreeGenerator thirdPlan;

	public LayerMask mask;

	public UiScreen gameScreen;
	public UiScreen gameOverScreen;

	Transform cam;
	CameraFollow camFollow;
	/// <summary>
	/// Holds the latest Restart_Proc so PlayAsync can wait for it to finish.
	/// </summary>
	Coroutine resetRoutine;
    public static event System.Action gameStartedEvent;

    public static Restart inst = null;

	void Awake()
	{	
		inst = this;	
	}

	void Start() 
	{
		cam = Camera.main.transform;
		camFollow = cam.GetComponent<CameraFollow>();
		origCamPos = cam.position;

        // Removed again in OnDestroy so the static event does not call into a destroyed object.
        ADSManager.OnContinueADSComplete += Continue;		
	}

    void OnDestroy()
    {
        ADSManager.OnContinueADSComplete -= Continue;
    }
	
	public void Reset()
	{
		// Stopping by name first means a second Reset restarts the procedure instead of running
		// two copies.
		StopCoroutine("Restart_Proc");
		resetRoutine = StartCoroutine("Restart_Proc");
	}

	public void Play()
	{
		StartCoroutine("PlayAsync");
	}

	IEnumerator PlayAsync()
	{
		// Yielding a Coroutine waits until it ends; if Reset was never called this is null and
		// only waits one frame.
		yield return resetRoutine;
		GameManager.playerController.playerState.state = PlayerActualState.Running;
		Camera.main.GetComponent<CameraFollow>().enabled = true;
		GameManager.state = GameState.Running;
		SoundManager.PlaySFX(SoundName.JUMP, true);
		SoundManager.PlayGame();
        if (gameStartedEvent != null)
            gameStartedEvent();
	}

	IEnumerator Restart_Proc()
	{
        lifeSaved = false;

		player.GetComponent<PlayerState>().state = PlayerActualState.Dead;
		yield return null;
		GameManager.state = GameState.Prepare;
		player.GetComponent<PlayerState>().state = PlayerActualState.Preparing;
		player.GetComponent<PlayerController>().Reset();
		player.position = playerStartPoint.position;
		player.GetComponent<PlayerController>().skin.localEulerAngles = new Vector3(0, 90f, 0);
		player.rotation = Quaternion.identity;
        aliveSkin.SetActive(true);
        deathScript.Reset();

		cam.position = camStartPoint.position;
		camFollow.enabled = false;

        if (OnRestart != null)
            OnRestart();

        // The previous terrain instance is destroyed before the new one is created, so only one
        // exists.
        if(EndlessTerrain != null)
        {
            Destroy(EndlessTerrain);
        }

        EndlessTerrain = Instantiate(EndlessTerrainPref);
        yield return null;

        System.GC.Collect();
    }

    public void Continue()
    {
        StopCoroutine("Continue_Proc");
        StartCoroutine("Continue_Proc");
    }

    /// <summary>
    /// True from a continue until the next Restart_Proc, so it marks a run that has already used
    /// its continue.
    /// </summary>
    public static bool lifeSaved;
    IEnumerator Continue_Proc()
    {
        lifeSaved = true;

        GhostManager.instance.Deactivate();
        SkullsPool.instance.Reset();
        InputCustom.instance.Reset();
        MagnetRaycaster.instance.Continue();
        
        // MovePlayer
        MovePlayer();

        yield return null;

        LetGenerator.instance.DeactivateVisible();

        GameManager.state = GameState.Prepare;
        player.GetComponent<PlayerState>().state = PlayerActualState.Preparing;
        player.GetComponent<PlayerController>().ResetContinue();
        player.GetComponent<PlayerController>().skin.localEulerAngles = new Vector3(0f, 90f, 0f);
        aliveSkin.SetActive(true);
        deathScript.Reset();

        // The player stays in Preparing for 0.5 s before control returns.
        yield return new WaitForSeconds(0.5f);

        GameManager.state = GameState.Running;
        player.GetComponent<PlayerState>().state = PlayerActualState.Running;
        
        gameOverScreen.gameObject.SetActive(false);
        gameScreen.gameObject.SetActive(true);

        System.GC.Collect();
    }

    /// <summary>
    /// Finds a landing spot at or ahead of the player. Rays go down from 50 units above, up to 999
    /// units, against mask. Any miss, or a hit on a Bridge, Precipice or DeathCollider, moves the
    /// ray 1 unit along x and tries again. The loop ends at the first hit on another collider, and
    /// the player is put 0.7 above it. Example: from x = 10, a Precipice at 10 and a miss at 11 put
    /// the player at x = 12, 3.7 high if the ground there is at y = 3.
    /// </summary>
    void MovePlayer()
    {
        Vector3 pPos = player.position;
        pPos.y += 50f;

        RaycastHit hit;
        bool go = true;
        while(go)
        {
            go = false;
            if (Physics.Raycast(pPos, Vector3.down, out hit, 999f, mask.value))
            {
                if(hit.collider.CompareTag("Bridge") || hit.collider.CompareTag("Precipice") || hit.collider.name == "DeathCollider")
                {
                    go = true;
                    pPos.x += 1f;
                    continue;
                }

                pPos.y = hit.point.y + 0.7f;
            }
            else
            {
                pPos.x += 1f;
                go = true;
            }
        }
        player.position = pPos;

        cam.GetComponent<CameraFollow>().FastFollow();
    }
}
