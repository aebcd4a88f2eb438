using UnityEngine;

public class HardReset : MonoBehaviour
{
    public delegate void HardResetEvent();
    public static event HardResetEvent OnHardReset;

    /// <summary>Called by the hard reset button.</summary>
    public void DoHardReset()
    {
        if (OnHardReset != null)
            OnHardReset();
    }
}
