/*
 * Holds one multi-channel reading: raw and two filtered channel arrays, display scaling values
 * (gain, rate, pixels per mm, distances) and one fail bit per stored channel. The ToDisplay
 * methods turn filtered values into negated pixel offsets through ApplyGainTransformInPixels. They
 * fill the positions of leads III, AVR, AVL and AVF from stored channels or from DI and DII; the
 * instance method can instead copy DI or DII when that lead's fail bit is set. Every lead position
 * comes from the LeadFacility singleton, which the field initializers also read, so it must be
 * ready before any instance is built. Clone makes an independent deep copy.
 */
using static Cyrinor.Enumeration;
using Cyrinor.ECG;

using System;
using System.Collections;
using System.Reflection;

namespace Cyrinor
{
    /// <summary>
    /// Campione is the element which represents a single sample
    /// </summary>
    [Serializable]
    [Obfuscation(Feature = "all", Exclude = true)]
    public class Campione
    {
        /// <summary>
        /// Taken from LeadFacility at construction and used to size the arrays built by ToBuffer
        /// and the instance ToDisplay; the copy constructor overwrites it with the source's count.
        /// </summary>
        private int _numberOfLeads = LeadFacility.Instance.NumOfLeads;
        private int _index;
        private readonly bool _good;
        /// <summary>
        /// One bit per stored channel, NumOfLeads - 4 of them. This initializer runs before every
        /// constructor body, and each constructor then assigns its own bit set.
        /// </summary>
        private BitArray _leadFail = new BitArray(LeadFacility.Instance.NumOfLeads - 4);
        public readonly int Resolution = 500;
        public readonly int[] ValueRaw;
        public readonly short[] ValueFilterACHP;
        /// <summary>
        /// Unlike the other channel arrays this field is not readonly, so callers may swap the
        /// whole array after construction.
        /// </summary>
        public Int16[] ValueFilterLP;
        public double DistanceMm;
        public double DistancePx;
        public  readonly double Gain;
        public  readonly double Rate;
        public readonly bool Pacemaker;
        /// <summary>
        /// Set from DateTime.Now when the object is built, not passed in; Clone keeps the source's
        /// time.
        /// </summary>
        public readonly DateTime SampleTime;
        public readonly double PixelXmm;
        public bool BookMark;

        public bool IsGood => _good;

        public int Index { get => _index; set => _index = value; }
        /// <summary>
        /// CopyTo packs bits 0-31 into the first int, so the result is true when any of the first
        /// 32 fail bits is set, and later bits are not looked at. A null bit set reads as false.
        /// Example: 11 bits need 11/32+1 = 1 int, and with only bit 3 set i[0] is 8, so the result
        /// is true.
        /// </summary>
        public bool isLeadFail
        {
            get
            {
                if (_leadFail == null)
                    return false;

                int[] i = new int[_leadFail.Length / 32 + 1];
                _leadFail.CopyTo(i, 0);
                return i[0] != 0;
            }
        }

        /// <summary>
        /// The getter returns bits 0-7 packed into one byte, bit 0 least significant. The setter
        /// replaces the bit set with a new one of exactly 8 bits built from the byte, so a value of
        /// 5 sets bits 0 and 2 and the length becomes 8 whatever it was before.
        /// </summary>
        public byte LeadFail
        {
            get
            {
                byte[] ints = new byte[_leadFail.Length];
                _leadFail.CopyTo(ints, 0);
                return ints[0];
            }
            set
            {
                byte[] i = new byte[1];
                i[0] = value;
                _leadFail = new BitArray(i);
            }
        }
               

        #region Helper methods
        /// <summary>
        /// Reads the high-pass array at LeadFacility positions. III is DII - DI and AVR or AVR_NEG
        /// is -(DI + DII) / 2 in integer division; for AVL and AVF only the second term is halved,
        /// by operator precedence. Example with DI = 100 and DII = 60: III = -40, AVR = -80, AVL =
        /// 100 - 30 = 70, AVF = 60 - 50 = 10. Any other lead is read directly. The int result is
        /// narrowed to short, which wraps outside -32768..32767.
        /// </summary>
        public short GetValueFilterACHP(SCPDefs.LEAD lead, LEADS_ORDER order)
        {
            int val = 0;

            switch (lead)
            {
                case SCPDefs.LEAD.III:
                    val = (ValueFilterACHP[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DII)] - ValueFilterACHP[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DI)]);
                    break;
                case SCPDefs.LEAD.AVR:
                case SCPDefs.LEAD.AVR_NEG:
                    val = -((ValueFilterACHP[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DI)] + ValueFilterACHP[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DII)]) / 2);
                    break;
                case SCPDefs.LEAD.AVL:
                    val = ValueFilterACHP[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DI)] - ValueFilterACHP[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DII)] / 2;
                    break;
                case SCPDefs.LEAD.AVF:
                    val = ValueFilterACHP[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DII)] - ValueFilterACHP[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DI)] / 2;
                    break;
                default:
                    val = ValueFilterACHP[LeadFacility.Instance.FindPosition(lead)];
                    break;
            }
          
            return (short)val;
        }

        /// <summary>
        /// Returns the stored bit set itself, so changes a caller makes show up in this sample and
        /// in its fail checks.
        /// </summary>
        public BitArray getLeadFail()
        {
            return _leadFail;
        }

        /// <summary>
        /// Uses fixed indices 1-8 of the low-pass array rather than LeadFacility positions; any
        /// lead not listed returns 0.
        /// </summary>
        public short GetValueFilterAllLead(SCPDefs.LEAD lead, LEADS_ORDER order)
        {
            int val = 0;

            switch (lead)
            {
                case SCPDefs.LEAD.DI:
                    val = ValueFilterLP[1];
                    break;
                case SCPDefs.LEAD.DII:
                    val = ValueFilterLP[2];
                    break;
                case SCPDefs.LEAD.DIII:
                    val = ValueFilterLP[3];
                    break;
                case SCPDefs.LEAD.AVR:
                    val = ValueFilterLP[4];
                    break;
                case SCPDefs.LEAD.AVL:
                    val = ValueFilterLP[5];
                    break;
                case SCPDefs.LEAD.AVF:
                    val = ValueFilterLP[6];
                    break;
                case SCPDefs.LEAD.V1:
                    val = ValueFilterLP[7];
                    break;
                case SCPDefs.LEAD.V2:
                    val = ValueFilterLP[8];
                    break;
                default:
                    break;
            }
                     
            return (short)val;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds a placeholder with eight-slot arrays and IsGood false. Gain and pixel scale are
        /// zero, so ApplyGainTransformInPixels gives 0 for every channel.
        /// </summary>
        public Campione()
        {
            _index = 0;
            ValueRaw = new int[8];
            ValueFilterACHP = new short[8];
            ValueFilterLP = new short[8];
            Gain = 0;
            Rate = 0;
            Pacemaker = false;
            _leadFail = new BitArray(LeadFacility.Instance.NumOfLeads - 4);
            DistanceMm = 0f;
            DistancePx = 0f;
            PixelXmm = 0f;
            _good = false;
            SampleTime = DateTime.Now;
        }

        /// <summary>
        /// Crea un oggetto campione
        /// </summary>
        /// <param name="sampleRaw"></param>
        /// <param name="sampleFilterACHP"></param>
        /// <param name="sampleFilterLP"></param>
        /// <param name="distanceMm"></param>
        /// <param name="distancePx"></param>
        /// <param name="gain"></param>
        /// <param name="rate"></param>
        /// <param name="paceMaker"></param>      
        /// <param name="count"></param>
        /// <param name="pixelXmm"></param>
        /// <param name="good"></param>
        public Campione(int[] sampleRaw, short[] sampleFilterACHP, short[] sampleFilterLP, double distanceMm, double distancePx, double gain, double rate, bool paceMaker, BitArray LeadFail, int count, double pixelXmm, bool good = true)
        {
            _index = count;

            // The arrays are stored as given, not copied, so later changes the caller makes to
            // them show through here.
            ValueRaw = sampleRaw;
            ValueFilterACHP = sampleFilterACHP;
            ValueFilterLP = sampleFilterLP;
            Gain = gain;
            Rate = rate;
            Pacemaker = paceMaker;
            // A null fail set is replaced by a clear one sized NumOfLeads - 4, so the fail checks
            // in ToBuffer and ToDisplay have bits to read.
            if (LeadFail == null)
                _leadFail = new BitArray(LeadFacility.Instance.NumOfLeads - 4);
            else
                _leadFail = LeadFail;

            DistanceMm = distanceMm;
            DistancePx = distancePx;
            PixelXmm = pixelXmm;
            _good = good;
            SampleTime = DateTime.Now;
        }

        /// <summary>
        /// Backs Clone. Arrays are copied with Array.Clone and the bits with a new BitArray, so the
        /// copy shares no array with the source, and null arrays stay null. Resolution and
        /// SampleTime come from the source rather than being reset.
        /// </summary>
        private Campione(Campione source)
        {
            _numberOfLeads = source._numberOfLeads;
            _index = source._index;
            _good = source._good;
            _leadFail = source._leadFail == null ? null : new BitArray(source._leadFail);
            Resolution = source.Resolution;
            ValueRaw = (int[])source.ValueRaw?.Clone();
            ValueFilterACHP = (short[])source.ValueFilterACHP?.Clone();
            ValueFilterLP = (short[])source.ValueFilterLP?.Clone();
            DistanceMm = source.DistanceMm;
            DistancePx = source.DistancePx;
            Gain = source.Gain;
            Rate = source.Rate;
            Pacemaker = source.Pacemaker;
            SampleTime = source.SampleTime;
            PixelXmm = source.PixelXmm;
            BookMark = source.BookMark;
        }
        #endregion

        #region Trasnform For Display

        /// <summary>
        /// Scales the signal by 0.0025, then multiplies by the integer round(PixelXmm * gain);
        /// Math.Round sends halves to the even number, and the short cast drops the fraction.
        /// Example: signal 400, PixelXmm 3.78 and gain 10 give g = 1.0 and size = round(37.8) = 38,
        /// so the result is 38.
        /// </summary>
        static short ApplyGainTransformInPixels(short signal, double gain, double PixelXmm)
        {
            double g = signal * 0.0025;
            int size = (int)Math.Round(PixelXmm * gain);
            return (short)(g * size);
        }

        /// <summary>
        /// Copies low-pass indices 1-8 and leaves slot 0 at 0, then fills slots 61-64, which needs
        /// _numberOfLeads above 64 and at least three fail bits or the indexing throws. If fail bit
        /// 1 is set (otherwise fail bit 2), all four slots copy that channel, with slot 62 negated.
        /// Otherwise slots 61-64 come from the low-pass array when its length differs from
        /// NumOfLeads - 4, or are derived: with [1] = 100 and [2] = 60 they become -40, -80, 70 and
        /// 10.
        /// </summary>
        public short[] ToBuffer()
        {
            short[] val = new short[_numberOfLeads];
            val[1] = ValueFilterLP[1];
            val[2] = ValueFilterLP[2];
            val[3] = ValueFilterLP[3];
            val[4] = ValueFilterLP[4];
            val[5] = ValueFilterLP[5];
            val[6] = ValueFilterLP[6];
            val[7] = ValueFilterLP[7];
            val[8] = ValueFilterLP[8];

            if (_leadFail[1])
            {
                val[61] = val[1];
                val[62] = (short)-val[1];
                val[63] = val[1];
                val[64] = val[1];
            }
            else if (_leadFail[2])
            {
                val[61] = val[2];
                val[62] = (short)-val[2];
                val[63] = val[2];
                val[64] = val[2];
            }
            else if (ValueFilterLP.Length != LeadFacility.Instance.NumOfLeads - 4)
            {
                val[61] = ValueFilterLP[61];
                val[62] = ValueFilterLP[62];
                val[63] = ValueFilterLP[63];
                val[64] = ValueFilterLP[64];
            }
            else
            {
                val[61] = (short)-(ValueFilterLP[1] - ValueFilterLP[2]);
                val[62] = (short)(-(ValueFilterLP[1] + ValueFilterLP[2]) / 2);
                val[63] = (short)(ValueFilterLP[1] - ValueFilterLP[2] / 2);
                val[64] = (short)(ValueFilterLP[2] - ValueFilterLP[1] / 2);
            }                

            return val;
        }

        public int[] ToDisplay()
        {
            int[] val = new int[_numberOfLeads];            

            int idx_DI = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DI);
            int idx_DII = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DII);

            #region Position in Array
            // Positions of leads III, AVR, AVL and AVF, the four slots that the branches below
            // overwrite.
            int idx_DI_II = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.III);
            int idx_LEAD_FM = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVR);
            int idx_LEAD_tFM = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVL);
            int idx_LEAD_mFt = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVF);

            int idx_DIII = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DIII);
            int idx_AVR = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVR);
            int idx_AVL = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVL);
            int idx_AVF = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVF);
            int idx_V1 = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V1);
            int idx_V2 = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V2);
            #endregion

            // Every stored channel sits at its lead's position; the derived leads are added below
            // when they are not stored.
            for (int i = 0; i < ValueFilterLP.Length && i < _numberOfLeads; i++)
                val[i] = -ApplyGainTransformInPixels(ValueFilterLP[i], Gain, PixelXmm);

            // With 15 leads, the three ExtraLeads are rescaled from their own positions in the
            // low-pass array, which must be long enough to hold them.
            if (_numberOfLeads == 15)
            {
                val[LeadFacility.Instance.FindPosition(LeadFacility.Instance.ExtraLeads[0])] = -ApplyGainTransformInPixels(ValueFilterLP[LeadFacility.Instance.FindPosition(LeadFacility.Instance.ExtraLeads[0])], Gain, PixelXmm);
                val[LeadFacility.Instance.FindPosition(LeadFacility.Instance.ExtraLeads[1])] = -ApplyGainTransformInPixels(ValueFilterLP[LeadFacility.Instance.FindPosition(LeadFacility.Instance.ExtraLeads[1])], Gain, PixelXmm);
                val[LeadFacility.Instance.FindPosition(LeadFacility.Instance.ExtraLeads[2])] = -ApplyGainTransformInPixels(ValueFilterLP[LeadFacility.Instance.FindPosition(LeadFacility.Instance.ExtraLeads[2])], Gain, PixelXmm);
            }

            // The fail bit is looked up at DI's lead position, and DI's bit wins over DII's. The
            // failed lead's already negated display value is copied to III, AVL and AVF, and its
            // negation to AVR.
            if (_leadFail[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DI)])
            {
                val[idx_DI_II] = val[idx_DI];
                val[idx_LEAD_FM] = -val[idx_DI];
                val[idx_LEAD_tFM] = val[idx_DI];
                val[idx_LEAD_mFt] = val[idx_DI];
            }
            else if (_leadFail[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DII)])
            {
                val[idx_DI_II] = val[idx_DII];
                val[idx_LEAD_FM] = -val[idx_DII];
                val[idx_LEAD_tFM] = val[idx_DII];
                val[idx_LEAD_mFt] = val[idx_DII];
            }
            else if (ValueFilterLP.Length == LeadFacility.Instance.NumOfLeads - 4)
            {
                short val_dI = ApplyGainTransformInPixels(ValueFilterLP[idx_DI], Gain, PixelXmm);
                short val_dII = ApplyGainTransformInPixels(ValueFilterLP[idx_DII], Gain, PixelXmm);
                int val_lead_fm = -(val_dI + val_dII) / 2;
                int val_lead_tFM = (val_dI - val_dII / 2);
                int val_lead_mFt = (val_dII - val_dI / 2);

                val[idx_DI_II] = -(val_dII - val_dI);
                val[idx_LEAD_FM] = -val_lead_fm;
                val[idx_LEAD_tFM] = -val_lead_tFM;
                val[idx_LEAD_mFt] = -val_lead_mFt;

            }
            else
            {
                // Longer arrays carry III, AVR, AVL and AVF themselves, so those slots are scaled
                // from their own stored values.
                val[idx_DI_II] = -ApplyGainTransformInPixels(ValueFilterLP[idx_DI_II], Gain, PixelXmm);
                val[idx_LEAD_FM] = -ApplyGainTransformInPixels(ValueFilterLP[idx_LEAD_FM], Gain, PixelXmm);
                val[idx_LEAD_tFM] = -ApplyGainTransformInPixels(ValueFilterLP[idx_LEAD_tFM], Gain, PixelXmm);
                val[idx_LEAD_mFt] = -ApplyGainTransformInPixels(ValueFilterLP[idx_LEAD_mFt], Gain, PixelXmm);

            }

            // Runs after every branch, so it also flips whatever the branches above left at that
            // position.
            if (LeadFacility.Instance.IsCabrera) // Apply Cabrera's Sequence                
                val[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVR_NEG)] = -val[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVR_NEG)];

            return val;
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Returns one lead's display value and, through DistancePx, its horizontal offset. C =
        /// (1000 / Sampletime) / Rate and DistancePx = Index / C * PixelXmm. With Sampletime 2,
        /// Rate 25, Index 100 and PixelXmm 4, C = 20 and DistancePx = 5 * 4 = 20. A Rate of 0 makes
        /// C infinite and DistancePx 0.
        /// </summary>
        public static short ToDisplay(int Index, short[] SampleFilterAll, double Gain, double Rate, double PixelXmm, SCPDefs.LEAD lead, out double DistancePx)
        {
            double C = (1000d / SettingsCore.Sampletime) / Rate;
            double B = ((1f / C) * Index);

            DistancePx = B * PixelXmm;
            int val = 0;

            int idx_DI = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DI);
            int idx_DII = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DII);

            #region Position in Array            
            int idx_DI_II = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.III);
            int idx_LEAD_FM = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVR);
            int idx_LEAD_tFM = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVL);
            int idx_LEAD_mFt = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVF);

            #endregion

            // Derived leads are read from their own slots when the array length differs from
            // NumOfLeads - 4, and otherwise computed from the negated scaled DI and DII.
            // Subtracting negatives gives III = s(DI) - s(DII), AVL = -s(DI) + s(DII) / 2 and AVF
            // = -s(DII) + s(DI) / 2, where s is ApplyGainTransformInPixels.
            switch (lead)
            {
                case SCPDefs.LEAD.III:
                    if (SampleFilterAll.Length != LeadFacility.Instance.NumOfLeads - 4)
                        val = -ApplyGainTransformInPixels(SampleFilterAll[idx_DI_II], Gain, PixelXmm);
                    else
                        val = (-ApplyGainTransformInPixels(SampleFilterAll[idx_DII], Gain, PixelXmm) - -ApplyGainTransformInPixels(SampleFilterAll[idx_DI], Gain, PixelXmm));
                    break;
                case SCPDefs.LEAD.AVR:
                case SCPDefs.LEAD.AVR_NEG:
                    if (SampleFilterAll.Length != LeadFacility.Instance.NumOfLeads - 4)
                        val = -ApplyGainTransformInPixels(SampleFilterAll[idx_LEAD_FM], Gain, PixelXmm);
                    else
                        val = -((-ApplyGainTransformInPixels(SampleFilterAll[idx_DI], Gain, PixelXmm) + -ApplyGainTransformInPixels(SampleFilterAll[idx_DII], Gain, PixelXmm)) / 2);
                    if (LeadFacility.Instance.IsCabrera) // Apply Cabrera's Sequence 
                        val = -val;
                    break;
                case SCPDefs.LEAD.AVL:
                    if (SampleFilterAll.Length != LeadFacility.Instance.NumOfLeads - 4)
                        val = -ApplyGainTransformInPixels(SampleFilterAll[idx_LEAD_tFM], Gain, PixelXmm);
                    else
                        val = -ApplyGainTransformInPixels(SampleFilterAll[idx_DI], Gain, PixelXmm) - -ApplyGainTransformInPixels(SampleFilterAll[idx_DII], Gain, PixelXmm) / 2;
                    break;
                case SCPDefs.LEAD.AVF:
                    if (SampleFilterAll.Length != LeadFacility.Instance.NumOfLeads - 4)
                        val = -ApplyGainTransformInPixels(SampleFilterAll[idx_LEAD_mFt], Gain, PixelXmm);
                    else
                        val = -ApplyGainTransformInPixels(SampleFilterAll[idx_DII], Gain, PixelXmm) - -ApplyGainTransformInPixels(SampleFilterAll[idx_DI], Gain, PixelXmm) / 2;
                    break;
                default:
                    val = -ApplyGainTransformInPixels(SampleFilterAll[LeadFacility.Instance.FindPosition(lead)], Gain, PixelXmm);
                    break;
            }
                     
            return (short)val;
        }

        /// <summary>
        /// Array form of the static ToDisplay, computing DistancePx the same way; unlike the
        /// instance method it consults no fail bits. With exactly NumOfLeads - 4 channels, the
        /// derived leads come from the already negated DI and DII values in val. This gives the
        /// same numbers as the instance method: display DI = -40 and DII = -20 give III 20, AVR 30,
        /// AVL -30 and AVF 0.
        /// </summary>
        public static short[] ToDisplay(int Index, short[] SampleFilterLP, double Gain, double Rate, double PixelXmm, out double DistancePx)
        {
            int numOfLead = LeadFacility.Instance.NumOfLeads;
            double C = (1000d / SettingsCore.Sampletime) / Rate;
            double D = ((1f / C) * Index);
            DistancePx = D * PixelXmm;
            int[] val = new int[numOfLead];

            int idx_DI = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DI);
            int idx_DII = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DII);

            #region Position in Array
            int idx_DI_II = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.III);
            int idx_LEAD_FM = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVR);
            int idx_LEAD_tFM = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVL);
            int idx_LEAD_mFt = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVF);

            int idx_DIII = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.DIII);
            int idx_AVR = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVR);
            int idx_AVL = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVL);
            int idx_AVF = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVF);
            int idx_V1 = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V1);
            int idx_V2 = LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V2);
            #endregion

            // Every stored channel sits at its lead's position; the derived leads follow.
            for (int i = 0; i < SampleFilterLP.Length && i < numOfLead; i++)
                val[i] = -ApplyGainTransformInPixels(SampleFilterLP[i], Gain, PixelXmm);

            if (SampleFilterLP.Length != LeadFacility.Instance.NumOfLeads - 4)
            {
                val[idx_DI_II] = -ApplyGainTransformInPixels(SampleFilterLP[idx_DI_II], Gain, PixelXmm);
                val[idx_LEAD_FM] = -ApplyGainTransformInPixels(SampleFilterLP[idx_LEAD_FM], Gain, PixelXmm);
                val[idx_LEAD_tFM] = -ApplyGainTransformInPixels(SampleFilterLP[idx_LEAD_tFM], Gain, PixelXmm);
                val[idx_LEAD_mFt] = -ApplyGainTransformInPixels(SampleFilterLP[idx_LEAD_mFt], Gain, PixelXmm);
            }
            else
            {
                val[idx_DI_II] = (val[idx_DII] - val[idx_DI]);
                val[idx_LEAD_FM] = -((val[idx_DI] + val[idx_DII]) / 2);
                val[idx_LEAD_tFM] = (val[idx_DI] - val[idx_DII] / 2);
                val[idx_LEAD_mFt] = (val[idx_DII] - val[idx_DI] / 2);
            }
            if (numOfLead == 15)
            {
                val[LeadFacility.Instance.FindPosition(LeadFacility.Instance.ExtraLeads[0])] = -ApplyGainTransformInPixels(SampleFilterLP[LeadFacility.Instance.FindPosition(LeadFacility.Instance.ExtraLeads[0])], Gain, PixelXmm);
                val[LeadFacility.Instance.FindPosition(LeadFacility.Instance.ExtraLeads[1])] = -ApplyGainTransformInPixels(SampleFilterLP[LeadFacility.Instance.FindPosition(LeadFacility.Instance.ExtraLeads[1])], Gain, PixelXmm);
                val[LeadFacility.Instance.FindPosition(LeadFacility.Instance.ExtraLeads[2])] = -ApplyGainTransformInPixels(SampleFilterLP[LeadFacility.Instance.FindPosition(LeadFacility.Instance.ExtraLeads[2])], Gain, PixelXmm);
            }

            if (LeadFacility.Instance.IsCabrera) // Apply Cabrera's Sequence
                val[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVR_NEG)] = -val[LeadFacility.Instance.FindPosition(SCPDefs.LEAD.AVR_NEG)];

            // Values are computed in int and narrowed to short only here; narrowing wraps values
            // outside the short range.
            short[] ret = new short[numOfLead];
            for(int i = 0; i < numOfLead; i++)
                ret[i] = (short)val[i];

            return ret;
        }

        /// <summary>
        /// A plain cast: null comes back as null, and any other type throws InvalidCastException.
        /// </summary>
        public static Campione ObjectToCampione(object obj)
        {
            return (Campione)obj;
        }

        public static object CampioneToObject(Campione obj)
        {
            return obj;
        }

        public Campione Clone()
        {
            return new Campione(this);
        }

        /// <summary>
        /// One slot and one fail flag per recorded channel (NumOfLeads - 4), like the filtered
        /// samples it pads. The good parameter defaults to true, so unlike new Campione(), IsGood
        /// is true.
        /// </summary>
        public static Campione Empty()
        {
            int channels = LeadFacility.Instance.NumOfLeads - 4;
            // Gain, rate, pixel scale and index are zero, so every display value of this sample is
            // 0.
            return new Campione(new int[channels], new short[channels], new short[channels], 0d, 0d, 0d, 0d, false, new BitArray(channels), 0, 0d);
        }
        #endregion
    }
}
