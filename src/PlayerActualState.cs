/// <summary>
/// Player phase: PlayerController moves only in Running and sets Dead when the player dies.
/// </summary>
public enum PlayerActualState
{
    Preparing,
    Running,
    Dead
}
