using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Reads a list of offsets, then one record per offset; the record type depends on which of the
	/// two context arguments is non-null.
	/// </summary>
	internal class BuilderSite : OtfTable
	{
		private ushort messageInitialized = 0;			//число списков, по числу lookup-ов на данном этапе
		private ushort[] propStoreInitialized = null;	//смещения к lookup-ам (types), от начала таблицы LookupList 
		private LineList[] nodeDisposed = null;			//значения lookup-ов в зависимости от типа

		internal BuilderSite()
		{
		}

		internal ushort InsertCommand
		{
			get
			{
				return messageInitialized;
			}
			set
			{
				messageInitialized = value;
			}
		}

		internal ushort[] JoinDirectory
		{
			get
			{
				return propStoreInitialized;
			}
			set
			{
				propStoreInitialized = value;
			}
		}

		internal LineList[] RegisterServer
		{
			get
			{
				return nodeDisposed;
			}
			set
			{
				nodeDisposed = value;
			}
		}

		internal static BuilderSite InsertServer(Stream address, int previousAddress, VectorToken outputMap, SolutionTable containerSet)
		{
			// Start of the list. Every stored offset is relative to it, so it must be captured
			// before the count is read.
			long previousAddress2 = address.Position;

			BuilderSite sender = new BuilderSite();
			if (previousAddress > 0)
			{
				// A positive expected length only sets validity; reading continues either way.
				sender.IsValid = (previousAddress2 + previousAddress) <= address.Length;
			}

			sender.messageInitialized = OtfTable.PublishDevice(address, ref sender.isValid);
			// A zero count gives empty arrays and no records.
			sender.propStoreInitialized = new ushort[sender.messageInitialized];
			OtfTable.DisposeMethod(address, sender.propStoreInitialized, ref sender.isValid);

			sender.nodeDisposed = new LineList[sender.messageInitialized];

			// If both contexts are null, the offsets are still read but every record slot stays
			// null.
			if (outputMap != null)
			{
				for (int i = 0; i < sender.messageInitialized; i++)
				{
					//смещение в LookupList для типов (records)
					long outputAddress = address.Seek(previousAddress2 + sender.propStoreInitialized[i], SeekOrigin.Begin);
					sender.nodeDisposed[i] = MethodLayout.InsertServer(address, 0, outputMap);
				}
			}
			else if (containerSet != null)
			{
				for (int i = 0; i < sender.messageInitialized; i++)
				{
					//смещение в Script-List для типов (records)
					address.Seek(previousAddress2 + sender.propStoreInitialized[i], SeekOrigin.Begin);
					sender.nodeDisposed[i] = PluginOptions.InsertServer(address, 0, containerSet);
				}
			}

			return sender;
		}
	}
}
