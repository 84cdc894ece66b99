/*
 * Assembly-level attribute whose constructor takes one string and ignores it.
 */
using System;

namespace Mivoza.Pdf.Render.NetStandard
{
	[AttributeUsage(AttributeTargets.Assembly)]
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
