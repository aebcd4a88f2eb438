namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// Use this to tell the inspector how to display a given <see cref="Color"/>
    /// field.
    /// </summary>
    public sealed class TrackballAttribute : PropertyAttribute
    {
        /// <summary>
        /// The name of the method to use.
        /// </summary>
        public readonly string method;

        /// <summary>
        /// A new <see cref="TrackballAttribute"/>.
        /// </summary>
        /// <param name="method">The name of the method to use</param>
        public TrackballAttribute(string method)
        {
            // Stored as given. Nothing here checks that a method with this name exists.
            this.method = method;
        }
    }
}
