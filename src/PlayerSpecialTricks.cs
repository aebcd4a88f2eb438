using UnityEngine;

public class PlayerSpecialTricks : MonoBehaviour
{
}
