/*
 * Holds shared constants (channel counts, brand colors, date format strings) and the enums used
 * across the program, plus two lead-count-driven singletons. LeadFacility.Create and
 * ViewFacility.Create each check a lead count of 12 or 15 and store one shared instance in
 * Instance. That instance stays null until Create has run, and each later successful call replaces
 * it. LeadFacility decides where each lead sits in storage and in what order it is listed, with an
 * alternative table when Cabrera is chosen. ViewFacility lists the view layouts allowed in each
 * mode, and both classes' Convert methods map a requested lead or view onto one that the given set
 * offers.
 */
using System;
using System.Drawing;
using System.Linq;
using Cyrinor.ECG;

namespace Cyrinor
{
    public abstract class Enumeration
    {
        /// <summary>
        /// Plain channel counts of 8 and 12. Being const, they are copied into any assembly
        /// compiled against them, so a change here needs those callers rebuilt too.
        /// </summary>
        public const Int16 CHANNELS = 8;
        public const Int16 CHANNELS_12 = 12;

        /// <summary>
        /// RGB colors built once when the type loads; each component of the lite color is higher
        /// than the main one (250 over 247, 175 over 94, 137 over 37). These are static fields, not
        /// readonly, so an assignment anywhere changes the color for every reader.
        /// </summary>
        public static Color COLOR_CYRINOR = Color.FromArgb(247, 94, 37);
        public static Color COLOR_CYRINOR_LITE = Color.FromArgb(250, 175, 137);

        /// <summary>
        /// RATE_10SECONDS holds the two faster values, 25 and 50, of the four in RATE_ALL. Both
        /// arrays are single shared instances, so writing an element changes it for every user.
        /// </summary>
        public static RATE[] RATE_10SECONDS = new RATE[] { RATE.R_25, RATE.R_50 };
        public static RATE[] RATE_ALL = new RATE[] { RATE.R_5, RATE.R_10, RATE.R_25, RATE.R_50 };

        /// <summary>
        /// Digit-only formats with fixed widths of 21, 14 and 8 characters (4+2+2+2+2+2 = 14, plus
        /// 7 fraction digits = 21). Seven fraction digits reach the DateTime tick, and all three
        /// sort as text in time order.
        /// </summary>
        public const string DATE_FORMAT_TIME = "yyyyMMddHHmmssfffffff";
        public const string DATE_FORMAT_LONG = "yyyyMMddHHmmss";
        public const string DATE_FORMAT_SHORT = "yyyyMMdd";

        /// <summary>
        /// In .NET custom formats, '/' and ':' stand for the current culture's date and time
        /// separators. These display strings can therefore come out with other separators unless
        /// they are formatted with the invariant culture.
        /// </summary>
        public const string DATE_FORMAT_SHORT_SHOW = "yyyy/MM/dd";
        public const string DATE_FORMAT_LONG_SHOW = "yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// The class is abstract and its members are constants, statics or nested types reached
        /// through the class name, so this constructor only serves derived classes.
        /// </summary>
        protected Enumeration() { }

        /// <summary>
        /// Describes one span twice: as double pixel coordinates and as integer indexes, each with
        /// a delta. ModifiedAt records when the span was built.
        /// </summary>
        public struct PIXEL_RANGE
        {
            public Double FromPx;
            public Double ToPx;
            public int FromIdx;
            public int ToIdx;
            public Double DeltaPx;
            public int DeltaIdx;
            public DateTime ModifiedAt;

            /// <summary>
            /// The parameters run fromPx, toPx, deltaPx, fromIdx, toIdx, deltaIdx, which is not the
            /// field order, so positional callers must pass the pixel delta third. Deltas are
            /// stored as given, not computed from the from/to values.
            /// </summary>
            public PIXEL_RANGE(Double fromPx, Double toPx, Double deltaPx, int fromIdx, int toIdx, int deltaIdx)
            {
                this.FromPx = fromPx;
                this.ToPx = toPx;
                this.FromIdx = fromIdx;
                this.ToIdx = toIdx;
                this.DeltaPx = deltaPx;
                this.DeltaIdx = deltaIdx;
                // Stamped with the local clock. A PIXEL_RANGE made by default or with the
                // parameterless constructor keeps DateTime.MinValue here instead.
                this.ModifiedAt = DateTime.Now;
            }
        }

        /// <summary>
        /// A readonly lead/value pair set only through the constructor; its default instance has
        /// Value 0 and a default LeadInfo.
        /// </summary>
        public struct LeadValue
        {
            public readonly LeadInfo Lead;
            public readonly int Value;

            public LeadValue(LeadInfo lead, int value)
            {
                this.Lead = lead;
                this.Value = value;
            }
        }

        #region USB_BT
        /// <summary>
        /// Pairs a lead id with its storage position. In the tables LeadFacility builds, Position
        /// always equals the entry's index in Lead. Because this is a struct, each Lead.First(...)
        /// call there returns a copy, so Order entries are copies, not shared references.
        /// </summary>
        public struct LeadInfo
        {
            public SCPDefs.LEAD Id;
            public byte Position;

            public LeadInfo(SCPDefs.LEAD id, byte position)
            {
                this.Id = id;
                this.Position = position;
            }
            /// <summary>
            /// Gives only the enum name of Id, so a LeadInfo shown in a list or formatted into text
            /// reads as the lead name, without its position.
            /// </summary>
            public override string ToString()
            {
                return this.Id.ToString();
            }
        }
        /// <summary>
        /// Shared lead configuration built only through Create, because the constructor is private.
        /// Code must call Create before reading Instance or calling FindPosition, which looks up
        /// leads through Instance.
        /// </summary>
        public class LeadFacility
        {
            /// <summary>
            /// When true, the tables hold NEG_AVR in the slot AVR would use, and FindPosition
            /// redirects AVR requests to that slot.
            /// </summary>
            public readonly bool IsCabrera;
            public SCPDefs.LEAD ProgressLead { get; private set; }

            /// <summary>
            /// One value for the whole type; reading Instance before Create has succeeded returns
            /// null.
            /// </summary>
            private static LeadFacility _instance;
            public static LeadFacility Instance
            {
                get { return LeadFacility._instance; }
                private set { LeadFacility._instance = value; }
            }

            /// <summary>
            /// Lead is the storage table indexed by position; Order lists the same entries in
            /// display sequence. Both arrays have exactly NumOfLeads entries.
            /// </summary>
            public readonly LeadInfo[] Lead;
            public readonly LeadInfo[] Order;
            public readonly byte NumOfLeads;
            public readonly SCPDefs.LEAD[] ExtraLeads;
            public readonly SCPDefs.LEAD[] RhythmLeads;
            /// <summary>
            /// Builds a new array on every read, in Lead's order. For a 12-lead, non-Cabrera setup
            /// that is I, II, V1 to V6, III, AVR, AVL, AVF.
            /// </summary>
            public SCPDefs.LEAD[] LeadAvailable
            {
                get { return Lead.Select(o => o.Id).ToArray(); }
            }

            /// <summary>
            /// Assigns without checking LeadAvailable, unlike the constructor, which falls back to
            /// II for a lead that is not present.
            /// </summary>
            public void SetProgressLead(SCPDefs.LEAD lead)
            {
                ProgressLead = lead;
            }

            /// <summary>
            /// Checks the lead count first, then the extra leads (exactly 3, only for 15), then the
            /// rhythm leads (always exactly 3). A 12-lead call accepts any extraLeads, null
            /// included, and stores it unchanged. Any failure throws ApplicationException before
            /// Instance is touched, so the previous instance survives; success replaces it.
            /// </summary>
            public static void Create(Byte nrLead, SCPDefs.LEAD[] extraLeads, SCPDefs.LEAD[] rhythmLeads, SCPDefs.LEAD progressLead, bool isCabrera)
            {
                switch (nrLead)
                {
                    case 12:
                        break;
                    case 15:
                        if (extraLeads == null || extraLeads.Length != 3)
                            throw new ApplicationException("15 lead require 3 extra lead");
                        break;
                    default:
                        throw new ApplicationException("lead will be 12 or 15");
                }
                if (rhythmLeads == null || rhythmLeads.Length != 3)
                    throw new ApplicationException("Require 3 rhythm lead");
                Instance = new LeadFacility(nrLead, extraLeads, rhythmLeads, progressLead, isCabrera);
            }

            /// <summary>
            /// Element i of the result is the position of leads[i]. An empty array gives an empty
            /// result, and a lead missing from the table makes First throw
            /// InvalidOperationException. IsCabrera is read from this object, but positions come
            /// from the shared Instance.
            /// </summary>
            public int[] FindPosition(SCPDefs.LEAD[] leads)
            {
                int[] result = new int[leads.Length];
                for (int i = 0; i < leads.Length; i++)
                {
                    // In Cabrera mode AVR is answered with NEG_AVR's slot; in a 12-lead table that
                    // is 9.
                    if (IsCabrera && leads[i] == SCPDefs.LEAD.AVR)
                    {
                        result[i] = Instance.Lead.First(le => le.Id == SCPDefs.LEAD.NEG_AVR).Position;
                    }
                    else
                    {
                        result[i] = Instance.Lead.First(le => le.Id == leads[i]).Position;
                    }
                }
                return result;
            }

            /// <summary>
            /// Same lookup for one lead: III gives 8 in a 12-lead table and 11 in a 15-lead table,
            /// because the three extra leads take slots 8 to 10 there.
            /// </summary>
            public int FindPosition(SCPDefs.LEAD lead)
            {
                if (IsCabrera && lead == SCPDefs.LEAD.AVR)
                {
                    return Instance.Lead.First(le => le.Id == SCPDefs.LEAD.NEG_AVR).Position;
                }
                return Instance.Lead.First(le => le.Id == lead).Position;
            }

            /// <summary>
            /// Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name;
            /// numeric text also parses. If the parsed lead is in setOfLeads, the caller's own text
            /// comes back lower-cased ("V5" gives "v5"); otherwise the result is "i".
            /// </summary>
            public string Convert(SCPDefs.LEAD[] setOfLeads, String value)
            {
                if (!setOfLeads.Contains((SCPDefs.LEAD)Enum.Parse(typeof(SCPDefs.LEAD), value)))
                    value = SCPDefs.LEAD.I.ToString();
                return value.ToLowerInvariant();
            }

            /// <summary>
            /// ExtraLeads and RhythmLeads keep the caller's array references rather than copies.
            /// </summary>
            private LeadFacility(Byte nrLead, SCPDefs.LEAD[] extraLeads, SCPDefs.LEAD[] rhythmLeads, SCPDefs.LEAD progressLead, bool isCabrera)
            {
                this.NumOfLeads = nrLead;
                this.IsCabrera = isCabrera;
                this.Lead = new LeadInfo[nrLead];
                this.Order = new LeadInfo[nrLead];
                this.ExtraLeads = extraLeads;
                this.RhythmLeads = rhythmLeads;
                this.ProgressLead = progressLead;

                #region Orders
                // Storage slots are I, II, V1 to V6 at 0 to 7, then III, aVR (or NEG_AVR), aVL and
                // aVF at 8 to 11.
                if (nrLead == 12)
                {
                    Lead[0] = new LeadInfo(SCPDefs.LEAD.I, 0);
                    Lead[1] = new LeadInfo(SCPDefs.LEAD.II, 1);
                    Lead[2] = new LeadInfo(SCPDefs.LEAD.V1, 2);
                    Lead[3] = new LeadInfo(SCPDefs.LEAD.V2, 3);
                    Lead[4] = new LeadInfo(SCPDefs.LEAD.V3, 4);
                    Lead[5] = new LeadInfo(SCPDefs.LEAD.V4, 5);
                    Lead[6] = new LeadInfo(SCPDefs.LEAD.V5, 6);
                    Lead[7] = new LeadInfo(SCPDefs.LEAD.V6, 7);
                    Lead[8] = new LeadInfo(SCPDefs.LEAD.III, 8);

                    if (isCabrera)
                        Lead[9] = new LeadInfo(SCPDefs.LEAD.NEG_AVR, 9);
                    else
                        Lead[9] = new LeadInfo(SCPDefs.LEAD.AVR, 9);

                    Lead[10] = new LeadInfo(SCPDefs.LEAD.AVL, 10);
                    Lead[11] = new LeadInfo(SCPDefs.LEAD.AVF, 11);

                    // Cabrera display order puts the limb leads in the sequence AVL, I, NEG_AVR,
                    // II, AVF, III, then the chest leads V1 to V6.
                    if (isCabrera)
                    {
                        Order[0] = Lead.First(l => l.Id == SCPDefs.LEAD.AVL);
                        Order[1] = Lead.First(l => l.Id == SCPDefs.LEAD.I);
                        Order[2] = Lead.First(l => l.Id == SCPDefs.LEAD.NEG_AVR);
                        Order[3] = Lead.First(l => l.Id == SCPDefs.LEAD.II);
                        Order[4] = Lead.First(l => l.Id == SCPDefs.LEAD.AVF);
                        Order[5] = Lead.First(l => l.Id == SCPDefs.LEAD.III);
                        Order[6] = Lead.First(l => l.Id == SCPDefs.LEAD.V1);
                        Order[7] = Lead.First(l => l.Id == SCPDefs.LEAD.V2);
                        Order[8] = Lead.First(l => l.Id == SCPDefs.LEAD.V3);
                        Order[9] = Lead.First(l => l.Id == SCPDefs.LEAD.V4);
                        Order[10] = Lead.First(l => l.Id == SCPDefs.LEAD.V5);
                        Order[11] = Lead.First(l => l.Id == SCPDefs.LEAD.V6);
                    }
                    else
                    {
                        // Standard display order: I, II, III, AVR, AVL, AVF, then V1 to V6.
                        Order[0] = Lead.First(l => l.Id == SCPDefs.LEAD.I);
                        Order[1] = Lead.First(l => l.Id == SCPDefs.LEAD.II);
                        Order[2] = Lead.First(l => l.Id == SCPDefs.LEAD.III);
                        Order[3] = Lead.First(l => l.Id == SCPDefs.LEAD.AVR);
                        Order[4] = Lead.First(l => l.Id == SCPDefs.LEAD.AVL);
                        Order[5] = Lead.First(l => l.Id == SCPDefs.LEAD.AVF);
                        Order[6] = Lead.First(l => l.Id == SCPDefs.LEAD.V1);
                        Order[7] = Lead.First(l => l.Id == SCPDefs.LEAD.V2);
                        Order[8] = Lead.First(l => l.Id == SCPDefs.LEAD.V3);
                        Order[9] = Lead.First(l => l.Id == SCPDefs.LEAD.V4);
                        Order[10] = Lead.First(l => l.Id == SCPDefs.LEAD.V5);
                        Order[11] = Lead.First(l => l.Id == SCPDefs.LEAD.V6);
                    }
                    
                }
                else
                {
                    // The 15-lead table inserts the three extra leads at slots 8 to 10, pushing
                    // III, aVR/NEG_AVR, aVL and aVF to 11 to 14. Extras are not checked against
                    // the standard leads. If one repeats, say extraLeads[0] is V1, First finds the
                    // earlier V1 at position 2, and Order then holds position 2 twice.
                    Lead[0] = new LeadInfo(SCPDefs.LEAD.I, 0);
                    Lead[1] = new LeadInfo(SCPDefs.LEAD.II, 1);
                    Lead[2] = new LeadInfo(SCPDefs.LEAD.V1, 2);
                    Lead[3] = new LeadInfo(SCPDefs.LEAD.V2, 3);
                    Lead[4] = new LeadInfo(SCPDefs.LEAD.V3, 4);
                    Lead[5] = new LeadInfo(SCPDefs.LEAD.V4, 5);
                    Lead[6] = new LeadInfo(SCPDefs.LEAD.V5, 6);
                    Lead[7] = new LeadInfo(SCPDefs.LEAD.V6, 7);
                    Lead[8] = new LeadInfo(extraLeads[0], 8);
                    Lead[9] = new LeadInfo(extraLeads[1], 9);
                    Lead[10] = new LeadInfo(extraLeads[2], 10);

                    Lead[11] = new LeadInfo(SCPDefs.LEAD.III, 11);
                    if (isCabrera)
                        Lead[12] = new LeadInfo(SCPDefs.LEAD.NEG_AVR, 12);
                    else
                        Lead[12] = new LeadInfo(SCPDefs.LEAD.AVR, 12);


                    Lead[13] = new LeadInfo(SCPDefs.LEAD.AVL, 13);
                    Lead[14] = new LeadInfo(SCPDefs.LEAD.AVF, 14);

                    if (isCabrera)
                    {
                        Order[0] = Lead.First(l => l.Id == SCPDefs.LEAD.AVL);
                        Order[1] = Lead.First(l => l.Id == SCPDefs.LEAD.I);
                        Order[2] = Lead.First(l => l.Id == SCPDefs.LEAD.NEG_AVR);
                        Order[3] = Lead.First(l => l.Id == SCPDefs.LEAD.II);
                        Order[4] = Lead.First(l => l.Id == SCPDefs.LEAD.AVF);
                        Order[5] = Lead.First(l => l.Id == SCPDefs.LEAD.III);
                        Order[6] = Lead.First(l => l.Id == SCPDefs.LEAD.V1);
                        Order[7] = Lead.First(l => l.Id == SCPDefs.LEAD.V2);
                        Order[8] = Lead.First(l => l.Id == SCPDefs.LEAD.V3);

                        Order[9] = Lead.First(l => l.Id == SCPDefs.LEAD.V4);
                        Order[10] = Lead.First(l => l.Id == SCPDefs.LEAD.V5);
                        Order[11] = Lead.First(l => l.Id == SCPDefs.LEAD.V6);
                        // In both 15-lead orders the extra leads come last, in the order the
                        // caller gave them.
                        Order[12] = Lead.First(l => l.Id == extraLeads[0]);
                        Order[13] = Lead.First(l => l.Id == extraLeads[1]);
                        Order[14] = Lead.First(l => l.Id == extraLeads[2]);
                    }
                    else
                    {
                        Order[0] = Lead.First(l => l.Id == SCPDefs.LEAD.I);
                        Order[1] = Lead.First(l => l.Id == SCPDefs.LEAD.II);
                        Order[2] = Lead.First(l => l.Id == SCPDefs.LEAD.III);
                        Order[3] = Lead.First(l => l.Id == SCPDefs.LEAD.AVR);
                        Order[4] = Lead.First(l => l.Id == SCPDefs.LEAD.AVL);
                        Order[5] = Lead.First(l => l.Id == SCPDefs.LEAD.AVF);
                        Order[6] = Lead.First(l => l.Id == SCPDefs.LEAD.V1);
                        Order[7] = Lead.First(l => l.Id == SCPDefs.LEAD.V2);
                        Order[8] = Lead.First(l => l.Id == SCPDefs.LEAD.V3);
                        Order[9] = Lead.First(l => l.Id == SCPDefs.LEAD.V4);
                        Order[10] = Lead.First(l => l.Id == SCPDefs.LEAD.V5);
                        Order[11] = Lead.First(l => l.Id == SCPDefs.LEAD.V6);
                        Order[12] = Lead.First(l => l.Id == extraLeads[0]);
                        Order[13] = Lead.First(l => l.Id == extraLeads[1]);
                        Order[14] = Lead.First(l => l.Id == extraLeads[2]);
                    }
                }
                #endregion Orders

                // Replaces each rhythm lead that is not in this table with a per-slot default: II,
                // V1, then V5 (all three exist in every table built above). The writes go into the
                // array passed to Create, which RhythmLeads also references, so the caller's array
                // changes too. For example, {II, X, V5} with X absent becomes {II, V1, V5}.
                SCPDefs.LEAD[] available = this.LeadAvailable;
                for (int i = 0; i < rhythmLeads.Length; i++)
                {
                    if (!available.Contains(rhythmLeads[i]))
                    {
                        if (i == 0)
                        {
                            rhythmLeads[i] = SCPDefs.LEAD.II;
                        }
                        else if (i == 1)
                        {
                            rhythmLeads[i] = SCPDefs.LEAD.V1;
                        }
                        else
                        {
                            rhythmLeads[i] = SCPDefs.LEAD.V5;
                        }
                    }
                }
                // A progress lead that is not present falls back to II.
                if (!available.Contains(ProgressLead))
                {
                    ProgressLead = SCPDefs.LEAD.II;
                }
            }
        }
        /// <summary>
        /// Lists the view layouts offered in realtime, revision and automatic modes for the chosen
        /// lead count. Convert maps a requested view onto one of those lists.
        /// </summary>
        public class ViewFacility
        {
            public readonly LEADS_VIEW[] Realtime;
            public readonly LEADS_VIEW[] Revision;
            public readonly LEADS_VIEW[] Auto;
            private static ViewFacility _instance;

            /// <summary>
            /// Stays null until Create succeeds; each successful Create replaces it.
            /// </summary>
            public static ViewFacility Instance
            {
                get { return ViewFacility._instance; }
                private set { ViewFacility._instance = value; }
            }

            /// <summary>
            /// Only 12 or 15 are accepted; any other count throws ApplicationException and keeps
            /// the existing instance.
            /// </summary>
            public static void Create(Byte nrLead)
            {
                switch (nrLead)
                {
                    case 12:
                    case 15:
                        Instance = new ViewFacility(nrLead);
                        break;
                    default:
                        throw new ApplicationException("lead will be 12 or 15");
                }
            }

            /// <summary>
            /// Parses the name case-sensitively (numeric text also parses, unknown names throw
            /// ArgumentException), maps it, then lower-cases ToString of the result. Several names
            /// share each number, so the text returned is whichever name ToString picks for that
            /// number, not necessarily the text passed in.
            /// </summary>
            public string Convert(LEADS_VIEW[] setOfView, String view)
            {
                return Convert(setOfView, (LEADS_VIEW)Enum.Parse(typeof(LEADS_VIEW), view)).ToString().ToLowerInvariant();
            }

            /// <summary>
            /// A view already in setOfView comes back unchanged. Otherwise it is swapped for its
            /// 12- or 15-lead counterpart, and for the 6-column views a second choice is tried if
            /// the first is missing. Single-step results (12X1/15X1, 3X4Pn/3X5Pn, 3X1_n to 3X1) are
            /// returned without checking the set.
            /// </summary>
            public LEADS_VIEW Convert(LEADS_VIEW[] setOfView, LEADS_VIEW view)
            {
                LEADS_VIEW result = view;
                if (!setOfView.Contains(view))
                {
                    if (view == LEADS_VIEW.VIEW_12X1)
                    {
                        result = LEADS_VIEW.VIEW_15X1;
                    }
                    else if (view == LEADS_VIEW.VIEW_15X1)
                    {
                        result = LEADS_VIEW.VIEW_12X1;
                    }
                    else if (view == LEADS_VIEW.VIEW_6X2)
                    {
                        // Example: the 15-lead Revision set lacks both 6X2 and 6X3, so VIEW_6X2
                        // goes to 6X3, then on to 6P6.
                        result = LEADS_VIEW.VIEW_6X3;
                        if (!setOfView.Contains(result))
                            result = LEADS_VIEW.VIEW_6P6;
                    }
                    else if (view == LEADS_VIEW.VIEW_6X3)
                    {
                        result = LEADS_VIEW.VIEW_6X2;
                        if (!setOfView.Contains(result))
                            result = LEADS_VIEW.VIEW_6P6;
                    }
                    else if (view == LEADS_VIEW.VIEW_6P6)
                    {
                        result = LEADS_VIEW.VIEW_6X2;
                        if (!setOfView.Contains(result))
                            result = LEADS_VIEW.VIEW_6X3;
                    }
                    else if (view == LEADS_VIEW.VIEW_3X4P0)
                    {
                        result = LEADS_VIEW.VIEW_3X5P0;
                    }
                    else if (view == LEADS_VIEW.VIEW_3X5P0)
                    {
                        result = LEADS_VIEW.VIEW_3X4P0;
                    }
                    else if (view == LEADS_VIEW.VIEW_3X4P1)
                    {
                        result = LEADS_VIEW.VIEW_3X5P1;
                    }
                    else if (view == LEADS_VIEW.VIEW_3X5P1)
                    {
                        result = LEADS_VIEW.VIEW_3X4P1;
                    }
                    else if (view == LEADS_VIEW.VIEW_3X4P3)
                    {
                        result = LEADS_VIEW.VIEW_3X5P3;
                    }
                    else if (view == LEADS_VIEW.VIEW_3X5P3)
                    {
                        result = LEADS_VIEW.VIEW_3X4P3;
                    }
                    else if (view == LEADS_VIEW.VIEW_3X1_1 ||
                        view == LEADS_VIEW.VIEW_3X1_2 ||
                        view == LEADS_VIEW.VIEW_3X1_3 ||
                        view == LEADS_VIEW.VIEW_3X1_4)
                    {
                        // Only 3X1_1 to 3X1_4 are listed here. VIEW_3X1_5 missing from a set falls
                        // through to the last branch.
                        result = LEADS_VIEW.VIEW_3X1;
                    }
                    else if (view == LEADS_VIEW.VIEW_12COMPLEX)
                    {
                        // With the 12-lead lists this gives 12X1; with the 15-lead lists, where
                        // 12X1 is absent, it gives 15X1.
                        result = LEADS_VIEW.VIEW_12X1;
                        if (!setOfView.Contains(result))
                            result = LEADS_VIEW.VIEW_15X1;
                    }
                    else
                    {
                        // Reached only when view is not in setOfView, so FirstOrDefault finds
                        // nothing and returns the enum's zero value, VIEW_3X1_1. For example,
                        // VIEW_1X1 against an Auto set becomes VIEW_3X1_1.
                        result = setOfView.FirstOrDefault(v => v == view);
                    }
                }
                return result;
            }

            /// <summary>
            /// Public and unchecked: any count other than 12 builds the 15-lead lists. The 12-or-15
            /// check lives only in Create.
            /// </summary>
            public ViewFacility(Byte nrOfLead)
            {
                if (nrOfLead == 12)
                {
                    // Each list leads with its full-strip view. Realtime offers the four 3X1
                    // strips, Revision uses 6P6, and Auto uses 6X2 and the 3X4 layouts.
                    Realtime = new LEADS_VIEW[] { LEADS_VIEW.VIEW_12X1, LEADS_VIEW.VIEW_6P6, LEADS_VIEW.VIEW_3X1_1, LEADS_VIEW.VIEW_3X1_2, LEADS_VIEW.VIEW_3X1_3, LEADS_VIEW.VIEW_3X1_4 };
                    Revision = new LEADS_VIEW[] { LEADS_VIEW.VIEW_12X1, LEADS_VIEW.VIEW_6P6, LEADS_VIEW.VIEW_3X1, LEADS_VIEW.VIEW_1X1 };
                    Auto = new LEADS_VIEW[] { LEADS_VIEW.VIEW_12X1, LEADS_VIEW.VIEW_6X2, LEADS_VIEW.VIEW_3X4P0, LEADS_VIEW.VIEW_3X4P1, LEADS_VIEW.VIEW_3X4P3, LEADS_VIEW.VIEW_12COMPLEX };
                }
                else
                {
                    // For 15 leads, Realtime adds a fifth 3X1 strip, Auto switches to 6X3 and the
                    // 3X5 layouts, and Revision still uses 6P6. VIEW_12COMPLEX stays in both Auto
                    // lists.
                    Realtime = new LEADS_VIEW[] { LEADS_VIEW.VIEW_15X1, LEADS_VIEW.VIEW_6X3, LEADS_VIEW.VIEW_3X1_1, LEADS_VIEW.VIEW_3X1_2, LEADS_VIEW.VIEW_3X1_3, LEADS_VIEW.VIEW_3X1_4, LEADS_VIEW.VIEW_3X1_5 };
                    Revision = new LEADS_VIEW[] { LEADS_VIEW.VIEW_15X1, LEADS_VIEW.VIEW_6P6, LEADS_VIEW.VIEW_3X1, LEADS_VIEW.VIEW_1X1 };
                    Auto = new LEADS_VIEW[] { LEADS_VIEW.VIEW_15X1, LEADS_VIEW.VIEW_6X3, LEADS_VIEW.VIEW_3X5P0, LEADS_VIEW.VIEW_3X5P1, LEADS_VIEW.VIEW_3X5P3, LEADS_VIEW.VIEW_12COMPLEX };
                }
            }
        }
        #endregion USB_BT

        #region enumerations

        /// <summary>
        /// Only three distinct values exist (0, 1, 2, plus 3). Every alias parses to its target's
        /// number, so ToString of an alias value may not return the alias name.
        /// </summary>
        public enum ACCESSION_NUMBER
        {
            HIDDEN = 0,
            PRINT_ONLY = 1,
            EDITABLE = 2,
            /// <summary>
            /// "hidden" and "HIDDEN" differ only in case; both are legal because C# names are
            /// case-sensitive, and both equal 0.
            /// </summary>
            hidden = HIDDEN,
            None = HIDDEN,
            NO = HIDDEN,
            NOT_DISPLAYED = HIDDEN,
            ReadOnly = PRINT_ONLY,
            ReadWrite = EDITABLE,
            Manual = EDITABLE,
            // Value not given by the code: next free value.
            EmpityOrWhitespace = 3,
        }
        /// <summary>
        /// The 50 and 60 values match the numbers in their member names; off is 0, which is also
        /// the default of an unset field.
        /// </summary>
        public enum ACFreq
        {
            acfreq50Hz = 50,
            acfreq60Hz = 60,
            acfreqOff = 0,
            F_50VAL = acfreq50Hz,
            _50 = acfreq50Hz,
        }
        /// <summary>
        /// Units run 0 to 5 in declaration order; Year and YEAR both alias the years unit.
        /// </summary>
        public enum AGE_TYPE
        {
            AGE_UNITS_UNSPEC = 0,
            AGE_UNITS_YEARS,
            AGE_UNITS_MONTHS,
            AGE_UNITS_WEEKS,
            AGE_UNITS_DAYS,
            AGE_UNITS_HOURS,
            No = AGE_UNITS_UNSPEC,
            Year = AGE_UNITS_YEARS,
            YEAR = AGE_UNITS_YEARS
        }

        /// <summary>
        /// NORMAL to WORKINGLIST take 0 to 3 by position, and TOUCHECG aliases 0.
        /// </summary>
        public enum APPLICATION
        {
            NORMAL = 0,
            AUTO,
            SEMI,
            WORKINGLIST,
            TOUCHECG = NORMAL,
            // Values not given by the code (the caller application arrives as a number): next free values.
            NONE = 4,
            NOTHING = NONE,
            ACQ_STFORE = 5,
            ACQ_STFORE_AUTOSAVE = 6,
            GestioneHolterNet = 7,
            Wam = 8
        }
        /// <summary>
        /// Ten members taking 0 to 9 in declaration order; inserting one shifts every later value.
        /// </summary>
        public enum CHANNEL
        {
            RL = 0,
            RA,
            LA,
            LL,
            C1,
            C2,
            C3,
            C4,
            C5,
            C6
        }
        /// <summary>
        /// ToString and Enum.Parse work with these short names; the values 0 to 11 follow
        /// declaration order.
        /// </summary>
        public enum COMMANDLINE_ARGS
        {
            n = 0,
            a,
            g,
            f,
            d,
            pg,
            ps,
            u,
            p,
            l,
            c,
            w
        }
        /// <summary>
        /// Two values only: OFF, None and Local all equal STANDARD (0), and ON equals DICOM (1).
        /// </summary>
        public enum CONNECTIVITY
        {
            STANDARD = 0,
            DICOM = 1,
            OFF = STANDARD,
            None = STANDARD,
            Local = STANDARD,
            ON = DICOM
        }
        /// <summary>
        /// No explicit numbers, so the members run 0 to 3 in order.
        /// </summary>
        public enum DISPLAY_SELECTIONMODE
        {
            NORMAL,
            CALIBER,
            WAIT,
            // Value not given by the code: next free value.
            ZOOM
        }

        /// <summary>
        /// Static is another name for PIXEL (0), so a switch on this enum cannot treat them
        /// separately.
        /// </summary>
        public enum DISPLAY_TYPE
        {
            PIXEL = 0,
            SECOND = 1,
            Pixel = PIXEL,
            Seconds = SECOND,
            Static = PIXEL,
            // Values not given by the code: next free values.
            STANDARD = 2,
            REVIEW = 3
        };

        public enum DOB_DATE_PATTERN
        {
            DOB_YYYYMMDD = 0,
            DOB_YYYYMM = 1,
            DOB_YYYY = 2
        }

        /// <summary>
        /// ARCHIVEDELETE and WORKINGLIST_DELETE both equal DELETE (3), so one switch cannot have
        /// case labels for both.
        /// </summary>
        public enum EVENTS
        {
            NONE = 0,
            LINK = 1,
            LINK_ALL = 2,
            DELETE = 3,
            SET = 4,
            WORKING_LIST = 5,
            SAME_PATIENT = 6,
            EXIT_REVISION = 7,
            QUIT = 8,
            Link = LINK,
            LINKALL = LINK_ALL,
            LinkAll = LINK_ALL,
            ARCHIVEDELETE = DELETE,
            WORKINGLIST_DELETE = DELETE,
            SETTINGS = SET,
            REVISION = EXIT_REVISION,
            EXIT = QUIT,
            // Value not given by the code: next free value.
            NEW = 9
        }
        public enum EXAM_OVERALL
        {
            UNSPECIFIED = 0,
            NORMAL,
            BORDERLINE,
            ABNORMAL,
            // Value not given by the code: next free value.
            _Revised = 4
        }
        /// <summary>
        /// UNCONFIRMED equals NONE (0), so an unset status reads as unconfirmed.
        /// </summary>
        public enum EXAM_STATUS
        {
            NONE = 0,
            CONFIRMED,
            UNCONFIRMED = NONE
        }
        /// <summary>
        /// SHORT is 0, so an unset exam type reads as the short one and all of its aliases.
        /// </summary>
        public enum EXAM_TYPE
        {
            SHORT = 0,
            LONG,
            ELETTROCARDIOGRAM = SHORT,
            NORMAL = SHORT,
            ECG_10_SEC = SHORT,
            HOLTER = LONG,
            // Value not given by the code: next free value.
            VECTOR_CARDIOGRAM = 2
        }
        /// <summary>
        /// Each value equals its copy count, 0 to 5.
        /// </summary>
        public enum EXTRA_COPIES
        {
            ZERO = 0,
            ONE,
            TWO,
            THREE,
            FOUR,
            FIVE,
            _0 = ZERO,
        }
        /// <summary>
        /// The values equal the numbers in the G_ names; _10 and GAIN10MM_MV alias G_10.
        /// </summary>
        public enum GAIN
        {
            G_5 = 5,
            G_10 = 10,
            G_20 = 20,
            GAIN10MM_MV = G_10,
            _10 = G_10,
        }
        /// <summary>
        /// EMPTY 0, SEMI 1, FULL 2; SINGLE, DOUBLE, All_Leads and FPC only rename SEMI or FULL.
        /// </summary>
        public enum GRID
        {
            EMPTY = 0,
            SEMI,
            FULL,
            SINGLE = SEMI,
            DOUBLE = FULL,
            All_Leads = FULL,
            FPC = FULL,
            // Value not given by the code: next free value.
            _Undefined = 3
        }
        /// <summary>
        /// NEW and the color names all equal COLOR (0), which is also the default of an unset
        /// field.
        /// </summary>
        public enum GRID_COLOR
        {
            COLOR = 0,
            BLACK_WHITE,
            Color = COLOR,
            COLOR_GRID_COLOR = COLOR,
            NEW = COLOR,
            Black = BLACK_WHITE,
            BW_GRID_COLOR = BLACK_WHITE,
            // Value not given by the code: next free value.
            Pink = 2
        }
        /// <summary>
        /// NEVER equals NONE (0), so an integer 0 cannot tell them apart.
        /// </summary>
        public enum HDPLUS_POWEROFF
        {
            NONE = 0,
            FIVE = 5,
            FIFTEEN = 15,
            THIRTY = 30,
            NEVER = NONE,
            // Values not given by the code: next free values.
            AUTOOFF = 31,
            DEFAULT = 32
        }
        /// <summary>
        /// Only two distinct values exist, so the five "on" names are interchangeable, and ToString
        /// of the on value yields just one of them.
        /// </summary>
        public enum HPFreq
        {
            hpfreqOff = 0,
            hpfreqOn = 67,
            OFF = hpfreqOff,
            FREQ_0_17 = hpfreqOn,
            F_05 = hpfreqOn,
            _005Hz = hpfreqOn,
            _0_67 = hpfreqOn
        }
        /// <summary>
        /// Members take consecutive values from 0 in declaration order, so inserting or reordering
        /// one changes every later value.
        /// </summary>
        public enum IMAGELIST
        {
            BATTERY_0 = 0,
            BATTERY_25,
            BATTERY_50,
            BATTERY_75,
            BATTERY_100,
            SATURATION,
            BT_OFF,
            BT_ON,
            BT_ON_CRYPT,
            USB_ON,
            USB_ON_CRYPT,
            GAIN_10,
            GAIN_20,
            GAIN_5,
            GRID_EMPTY,
            GRID_FULL,
            GRID_SEMI,
            RATE_10,
            RATE_25,
            RATE_5,
            RATE_50,
            VIEW_12X1,
            VIEW_15X1,
            VIEW_3X1_1,
            VIEW_3X1_2,
            VIEW_3X1_3,
            VIEW_3X1_4,
            VIEW_3X1_5,
            VIEW_6X2,
            VIEW_6X3,
            VIEW_3X4P0,
            VIEW_3X4P1,
            VIEW_3X4P3,
            VIEW_3X5P0,
            VIEW_3X5P1,
            VIEW_3X5P3,
            VIEW_12COMPLEX,
            VIEW_1X1,
            VIEW_3X1,
            HEART_PUMP_ON,
            HEART_PUMP_OFF,
            CYRINOR,
            CYRINOR_BRAND,
            CYRINOR_WHITE,
            ID,
            LPF_0,
            LPF_25,
            LPF_40,
            LPF_150,
            AUTO,
            MANUAL_PRINT_ON,
            MANUAL_PRINT_OFF,
            NEXT_MENU,
            PREV_MENU,
            REV,
            EXAMS,
            SET,
            QUIT,
            DELETE,
            LINK,
            LINK_ALL,
            PRINT,
            EMAIL,
            EXIT,
            INTER,
            SAVE,
            FORCE,
            NEW_ID,
            SEARCH,
            WORKLIST,
            OK,
            CANCEL,
            YES,
            NO,
            VIEW,
            UPDATE,
            CHECK_LICENSE,
            STAT_ON,
            STAT_OFF,
            ID_LITTLE,
            INTER_LITTLE,
            REFRESH,
            RULER_ON,
            RULER_OFF,
            SOUND_ON,
            SOUND_OFF,
            VIEW_6P6,
            RUNCOMMAND,
            TIME_LITTLE,
            EXPAND_LITTLE,
            RESTORE_LITTLE,
            BOOKMARK_FLAG,
            PRINT_COUNTER,
            LINK_COUNTER,
            SEARCH_LITTLE,
            CLEAR_LITTLE,
            SAVE_REVISION,
            DELETE_REPEAT,
            ALARM_ON,
            ALARM_OFF,
            ARRHYTHMIA_ON,
            ARRHYTHMIA_OFF,
            LINK_CLOSE,
            DELETE_REPEAT_CP,
            BATT_0,
            BATT_1,
            BATT_2,
            BATT_3,
            BATT_4,
            BT_CLEAN,
            BT_CRYP,
            HR_ALARM_OFF,
            HR_ALARM_ON,
            LEAD_FAIL,
            PATIENT_1,
            PUNTGRIGIO_LINK_BT,
            QRS_SOUND_OFF,
            QRS_SOUND_ON,
            RED_HEART_0,
            TME20,
            USB_BT_UNCHECK,
            USB_CLEAN,
            USB_CRYP,
            ic_interpretation,
            ic_patient,
            ic_restore,
            ic_revision,
            ic_time,
            saturation_map,
        }
        /// <summary>
        /// OFF, SHORT and LONG take 0 to 2 by position.
        /// </summary>
        public enum INTERPRETATION
        {
            OFF,
            SHORT,
            LONG,
            // Values not given by the code: next free values.
            Comparisonstring = 3,
            General = 4
        }
        /// <summary>
        /// NONE is 0 and GLASGOW 1 by position; DANISH_MODIFIED and AUTOMATIC both mean 1.
        /// </summary>
        public enum INTERPRETATION_TYPE
        {
            NONE,
            GLASGOW,
            NO_AMI = NONE,
            DANISH_MODIFIED = GLASGOW,
            AUTOMATIC = GLASGOW,
            // Values not given by the code: next free values.
            MUSE = 2,
            EXTENDED = 3
        }
        /// <summary>
        /// Values are explicit and not in declaration order: en_US and zh sit at 9998 and 9999,
        /// away from the 1 to 18 range, and italian aliases it_IT (2).
        /// </summary>
        public enum LANGUAGE
        {
            en_GB = 1,
            en_US = 9998,
            it_IT = 2,
            de_DE = 3,
            fr_FR = 4,
            es_ES = 5,
            pt_PT = 6,
            cs_CZ = 7,
            tr_TR = 8,
            ru_RU = 9,
            pl_PL = 10,
            hr_HR = 14,
            hu_HU = 13,
            ro_RO = 11,
            sr = 12,
            pt_BR = 16,
            sq = 17,
            nl_NL = 15,
            ka = 18,
            zh = 9999,
            italian = it_IT,
            // Value not given by the code: next free value.
            UNSPECIFIED = 0,
        }
        /// <summary>
        /// Two real values: every standard-style name equals 0 and every Cabrera-style name equals
        /// 1.
        /// </summary>
        public enum LEADS_ORDER
        {
            STANDARD = 0,
            CABRERA,
            NORMAL = STANDARD,
            LINE = STANDARD,
            ClinicalOrder = STANDARD,
            FACILITY = STANDARD,
            ASCH = CABRERA,
            ORDERED = CABRERA,
            CUSTOM = CABRERA,
            // Value not given by the code: next free value.
            _Undefined = 2
        }
        // Enumerativo per la lettura delle impostazioni relative ai formati LEADS_VIEW
        public enum LEADS_VIEW
        {
            // Other names of these views, used by the display, the report and the settings, are aliases whose
            // numbers follow the comments of PDFHelper.ParsePDFLeadView and the layouts DisplayECGsingle draws.
            // They are placed so that ToString() still gives the original name of each value.
            NEHB_NOLUND = VIEW_6P6,
            NEHB_RHYTHM = VIEW_6X3,
            /// <summary>
            /// C# lets an alias name a member declared later, so declaration order here has no
            /// effect on any value; only the explicit numbers count. The zero value, and so the
            /// default of an unset LEADS_VIEW, is VIEW_3X1_1.
            /// </summary>
            VIEW_3X1_1 = 0,
            VIEW_6_1 = 107, // value not given by the code: next free value
            WAVE_7_9 = VIEW_3X1_3,
            WAVE_RHYTHM = VIEW_3X1,
            NEHB_SYNCRONIZED = VIEW_3X4P0,
            THREE_STANDARD_SYNCRONIZED = VIEW_3X5P1,
            VIEW_3X1_2 = 3,
            PRINT_V = 110, // value not given by the code: next free value
            VIEW_3X1_3 = 6,
            THREE_V3V4 = VIEW_3X1_4,
            SCATTER = VIEW_12X1,
            VIEW_3X1_4 = 9,
            LEADS_AVM = VIEW_12COMPLEX,
            WAVE_13_15 = VIEW_3X1_5,
            THREE = VIEW_3X1_1,
            RHYTHM = VIEW_3X1,
            VIEW_4_1 = 105, // value not given by the code: next free value
            VIEW_3X1_5 = 12,
            WAVE_SINGOLA = VIEW_1X1,
            VIEW_6_1_LONG = 108, // value not given by the code: next free value
            WAVE_TRIPLE_COLUMN_PLUS_III = VIEW_3X4P3,
            WAVE_DOUBLE_COLUMN = VIEW_6X2,
            _Undefined = 118, // value not given by the code: next free value
            STANDARD_SYNCRONIZED = VIEW_15X1,
            TWELVEROWS = 117, // value not given by the code: next free value
            LEAD_1_TREND = VIEW_1X1,
            THREE_NCR_SYNCRONIZED = VIEW_3X4P3,
            FOUR_COLUMN_THREE_RHYTHM_ONETWO = VIEW_3X5P0,
            VIEW_12X1 = 120,
            THREE_ASTRAL_SYNCRONIZED = VIEW_3X5P3,
            EXTENDED_RHYTHM = VIEW_6X2,
            VIEW_4_1_LONG = 106, // value not given by the code: next free value
            WAVE_1_6_MACRO = VIEW_6P6,
            VIEW_15X1 = 15,
            STANDARD_RHYTHM = VIEW_12X1,
            VIEW_6X2 = 24,
            VIEW_3X1 = 31,
            WAVE_4_6 = VIEW_3X1_2,
            WAVE_TRIPLE_COLUMN_PLUS = VIEW_3X4P0,
            PRINT_MUSE_D3A3 = 109, // value not given by the code: next free value
            THREE_V6R = VIEW_3X1_5,
            SINGLE_ALL_LEAD = VIEW_15X1,
            PRINT_V3 = 112, // value not given by the code: next free value
            VIEW_3X4P0 = 36,
            VIEW_3X4P1 = 37,
            DOLAND = VIEW_12COMPLEX,
            THREE_RANDOM_SYNCRONIZED = VIEW_3X4P1,
            THREE_V1V2 = VIEW_3X1_3,
            MULTIPLE = 116, // value not given by the code: next free value
            _12 = VIEW_3X1_5,
            WAVE_TRIPLE_COLUMN = VIEW_6X3,
            VIEW_3X4P3 = 38,
            VIEW_3X5P0 = 39,
            BLANK = 102, // value not given by the code: next free value
            ONEROW = 113, // value not given by the code: next free value
            _9 = VIEW_3X1_4,
            FOURROWS = 115, // value not given by the code: next free value
            WAVE_10_12 = VIEW_3X1_4,
            THREEROWS = 114, // value not given by the code: next free value
            FOUR_COLUMN_THREE_RHYTHM_ONE = 101, // value not given by the code: next free value
            WAVE_1_3 = VIEW_3X1_1,
            S1S2S3 = 103, // value not given by the code: next free value
            S3 = 104, // value not given by the code: next free value
            FOUR_COLUMN_THREE_RHYTHM_III = VIEW_3X5P1,
            MEDIAN_3_X_4_R = VIEW_12COMPLEX,
            _3 = VIEW_3X1_2,
            PRINT_V2 = 111, // value not given by the code: next free value
            _6 = VIEW_3X1_3,
            NEHB_RHYTHM_ASTRAL = VIEW_3X5P0,
            FOUR_COLUMN_SIX_RHYTHM_ONETWO = VIEW_3X5P3,
            VIEW_3X5P1 = 40,
            _3x4Std_1 = VIEW_3X4P1,
            WAVE_TRIPLE_COLUMN_PLUS_II = VIEW_3X4P1,
            VIEW_3X5P3 = 41,
            VIEW_6P6 = 48,
            VIEW_6X3 = 49,
            THREECHANNELS_3_X_4_R = VIEW_3X4P3,
            VIEW_1X1 = 1,
            NEHB_ASTRAL = VIEW_1X1,
            THREE_V = VIEW_3X1_2,
            VIEW_12COMPLEX = 100,
        }
        /// <summary>
        /// A leads view handed on unchanged to the display and button controls, which take a LEADS_VIEW.
        /// </summary>
        public struct VIEW
        {
            /// <summary>
            /// Conversion from LEADS_VIEW is explicit and conversion back is implicit, so the
            /// wrapped value always survives a round trip. A default VIEW converts back to 0,
            /// VIEW_3X1_1.
            /// </summary>
            private readonly LEADS_VIEW view;
            private VIEW(LEADS_VIEW view) { this.view = view; }
            public static explicit operator VIEW(LEADS_VIEW view) { return new VIEW(view); }
            public static implicit operator LEADS_VIEW(VIEW view) { return view.view; }
        }
        /// <summary>
        /// Stored as a byte, so CUSTOM takes the largest value a byte can hold, 255.
        /// </summary>
        public enum LEAD_EXTRA_PRESET : byte
        {
            POSTERIOR = 0,
            RIGHT = 1,
            PEDIATRIC = 2,
            CUSTOM = 255,
            Preset0 = POSTERIOR,
            _0 = POSTERIOR,
            Preset1 = RIGHT,
            Preset2 = PEDIATRIC,
            Custom = CUSTOM
        }
        [Flags()]
        public enum LEAD_FAIL
        {
            NONE = 0,
            I = 1,
            II = 2,
            V1 = 4,
            V2 = 8,
            V3 = 16,
            V4 = 32,
            V5 = 64,
            V6 = 256
        }
        /// <summary>
        /// Severities rise with the number from Off (0) to Fatal (6), so they compare with &lt; and
        /// &gt;=. Wait (254) sorts above every other level.
        /// </summary>
        public enum LOG_LEVEL
        {
            Off = 0,
            Debug = 1,
            Trace = 2,
            Info = 3,
            Warn = 4,
            Error = 5,
            Fatal = 6,
            Wait = 254,
            NONE = Off,
            DEBUG = Debug,
            INFO = Info,
            NORMAL = Info,
            Ok = Info,
            MESSAGE = Info,
            WARN = Warn,
            WARNING = Warn,
            Warning = Warn,
            CONFIRM = Warn,
            ERROR = Error,
            LL_USER_ERROR = Error,
            MANDATORY = Error,
            STATE = Error,
            Critical = Fatal,
            DANGER = Fatal,
            WAIT = Wait
        }
        /// <summary>
        /// The values equal the frequencies named in the members, and off is 0.
        /// </summary>
        public enum LPFreq
        {
            lpfreq300Hz = 300,
            lpfreq150Hz = 150,
            lpfreq40Hz = 40,
            lpfreq25Hz = 25,
            lpfreqOff = 0,
            OFF = lpfreqOff,
            F_Off = lpfreqOff,
            FREQ_25 = lpfreq25Hz,
            _25 = lpfreq25Hz,
            FREQ_40 = lpfreq40Hz,
            FREQ_150 = lpfreq150Hz,
            _300 = lpfreq300Hz,
        }
        /// <summary>
        /// Flags combine with OR, e.g. TC3 | DICOM = 5. WINDOWS, INTERPRETATION_DANISH and
        /// CONNECTIVITY are the same bits as TC3, GLASGOW and DICOM.
        /// </summary>
        [Flags()]
        public enum OPTION_HDPLUS
        {
            NONE = 0,
            TC3 = 1,
            GLASGOW = 2,
            DICOM = 4,
            ANDROID = 8,
            PRIVACY = 16,
            WINDOWS = TC3,
            INTERPRETATION_DANISH = GLASGOW,
            CONNECTIVITY = DICOM
        }
        /// <summary>
        /// PRINT and print, which differ only in case, both equal PRINTER (1).
        /// </summary>
        public enum OUTPUT_TYPE
        {
            DISPLAY = 0,
            PRINTER,
            PDF,
            MONITOR = DISPLAY,
            PRINT = PRINTER,
            print = PRINTER
        }
        /// <summary>
        /// The first three take 0 to 2 by position.
        /// </summary>
        public enum PATH_TYPE_OUTPUT
        {
            APPLICATION = 0,
            DOCUMENTS,
            APP_DATA_LOCAL,
            // Values not given by the code: next free values.
            ABSOLUTE = 3,
            DOWNLOAD = 4,
            DEBUG_DIR = 5,
            PRINT = 6,
            PATH_TEST_FILE = 7
        }
        public enum PATIENTREGISTRY_BUTTON
        {
            MAIN = 0,
            CLINICAL,
            OTHER,
            PATIENTREGISTRY = MAIN,
            CLINIC = CLINICAL
        }
        /// <summary>
        /// The values are explicit codes, not positions; an unset field reads 0, SEX_NOTKNOWN.
        /// </summary>
        public enum PATIENT_GENDER
        {
            SEX_MALE = 1,
            SEX_FEMALE = 2,
            SEX_NOTKNOWN = 0,
            SEX_UNSPEC = 9,
            U = SEX_NOTKNOWN,
            UnknownSex = SEX_NOTKNOWN,
            // Value not given by the code: next free value.
            _Undefined = 10
        }
        /// <summary>
        /// UNSPEC (0) is the default of an unset field, and every centimeter alias equals CM (1).
        /// </summary>
        public enum PATIENT_HEIGHT
        {
            CM = 1,
            IN = 2,
            MM = 3,
            UNSPEC = 0,
            cm = CM,
            Centimeters_cm = CM,
            _Centimeter = CM,
            No = UNSPEC
        }
        /// <summary>
        /// RACE_BLACK and RACE_ORIENTAL follow the explicit 1, taking 2 and 3.
        /// </summary>
        public enum PATIENT_RACE
        {
            RACE_UNSPEC = 0,
            RACE_CAUCASIAN = 1,
            RACE_BLACK,
            RACE_ORIENTAL,
            NotApplicable = RACE_UNSPEC,
            _0 = RACE_UNSPEC
        }
        /// <summary>
        /// Unit codes are explicit and unordered; UNSPEC (0) is the default.
        /// </summary>
        public enum PATIENT_WEIGHT
        {
            GR = 2,
            KG = 1,
            OZ = 4,
            PD = 3,
            UNSPEC = 0,
            kg = KG,
            Kilograms_kg = KG,
            _Kilogram = KG,
            No = UNSPEC
        }
        /// <summary>
        /// OFF is 0, so an unset field reads as OFF.
        /// </summary>
        public enum PATIEN_STAT
        {
            ON = 1,
            OFF = 0
        }
        /// <summary>
        /// Tokens take 0 to 12 in declaration order.
        /// </summary>
        public enum PATTERN_TOKEN
        {
            COD = 0,
            BIRTHDATE_YEAR,
            BIRTHDATE_MONTH,
            BIRTHDATE_DAY,
            SEX,
            EXAMDATE_YEAR,
            EXAMDATE_MONTH,
            EXAMDATE_DAY,
            EXAMDATE_HOUR,
            EXAMDATE_MINUTE,
            EXAMDATE_SECOND,
            EXAMTYPE,
            ACCESSION_NUMBER,
        }
        //Printer200P error code
        [Flags()]
        public enum PRINTER200P_ERRORCODE
        {
            /// <summary>
            /// Each error owns one bit, so several can be reported at once: out of paper plus lid
            /// open reads 0x1 | 0x4 = 5.
            /// </summary>
            NoError = 0,
            OutOfPaper = 0x1, //bit0
            PaperJam = 0x2, //bit1
            LidOpen = 0x4, //bit2
            BatteryDepleted = 0x8, //bit3
            BufferEmpty = 0x10,//bit4
        }
        /// <summary>
        /// These are not flags: BOTH is 2, while PRINTER | PDF would be 0 | 1 = 1, so test for BOTH
        /// by equality.
        /// </summary>
        public enum PRINT_MAN_OUTPUT
        {
            PRINTER = 0,
            BOTH = 2,
            PDF = 1,
            Pdf = PDF,
            Both = BOTH,
            // Value not given by the code: next free value.
            NONE = 3,
        }
        /// <summary>
        /// Values equal the numbers in the R_ names; _25 aliases R_25.
        /// </summary>
        public enum RATE
        {
            R_5 = 5,
            R_10 = 10,
            R_25 = 25,
            R_50 = 50,
            _25 = R_25
        }
        /// <summary>
        /// A separate type sharing the 25 and 50 values with RATE; a cast between the two keeps the
        /// number.
        /// </summary>
        public enum RATE_PRINT
        {
            R_25 = 25,
            R_50 = 50
        }
        /// <summary>
        /// Stored as a short. OK is -1, so an unset RETURN_CODE reads 0, CANCELED, not OK.
        /// </summary>
        public enum RETURN_CODE : short
        {
            OK = -1,
            CANCELED = 0,
            BLUETOOTH_OFF = 10,
            HDPLUS_NOT_FOUND = 20,
            BATTERY_LOW = 30,
            HDPLUS_NOT_LICENSED = 40,
            // Value not given by the code: next free value.
            RESET_PLUGIN = 41
        }
        /// <summary>
        /// Names are case-sensitive, so MAIN is 0 but Main is ACQUIRED (2). Enum.Parse likewise
        /// turns "MAIN" into 0 and "Main" into 2.
        /// </summary>
        public enum SCREEN
        {
            MAIN = 0,
            REALTIME,
            ACQUIRED,
            PATIENT,
            PATIENT_ACQUIRED,
            REPORT,
            EXAMS,
            SETTINGS,
            REVISION,
            AUTO,
            MANUAL,
            INTERPRETATION,
            SEARCH,
            ARCHIVE,
            QUESTION_AREYOUSURE,
            LICENSE,
            WORKING_LIST,
            QUIT,
            BOOT,
            Main = ACQUIRED,
            HOME = REALTIME,
            Monitor = REALTIME,
            ACQUISITION = ACQUIRED,
            AQUISITION_SCREEN = REALTIME,
            ECG = REALTIME,
            ACQ_READY = REALTIME,
            ANALYZE = ACQUIRED,
            PATIENT_REGISTRY = PATIENT,
            UPDATE = PATIENT,
            Archivio = ARCHIVE,
            SETTING = SETTINGS,
            REVIEW = REVISION,
            TRACE_REVISION = REVISION,
            MAN = REALTIME,
            DIALOG = QUESTION_AREYOUSURE,
            Dialog = QUESTION_AREYOUSURE,
            CONFIRM = QUESTION_AREYOUSURE,
            EXIT = QUIT,
            BOOTSCREEN = BOOT,
            // Values not given by the code: next free values.
            NONE = 19,
            ACQ_WAIT = 20,
            LOCK_IDLE = 21,
            Start = 23,
            HOLTER_ECGSCOMPOSIZIONE = 24,
            HOLTER_ECGSTATIC = 25,
            HOLTER_REVIEW_REALTIME = 26
        }
        /// <summary>
        /// Buttons take 0 to 7 in declaration order.
        /// </summary>
        public enum SETTINGS_BUTTON
        {
            RESTING = 0,
            REALTIME,
            ECG,
            SYSTEM,
            CONNECTIVITY,
            OTHER,
            LICENSE,
            SECURITY
        }
        /// <summary>
        /// OFF is 0, the default of an unset field.
        /// </summary>
        public enum SWITCH
        {
            ON = 1,
            OFF = 0
        }
        /// <summary>
        /// NO (0) is the default, so an unset record reads as not transmitted.
        /// </summary>
        public enum TRASMITTED
        {
            NO = 0,
            YES,
            Yes = YES,
            // Value not given by the code: next free value.
            TOSEND = 2
        }
        #endregion
    }
}
