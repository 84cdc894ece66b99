using System;
using System.Linq;
using Cyrinor.ECG;

namespace Cyrinor.PDF
{
    /// <summary>
    /// ECG Report layout
    /// </summary>
    [Serializable]
    class AutoPrintLayout
    {
        /// <summary>
        /// Number of reported rows in the compacted layout
        /// </summary>
        public const int COMPACTED_ROWS = 12;

        //lead set
        private SCPDefs.LEAD[] _leads = null;

        /// <summary>
        /// Makes a deep clone of this object
        /// </summary>
        /// <returns>cloned object</returns>
        public AutoPrintLayout Clone()
        {
            // MemberwiseClone shares the array fields with the source. Copying them gives the
            // clone its own arrays, so editing a clone cannot change the shared static tables in
            // SupportedLayouts.
            var c = (AutoPrintLayout)MemberwiseClone();
            c._leads = _leads == null ? null : (SCPDefs.LEAD[])_leads.Clone();
            c.LeadTimeSlice = LeadTimeSlice == null ? null : (int[])LeadTimeSlice.Clone();
            return c;
        }

        /// <summary>
        /// Legacy compatibility property
        /// </summary>
        public int Channels { get; private set; } = 1;

        /// <summary>
        /// Create a new layout
        /// </summary>
        /// <param name="name">Layout identifier</param>
        /// <param name="channels">Leads per column</param>
        /// <param name="groups">Layout columns</param>
        /// <param name="rhythm">Rhythm rows</param>
        /// <param name="cabrera">Cabrera layout</param>
        /// <param name="compacted">Compacted layout</param>
        /// <param name="leadTimeSlice">Start time in ms of each column</param>
        /// <param name="layoutdef">Layout definition, column by column</param>
        public AutoPrintLayout(PDFCore.LeadView name, int channels, int groups, int rhythm, bool cabrera, bool compacted, int[] leadTimeSlice, params object[] layoutdef)
        {
            //setting compacted as parameter
            this.Compacted = compacted;
            // Channels and Groups must be set before _leads is allocated, because LeadCount reads
            // both. Reordering these lines would size the array as 0.
            this.Name = name;
            this.Channels = channels;
            this.Groups = groups;
            this.Rhythm = rhythm;
            this.Cabrera = cabrera;
            this._leads = new SCPDefs.LEAD[LeadCount];
            this.LeadTimeSlice = leadTimeSlice;
            // Entries are stored in column-major order (see getFixedLead). More entries than
            // LeadCount throw IndexOutOfRangeException, and any entry that is not an SCPDefs.LEAD
            // throws InvalidCastException. Fewer entries leave the remaining cells at the enum's
            // default value.
            for (int i = 0; i < layoutdef.Length; i++)
            {
                SCPDefs.LEAD ld = (SCPDefs.LEAD)layoutdef[i];
                _leads[i] = ld;
            }
        }

        /// <summary>
        /// Start time in ms of each column, one entry per group. It is indexed by column in
        /// getFixedLeadStartSample, so it needs at least Groups entries.
        /// </summary>
        public int[] LeadTimeSlice
        {
            get; private set;
        }

        /// <summary>
        /// Indicate if the layout is compacted, each main lead type has its rhythm lead aligned (incompatible with column layout)
        /// </summary>
        public bool Compacted { get; private set; }

        /// <summary>
        /// Access for the lead layout
        /// </summary>
        public SCPDefs.LEAD[] Leads
        {
            get
            {
                return _leads;
            }
            // Replaces the array reference without copying it, so the caller and this layout share
            // the same array afterwards.
            set
            {
                _leads = value;
            }
        }

        /// <summary>
        /// Layout name
        /// </summary>
        public PDFCore.LeadView Name { get; private set; }
       
        /// <summary>
        /// Number of leads in the layout
        /// </summary>
        public int LeadCount
        {
            get
            {
                // Example: 3 channels x 4 groups = 12 cells. This also sets the size of _leads in
                // the constructor.
                return Groups *Channels;
            }
        }

        /// <summary>
        /// Number of columns in layout
        /// </summary>
        public int Groups { get; private set; } = 0;

        /// <summary>
        /// Number of rhythm rows in layout
        /// </summary>
        public int Rhythm { get; private set; } = 0;

        /// <summary>
        /// Cabrera layout
        /// </summary>
        public bool Cabrera { get; private set; } = false;

        /// <summary>
        /// Number of rows in layout
        /// </summary>
        public int Rows
        {
            // A compacted layout always reports 12 rows, whatever Channels and Rhythm hold.
            get
            {
                //compacted fixed to 12 rows
                if (Compacted)
                    return COMPACTED_ROWS;
                else
                    return Channels + Rhythm;
            }
        }

        /// <summary>
        /// in 1x1, 3x1 need a special handling fro layout
        /// </summary>
        public bool ContinuousPrintLayout
        {
            get
            {
                return (Name == PDFCore.LeadView._3x1 || Name == PDFCore.LeadView._1x1);
            }
        }

        /// <summary>
        /// Access the lead layuot in requested cell using the original SCP lead labels
        /// </summary>
        /// <param name="r">Row</param>
        /// <param name="c">Column</param>
        /// <returns>Lead at given location</returns>
        public SCPDefs.LEAD getFixedLead(int r, int c)
        {
            // Column-major indexing. With 3 channels, cell (r=1, c=1) maps to index 4. In the
            // standard 3x4 layout that cell is aVL.
            return _leads[r + c * Channels];
        }

        /// <summary>
        /// Access a rhythm lead label
        /// </summary>
        /// <param name="ln">Lead</param>
        /// <returns>Lead Label</returns>
        public string getRhythmLabel(SCPDefs.LEAD ln)
        {
            // In Cabrera layouts the aVR strip is drawn inverted, so the label carries a minus
            // sign to match the flipped signal from getLeadMult.
            if (Cabrera && ln == SCPDefs.LEAD.aVR)
                return "-aVR";
            return ln.ToString();
        }

        /// <summary>
        /// Access the original lead label
        /// </summary>
        /// <param name="ln">Lead</param>
        /// <returns>Lead Label</returns>
        private string getLeadLabel(SCPDefs.LEAD ln)
        {
            if (Cabrera && ln == SCPDefs.LEAD.aVR)
                return "-aVR";
            // NONE cells print with no label.
            if (ln == SCPDefs.LEAD.NONE)
                return string.Empty;
            return ln.ToString();
        }

        /// <summary>
        /// Get the lead signal multiplier
        /// </summary>
        /// <param name="ln">lead</param>
        /// <returns>+1 or -1</returns>
        private int getLeadMult(SCPDefs.LEAD ln)
        {
            // -1 inverts aVR only in Cabrera layouts. Every other lead, including NONE, keeps +1.
            if (Cabrera && ln == SCPDefs.LEAD.aVR)
                return -1;
            return 1;
        }

        /// <summary>
        /// Access the original cell lead label
        /// </summary>
        /// <param name="r">Row</param>
        /// <param name="c">Column</param>
        /// <returns>Lead Label</returns>
        public string getFixedLeadLabel(int r, int c)
        {
            SCPDefs.LEAD ln = getFixedLead(r, c);
            return getLeadLabel(ln);
        }

        /// <summary>
        /// Get the lead signal multiplier
        /// </summary>
        /// <param name="r">row</param>
        /// <param name="c">column</param>
        /// <returns>+1 or -1</returns>
        public int getFixedLeadMultiplier(int r, int c)
        {
            SCPDefs.LEAD ln= getFixedLead(r, c);
            return getLeadMult(ln);
        }

        /// <summary>
        /// Get starting sample of requested lead
        /// </summary>
        /// <param name="r">lead row</param>
        /// <param name="c">lead column</param>
        /// <param name="samples_duration_ms">ECG duration in ms</param>
        /// <returns></returns>
        public int getFixedLeadStartSample(int r, int c, int samples_duration_ms)
        {
            // The argument is used as milliseconds per sample. Example: column start 2500 ms at 2
            // ms per sample gives sample 1250. Integer division truncates, and a zero argument
            // throws DivideByZeroException.
            return LeadTimeSlice[c] / samples_duration_ms;
        }

        /// <summary>
        /// Get sample duration of requested lead
        /// </summary>
        /// <param name="r">lead row</param>
        /// <param name="c">lead column</param>
        /// <param name="samples_duration_ms">ECG duration in ms</param>
        /// <returns></returns>
        public int getFixedLeadLengthSample(int r, int c, int samples_duration_ms)
        {
            // The 10000 ms recording is split evenly across the columns. At 2 ms per sample a
            // single-column cell gives 5000 samples.
            return 10000 / Groups / samples_duration_ms;
        }

        /// <summary>
        /// Get the multiplier of the signal from ECG
        /// </summary>
        /// <param name="rl">printing rhythm lead</param>
        /// <param name="map">Original ECG layout</param>
        /// <returns>+1 or -1</returns>
        public int getRhythmLeadMultiplier(int rl, SCPDefs.LEAD[] map)
        {
            // rl indexes the caller's map, not _leads. An index beyond map throws
            // IndexOutOfRangeException.
            return getLeadMult(map[rl]);
        }

    }
}
