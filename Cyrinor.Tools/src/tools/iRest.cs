/*
 * This is the contract for the token-driven worklist download and SCP upload.
 */
namespace Cyrinor.tools
{
  public interface iRest
  {
    ERROR_CODES MWLDownload(Token obj);
    ERROR_CODES SCPSend(Token obj);
  }
}
