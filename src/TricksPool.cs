/*
 * Stores trick definitions and finds one by type, while Awake copies the serialized
 * PlayerSpecialTricks into a static field for use without an instance.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Trick
{
    public TrickType type;

    [TextArea]
    public string description;

    public int score;

}

public class TricksPool : MonoBehaviour {

    [SerializeField]
    private PlayerSpecialTricks m_playerSpecialTricks;

    public Trick[] tricks;

    public static PlayerSpecialTricks playerSpecialTricks;

    private void Awake()
    {
        playerSpecialTricks = m_playerSpecialTricks;
    }

    public Trick GetTrick(TrickType type)
    {
        int trickCount = tricks.Length;
        if (trickCount == 0)
        {
            return null;
        }

        // Returns the first trick with that type, so later duplicates are never reached, and no
        // match gives null.
        for (int i = 0; i < trickCount; i++)
        {
            if (tricks[i].type == type)
            {
                return tricks[i];
            }
        }

        return null;
    }
}
