/*
 * Token carries the settings for one Rest call. Operation selects the endpoint suffix, and the
 * runtime type of Target decides whether results go to the file system or to a StreamHolder.
 */
using System;

namespace Cyrinor.tools
{
  public struct Token
  {
    private const string URL_ORDERS = "orders";
    private const string URL_ECGS = "ecg";

    public OPERATION Operation;
    public PROTOCOL Protocol;

    private string url;

    public object Target;
    public string Username;
    public string Password;
    public string Department;
    public string Cart;

    public string UrlOperation
    {
      get
      {
        if (Operation == OPERATION.MWLDownload)
          return URL_ORDERS;
        return URL_ECGS;
      }
    }
    public string Url {
      get { return url; }
      set { url = value;
        // Every stored Url ends with '/', so that appending UrlOperation gives a valid path.
        if (!url.EndsWith("/"))
        {
          url += "/";
        }
      }
    }
    /// <summary>
    /// The match is on the exact type, so a string gives FILE_SYSTEM and a StreamHolder gives
    /// STREAM_HOLDER. Subclasses and other types give NULL.
    /// </summary>
    public TARGET_TYPE TargetType
    {
      get
      {
        if (Target == null)
          return TARGET_TYPE.NULL;
        if (Target.GetType() == typeof(String))
          return TARGET_TYPE.FILE_SYSTEM;

        if (Target.GetType() == typeof(StreamHolder))
          return TARGET_TYPE.STREAM_HOLDER;

        return TARGET_TYPE.NULL;
      }
    }
  }
  public enum ERROR_CODES
  {
    _NO_ERROR = 0,
    INVALID_ARGS = 41,
    CANNOT_READ = 42,
    CANNOT_WRITE = 43,
    FILE_NOT_FOUND = 44,
    FOLDER_NOT_FOUND = 45,
    CANNOT_CONNECT = 46,
    REMOTE_SERVICE_NOT_FOUND = 47,
    REMOTE_HOST_NOT_FOUND = 48,
    AUTHORIZATION_DENIED = 49,
    PAYMENT_REQUIRED = 402,
  }
  public enum OPERATION
  {
    MWLDownload, SCPSend
  }
  public enum PROTOCOL
  {
    Standard, DICOM, http
  }
  public enum TARGET_TYPE
  {
    NULL, FILE_SYSTEM, STREAM_HOLDER
  }
}
