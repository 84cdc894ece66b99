/*
 * Wraps a PDF SubmitForm action dictionary, which the base class holds as CosAction, and exposes
 * its target, its field list and its /Flags bits as properties. The public constructor marks the
 * dictionary with /S SubmitForm and sets the default flags. The internal constructor reads field
 * names from an existing dictionary. Every flag property reads the /Flags integer, using 0 when it
 * is absent, changes only its own bits and writes the whole number back, so setters can run in any
 * order without clearing each other's bits. Field names are cached in a list that is copied into
 * the /Fields array only when Fields is assigned.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Actions
{
    /// <summary>
    /// Represents SubmitForm action.
    /// </summary>
    public class PdfSubmitFormAction : PdfAction
    {

        #region Fields

        /// <summary>
        /// Fields names collection.
        /// </summary>
        protected List<string> fields;

        #endregion

        #region Constructor
        /// <summary>
        /// Creates new instance of the <see cref="PdfSubmitFormAction"/> class.
        /// </summary>
        public PdfSubmitFormAction()
            : base()
        {
            CosAction[PdfNames.S] = PdfNames.SubmitForm;
            fields = new List<string>();

            // Both setters read and rewrite /Flags: SubmitFields = false sets the Include bit, and
            // DataFormat = FDF clears the HTML, XFDF and Pdf bits, so a new action reports
            // SubmitFields false and DataFormat FDF.
            SubmitFields = false;
            DataFormat = PdfSubmitDataFormat.FDF;
        }

        internal PdfSubmitFormAction(PdfCosDictionary dictionary)
            : base(dictionary)
        {
            // The list starts empty, so a dictionary without a /Fields array gives an empty Fields
            // list rather than null.
            fields = new List<string>();

            var fieldsArray = dictionary.GetArray("/Fields", null) as PdfCosArray;
            if (fieldsArray != null)
            {
                for (int i = 0; i < fieldsArray.Length; i++)
                {
                    // Elements that are not PdfCosString are skipped, so the list can be shorter
                    // than the array; for example, an array holding two strings and one number
                    // gives two names.
                    var cosString = fieldsArray.GetElement(i) as PdfCosString;
                    if (cosString != null)
                        fields.Add(cosString.Value);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// URL of the Trasmission.
        /// </summary>
        public string Url
        {
            get
            {
                // The target is read from /F in one of two shapes: a dictionary whose own /F
                // string holds the URL, or a string stored directly on the action. When neither
                // yields a string, the result stays "".
                string url = "";
                var fDictionary = CosAction[PdfNames.F] as PdfCosDictionary;
                if (fDictionary != null)
                {
                    url = fDictionary.GetString("/F", "");
                }
                else
                {
                    url = CosAction.GetString("/F", "");
                }
                return url;
            }
            set
            {
                // When /F is not a dictionary, either because it is missing or because it is a
                // plain string, it is replaced by a new dictionary with /FS /URL, which overwrites
                // a direct string target. An existing dictionary keeps its other entries and only
                // its /F changes.
                var fDictionary = CosAction[PdfNames.F] as PdfCosDictionary;
                if (fDictionary == null)
                {
                    fDictionary = new PdfCosDictionary();
                    fDictionary[PdfNames.FS] = PdfNames.URL;
                    CosAction[PdfNames.F] = fDictionary;
                }
                fDictionary[PdfNames.F] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Data format of the trasmission.
        /// </summary>
        public PdfSubmitDataFormat DataFormat
        {
            get
            {
                var result = PdfSubmitDataFormat.FDF;

                // The bits are tested in a fixed order, Pdf, then XFDF, then HTML, so when several
                // are set the first match wins; for example, flags with both XFDF and HTML set
                // report XFDF. FDF is the result when none of the three is set, which includes a
                // missing /Flags.
                var flags = CosAction.GetInt("/Flags", 0);
                if ((flags & (int)PdfConstants.PdfSubmitFormActionGeneralFlags.Pdf) ==
                    (int)PdfConstants.PdfSubmitFormActionGeneralFlags.Pdf)
                    result = PdfSubmitDataFormat.Pdf;
                else if ((flags & (int)PdfConstants.PdfSubmitFormActionGeneralFlags.XFDF) ==
                    (int)PdfConstants.PdfSubmitFormActionGeneralFlags.XFDF)
                    result = PdfSubmitDataFormat.XFDF;
                else if ((flags & (int)PdfConstants.PdfSubmitFormActionGeneralFlags.HTML) ==
                    (int)PdfConstants.PdfSubmitFormActionGeneralFlags.HTML)
                    result = PdfSubmitDataFormat.HTML;
                else
                    result = PdfSubmitDataFormat.FDF;

                return result;
            }
            set
            {
                // Each case leaves at most one of the three format bits set and keeps every other
                // bit; for example, switching from HTML to XFDF clears HTML and sets XFDF, and FDF
                // clears all three. A value outside the four cases matches no case, so the flags
                // are written back unchanged.
                int flags = CosAction.GetInt("/Flags", 0);

                switch (value)
                {
                    case PdfSubmitDataFormat.FDF:
                        {
                            flags &= ~(int)(PdfConstants.PdfSubmitFormActionGeneralFlags.HTML);
                            flags &= ~(int)(PdfConstants.PdfSubmitFormActionGeneralFlags.XFDF);
                            flags &= ~(int)(PdfConstants.PdfSubmitFormActionGeneralFlags.Pdf);
                            break;
                        }
                    case PdfSubmitDataFormat.HTML:
                        {
                            flags |= (int)(PdfConstants.PdfSubmitFormActionGeneralFlags.HTML);
                            flags &= ~(int)(PdfConstants.PdfSubmitFormActionGeneralFlags.XFDF);
                            flags &= ~(int)(PdfConstants.PdfSubmitFormActionGeneralFlags.Pdf);
                            break;
                        }
                    case PdfSubmitDataFormat.Pdf:
                        {
                            flags &= ~(int)(PdfConstants.PdfSubmitFormActionGeneralFlags.HTML);
                            flags &= ~(int)(PdfConstants.PdfSubmitFormActionGeneralFlags.XFDF);
                            flags |= (int)(PdfConstants.PdfSubmitFormActionGeneralFlags.Pdf);
                            break;
                        }
                    case PdfSubmitDataFormat.XFDF:
                        {
                            flags &= ~(int)(PdfConstants.PdfSubmitFormActionGeneralFlags.HTML);
                            flags |= (int)(PdfConstants.PdfSubmitFormActionGeneralFlags.XFDF);
                            flags &= ~(int)(PdfConstants.PdfSubmitFormActionGeneralFlags.Pdf);
                            break;
                        }
                }

                // /Flags is written even when nothing changed, so assigning DataFormat always
                // creates the entry.
                CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Names of fields. Null value means that all fields will be submited.
        /// In case that empty list provided Trasmission is not performed at all.
        /// </summary>
        public List<string> Fields
        {
            // Returns the cached list itself, so adding to it or removing from it does not change
            // the /Fields array until a list is assigned through the setter.
            get
            {
                return fields;
            }
            set
            {
                // A null value stores null under the /Fields key instead of an array.
                if (value == null)
                {
                    CosAction[PdfNames.Fields] = null;
                }
                else
                {
                    // The caller's list is kept by reference, so later changes to it appear in the
                    // getter but not in the array.
                    fields = value;
                    // An existing /Fields array is refilled. When none is present, a new array
                    // is created here.
                    var array = CosAction[PdfNames.Fields] as PdfCosArray;
                    if (array == null)
                    {
                        array = new PdfCosArray();
                        CosAction[PdfNames.Fields] = array;
                    }
                    {
                        // Clearing first drops names from an earlier assignment or from the loaded
                        // dictionary, so the array ends up holding exactly the list's names, in
                        // list order.
                        array.Clear();
                        for (int i = 0; i < fields.Count; i++)
                        {
                            var fieldName = new PdfCosString(fields[i]);
                            array.Add(fieldName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Submit all fields (value False) or only include fields (value True)
        /// </summary>
        public bool SubmitFields
        {
            // True when the Include bit is clear, so a dictionary without /Flags reads as true.
            get { return (CosAction.GetInt("/Flags", 0) & (int)PdfConstants.PdfSubmitFormActionGeneralFlags.Include) == 0; }
            set
            {
                int flags = CosAction.GetInt("/Flags", 0);
                if (value)
                {
                    flags = flags & 65534;
                }
                else
                {
                    // Setting the Include bit is what makes the getter above return false.
                    flags = flags | (int)PdfConstants.PdfSubmitFormActionGeneralFlags.Include;
                }
                CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Include NoValue fields
        /// </summary>
        public bool IncludeNoValueFields
        {
            // As in every single-bit flag property below, the getter is true only when its bit is
            // set, and the setter uses OR to set the bit or AND with the complement to clear it,
            // leaving all other bits intact. For example, /Flags 0 set to true becomes exactly
            // that bit's value.
            get { return (CosAction.GetInt("/Flags", 0) & (int)PdfConstants.PdfSubmitFormActionGeneralFlags.IncludeNoValueFields) == (int)PdfConstants.PdfSubmitFormActionGeneralFlags.IncludeNoValueFields; }
            set
            {
                int flags = CosAction.GetInt("/Flags", 0);
                if (value)
                {
                    flags = flags | (int)PdfConstants.PdfSubmitFormActionGeneralFlags.IncludeNoValueFields;
                }
                else
                {
                    flags = flags & ~(int)PdfConstants.PdfSubmitFormActionGeneralFlags.IncludeNoValueFields;
                }
                // A new number object replaces the /Flags entry on every set, creating the entry
                // when it was missing.
                CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Use HttpGet or HttpPost - true - HttpGet, false - HttpPost.
        /// </summary>
        public bool UseHttpGet
        {
            get { return (CosAction.GetInt("/Flags", 0) & (int)PdfConstants.PdfSubmitFormActionGeneralFlags.HttpGet) == (int)PdfConstants.PdfSubmitFormActionGeneralFlags.HttpGet; }
            set
            {
                // /Flags is read again on each set instead of being cached, so bits written in the
                // meantime by DataFormat or the other flag properties survive.
                int flags = CosAction.GetInt("/Flags", 0);
                if (value)
                {
                    flags = flags | (int)PdfConstants.PdfSubmitFormActionGeneralFlags.HttpGet;
                }
                else
                {
                    flags = flags & ~(int)PdfConstants.PdfSubmitFormActionGeneralFlags.HttpGet;
                }
                CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Submit coordinates (mouse position)
        /// </summary>
        public bool SubmitCoordinates
        {
            get { return (CosAction.GetInt("/Flags", 0) & (int)PdfConstants.PdfSubmitFormActionGeneralFlags.Coordinates) == (int)PdfConstants.PdfSubmitFormActionGeneralFlags.Coordinates; }
            set
            {
                // Same read, change one bit and write back sequence as IncludeNoValueFields;
                // setting false when the bit is already clear leaves the number as it was.
                int flags = CosAction.GetInt("/Flags", 0);
                if (value)
                {
                    flags = flags | (int)PdfConstants.PdfSubmitFormActionGeneralFlags.Coordinates;
                }
                else
                {
                    flags = flags & ~(int)PdfConstants.PdfSubmitFormActionGeneralFlags.Coordinates;
                }
                CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Include Incremental Saves
        /// </summary>
        public bool IncludeAppendSaves
        {
            get { return (CosAction.GetInt("/Flags", 0) & (int)PdfConstants.PdfSubmitFormActionGeneralFlags.AppendSaves) == (int)PdfConstants.PdfSubmitFormActionGeneralFlags.AppendSaves; }
            set
            {
                // The bit is kept apart from the format bits, so setting DataFormat afterwards
                // only changes HTML, XFDF and Pdf.
                int flags = CosAction.GetInt("/Flags", 0);
                if (value)
                {
                    flags = flags | (int)PdfConstants.PdfSubmitFormActionGeneralFlags.AppendSaves;
                }
                else
                {
                    flags = flags & ~(int)PdfConstants.PdfSubmitFormActionGeneralFlags.AppendSaves;
                }
                CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Include Annotations
        /// </summary>
        public bool IncludeAnnotations
        {
            get { return (CosAction.GetInt("/Flags", 0) & (int)PdfConstants.PdfSubmitFormActionGeneralFlags.Annotations) == (int)PdfConstants.PdfSubmitFormActionGeneralFlags.Annotations; }
            set
            {
                // A missing /Flags reads as 0 here, so clearing this bit on a fresh dictionary
                // stores 0 rather than leaving the entry absent.
                int flags = CosAction.GetInt("/Flags", 0);
                if (value)
                {
                    flags = flags | (int)PdfConstants.PdfSubmitFormActionGeneralFlags.Annotations;
                }
                else
                {
                    flags = flags & ~(int)PdfConstants.PdfSubmitFormActionGeneralFlags.Annotations;
                }
                CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Use canonical date time format
        /// </summary>
        public bool UseCanonicalDateTimeFormat
        {
            get { return (CosAction.GetInt("/Flags", 0) & (int)PdfConstants.PdfSubmitFormActionGeneralFlags.CanonicalDateTimeFormat) == (int)PdfConstants.PdfSubmitFormActionGeneralFlags.CanonicalDateTimeFormat; }
            set
            {
                // Repeated sets with the same value are idempotent, because OR and AND with the
                // complement give the same result on a second run.
                int flags = CosAction.GetInt("/Flags", 0);
                if (value)
                {
                    flags = flags | (int)PdfConstants.PdfSubmitFormActionGeneralFlags.CanonicalDateTimeFormat;
                }
                else
                {
                    flags = flags & ~(int)PdfConstants.PdfSubmitFormActionGeneralFlags.CanonicalDateTimeFormat;
                }
                CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Exlude Non User Annotations
        /// </summary>
        public bool ExcludeNonUserAnnotations
        {
            get { return (CosAction.GetInt("/Flags", 0) & (int)PdfConstants.PdfSubmitFormActionGeneralFlags.ExcludeNonUserAnnotations) == (int)PdfConstants.PdfSubmitFormActionGeneralFlags.ExcludeNonUserAnnotations; }
            set
            {
                // Like its neighbours, this setter touches only its own bit, so it can run before
                // or after the others.
                int flags = CosAction.GetInt("/Flags", 0);
                if (value)
                {
                    flags = flags | (int)PdfConstants.PdfSubmitFormActionGeneralFlags.ExcludeNonUserAnnotations;
                }
                else
                {
                    flags = flags & ~(int)PdfConstants.PdfSubmitFormActionGeneralFlags.ExcludeNonUserAnnotations;
                }
                CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        /// <summary>
        /// Embed Form
        /// </summary>
        public bool EmbedForm
        {
            get { return (CosAction.GetInt("/Flags", 0) & (int)PdfConstants.PdfSubmitFormActionGeneralFlags.EmbedForm) == (int)PdfConstants.PdfSubmitFormActionGeneralFlags.EmbedForm; }
            set
            {
                // The last flag follows the same pattern; a maintainer adding a new flag property
                // should copy this read, change and write sequence so that other bits are
                // preserved.
                int flags = CosAction.GetInt("/Flags", 0);
                if (value)
                {
                    flags = flags | (int)PdfConstants.PdfSubmitFormActionGeneralFlags.EmbedForm;
                }
                else
                {
                    flags = flags & ~(int)PdfConstants.PdfSubmitFormActionGeneralFlags.EmbedForm;
                }
                CosAction[PdfNames.Flags] = new PdfCosNumber(flags);
            }
        }

        #endregion
    }
}
