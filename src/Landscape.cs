/// <summary>
/// Keys the mesh rules and LetGenerator's let pools: mountain or plain.
/// </summary>
public enum Landscape
{
    Mountain,
    Plain
}
