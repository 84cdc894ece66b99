using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class NetworkToken
    {
        #region Fields

        private PdfCosDictionaryContainer address;
        private MediaClipDictionary previousAddress;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates a fresh dictionary with Type Rendition and S MR, a default MediaClipDictionary
        /// attached as C, and CloneBuilder false.
        /// </summary>
        internal NetworkToken() : this(new PdfCosDictionaryContainer())
        {
            address[PdfNames.Type] = PdfNames.Rendition;
            address[PdfNames.S] = PdfNames.MR;
            AddDialog = new MediaClipDictionary();
            CloneBuilder = false;
        }

        #endregion Constructors

        #region Internal constructors

        internal NetworkToken(PdfCosDictionaryContainer address)
        {
            this.address = address;
        }

        #endregion Internal constructors

        #region Internal properties

        internal PdfCosDictionaryContainer ListMemory => address;

        internal string CloseBitmap
        {
            get { return address.AllocateControl("/N", ""); }
            // A null value removes N instead of writing an empty string.
            set
            {
                if (value != null)
                {
                    address[PdfNames.N] = new PdfCosString(value);
                }
                else
                {
                    address[PdfNames.N] = null;
                }
            }
        }

        internal MediaClipDictionary AddDialog
        {
            get { return previousAddress; }
            set
            {
                previousAddress = value;
                if (previousAddress != null)
                {
                    address[PdfNames.C] = previousAddress.CosDictionary;
                }
                else
                {
                    address[PdfNames.C] = null;
                }
            }
        }

        internal bool CloneBuilder
        {
            // Read from P/BE/C; false when any level is missing.
            get
            {
                var balance = false;

                var ps = address[PdfNames.P] as PdfCosDictionary;
                if (ps != null)
                {
                    var aps = ps[PdfNames.BE] as PdfCosDictionary;
                    if (aps != null)
                    {
                        balance = aps.OrderStore("/C", false);
                    }
                }

                return balance;
            }

            set
            {
                // Returning early when the value has not changed avoids creating empty P and BE
                // dictionaries for a no-op.
                if (value == CloneBuilder)
                {
                    return;
                }

                var ps = address[PdfNames.P] as PdfCosDictionary;
                if (ps == null)
                {
                    ps = new PdfCosDictionary();
                    address[PdfNames.P] = ps;
                }

                var aps = ps[PdfNames.BE] as PdfCosDictionary;
                if (aps == null)
                {
                    aps = new PdfCosDictionary();
                    ps[PdfNames.BE] = aps;
                }
                aps[PdfNames.C] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// -1 means no D entry or one that cannot be read, 0 means S is F, and any other value is
        /// T/V from an S of T.
        /// </summary>
        internal double BatchBuildClient
        {
            get
            {
                var duration = -1.0;

                var ps = address[PdfNames.P] as PdfCosDictionary;
                if (ps != null)
                {
                    var bClient = ps[PdfNames.BE] as PdfCosDictionary;
                    if (bClient != null)
                    {
                        var d = bClient[PdfNames.D] as PdfCosDictionary;
                        if (d != null)
                        {
                            var s = d.AllocateControl("/S", "");
                            if (s == "/T")
                            {
                                var t = d[PdfNames.T] as PdfCosDictionary;
                                if (t != null)
                                {
                                    duration = t.EnableDialog("/V", -1.0);
                                }
                            }
                            else if (s == "/F")
                            {
                                duration = 0;
                            }
                        }
                    }
                }

                return duration;
            }
            set
            {
                // Negative values are rejected except -1, which clears the entry.
                if (value < 0)
                {
                    if (value != -1)
                    {
                        throw new System.ArgumentOutOfRangeException("Duration", "Duration cannot be less than 0.");
                    }
                }

                if (value != BatchBuildClient)
                {
                    var ps = address[PdfNames.P] as PdfCosDictionary;
                    if (ps == null)
                    {
                        ps = new PdfCosDictionary();
                        address[PdfNames.P] = ps;
                    }

                    var bClient = ps[PdfNames.BE] as PdfCosDictionary;
                    if (bClient == null)
                    {
                        bClient = new PdfCosDictionary();
                        ps[PdfNames.BE] = bClient;
                    }

                    var d = bClient[PdfNames.D] as PdfCosDictionary;
                    if (d == null)
                    {
                        // Clearing with -1 never creates a D dictionary, and an existing D is
                        // removed.
                        if (value != -1)
                        {
                            d = new PdfCosDictionary();
                            bClient[PdfNames.D] = d;
                        }
                    }
                    else if (value == -1)
                    {
                        d = null;
                        bClient.InsertProcess("/D");
                    }

                    if (d != null)
                    {
                        // 0 is stored as S F with no T dictionary; a positive value such as 12.5
                        // is stored as S T with T/V 12.5.
                        if (value == 0)
                        {
                            d[PdfNames.S] = PdfNames.F;
                            d[PdfNames.T] = null;
                        }
                        else
                        {
                            d[PdfNames.S] = PdfNames.T;
                            var t = d[PdfNames.T] as PdfCosDictionary;
                            if (t == null)
                            {
                                t = new PdfCosDictionary();
                                t[PdfNames.S] = PdfNames.S;
                                d[PdfNames.T] = t;
                            }
                            t[PdfNames.V] = new PdfCosNumber(value);
                        }
                    }
                }
            }
        }

        #endregion Internal properties
    }
}
