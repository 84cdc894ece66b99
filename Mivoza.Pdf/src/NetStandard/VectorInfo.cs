/*
 * Base contract, extended by StreamOptions, of six read-only int properties and mostly
 * int-returning methods taking one to three int arguments. It also has two void calls and members
 * that return PackageManager or NodeAttribute values.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal interface VectorInfo
	{
		int EditPane { get; }
		int ReduceLine { get; }
		int PublishBookmark { get; }
		int DisconnectConnection { get; }
		int ConnectPciture { get; }
		int CloseRegistry { get; }
		int OpenReference(int address);
		int ClearDatabase(int address);
		int AddForm(int address);
		int DeleteSymbol(int address);
		int CopyNetwork(int address);
		int RegisterOutline(int address);
		int JoinPartition(int address, int previousAddress, int outputMap);
		int ClearAssistant(int address, int previousAddress, int outputMap);
		int DeployDialog(int address, int previousAddress);
		int ExtractProject(int address, int previousAddress);
		void OrderContext(int address, int previousAddress);
		void CleanMemory();
		PackageManager ReduceAssistant(PackageManager address);
		int ResolveDevice(int address, int previousAddress);
		int ChangeTemplate(int address, int previousAddress);
		int RegisterPciture(int address);
		int ExitClient(int address);
		/// <summary>
		/// SaveDeployment is overloaded: one form maps a PackageManager to a PackageManager, and
		/// the other takes nothing and returns an int.
		/// </summary>
		PackageManager SaveDeployment(PackageManager address);
		int SaveDeployment();
		NodeAttribute ResolveTemplate(int address, int previousAddress);
	}
}
