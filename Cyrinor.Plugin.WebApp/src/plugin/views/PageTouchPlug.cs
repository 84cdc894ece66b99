/*
 * Plugin exported through MEF that downloads MWL data from a web service and sends SCP payloads
 * back, keeping its connection settings in a SETTINGS object. Get builds one Token per department,
 * has Rest download each, and wraps the bytes of each non-null returned stream in a PluginContext.
 * Send wraps a payload in a MemoryStream and has Rest send it with the first department's token.
 * Url, Username and Password read and write SETTINGS.Parameters under plugin-prefixed keys, while
 * the lbl properties take captions from SETTINGS.Translation. Settings must be assigned before
 * most members are used, because they dereference it without a null check.
 */
using Cyrinor.plugin.controls;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Net;
using Cyrinor.tools;
using System.Xml.Serialization;

namespace Cyrinor.plugin.views
{
    /// <summary>
    /// The container finds this class as an ITouchPlug. CreationPolicy.Any lets the importer choose
    /// whether the instance is shared, and the metadata publishes PLUGIN_NAME under the key shown.
    /// </summary>
    [Export(typeof(ITouchPlug))]
    [PartCreationPolicy(CreationPolicy.Any)]
    [ExportMetadata("Cyrinor.plugin.name", PLUGIN_NAME)]

    public class PageTouchPlug : NotifyModelBase, ITouchPlug
    {
        public LocalizationHandler LocalizationLookupHandler { get; set; }

        private viewTouchPlug _myCntPage;
        private const string PLUGIN_NAME = "Cyrinor.TouchPlugWebApp";

        private const INTERFACE _interface = INTERFACE.ExtensionSCP; 
        private const string _description = "IMPORT MWL FROM WEB APP";
        /// <summary>
        /// Holds the persisted values; most field properties below store through it, so it must be
        /// set before they are used.
        /// </summary>
        private SETTINGS _settings;

        private const string PLUGIN_PATHFOLDER_CPT = "Path Folder In";
        private const string PLUGIN_URL_CPT        = "Connection String";
        private const string PLUGIN_USERNAME_CPT   = "Username";
        private const string PLUGIN_PASSWORD_CPT   = "Password";
        private const string PLUGIN_CONNECTIVITY_CPT = "Connectivity";
        private const string PLUGIN_CART = "Cart";
        private const string PLUGIN_DEPARTMENT = "Department";

        private const string DATE_FORMAT_LONG = "yyyyMMddHHmmss";
        private const string DATE_FORMAT_SHORT = "yyyyMMdd";
        private const string DATE_FORMAT_SHORT_SHOW = "yyyy/MM/dd";
        private const string DATE_FORMAT_LONG_SHOW = "yyyy/MM/dd HH:mm:ss";
        private const string FILE_TMP = "_tmp.scp";

        private string _AssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";

        /// <summary>
        /// Each read returns a new PluginContext whose scp array is null, not a shared instance.
        /// </summary>
        public IPluginContext Context
        {
            get
            {
                return new PluginContext();
            }
        }

        public INTERFACE Interface
        {
            get
            {
                return _interface;
            }
        }

        public string Name
        {
            get
            {
                return PLUGIN_NAME;
            }
        }
        
        public string Description
        {
            get
            {
                string description = _description;
                // A translation keyed "Cyrinor.TouchPlugWebApp.Description" overrides the
                // built-in text. When Translation is null or lacks the key, the constant is used.
                if (_settings.Translation != null)
                    if (_settings.Translation.ContainsKey(PLUGIN_NAME + "." + FIELDS.Description.ToString()))
                        description = _settings.Translation[PLUGIN_NAME + "." + FIELDS.Description.ToString()];

                return description;
            }
        }

        public Type FieldsType
        {
            get
            {
                return typeof(FIELDS);
            }
        }

        public string Version
        {
            get
            {
                Version v = Assembly.GetEntryAssembly().GetName().Version;
                return v.Major.ToString() + "." + v.Minor.ToString() + "." + v.Build.ToString() + "." + v.Revision.ToString();
            }
        }

        public List<IPluginContext> Get()
        {
            // Assigning replaces the process-wide protocol set with TLS 1.2 alone, whereas Sending
            // adds TLS 1.2 with |=.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            List<IPluginContext> ctxs = null;

            try
            {
                ctxs = Getting();
            }
            catch (Exception e)
            {
                // Every failure is rewrapped here, including a PluginException raised by Getting;
                // the new message is e.ToString(), so it carries the inner type and stack trace.
                throw new PluginException(e.ToString(), e) { ErrorCode = PluginExceptionCode.GENERIC_ERROR };
            }

            return ctxs;
        }
        /// <summary>
        /// from https://stackoverflow.com/questions/1080442/how-to-convert-an-stream-into-a-byte-in-c
        /// </summary>
		public static byte[] ReadFully(Stream input)
        {
            // Copies in 16 KB chunks until Read returns 0, so it reads from the stream's current
            // position to its end; an empty stream yields an empty array.
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Runs one download per department, and the first non-success code throws, discarding
        /// contexts already collected. For DepartmentList {3, 7}, two tokens are built with
        /// Department "3" and "7", and each non-null stream found in a token's StreamHolder becomes
        /// one PluginContext.
        /// </summary>
        private List<IPluginContext> Getting()
        {
            List<IPluginContext> res = new List<IPluginContext>();

            ERROR_CODES errC = ERROR_CODES._NO_ERROR;

            Rest rest = new Rest();
            var tokens = BuildToken(OPERATION.MWLDownload);

            foreach (Token token in tokens)
            {
                errC = rest.MWLDownload(token);
                if (errC != ERROR_CODES._NO_ERROR)
                {
                    throw new PluginException(errC.ToString()) { ErrorCode = PluginExceptionCode.GENERIC_ERROR };
                }
                else
                {
                    // BuildToken sets Target to a StreamHolder, which this cast relies on.
                    foreach (var mem in ((StreamHolder)token.Target).Streams)
                    {
                        if(mem != null)
                        {
                            PluginContext ctx = new PluginContext(ReadFully(mem));
                            res.Add(ctx);
                        }
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// BuildToken gives every department a token holding the same stream, but only the first
        /// token is sent. With an empty DepartmentList, tokens[0] throws
        /// ArgumentOutOfRangeException, which Send wraps.
        /// </summary>
        private ERROR_CODE Sending(MemoryStream memoryStream)
        {
            System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            Rest rest = new Rest();
            var tokens = BuildToken(OPERATION.SCPSend, memoryStream);
            ERROR_CODES err = rest.SCPSend(tokens[0]);

            // The cast keeps the numeric value, so a Rest code lands on the ERROR_CODE member with
            // the same number.
            return (ERROR_CODE)err;
        }
		/// <summary>
		/// Each department gets its own StreamHolder, yet a non-null mem is the same MemoryStream
		/// instance in all of them.
		/// </summary>
		private List<Token> BuildToken(OPERATION operation, MemoryStream mem)
        {
            StreamHolder sh = null;
            List<Token> tokenList = new List<Token>();
            foreach (int dep in DepartmentList)
            {
                Token t = new Token();
                sh = new StreamHolder();

                t.Cart = Cart;
                t.Department = dep.ToString();
                // PROTOCOL is obtained by a numeric cast of SETTINGS.CONNECTIVITY, so the two
                // enums must keep matching numbers.
                t.Operation = (Cyrinor.tools.OPERATION)operation;
                t.Username = Username;
                t.Password = Password;
                t.Protocol = (PROTOCOL)_settings.Connectivity;

                if (mem != null)
                {
                    sh.Streams.Add(mem);
                }

                t.Target = sh;
                t.Url = Url;

                tokenList.Add(t);
            }

            return tokenList;
        }
        private List<Token> BuildToken(OPERATION operation)
        {
            return BuildToken(operation, null);
        }
        private ERROR_CODE Sending(string sFileName, out string sOutput)
        {
            Rest rest = new Rest();

            PROTOCOL _protocol = PROTOCOL.http;
            Enum.TryParse(Connectivity,out _protocol);
            ERROR_CODES err = rest.SCPSend(Url, _protocol, sFileName, Username, Password, Cart, DepartmentList[0].ToString());

            sOutput = string.Empty;

            return (ERROR_CODE)err;
        }

        public void Send(IPluginContext scp)
        {
            try
            {
                // The MemoryStream wraps the payload array without copying it; a null scp throws
                // here and is reported through the catch below.
                var v = Sending(new MemoryStream(scp.scp));
                if (v != ERROR_CODE._NO_ERROR)
                    throw new PluginException(v.ToString()) { ErrorCode = PluginExceptionCode.GENERIC_ERROR };
            }
            catch (Exception e)
            {
                // This catch also catches the PluginException thrown just above, so a failure code
                // reaches the caller wrapped in a second PluginException.
                throw new PluginException(e.ToString(), e) { ErrorCode = PluginExceptionCode.GENERIC_ERROR };
            }
        }

        public SETTINGS Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
            }
        }

        private void InitializeUserControl()
        {
            // Url and Username bind to Entry.Text, which is two-way by default, and Connectivity
            // binds one way to a Label. Password travels in through PasswordHelper's attached
            // property and back out through the TextChanged handler. Captions are copied only
            // once, so later Translation changes do not reach the labels.
            _myCntPage = new viewTouchPlug();
            _myCntPage.BindingContext = this;

            _myCntPage.txtUrl.SetBinding(Entry.TextProperty, new Binding(FIELDS.Url.ToString()));
            _myCntPage.txtUsername.SetBinding(Entry.TextProperty, new Binding(FIELDS.Username.ToString()));
            _myCntPage.txtPassword.TextChanged += PasswordChanged;
            _myCntPage.txtPassword.SetBinding(PasswordHelper.PasswordProperty, new Binding(FIELDS.Password.ToString()));
            _myCntPage.txtConnectivity.SetBinding(Label.TextProperty, new Binding(FIELDS.Connectivity.ToString()));

            _myCntPage.lblUsername.Text = lblUsername;
            _myCntPage.lblPassword.Text = lblPassword;
            _myCntPage.lblUrl.Text = lblUrl;
            _myCntPage.lblConnectivity.Text = lblConnectivity;
        }

        public View UserControl
        {
            get
            {
                // Built on first access and then reused; Settings must be assigned first because
                // the caption getters read _settings.Translation.
                if (_myCntPage == null)
                    InitializeUserControl();
                return _myCntPage;
            }
        }

        private enum ERROR_CODE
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
            PAYMENT_REQUIRED = 402
        }
        /// <summary>
        /// Member names double as binding paths and as settings keys such as
        /// "Cyrinor.TouchPlugWebApp.Url". Renaming a member orphans values already stored under
        /// the old key.
        /// </summary>
        public enum FIELDS
        {
            PathFolderIn,
            Description,
            Url,
            Username,
            Password,
            Connectivity,
            Cart,
            Department
        }

        /// <summary>
        /// Holds the given array by reference: scp returns and replaces that same array, and the
        /// parameterless constructor leaves it null.
        /// </summary>
        public class PluginContext : IPluginContext
        {
            private byte[] _byteArray;

            public PluginContext(byte[] byteArray)
            {
                _byteArray = byteArray;
            }
            public PluginContext()
            {

            }
            public byte[] scp
            {
                get { return _byteArray; }
                set { _byteArray = value; }
            }
        }
        #region FIELDS
        public string PathFolderIn
        {
            set
            {
                if (_settings.Parameters == null) _settings.Parameters = new Dictionary<string, string>();
                // Adds a trailing backslash before storing, so "D:\in" is stored as "D:\in\"; a
                // null value throws here.
                if (!value.EndsWith("\\")) value += "\\";
                if (_settings.Parameters.ContainsKey(PLUGIN_NAME + "." + FIELDS.PathFolderIn.ToString()))
                    _settings.Parameters[PLUGIN_NAME + "." + FIELDS.PathFolderIn.ToString()] = value;
                else
                    _settings.Parameters.Add(PLUGIN_NAME + "." + FIELDS.PathFolderIn.ToString(), value);

                NotifyChangedThis("PathFolderIn");
            }

            get
            {
                // Reads return the system temp path with "touchECG/" appended.
                return Path.GetTempPath() + "touchECG/";
            }
        }

        public string lblPathFolderIn
        {
            get
            {
                // The caption lookup uses the same key as the stored value, here
                // "Cyrinor.TouchPlugWebApp.PathFolderIn", and falls back to the English constant
                // when Translation is null or lacks that key.
                string str = PLUGIN_PATHFOLDER_CPT;
                if (_settings.Translation != null)
                    if (_settings.Translation.ContainsKey(PLUGIN_NAME + "." + FIELDS.PathFolderIn.ToString()))
                        str = _settings.Translation[PLUGIN_NAME + "." + FIELDS.PathFolderIn.ToString()];

                return str;
            }
        }

        public string Url
        {
            get
            {
                string str = string.Empty;
                // Returns an empty string when the dictionary or the key is missing; the getter
                // never creates the dictionary.
                if (_settings.Parameters == null) return str;
                if (_settings.Parameters.ContainsKey(PLUGIN_NAME + "." + FIELDS.Url.ToString()))
                    str = _settings.Parameters[PLUGIN_NAME + "." + FIELDS.Url.ToString()];

                return str;
            }

            set
            {
                // Creates the dictionary on first write, then adds or replaces the key;
                // NotifyChangedThis lets the bound Entry refresh.
                if (_settings.Parameters == null) _settings.Parameters = new Dictionary<string, string>();
                if (_settings.Parameters.ContainsKey(PLUGIN_NAME + "." + FIELDS.Url.ToString()))
					_settings.Parameters[PLUGIN_NAME + "." + FIELDS.Url.ToString()] = value.TrimEnd(new char[] { });
                else
                    _settings.Parameters.Add(PLUGIN_NAME + "." + FIELDS.Url.ToString(), value.TrimEnd(new char[] { }));

                NotifyChangedThis("Url");
            }
        }

        public string lblUrl
        {
            get
            {
                string str = PLUGIN_URL_CPT;
                if (_settings.Translation != null)
                    if (_settings.Translation.ContainsKey(PLUGIN_NAME + "." + FIELDS.Url.ToString()))
                        str = _settings.Translation[PLUGIN_NAME + "." + FIELDS.Url.ToString()];

                return str;
            }
        }
        public string Username
        {
            get
            {
                string str = string.Empty;
                if (_settings.Parameters == null) return str;
                if (_settings.Parameters.ContainsKey(PLUGIN_NAME + "." + FIELDS.Username.ToString()))
                    str = _settings.Parameters[PLUGIN_NAME + "." + FIELDS.Username.ToString()];

                return str;
            }

            set
            {
                // TrimEnd with an empty char array removes trailing whitespace, so "user01 \t" is
                // stored as "user01"; a null value throws NullReferenceException before anything
                // is stored.
                if (_settings.Parameters == null) _settings.Parameters = new Dictionary<string, string>();
                if (_settings.Parameters.ContainsKey(PLUGIN_NAME + "." + FIELDS.Username.ToString()))
                    _settings.Parameters[PLUGIN_NAME + "." + FIELDS.Username.ToString()] = value.TrimEnd(new char[] { });
                else
                    _settings.Parameters.Add(PLUGIN_NAME + "." + FIELDS.Username.ToString(), value.TrimEnd(new char[] { }));

                NotifyChangedThis("Username");
            }
        }

        public string lblUsername
        {
            get
            {
                string str = PLUGIN_USERNAME_CPT;
                if (_settings.Translation != null)
                    if (_settings.Translation.ContainsKey(PLUGIN_NAME + "." + FIELDS.Username.ToString()))
                        str = _settings.Translation[PLUGIN_NAME + "." + FIELDS.Username.ToString()];

                return str;
            }
        }

        /// <summary>
        /// Hooked to the password Entry's TextChanged in InitializeUserControl; it copies every
        /// edit into Password and so into _settings.Parameters.
        /// </summary>
        private void PasswordChanged(object sender, object e)
        {
            this.Password = _myCntPage.txtPassword.Text;
        }
        public string Password
        {
            get
            {
                string str = string.Empty;
                if (_settings.Parameters == null) return str;
                if (_settings.Parameters.ContainsKey(PLUGIN_NAME + "." + FIELDS.Password.ToString()))
                    str = _settings.Parameters[PLUGIN_NAME + "." + FIELDS.Password.ToString()];

                return str;
            }

            set
            {
                // As with Username, trailing whitespace is trimmed, so a password ending in a
                // space is stored without that space.
                if (_settings.Parameters == null) _settings.Parameters = new Dictionary<string, string>();
                if (_settings.Parameters.ContainsKey(PLUGIN_NAME + "." + FIELDS.Password.ToString()))
                    _settings.Parameters[PLUGIN_NAME + "." + FIELDS.Password.ToString()] = value.TrimEnd(new char[] { });
                else
                    _settings.Parameters.Add(PLUGIN_NAME + "." + FIELDS.Password.ToString(), value.TrimEnd(new char[] { }));

                NotifyChangedThis("Password");
            }
        }

        public string lblPassword
        {
            get
            {
                string str = PLUGIN_PASSWORD_CPT;
                if (_settings.Translation != null)
                    if (_settings.Translation.ContainsKey(PLUGIN_NAME + "." + FIELDS.Password.ToString()))
                        str = _settings.Translation[PLUGIN_NAME + "." + FIELDS.Password.ToString()];

                return str;
            }
        }

        public string Connectivity
        {
            get
            {
                return _settings.Connectivity.ToString();
            }

            set
            {
                SETTINGS.CONNECTIVITY connectivity = SETTINGS.CONNECTIVITY.http; 
                // If the text doesn't parse, TryParse overwrites the preset with the CONNECTIVITY
                // value zero, and that value is stored. Parsing is case-sensitive, so "HTTP" does
                // not match a member named http, while a numeric string such as "1" maps to the
                // member with that number.
                Enum.TryParse(value, out connectivity);

                _settings.Connectivity = connectivity;

                NotifyChangedThis("Connectivity");
            }
        }

        public string lblConnectivity
        {
            get
            {
                string str = PLUGIN_CONNECTIVITY_CPT;
                if (_settings.Translation != null)
                    if (_settings.Translation.ContainsKey(PLUGIN_NAME + "." + FIELDS.Connectivity.ToString()))
                        str = _settings.Translation[PLUGIN_NAME + "." + FIELDS.Connectivity.ToString()];

                return str;
            }
        }

        public string Cart
        {
            get
            {
                // Read-only; BuildToken copies this string into every token.
                return _settings.Cart.ToString();
            }
        }

        public List<int> DepartmentList
        {
            get
            {
                // Returns the SETTINGS list itself, and its order decides which department Send
                // uses, namely the one at index 0.
                return _settings.DepartmentIdList;
            }
        }

        /// <summary>
        /// BuildToken casts these values to Cyrinor.tools.OPERATION by number, so reordering
        /// members changes which operation Rest receives.
        /// </summary>
        private enum OPERATION
        {
            MWLDownload,
            SCPSend
        }
        #endregion
    }
}
