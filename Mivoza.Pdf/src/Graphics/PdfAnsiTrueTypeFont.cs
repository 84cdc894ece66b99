using System.IO;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents ANSI TrueType font.
	/// </summary>
	public class PdfAnsiTrueTypeFont : PdfTrueTypeFont
	{
		#region Internal Constructors
		/// <summary>
		/// Used when a font is loaded from an existing PDF font dictionary rather than from a font
		/// file.
		/// </summary>
		internal PdfAnsiTrueTypeFont(PdfCosDictionary dictionary, bool unicode) : base(dictionary, unicode)
		{
		}
		#endregion Internal Constructors

		#region Public Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAnsiTrueTypeFont"/> class.
		/// </summary>
		/// <param name="path">The path of font file.</param>
		/// <param name="size">The font size.</param>
		/// <param name="embed">The insertion type.</param>
		public PdfAnsiTrueTypeFont(string path, double size, bool embed) : this(path, 0, size, embed)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAnsiTrueTypeFont"/> class.
		/// </summary>
		/// <param name="path">The path of font file.</param>
		/// <param name="index">The index of font in file.</param>
		/// <param name="size">The font size.</param>
		/// <param name="embed">The insertion type.</param>
		public PdfAnsiTrueTypeFont(string path, int index, double size, bool embed) : base(path, index, size, embed, false, new PdfTrueTypeFontFeatures())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAnsiTrueTypeFont"/> class.
		/// </summary>
		/// <param name="stream">Stream containing font file</param>
		/// <param name="size">The font size.</param>
		/// <param name="embed">The insertion type.</param>
		public PdfAnsiTrueTypeFont(Stream stream, double size, bool embed) : this(stream, 0, size, embed)
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAnsiTrueTypeFont"/> class.
		/// </summary>
		/// <param name="stream">Stream containing font file</param>
		/// <param name="size">The font size.</param>
		/// <param name="embed">The insertion type.</param>
		/// <param name="index">The index of font in file.</param>
		public PdfAnsiTrueTypeFont(Stream stream, int index, double size, bool embed) : base(stream, index, size, embed, false, new PdfTrueTypeFontFeatures())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAnsiTrueTypeFont"/> class that has the same value as the specified <see cref="PdfAnsiTrueTypeFont"/> instance.
		/// </summary>
		/// <param name="font">Instance of <see cref="PdfAnsiTrueTypeFont"/> to copy.</param>
		public PdfAnsiTrueTypeFont(PdfAnsiTrueTypeFont font) : base(font)
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAnsiTrueTypeFont"/> class that has the same value as the specified <see cref="PdfAnsiTrueTypeFont"/> instance and different size.
		/// </summary>
		/// <param name="font">Instance of <see cref="PdfAnsiTrueTypeFont"/> to copy.</param>
		/// <param name="size">New size of font.</param>
		public PdfAnsiTrueTypeFont(PdfAnsiTrueTypeFont font, double size) : this(font)
		{
			// Only the size differs from the copy; the parsed font and dictionary are shared with
			// the source.
			Size = size;
		}
		#endregion Public Constructors
	}
}
