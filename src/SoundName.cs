/// <summary>
/// Index into SoundManager.clips.
/// </summary>
public enum SoundName
{
    JUMP,
    COIN_HIT_WOOD
}
