/*
 * Builds and edits a media rendition dictionary through properties that read and write its entries
 * on every access. The parameterless constructor creates a new dictionary and fills in defaults,
 * while the other constructor wraps an existing one unchanged. ShowControls and Duration live in
 * nested P and BE dictionaries. Their setters create these on demand, and their getters treat any
 * missing level as absent. Duration maps one double onto the S, T and V entries of the D
 * dictionary.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class Rendition
    {
        #region Fields

        private PdfCosDictionaryContainer dictionary;
        /// <summary>
        /// Set only by the MediaClip setter, so a Rendition wrapping an existing dictionary returns
        /// null here even when C is present.
        /// </summary>
        private MediaClipDictionary mediaClip;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates a fresh dictionary with Type Rendition and S MR, a default MediaClipDictionary
        /// attached as C, and CloneBuilder false.
        /// </summary>
        internal Rendition() : this(new PdfCosDictionaryContainer())
        {
            // The chained constructor runs first, so dictionary is already assigned when these
            // indexers run.
            dictionary[PdfNames.Type] = PdfNames.Rendition;
            dictionary[PdfNames.S] = PdfNames.MR;
            MediaClip = new MediaClipDictionary();
            // The current value is already false here, so the setter returns early and creates no
            // P dictionary.
            ShowControls = false;
        }

        #endregion Constructors

        #region Internal constructors

        internal Rendition(PdfCosDictionaryContainer cosDictionary)
        {
            this.dictionary = cosDictionary;
        }

        #endregion Internal constructors

        #region Internal properties

        internal PdfCosDictionaryContainer CosDictionary => dictionary;

        internal string Name
        {
            // Returns an empty string when N is missing.
            get { return dictionary.GetString("/N", ""); }
            // A null value removes N instead of writing an empty string.
            set
            {
                if (value != null)
                {
                    dictionary[PdfNames.N] = new PdfCosString(value);
                }
                else
                {
                    dictionary[PdfNames.N] = null;
                }
            }
        }

        internal MediaClipDictionary MediaClip
        {
            get { return mediaClip; }
            set
            {
                mediaClip = value;
                if (mediaClip != null)
                {
                    // Stores the clip's own dictionary, so later changes made through the clip
                    // appear under C.
                    dictionary[PdfNames.C] = mediaClip.CosDictionary;
                }
                else
                {
                    dictionary[PdfNames.C] = null;
                }
            }
        }

        /// <summary>
        /// Stored as C inside BE inside P, separate from the top-level C entry that holds the media
        /// clip.
        /// </summary>
        internal bool ShowControls
        {
            // Read from P/BE/C; false when any level is missing.
            get
            {
                var balance = false;

                var ps = dictionary[PdfNames.P] as PdfCosDictionary;
                if (ps != null)
                {
                    var aps = ps[PdfNames.BE] as PdfCosDictionary;
                    if (aps != null)
                    {
                        balance = aps.GetBool("/C", false);
                    }
                }

                return balance;
            }

            set
            {
                // Returning early when the value has not changed avoids creating empty P and BE
                // dictionaries for a no-op.
                if (value == ShowControls)
                {
                    return;
                }

                var ps = dictionary[PdfNames.P] as PdfCosDictionary;
                if (ps == null)
                {
                    ps = new PdfCosDictionary();
                    dictionary[PdfNames.P] = ps;
                }

                var aps = ps[PdfNames.BE] as PdfCosDictionary;
                if (aps == null)
                {
                    aps = new PdfCosDictionary();
                    ps[PdfNames.BE] = aps;
                }
                // Overwrites only C in BE; other entries in P and BE stay as they were.
                aps[PdfNames.C] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// -1 means no D entry or one that cannot be read, 0 means S is F, and any other value is
        /// T/V from an S of T.
        /// </summary>
        internal double Duration
        {
            get
            {
                // -1 is also the result when P, BE or D is missing.
                var duration = -1.0;

                var ps = dictionary[PdfNames.P] as PdfCosDictionary;
                if (ps != null)
                {
                    var bClient = ps[PdfNames.BE] as PdfCosDictionary;
                    if (bClient != null)
                    {
                        var d = bClient[PdfNames.D] as PdfCosDictionary;
                        if (d != null)
                        {
                            var s = d.GetString("/S", "");
                            // An S of T with no T dictionary or no V leaves -1, and an S other
                            // than T or F also gives -1.
                            if (s == "/T")
                            {
                                var t = d[PdfNames.T] as PdfCosDictionary;
                                if (t != null)
                                {
                                    duration = t.GetNumber("/V", -1.0);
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
                        // So -0.5 throws, while -1 passes through to clear D.
                        throw new System.ArgumentOutOfRangeException("Duration", "Duration cannot be less than 0.");
                    }
                }

                // Compares with the value read back. Setting 0 when D already has S F changes
                // nothing, and so does setting -1 when no duration can be read.
                if (value != Duration)
                {
                    var ps = dictionary[PdfNames.P] as PdfCosDictionary;
                    if (ps == null)
                    {
                        ps = new PdfCosDictionary();
                        dictionary[PdfNames.P] = ps;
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
                        // RemoveKey is used here rather than assigning null, and setting d to null
                        // skips the S and T writes below.
                        bClient.RemoveKey("/D");
                    }

                    if (d != null)
                    {
                        // 0 is stored as S F with no T dictionary; a positive value such as 12.5
                        // is stored as S T with T/V 12.5.
                        if (value == 0)
                        {
                            d[PdfNames.S] = PdfNames.F;
                            // Assigns null under T in place of any earlier T dictionary.
                            d[PdfNames.T] = null;
                        }
                        else
                        {
                            d[PdfNames.S] = PdfNames.T;
                            // An existing T dictionary is reused, so only its V changes and its
                            // other entries stay.
                            var t = d[PdfNames.T] as PdfCosDictionary;
                            if (t == null)
                            {
                                t = new PdfCosDictionary();
                                // A new T dictionary gets an S entry whose value is the name S
                                // before V is written.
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
