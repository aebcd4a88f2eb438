namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// Marks a field whose value is accessed through a named property.
    /// </summary>
    public sealed class GetSetAttribute : PropertyAttribute
    {
        /// <summary>
        /// The name of the property to use when the value is read or written.
        /// </summary>
        public readonly string name;

        /// <summary>
        /// Whether the value has been changed.
        /// </summary>
        public bool dirty;

        /// <summary>
        /// A new <see cref="GetSetAttribute"/>.
        /// </summary>
        /// <param name="name">The name of the property to use when the value
        /// is read or written</param>
        public GetSetAttribute(string name)
        {
            // Stored as given. Nothing here checks that a property with this name exists or that
            // the name is non-null.
            this.name = name;
        }
    }
}
