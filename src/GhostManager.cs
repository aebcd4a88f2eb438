/*
 * Keeps one instance. When the player dies it moves the ghost object to the player's position and
 * shows it, and Deactivate hides it again. A duplicate destroys only its own component, not its
 * game object.
 */
using UnityEngine;

public class GhostManager : MonoBehaviour
{
    public static GhostManager instance = null;

    public GameObject ghost;

    private void Awake()
    {
        CreateSingleton();
        PlayerController.OnDead += Show;
    }

    private void OnDestroy()
    {
        PlayerController.OnDead -= Show;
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

    private void Show()
    {
        ghost.transform.position = GameManager.playerController.transform.position;
        ghost.SetActive(true);
    }

    public void Deactivate()
    {
        ghost.SetActive(false);
    }
}
