/*
 * Drives the animator's "activate" bool from a trigger: it turns on when a collider tagged Player
 * enters, and turns off when that collider leaves, when this component is disabled, or when
 * PlayerController raises OnDead.
 */
using UnityEngine;

public class LetShotActivator : MonoBehaviour
{
    [SerializeField] private Animator anim;

    private void Awake()
    {
        PlayerController.OnDead += Reset;
    }

    private void OnDestroy()
    {
        PlayerController.OnDead -= Reset;
    }

    private void OnDisable()
    {
        Reset();
    }

    /// <summary>Если есть коллайдер и тэг "Player", то запускает анимацию выстрела.</summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            anim.SetBool("activate", true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Reset();
        }
    }

    /// <summary>Сбрасывает состояние.</summary>
    private void Reset()
    {
        anim.SetBool("activate", false);
    }
}
