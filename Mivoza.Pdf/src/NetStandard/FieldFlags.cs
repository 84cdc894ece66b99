namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The bits of a form field's /Ff entry.
    /// </summary>
    internal static class FieldFlags
    {
        internal const int ReadOnly = 1;
        internal const int Required = 1 << 1;
        internal const int DoNotExport = 1 << 2;
        internal const int Combo = 1 << 17;
        internal const int Edit = 1 << 18;
        internal const int Sort = 1 << 19;
        internal const int DoNotSpellCheck = 1 << 22;
        internal const int CommitOnSelChange = 1 << 26;
    }
}
