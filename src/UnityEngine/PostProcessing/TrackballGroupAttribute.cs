namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// Marker attribute for fields that are displayed together as a trackball
    /// group.
    /// </summary>
    public sealed class TrackballGroupAttribute : PropertyAttribute
    {
    }
}
