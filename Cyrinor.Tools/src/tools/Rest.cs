/*
 * Connects Token settings to an HTTP service through RestSharp. MWLDownload posts a JSON worklist
 * query to the "orders" endpoint, turns each returned MwlItem into an SCP record with
 * SCPHelper.Create, and stores it either as a file in a folder or as a MemoryStream in a
 * StreamHolder. SCPSend uploads a file, or each held stream, as a multipart POST to the "ecg"
 * endpoint. Each overload that takes arguments replaces the shared _token and then runs the
 * parameterless method, so an instance carries one operation's settings at a time. Exceptions from
 * the network and file system are turned into ERROR_CODES rather than thrown to the caller.
 */
using Plugins.Entity;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Text;
using Cyrinor.scp;
using Cyrinor.ECG;

namespace Cyrinor.tools
{
  public class Rest : iRest
  {
    /// <summary>
    /// Token is a struct, so this field is Rest's own copy. The properties below change this copy
    /// and not the caller's value. After the parameterless constructor, all of its fields are null
    /// or default.
    /// </summary>
    private Token _token;

    internal const string LOG_BEGIN = "BEGIN";
    internal const string LOG_END = "END";

    public string Url
    {
      get { return _token.Url; }
      set { _token.Url = value; }
    }
    public PROTOCOL Protocol
    {
      get { return _token.Protocol; }
      set { _token.Protocol = value; }
    }
    public object Target
    {
      get { return _token.Target; }
      set { _token.Target = value; }
    }
    public OPERATION Operation
    {
      get { return _token.Operation; }
      set { _token.Operation = value; }
    }
    public string Username
    {
      get { return _token.Username; }
      set { _token.Username = value; }
    }
    public string Password
    {
      get { return _token.Password; }
      set { _token.Password = value; }
    }
    /// <summary>
    /// This property is read-only because its value comes from the runtime type of Target.
    /// </summary>
    public TARGET_TYPE TargetType { get { return _token.TargetType; } }

    public Rest() { }
    public Rest(Token obj)
    {
      _token = obj;
    }

    /// <summary>
    /// This builds a basic-auth multipart upload to Url + UrlOperation. Transport exceptions
    /// propagate, and HTTP statuses are mapped through ParseStatusCode.
    /// </summary>
    private static ERROR_CODES Post(Token obj, byte[] bytes)
    {
      var client = new RestClient(obj.Url);
      client.Authenticator = new HttpBasicAuthenticator(obj.Username, obj.Password);
      var request = new RestRequest(obj.UrlOperation, Method.POST);
      var filename = "ecg.scp";
      // For a file target, the part keeps the file's own name. Streams have no name, so they are
      // sent as "ecg.scp".
      if (obj.TargetType == TARGET_TYPE.FILE_SYSTEM)
      {
        filename = Path.GetFileName(obj.Target.ToString());
      }
      addLicenseTokenHeader(request, obj);
      request.AddFile("recording_file", bytes, filename, "application/scp");
      request.AddHeader("Content-Type", "multipart/form-data");
      var response = client.Execute(request);
      // A failed transport is rethrown so that SCPSend(byte[]) reports it as CANNOT_CONNECT. Any
      // HTTP status that was received is returned as a code instead.
      if (response.ErrorException != null)
        throw response.ErrorException;
      return ParseStatusCode(response.StatusCode);
    }

    static Rest()
    {
      // This runs once per process. It adds to the process-wide ServicePointManager callback a
      // check that accepts a server certificate only when no SSL policy error was reported.
      System.Net.ServicePointManager.ServerCertificateValidationCallback += (senderx, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
    }
    /// <summary>
    /// This posts the worklist query and returns the deserialized items, but only on 200 OK. Other
    /// statuses raise a RestException whose message is the mapped ERROR_CODES name.
    /// </summary>
    private static IEnumerable<MwlItem> Read(Token obj)
    {
      var client = new RestClient(obj.Url);
      client.Authenticator = new HttpBasicAuthenticator(obj.Username, obj.Password);
      var request = new RestRequest(obj.UrlOperation, Method.POST);
      // The filter sends the token's Department and Cart, which may be null, with the modality
      // fixed to "ECG".
      request.AddJsonBody(new MwlQuery()
      {
        Department = obj.Department,
        AcquiringDeviceID = obj.Cart,
        Modality = "ECG"
      });
      addLicenseTokenHeader(request, obj);
      var response = client.Execute<List<MwlItem>>(request);
      // Here only OK counts as success. 201 Created is not accepted on this path, although
      // ParseStatusCode treats it as success.
      if (response.StatusCode == HttpStatusCode.OK)
        return response.Data;
      if (response.ErrorException != null)
        throw response.ErrorException;
      throw new RestException(ParseStatusCode(response.StatusCode));
    }
    /// <summary>
    /// This maps HTTP statuses onto ERROR_CODES. For example, 403 gives AUTHORIZATION_DENIED, 404
    /// gives REMOTE_HOST_NOT_FOUND, and an unlisted status such as 500 falls to CANNOT_CONNECT.
    /// </summary>
    private static ERROR_CODES ParseStatusCode(HttpStatusCode statusCode)
    {
      switch (statusCode)
      {
        case HttpStatusCode.OK:
        case HttpStatusCode.Created:
          return ERROR_CODES._NO_ERROR;
        case HttpStatusCode.Forbidden:
          return ERROR_CODES.AUTHORIZATION_DENIED;
        case HttpStatusCode.BadRequest:
        case HttpStatusCode.NotFound:
        case HttpStatusCode.BadGateway:
          return ERROR_CODES.REMOTE_HOST_NOT_FOUND;
        case HttpStatusCode.ServiceUnavailable:
          return ERROR_CODES.REMOTE_SERVICE_NOT_FOUND;
        case HttpStatusCode.PaymentRequired:
          return ERROR_CODES.PAYMENT_REQUIRED;
        default:
          return ERROR_CODES.CANNOT_CONNECT;
      }
    }
    /// <summary>
    /// This wraps Post so that any exception becomes CANNOT_CONNECT.
    /// </summary>
    private ERROR_CODES SCPSend(byte[] fileBytes)
    {
      try
      {
        return Post(_token, fileBytes);
      }
      catch (Exception)
      {
        return ERROR_CODES.CANNOT_CONNECT;
      }
    }

    /// <summary>
    /// This dispatches on the runtime type of Target. A path string uploads one file. A
    /// StreamHolder uploads its streams in order and stops at the first failure. An empty holder
    /// returns _NO_ERROR, and any other target returns INVALID_ARGS.
    /// </summary>
    public ERROR_CODES SCPSend()
    {
      byte[] buff = null;
      ERROR_CODES ret = ERROR_CODES._NO_ERROR;
      switch (_token.TargetType)
      {
        case TARGET_TYPE.FILE_SYSTEM:
          string fileName = _token.Target.ToString();
          if (!File.Exists(fileName))
          {
            ret = ERROR_CODES.FILE_NOT_FOUND;
            break;
          }
          try
          {
            // If the read-permission demand throws, the file is not read and AUTHORIZATION_DENIED
            // is returned.
            new FileIOPermission(FileIOPermissionAccess.Read, fileName)
                    .Demand();
          }
          catch (Exception)
          {
            ret = ERROR_CODES.AUTHORIZATION_DENIED;
            break;
          }
          buff = File.ReadAllBytes(fileName);
          ret = SCPSend(buff);
          break;
        case TARGET_TYPE.STREAM_HOLDER:
          var streams = (StreamHolder)_token.Target;
          var toRet = ERROR_CODES._NO_ERROR;
          foreach (var str in streams.Streams)
          {
            buff = str.ToArray();
            toRet = SCPSend(buff);
            if (toRet != ERROR_CODES._NO_ERROR)
              break;
          }
          ret = toRet;
          break;
        default:
          ret = ERROR_CODES.INVALID_ARGS;
          break;
      }
      return ret;
    }
    /// <summary>
    /// This downloads the worklist and saves one SCP record per non-null item. The first save that
    /// fails stops the loop and its code is returned. A null Data result counts as
    /// REMOTE_HOST_NOT_FOUND.
    /// </summary>
    public ERROR_CODES MWLDownload()
    {
      IEnumerable<MwlItem> items = null;
      try
      {
        items = Read(_token);
      }
      catch(RestException ex)
      {
        // The message of a RestException is an ERROR_CODES name set by its constructor, so parsing
        // it here recovers the original code.
        return (ERROR_CODES)Enum.Parse(typeof(ERROR_CODES), ex.Message) ;
      }
      catch(Exception)
      {
        return ERROR_CODES.CANNOT_CONNECT;
      }
      if (items == null)
        return ERROR_CODES.REMOTE_HOST_NOT_FOUND;

      foreach (var i in items)
      {
        ushort depId = 0;
        // A null or non-numeric Department, or one above 65535, leaves the department id at 0.
        ushort.TryParse(_token.Department, out depId);
        if (i != null)
        {
          using (SCP2000 scp_file = SCPHelper.Create(i, depId))
          {
            if(scp_file != null)
            {
              ERROR_CODES ret = ERROR_CODES._NO_ERROR;
              // INVALID_ARGS returns at once, even when earlier items have already been saved.
              if (_token.TargetType == TARGET_TYPE.FILE_SYSTEM)
              {
                ret = Save(i, scp_file);
              }
              else if (_token.TargetType == TARGET_TYPE.STREAM_HOLDER)
              {
                ret = Save(i, scp_file, (StreamHolder)_token.Target);
              }
              else
              {
                ret = ERROR_CODES.INVALID_ARGS;
                return ret;
              }

              if (ret != ERROR_CODES._NO_ERROR)
                return ret;
            }
          }
        }
      }
      return ERROR_CODES._NO_ERROR;
    }
    public ERROR_CODES MWLDownload(string url, PROTOCOL protocol, string pathFolder, string username, string password, string cart = null, string department = null)
    {
      _token = new Token();
      _token.Url = url;
      _token.Operation = OPERATION.MWLDownload;
      _token.Protocol = protocol;
      _token.Target = pathFolder;
      _token.Username = username;
      _token.Password = password;
      _token.Cart = cart;
      _token.Department = department;
      return MWLDownload();
    }
    public ERROR_CODES MWLDownload(Token obj)
    {
      _token = obj;
      return MWLDownload();
    }
    public ERROR_CODES SCPSend(string url, PROTOCOL protocol, string pathFileName, string username, string password, string cart = null, string department = null)
    {
      _token = new Token();
      _token.Url = url;
      _token.Operation = OPERATION.SCPSend;
      _token.Protocol = protocol;
      _token.Target = pathFileName;
      _token.Username = username;
      _token.Password = password;
      _token.Cart = cart;
      _token.Department = department;
      return SCPSend();
    }
    public ERROR_CODES SCPSend(Token obj)
    {
      _token = obj;
      return SCPSend();
    }
    /// <summary>
    /// The folder must already exist. It is not created here.
    /// </summary>
    private ERROR_CODES Save(MwlItem mwlItem, SCP2000 scp_record)
    {
      if (_token.TargetType != TARGET_TYPE.FILE_SYSTEM)
        return ERROR_CODES.INVALID_ARGS;
      // Files are created by combining the folder and the file name, so the folder may or may not
      // end with a path separator.
      string sPathFolder = _token.Target.ToString();

      if (!System.IO.Directory.Exists(sPathFolder))
        return ERROR_CODES.FOLDER_NOT_FOUND;

      return SaveScpFile(mwlItem, scp_record, sPathFolder);
    }
    private ERROR_CODES Save(MwlItem mwlItem, SCP2000 scp_record, StreamHolder streams)
    {
      if (_token.TargetType != TARGET_TYPE.STREAM_HOLDER)
        return ERROR_CODES.INVALID_ARGS;
      if (streams == null || streams.Streams == null)
        return ERROR_CODES.FOLDER_NOT_FOUND;
      try
      {
        // The record is encoded into a new MemoryStream that the holder then owns. The finally
        // block disposes the record whether or not the add succeeds.
        var stream = new MemoryStream(scp_record.SCPEncode());
        streams.Streams.Add(stream);
      }
      catch (Exception)
      {
        return ERROR_CODES.CANNOT_WRITE;
      }
      finally
      {
        scp_record.Dispose();
      }
      return ERROR_CODES._NO_ERROR;
    }
    private ERROR_CODES SaveScpFile(MwlItem mwlItem, SCP2000 scp_record, string sPathFile)
    {
      string sPatientNameFile = string.Empty;
      if (!System.IO.Directory.Exists(sPathFile))
        return ERROR_CODES.FOLDER_NOT_FOUND;

      object[] args = new object [] { 
                                      mwlItem.PatientID, 
                                      mwlItem.LastName,
                                      mwlItem.FirstName,
                                      mwlItem.ScheduledDate,
                                      mwlItem.ScheduledTime,
                                      mwlItem.Gender,
                                      mwlItem.Birthdate,
                                      mwlItem.Age,
                                      mwlItem.Location,
                                      mwlItem.AccessionNumber};
      // Fields are joined with underscores, and a null field leaves an empty segment. The
      // scheduled date and time have no separator between them, so "20240101" and "0930" become
      // "202401010930". Characters that are invalid in file names are then replaced with '_'.
      sPatientNameFile = ToFileName(string.Format("Oxxx_{0}_{1}_{2}_{3}{4}_{5}_{6}_{7}_{8}_{9}.scp", args));
      System.IO.FileStream fs = null;
      System.IO.BinaryWriter bw = null;

      try
      {

        // File.Create overwrites an existing file, so two worklist items with identical fields
        // produce one file.
        fs = System.IO.File.Create(Path.Combine(sPathFile, sPatientNameFile), 2048);

        bw = new System.IO.BinaryWriter(fs);
        if (scp_record != null)
        {
          bw.Write(scp_record.SCPEncode());
        }
      }
      catch (Exception)
      {
        return ERROR_CODES.CANNOT_WRITE;
      }
      finally
      {
        if (bw != null)
        {
          bw.Close();
        }
        if (fs != null)
        {
          fs.Close();
        }
        scp_record.Dispose();
      }
      return ERROR_CODES._NO_ERROR;
    }
    /// <summary>
    /// This replaces each character that the platform forbids in file names with '_'. For example,
    /// a Location of "A/B" becomes "A_B".
    /// </summary>
    private static string ToFileName(string name)
    {
      char[] invalid = Path.GetInvalidFileNameChars();
      var sb = new StringBuilder(name.Length);
      foreach (char c in name)
        sb.Append(Array.IndexOf(invalid, c) >= 0 ? '_' : c);
      return sb.ToString();
    }
    /// <summary>
    /// The Standard protocol adds no header. For DICOM and http, the header carries a signed,
    /// time-stamped claim.
    /// </summary>
    private static void addLicenseTokenHeader(RestRequest request, Token token)
    {
      if (token.Protocol == PROTOCOL.Standard)
        return;
      DateTime basedate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      // This is Unix time in whole seconds, truncated to an int.
      int timestamp = (int)(DateTime.UtcNow - basedate).TotalSeconds;
      string salt = "1234567890";
      string account = token.Url + token.UrlOperation;
      // The HMAC key is the constant salt followed by the protocol's enum name, for example the
      // salt then "DICOM".
      string key = salt + token.Protocol.ToString();

      // Calculate the hash
      var hasher = new HMACSHA1(Encoding.UTF8.GetBytes(key));
      // The signed text is the timestamp, then Url + UrlOperation, then the salt, concatenated
      // with no separators.
      byte[] buffer = System.Text.Encoding.UTF8.GetBytes(string.Format("{0}{1}{2}", timestamp, account, salt));
      string sigBase64 = Convert.ToBase64String(hasher.ComputeHash(buffer));

      // Add the token to the header
      string token_str = string.Format("{0}|{1}|{2}|{3}", timestamp, account, salt, sigBase64);
      // The header value is the same three parts plus the Base64 HMAC-SHA1, separated by '|'.
      request.AddHeader("LicenseToken", token_str);
    }
  }
  /// <summary>
  /// The message holds the ERROR_CODES name, and MWLDownload parses it back into the code.
  /// </summary>
  public class RestException : Exception
  {
    public RestException() { }
    public RestException(ERROR_CODES errorCode) : base(errorCode.ToString()) { }
    public RestException(ERROR_CODES errorCode, Exception inner) : base(errorCode.ToString(), inner) { }
  }
}
