/*
 * Version strings: the assembly version is the base, and the file version appends a fourth part.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
internal class VersionInfo
{
const string BaseVersion = "12.1.1";
internal const string FileVersion = BaseVersion+".1";
internal const string AssemblyVersion = BaseVersion;
public VersionInfo(){}
} 
} 
