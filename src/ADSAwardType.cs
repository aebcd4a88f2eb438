/// <summary>
/// Reward kinds: none, double skulls or a continue.
/// </summary>
public enum ADSAwardType
{
    None,
    DoubleSkulls,
    Continue
}
