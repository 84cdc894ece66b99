using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class BitmapList : ViewStream
	{
		protected ushort pathToken;

		private VectorToken lineCount;

		public BitmapList()
		{
		}

		internal ushort ClearDomain
		{
			get
			{
				return this.pathToken;
			}
			set
			{
				this.pathToken = value;
			}
		}

		internal VectorToken InsertAssistant
		{
			get
			{
				return this.lineCount;
			}
			set
			{
				this.lineCount = value;
			}
		}

		internal override ushort[] CloneDevice(params ushort[] address)
		{
			return null;
		}

		public virtual string DisablePlugin()
		{
			return "Chaining context lookup";
		}

		/// <summary>
		/// Reads the format word, then rewinds two bytes so the format parser sees the subtable
		/// from its start and stores the format in pathToken. A failed read or a format outside 1–3
		/// yields null.
		/// </summary>
		internal static BitmapList InsertServer(Stream address, VectorToken previousAddress)
		{
			long position = address.Position;
			BitmapList bitmapList = null;
			bool isValid = true;
			ushort format = OtfTable.PublishDevice(address, ref isValid);
			if (isValid)
			{
				long newPosition = address.Seek(-2, SeekOrigin.Current);
				if (format == 1)
				{
					bitmapList = ReferenceInvoker.InsertStream(address);
				}
				if (format == 2)
				{
					bitmapList = ViewFactory.GeneratePage(address);
				}
				if (format == 3)
				{
					bitmapList = BitmapSettings.FindSolution(address);
				}
			}
			if (bitmapList != null)
			{
				// Set after parsing because SubstituteGlyph in the subclasses resolves lookup
				// indexes through this parent.
				bitmapList.lineCount = previousAddress;
			}
			return bitmapList;
		}
	}
}
