/// <summary>
/// Picks which BackgroundPool list a block comes from: back or middle.
/// </summary>
public enum BackgroundBlockLayer
{
    Back,
    Middle
}
