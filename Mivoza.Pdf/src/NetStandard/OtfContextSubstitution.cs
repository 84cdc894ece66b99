/*
 * Base type and format dispatcher for contextual substitution subtables. Read peeks at the 16-bit
 * format, rewinds to the subtable start and lets the format 1, 2 or 3 reader parse it. It then
 * links the result to the GSUB table whose lookup list the subclasses use for nested
 * substitutions.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfContextSubstitution : LookupSubtable
	{
		protected ushort subtableFormat;

		private GsubTable ownerTable;

		public OtfContextSubstitution()
		{
		}

		internal ushort Format
		{
			get
			{
				return this.subtableFormat;
			}
			set
			{
				this.subtableFormat = value;
			}
		}

		internal GsubTable OwnerTable
		{
			get
			{
				return this.ownerTable;
			}
			set
			{
				this.ownerTable = value;
			}
		}

		/// <summary>
		/// The base type substitutes nothing and returns null; the format 1 subclass overrides this
		/// method.
		/// </summary>
		internal override ushort[] ApplyToGlyphs(params ushort[] glyphIds)
		{
			return null;
		}

		public virtual string GetDescription()
		{
			return "Context lookup";
		}

		internal static OtfContextSubstitution Read(Stream stream, GsubTable gsubTable)
		{
			long position = stream.Position;
			OtfContextSubstitution activatorQueue = null;
			bool isValid = true;
			ushort format = OtfTable.ReadUInt16(stream, ref isValid);
			if (isValid)
			{
				// Rewinding two bytes gives the format reader the subtable's first byte as its
				// offset base.
				stream.Seek(-2, SeekOrigin.Current);
				if (format == 1)
				{
					activatorQueue = OtfContextSubstitutionFormat1.ReadFormat1(stream);
				}
				if (format == 2)
				{
					activatorQueue = ContextSubstitutionFormat2.Read(stream);
				}
				if (format == 3)
				{
					activatorQueue = ContextSubstitutionFormat3.Read(stream);
				}
			}
			// An unknown format or a failed format read gives null, and no owner table is set.
			if (activatorQueue != null)
			{
				activatorQueue.ownerTable = gsubTable;
			}
			return activatorQueue;
		}
	}
}
