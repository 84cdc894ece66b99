/*
 * Interface that pairs parameterless methods returning byte, short, int, long and double with void
 * methods taking an int, a long or a double. RemoveFile takes a byte array and two ints, and
 * InsertComponent takes a single byte.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal interface XmlFileSet
	{
		byte OpenVector();
		byte ConnectMenu();
		short ViewDockingPane();
		int NavigateAssembly();
		int NavigateToolbox();
		long SortGroup();
		long RemoveContext();
		double AttachMethod();
		double DetachMenu();
		int ConnectDockingPane { get; }
		int GenerateBuilder { get; }
		int ConnectRegistry(int address);
		void EnableDevice(int address);
		void NavigateNetwork(int address);
		void ViewDisk(int address);
		void HideOptions(long address);
		void ExtractSolution(double address);
		void ResolveConfig(double address);
		void HideImage();
		void ConnectDeployment();
		int AllocateView();
		void SearchWindow(int address);
		byte FindPage();
		void RemoveFile(byte[] address, int previousAddress, int outputMap);
		void InsertComponent(byte address);
	}
}
