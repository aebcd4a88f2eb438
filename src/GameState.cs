/// <summary>
/// Game phase; InputCustom passes mouse presses on only while Running.
/// </summary>
public enum GameState
{
    Prepare,
    Running
}
