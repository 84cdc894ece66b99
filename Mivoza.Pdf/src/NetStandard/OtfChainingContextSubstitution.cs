/*
 * Base type and format dispatcher for chaining contextual substitution subtables. Read peeks at
 * the 16-bit format, rewinds, and hands the stream to the reader for format 1, 2 or 3. It then
 * links the result to its owning GSUB table, through which the subclasses reach the table's lookup
 * list.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfChainingContextSubstitution : LookupSubtable
	{
		protected ushort subtableFormat;

		private GsubTable ownerTable;

		public OtfChainingContextSubstitution()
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
		/// The base type substitutes nothing and returns null; the format 3 subclass overrides this
		/// method.
		/// </summary>
		internal override ushort[] ApplyToGlyphs(params ushort[] glyphIds)
		{
			return null;
		}

		public virtual string GetDescription()
		{
			return "Chaining context lookup";
		}

		internal static OtfChainingContextSubstitution Read(Stream stream, GsubTable gsubTable)
		{
			long position = stream.Position;
			OtfChainingContextSubstitution bitmapList = null;
			bool isValid = true;
			ushort format = OtfTable.ReadUInt16(stream, ref isValid);
			if (isValid)
			{
				// Rewinding two bytes puts the stream back at the subtable's first byte, which the
				// format readers take as the base for their offsets.
				stream.Seek(-2, SeekOrigin.Current);
				if (format == 1)
				{
					bitmapList = ChainingContextSubstitutionFormat1.Read(stream);
				}
				if (format == 2)
				{
					bitmapList = ChainingContextSubstitutionFormat2.Read(stream);
				}
				if (format == 3)
				{
					bitmapList = OtfChainingContextSubstitutionFormat3.ReadFormat3(stream);
				}
			}
			// An unknown format, or a failed read of the format, returns null; only a subtable
			// that was built gets the owner table.
			if (bitmapList != null)
			{
				bitmapList.ownerTable = gsubTable;
			}
			return bitmapList;
		}
	}
}
