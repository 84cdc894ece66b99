using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Filters;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// The content stream a page graphics writes to. The page's coordinate transform is kept in
	/// front of what was drawn (ConnectDockingPane); the content is compressed when the graphics
	/// is closed (SearchWindow).
	/// </summary>
	internal class ServerSettings : PdfBlockStream
	{
		private bool firstStream;
		private bool unicodeStrict;
		private bool showInvisibleText;
		private int headerLength;

		/// <param name="firstStream">True for the first stream of the graphics, false for one that continues it.</param>
		/// <param name="unicodeStrict">Carried on to the streams that continue this one.</param>
		/// <param name="showInvisibleText">Whether invisible text is to be shown.</param>
		internal ServerSettings(bool firstStream, bool unicodeStrict, bool showInvisibleText)
		{
			this.firstStream = firstStream;
			this.unicodeStrict = unicodeStrict;
			this.showInvisibleText = showInvisibleText;
		}

		/// <summary>
		/// The flag passed on to a stream that continues this one.
		/// </summary>
		internal bool GenerateBuilder
		{
			get { return unicodeStrict; }
		}

		/// <summary>
		/// Puts the bytes (the page transform) in front of the content drawn so far, in place of
		/// those put there before, as the page box changes.
		/// </summary>
		internal void ConnectDockingPane(byte[] buffer, int offset, int count)
		{
			byte[] content = ToArray();
			SetLength(0);
			Position = 0;
			Write(buffer, offset, count);
			Write(content, headerLength, content.Length - headerLength);
			headerLength = count;
		}

		/// <summary>
		/// Ends the content with a line break, so the stream that follows it in the page's
		/// /Contents starts a new token.
		/// </summary>
		internal void ConnectDeployment()
		{
			byte[] content = ToArray();
			if (content.Length > 0 && content[content.Length - 1] != (byte)'\n')
			{
				Position = Length;
				WriteByte((byte)'\n');
			}
		}

		/// <summary>
		/// The content compressed with FlateDecode.
		/// </summary>
		internal PdfStream SearchWindow()
		{
			Position = 0;
			return Filter.ExitActivity(this);
		}
	}
}
