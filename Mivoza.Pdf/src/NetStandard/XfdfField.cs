namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// One field of XFDF form data: its fully qualified name, its value, and all its values when
    /// there are several.
    /// </summary>
    internal class XfdfField
    {
        internal XfdfField(string fqn, string[] values)
        {
            FQN = fqn;
            Value = values != null && values.Length > 0 ? values[0] : null;
            Values = values != null && values.Length > 1 ? values : null;
        }

        /// <summary>
        /// The fully qualified field name (the names from the root joined by dots).
        /// </summary>
        internal string FQN { get; private set; }

        /// <summary>
        /// The (first) value.
        /// </summary>
        internal string Value { get; private set; }

        /// <summary>
        /// All values when there are several, else null.
        /// </summary>
        internal string[] Values { get; private set; }
    }
}
