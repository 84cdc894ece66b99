/*
 * Wraps a media rendition dictionary whose clip is cached and kept in step with the /C entry.
 * Playback settings live in the best-effort dictionary at /P /BE, which is reached only through
 * GetPlayParameters. Getters call it with create false, so reading a property never adds entries.
 * Setters call it with create true, which builds /P and /BE on demand.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A media rendition (/S /MR): a media clip with the parameters it is played with.
    /// </summary>
    internal class MediaRendition
    {
        private MediaClipData mediaClip;

        internal MediaRendition()
        {
            CosDictionary = new PdfCosDictionary();
            CosDictionary[PdfNames.Type] = new PdfCosName("/Rendition");
            CosDictionary[PdfNames.S] = new PdfCosName("/MR");
        }

        internal MediaRendition(PdfCosDictionary dictionary)
        {
            CosDictionary = dictionary;
            // Only a /C entry that is a dictionary builds a clip. The clip shares that nested
            // dictionary, so edits made through MediaClip change this rendition's dictionary
            // directly.
            PdfCosDictionary clip = dictionary[PdfNames.C] as PdfCosDictionary;
            if (clip != null)
            {
                mediaClip = new MediaClipData(clip);
            }
        }

        internal PdfCosDictionary CosDictionary { get; private set; }

        internal MediaClipData MediaClip
        {
            get { return mediaClip; }
            set
            {
                mediaClip = value;
                CosDictionary[PdfNames.C] = value != null ? value.CosDictionary : null;
            }
        }

        internal string Name
        {
            get { return CosDictionary.GetString("/N", ""); }
            set { CosDictionary[PdfNames.N] = value != null ? new PdfCosString(value) : null; }
        }

        /// <summary>
        /// Whether the player shows its controls (/P /BE /C).
        /// </summary>
        internal bool ShowControls
        {
            get
            {
                PdfCosDictionary bestEffort = GetPlayParameters(false);
                // A missing /P, /BE or /C entry all read as false.
                return bestEffort != null && bestEffort.GetKeyValueAsBool("/C", false);
            }
            set
            {
                GetPlayParameters(true)["/C"] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// The play time in seconds (/P /BE /D as a time span); -1 when it is the clip's own.
        /// </summary>
        internal double Duration
        {
            get
            {
                PdfCosDictionary bestEffort = GetPlayParameters(false);
                // Each step of the path /P /BE /D /T /V is checked, and any missing or
                // non-dictionary step gives -1. For example, /D /T /V 12 reads as 12. A duration
                // written with subtype /I has no /T, so it also reads as -1.
                PdfCosDictionary duration = bestEffort != null ? bestEffort["/D"] as PdfCosDictionary : null;
                PdfCosDictionary timeSpan = duration != null ? duration["/T"] as PdfCosDictionary : null;
                return timeSpan != null ? timeSpan.GetNumber("/V", -1) : -1;
            }
            set
            {
                // Each assignment replaces the whole /D entry, so a previous time span never
                // lingers. A value of -2 writes /S /I with no time span. A value of 30 writes /S
                // /T and a /T time span with /S /S and /V 30. Zero counts as a real time span of
                // 0.
                PdfCosDictionary duration = new PdfCosDictionary();
                duration[PdfNames.Type] = new PdfCosName("/MediaDuration");
                if (value < 0)
                {
                    duration[PdfNames.S] = new PdfCosName("/I");
                }
                else
                {
                    PdfCosDictionary timeSpan = new PdfCosDictionary();
                    timeSpan[PdfNames.Type] = new PdfCosName("/Timespan");
                    timeSpan[PdfNames.S] = new PdfCosName("/S");
                    timeSpan[PdfNames.V] = new PdfCosNumber(value);
                    duration[PdfNames.S] = new PdfCosName("/T");
                    duration["/T"] = timeSpan;
                }
                GetPlayParameters(true)["/D"] = duration;
            }
        }

        /// <summary>
        /// Returns the /BE dictionary under /P. When create is false and either level is missing,
        /// it returns null. When create is true, it adds /P typed as MediaPlayParams and an empty
        /// /BE as needed. A /P that exists but is not a dictionary is replaced in that case.
        /// </summary>
        private PdfCosDictionary GetPlayParameters(bool create)
        {
            PdfCosDictionary parameters = CosDictionary[PdfNames.P] as PdfCosDictionary;
            if (parameters == null)
            {
                if (!create)
                {
                    return null;
                }
                parameters = new PdfCosDictionary();
                parameters[PdfNames.Type] = new PdfCosName("/MediaPlayParams");
                CosDictionary[PdfNames.P] = parameters;
            }
            PdfCosDictionary bestEffort = parameters["/BE"] as PdfCosDictionary;
            if (bestEffort == null && create)
            {
                bestEffort = new PdfCosDictionary();
                parameters["/BE"] = bestEffort;
            }
            return bestEffort;
        }
    }
}
