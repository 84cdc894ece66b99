using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ActivatorQueue : ViewStream
	{
		protected ushort pathToken;

		private VectorToken lineCount;

		public ActivatorQueue()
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
			return "Context lookup";
		}

		/// <summary>
		/// Reads the format word, then seeks back two bytes so the chosen parser starts at the
		/// subtable start. It then reads the format again as pathToken, and its offsets resolve
		/// from that start. A failed read or a format other than 1–3 returns null.
		/// </summary>
		internal static ActivatorQueue InsertServer(Stream address, VectorToken previousAddress)
		{
			long position = address.Position;
			ActivatorQueue activatorQueue = null;
			bool isValid = true;
			ushort format = OtfTable.PublishDevice(address, ref isValid);
			if (isValid)
			{
				long newPosition = address.Seek(-2, SeekOrigin.Current);
				if (format == 1)
				{
					activatorQueue = ConfigEditor.InsertStream(address);
				}
				if (format == 2)
				{
					activatorQueue = DriveDictionary.GeneratePage(address);
				}
				if (format == 3)
				{
					activatorQueue = IconInfo.FindSolution(address);
				}
			}
			if (activatorQueue != null)
			{
				// The parent is attached after parsing because substitution resolves lookup
				// indexes through InsertAssistant.
				activatorQueue.lineCount = previousAddress;
			}
			return activatorQueue;
		}
	}
}
