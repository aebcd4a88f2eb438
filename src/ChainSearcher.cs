/*
 * While the player is in the air, casts a ray down every frame and broadcasts whether the first
 * thing below is a chain's Physic child, and Chain components answer by toggling their colliders.
 * Jumping and the end of a salto turn the search on and landing turns it off. Salto start both
 * turns it off and fires the lost event, so chains drop their colliders at once.
 */
using UnityEngine;

public class ChainSearcher : MonoBehaviour
{
    private bool enable;
    private RaycastHit hit;
    private Transform myTransform;

    public static bool chain = false;

    public delegate void ChainFindEvent();
    public static event ChainFindEvent OnChainFind;

    public delegate void ChainLostEvent();
    public static event ChainLostEvent OnChainLost;

    private void Start()
    {
        myTransform = transform;

        PlayerController.OnJumped += TurnOn;        // прыгнул
        PlayerController.OnGrounded += TurnOff;     // на земле
        
        PlayerController.OnSaltoStart += TurnOff;   // сальто
        PlayerController.OnSaltoOver += TurnOn;     // конец сальто
        PlayerController.OnSaltoStart += Lost;      // сальто. потеря
    }
    
    private void OnDestroy()
    {
        PlayerController.OnJumped -= TurnOn;
        PlayerController.OnGrounded -= TurnOff;
        PlayerController.OnSaltoStart -= TurnOff;
        PlayerController.OnSaltoOver -= TurnOn;
        PlayerController.OnSaltoStart -= Lost;
    }

    private void TurnOn()
    {
        enable = true;
    }

    private void TurnOff()
    {
        enable = false;
    }
    
    private void Update()
    {
        if (enable)
            SearchChain();
    }

    private void SearchChain()
    {
        // Any other first hit, or no hit, counts as lost, so one of the two events fires on every
        // searching frame.
        if (Physics.Raycast(myTransform.position, Vector3.down, out hit) && hit.transform.name == "Physic") Found(); else Lost();
    }

    private void Found()
    {
        if(OnChainFind != null)
            OnChainFind();
    }

    private void Lost()
    {
        if (OnChainLost != null)
            OnChainLost();
    }
}
