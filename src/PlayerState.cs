using UnityEngine;

public class PlayerState : MonoBehaviour
{
    public delegate void RunningStartEvent();
    public static event RunningStartEvent OnRunningStart;

    private PlayerActualState m_state;

    public PlayerActualState state
    {
        get { return m_state; }
        set
        {
            bool started = value == PlayerActualState.Running && m_state != PlayerActualState.Running;
            m_state = value;
            if (started && OnRunningStart != null)
                OnRunningStart();
        }
    }
}
