namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// Enforces a minimum value for a given field.
    /// </summary>
    public sealed class MinAttribute : PropertyAttribute
    {
        /// <summary>
        /// The minimum value allowed.
        /// </summary>
        public readonly float min;

        /// <summary>
        /// A new <see cref="MinAttribute"/>.
        /// </summary>
        /// <param name="min">The minimum value allowed</param>
        public MinAttribute(float min)
        {
            // Stored only. Nothing here clamps the field, so any limit applies wherever the
            // attribute is read.
            this.min = min;
        }
    }
}
