/*
 * Contract of twelve read-only int properties and of int-valued methods over one or two int
 * arguments, alongside members that map PackageManager and StoreScope values; implementers supply
 * all of the behaviour.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal interface MenuItemResolver
	{
		int DisableStream { get; }
		int EnableContext { get; }
		int UncheckDrive { get; }
		int CloseSolution { get; }
		int OrderDialog { get; }
		int FormatAddin { get; }
		int RebuildFile { get; }
		int CloneView { get; }
		int UncheckPage { get; }
		int LoadWindow { get; }
		int SplitDevice { get; }
		int FindWindow { get; }
		int UncheckClient(int address);
		int EnableDeployment(int address);
		int ListFunction(int address, int previousAddress);
		int OpenPartition(int address, int previousAddress);
		int DeploySelection(int address);
		int OrderSelection(int address);
		int FindReference(int address);
		void SaveBookmark(int address, int previousAddress);
		void ProcessBitmap();
		PackageManager ExitMenuItem(PackageManager address);
		int PublishTextFile(int address);
		int IncreaseDisk(int address);
		/// <summary>
		/// DisposeWindow is overloaded: one form maps a PackageManager to a PackageManager, and the
		/// other takes no argument and returns an int.
		/// </summary>
		PackageManager DisposeWindow(PackageManager address);
		int DisposeWindow();
		int AttachFunction(int address);
		StoreScope RebuildLine(StoreScope address, int previousAddress);
		StoreScope RemoveImage(StoreScope address, int previousAddress);
	}
}
