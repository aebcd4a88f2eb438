/*
 * Copies its inspector player controller and start state into statics in Awake, so other scripts
 * reach them without references.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField]
    private PlayerController m_playerController;
    public static PlayerController playerController;

    [SerializeField]
    private GameState m_state;
    public static GameState state;

    private void Awake()
    {
        playerController = m_playerController;
        state = m_state;
    }
}
