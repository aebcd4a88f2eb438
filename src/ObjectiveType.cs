/// <summary>
/// Objective kinds matched by ObjectiveManager.DetectObjective: combo or collected skulls.
/// </summary>
public enum ObjectiveType
{
    Combo,
    CollectSculls
}
