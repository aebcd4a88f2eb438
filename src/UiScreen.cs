using UnityEngine;

/// <summary>
/// A UI screen; Restart turns its GameObject on and off.
/// </summary>
public class UiScreen : MonoBehaviour
{
}
