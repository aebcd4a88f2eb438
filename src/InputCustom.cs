/*
 * Passes clicks to the player. During Running a left mouse press sets a pending tap, which the
 * same Update sends to GameManager.playerController.Tap and then clears. Reset drops a tap that
 * has not been sent yet.
 */
using UnityEngine;

public class InputCustom : MonoBehaviour
{
    public static InputCustom instance = null;

    private bool tap;

    private void Awake()
    {
        CreateSingleton();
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
        if (GameManager.state == GameState.Running && Input.GetMouseButtonDown(0))
            tap = true;

        if (tap)
        {
            tap = false;
            GameManager.playerController.Tap();
        }
    }

    /// <summary>Drops a pending tap.</summary>
    public void Reset()
    {
        tap = false;
    }
}
