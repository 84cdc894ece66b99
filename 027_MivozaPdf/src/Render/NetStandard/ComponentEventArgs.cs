namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ComponentEventArgs : NetworkEditor
	{
		/// <summary>
		/// flags is kept as given in variableEnabled.
		/// </summary>
		internal ComponentEventArgs(double x, double y, int flags) : base(x, y)
		{
			this.variableEnabled = flags;
		}

		internal int variableEnabled;
	}
}
