/*
 * Swaps the alive skin for the dead one when PlayerController raises OnDead. Reset hides only the
 * dead skin and leaves the alive one as it is.
 */
using UnityEngine;

public class Death : MonoBehaviour
{
    public GameObject aliveSkin;
    public GameObject deadSkin;

    private void Awake()
    {
        PlayerController.OnDead += Die;
    }

    private void OnDestroy()
    {
        PlayerController.OnDead -= Die;
    }

    private void Die()
    {
        aliveSkin.SetActive(false);
        deadSkin.SetActive(true);
    }

    public void Reset()
    {
        deadSkin.SetActive(false);
    }
}
