using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// The content stream a page graphics writes to. The page's coordinate transform is kept in
	/// front of what was drawn, saved with q and restored with a closing Q after it
	/// (SetTransform), so the page's other content streams keep their own coordinates. A
	/// stream that another continues (PrepareContinuation) hands the closing Q on to it. The
	/// content is compressed when the graphics is closed (Compress).
	/// </summary>
	internal class PageContentStream : PdfBlockStream
	{
		private static readonly byte[] Restore = new byte[] { (byte)'Q', (byte)'\n' };

		private bool firstStream;
		private bool showInvisibleText;
		private int headerLength;
		private int footerLength;
		private bool continued;

		/// <param name="firstStream">True for the first stream of the graphics, false for one that continues it.</param>
		/// <param name="closesTransform">True when the stream ends with the Q that closes the page transform.</param>
		/// <param name="showInvisibleText">Whether invisible text is to be shown.</param>
		internal PageContentStream(bool firstStream, bool closesTransform, bool showInvisibleText)
		{
			this.firstStream = firstStream;
			this.showInvisibleText = showInvisibleText;
			if (closesTransform)
			{
				base.Write(Restore, 0, Restore.Length);
				footerLength = Restore.Length;
				Position = 0;
			}
		}

		/// <summary>
		/// True once the stream handed its closing Q on to the stream that continues it.
		/// </summary>
		internal bool IsContinued
		{
			get { return continued; }
		}

		/// <summary>
		/// Puts "q" and the bytes (the page transform) in front of the content drawn so far, in
		/// place of those put there before as the page box changes, and closes them with Q.
		/// </summary>
		internal void SetTransform(byte[] buffer, int offset, int count)
		{
			byte[] content = ToArray();
			SetLength(0);
			Position = 0;
			base.Write(new byte[] { (byte)'q', (byte)'\n' }, 0, 2);
			base.Write(buffer, offset, count);
			base.Write(content, headerLength, content.Length - headerLength - footerLength);
			base.Write(Restore, 0, Restore.Length);
			headerLength = count + 2;
			footerLength = Restore.Length;
		}

		/// <summary>
		/// Drawing goes in front of the closing Q.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (footerLength == 0)
			{
				base.Write(buffer, offset, count);
				return;
			}
			SetLength(Length - footerLength);
			Position = Length;
			base.Write(buffer, offset, count);
			base.Write(Restore, 0, Restore.Length);
		}

		public override void WriteByte(byte value)
		{
			Write(new byte[] { value }, 0, 1);
		}

		/// <summary>
		/// Prepares the stream to be continued by another: the closing Q goes to the stream that
		/// continues it (see IsContinued), and the content ends with a line break so the
		/// next stream in the page's /Contents starts a new token.
		/// </summary>
		internal void PrepareContinuation()
		{
			if (footerLength > 0)
			{
				SetLength(Length - footerLength);
				footerLength = 0;
				continued = true;
			}
			byte[] content = ToArray();
			if (content.Length > 0 && content[content.Length - 1] != (byte)'\n')
			{
				Position = Length;
				base.WriteByte((byte)'\n');
			}
		}

		/// <summary>
		/// The content compressed with FlateDecode.
		/// </summary>
		internal PdfStream Compress()
		{
			Position = 0;
			return Filter.Compress(this);
		}
	}
}
