/*
 * Lays out ECG leads as channels on a PDF page or a System.Drawing print surface, turns their
 * samples into pixel polylines and draws them, and also draws the millimetre grid behind them.
 * SetPixelDimension must run first, because every length used afterwards comes from the
 * SampleDimension it creates. InitializePrint then stores the drawing rectangle and lead data and
 * builds the channels array through SetPDFLeadsFormat; ResetPdf and Plot work on that array, and
 * DrawingPDF runs the three in that order. Plot converts each lead cell and rhythm strip into a
 * point series, may low-pass filter and decimate the series, and hands them to the channels,
 * adding vector loops for the averaged-beat layout. The setGridPrint overloads do not touch the
 * channels: the PDF one needs only the sample dimension and the Graphics one only the device DPI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Mivoza.Pdf;
using Mivoza.Pdf.Graphics;
using NLog;
using Cyrinor.PDF;
using Cyrinor.ECG;
using static Cyrinor.ECG.SCP2000;
using static Cyrinor.PDF.PDFCore;
using Cyrinor.ECG.SCPDefs;
using System.Linq;

namespace  Cyrinor.PDF
{
    class LeadDrawing
    {
        /// <summary>
        /// Width of one page of grid in millimetres. CalculateNumberOfPages divides the trace
        /// length in mm by it, so 10 s at 25 mm/s (250 mm) fills exactly one page.
        /// </summary>
        public const int MM_IN_GRID_PAGE = 250;
        private int pointXStartPdf = 0;

        private int pointXEndPdf = 0;

        /// <summary>
        /// Drawing rectangle stored by InitializePrint. SetPDFLeadsFormat places the columns and
        /// rows inside it, and DrawVectorialECG uses its width and height for the loop panels.
        /// </summary>
        private System.Drawing.RectangleF sizePdf;
        /// <summary>
        /// Lead data stored by InitializePrint. GetMultiplier reads its ScpLayout, but only when
        /// the lead is aVR.
        /// </summary>
        private PDFCore.Pdf_LeadsData PDFLeadsData;

        /// <summary>
        /// Pixel and timing scale created by SetPixelDimension. Every pixel length, page count and
        /// x position in this class is derived from it.
        /// </summary>
        private SampleDimension _sampledim;

        private PointF pNextPdf = new PointF(0, 0);
        private PDFPaperDimension PaperDimension;

        /// <summary>
        /// Built by SetPDFLeadsFormat. It holds one channel per lead cell followed by one per
        /// rhythm strip, or one per page row when the layout is compacted. Plot and
        /// DrawVectorialECG index it directly.
        /// </summary>
        public Channel[] channels;

        private bool _compacted;

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public LeadDrawing(bool compacted = false)
        {
            _compacted = compacted;
        }

        public SampleDimension SampleDimension
        {
            get { return _sampledim; }
            set { _sampledim = value; }
        }

        public int TransformToRhythmIndex(LEAD lead, Pdf_LeadsData LeadsData) 
        {
            return 0;
        }

        public int PointXStartPdf
        {
            get { return pointXStartPdf; }
            set { pointXStartPdf = value; }
        }

        public int PointXEndPdf
        {
            get { return pointXEndPdf; }
            set { pointXEndPdf = value; }
        }

        public float PageLenghtInPx(AutoPrintLayout Layout)
        {
            // The page is MM_IN_GRID_PAGE mm long, converted to pixels. With Pixelmm 4 that is
            // 1000 px.
            float lenght = (float)(MM_IN_GRID_PAGE * _sampledim.Pixelmm);
            if (Layout.Compacted)
            {
                // A compacted layout treats twelve page widths as one strip, so the same example
                // gives 12000 px.
                lenght *= 12;
            }
            return lenght;
        }

        float ChannelLenghtInPx(AutoPrintLayout Layout)
        {
            float lenght = 0;
            // At 50 mm/s the 6x2 layout gives each channel the whole 250 mm page width. Every
            // other case splits the page evenly over the columns: 4 groups give 62.5 mm, which is
            // 250 px at Pixelmm 4.
            if (Layout.Name == LeadView._6x2 && this.SampleDimension.Rate == 50)
            {
                lenght = (float)(MM_IN_GRID_PAGE * _sampledim.Pixelmm);
            }
            else
            {
                lenght = (float)((250.0F / Layout.Groups) * _sampledim.Pixelmm);
            }
            return lenght;
        }

        public void SetPixelDimension(Graphics graphics, Settings UserSettings, double sampletime)
        {
            // Uses the horizontal and vertical DPI of the target surface, so the scale follows
            // that surface's resolution. Both values are logged.
            _sampledim = new SampleDimension(graphics.DpiX, graphics.DpiY, UserSettings, sampletime);
            _logger.Info("Graphics.DpiX =" + graphics.DpiX);
            _logger.Info("Graphics.DpiY =" + graphics.DpiY);
        }

        public void SetPixelDimension(PDFPaperDimension paperDimension, PDFCore.Settings UserSettings, double sampletime)
        {
            // Keeps the paper dimension and derives the scale from it instead of from a device
            // DPI.
            PaperDimension = paperDimension;
            _sampledim = new SampleDimension(PaperDimension, UserSettings, sampletime);
        }

        public AutoPrintLayout InitializePrint(RectangleF size
                                              , Pdf_LeadsData LeadsData
                                              , bool AVGattachment
                                              , int pagestart
                                              , PrintSpeed? speed)
        {
            // sizePdf and PDFLeadsData must be stored before SetPDFLeadsFormat runs, because it
            // reads sizePdf to place every channel.
            sizePdf = size;
            PDFLeadsData = LeadsData;
            AutoPrintLayout PrintLayout = LeadsData.ScpLayout;
            // The averaged-beat attachment is drawn with its own layout instead of the SCP one.
            // The chosen layout is returned so the caller plots with the same layout the channels
            // were built for.
            if (AVGattachment)
            {
                PrintLayout = LeadsData.AvgAttachmentLayout;
            }
            // speed is only read when the layout is compacted, where its Value sets how many rows
            // the page gets.
            SetPDFLeadsFormat(PrintLayout, LeadsData, pagestart, speed);
            return PrintLayout;
        }

        public void ResetPdf(AutoPrintLayout Layout)
        {
            // The Layout argument is not read. Every channel built by the last InitializePrint is
            // reset, so InitializePrint must have run first.
            for (int i = 0; i < channels.Length; i++)
                channels[i].ResetPdf();
        }

        private int LookingforLead(LEAD lead, LeadSet rhytm)
        {
            // Linear search for the position of lead in rhythm.Samples. An empty set gives 0. A
            // lead that is absent gives the array length, which is one past the last index.
            int rhytm_lead = 0;
            if (rhytm.LeadsCount == 0)
                return 0;
            for (int length = rhytm.Samples.GetLength(0); rhytm_lead < length && lead != rhytm.Samples[rhytm_lead].LeadID; ++rhytm_lead)
            {
            }
            return rhytm_lead;
        }

        private int GetMultiplier(LEAD lead)
        {
            // With a Cabrera layout aVR is drawn inverted. Only rhythm strips use this; lead cells
            // take their sign from Layout.getFixedLeadMultiplier.
            if (lead == LEAD.aVR && PDFLeadsData.ScpLayout.Cabrera)
                return -1;
            return 1;
        }

        private void Plot(object document
                        , AutoPrintLayout Layout
                        , Pdf_LeadsData LeadsData
                        , object font
                        , object smallFont
                        , Settings settings
                        , RectangleF canvasSize
                        , object pdfPrint)
        {
            // document is either a PdfFixedDocument or a Graphics, and pdfPrint is null on the PDF
            // path. Several branches below cast pdfPrint to PDFPrint and rely on that pairing.
            LPPrint? LpFilter = settings.LPFilterFreq;
            bool useDecimation = settings.Decimation.Value;
            bool SmoothingFilter = settings.SmoothingFilter.Value;
            LeadSet Rhythm = LeadsData.Rhythm;
            LeadSet VectorRhythm = LeadsData.VectorRhythm;

            int GroupN = Layout.Groups;
            int sconta = 0;
            // The averaged layout draws one averaged beat per cell from the Avg and VectorAVG sets
            // instead of the rhythm data.
            if (Layout.Name == LeadView._12COMPLEX)
            {
                Rhythm = LeadsData.Avg;
                VectorRhythm = LeadsData.VectorAVG;
                GroupN = 1;
                // When the first averaged lead has no samples nothing is drawn at all, not even
                // the lead channels.
                if (Rhythm.Samples[0].LeadData == null)
                {
                    _logger.Warn("scp not contains VectorAVG data");
                    return;
                }
                // For the averaged layout GroupN is forced to 1, so the averaged beat goes into each
                // channel as far as it fits in the channel's cell; a longer beat (1.2 s in a 1.11 s
                // cell at 25 mm/s) is cut at the cell's end instead of running on to a next page.
                sconta = Math.Min(Rhythm.Samples[0].LeadData.Length, (int)((channels[0].PointXEndPdf - channels[0].PointXStartPdf) / _sampledim.Pixelmm * _sampledim.Samplemm));
            }
            else
            {
                // Otherwise the sample count is the length of the rhythm lead matching the
                // layout's first lead. First throws if no such lead exists.
                sconta = LeadsData.Rhythm.Samples.First(l => l.LeadID == LeadsData.ScpLayout.Leads.First()).LeadData.Length;
            }
            //starting point for each channel
            int start = 0;
            int leadcount = Rhythm.LeadsCount;

            //X-axis distance for each sample (in mm)
            double[] _x = new double[sconta];

            //Point for measurements
            PointF[] points = new PointF[0];

            //y-axis values for each sample
            PointF[][] yvalues = new PointF[Layout.Rhythm + Layout.LeadCount][];

            //calculate distances
            for (int i = 0; i < sconta; i++)
            {
                // Pixel x of every sample index, shared by all series. Each series starts at
                // _x[0], so its x values are relative to the start of its own trace.
                _x[i] = _sampledim.GetDistanceInPixel(i);
            }


            // In compacted mode each valid measurement gets a point, one per 10 s of trace. With
            // SampleTime 2 ms a step is 10000 / 2 = 5000 samples, so measure 0 sits at sample 5000
            // and measure 1 at sample 10000. Measures are placed by their order, not by a time of
            // their own.
            if (Layout.Compacted && LeadsData.MeasurePoints10s != null)
            {
                MeasurePoint[] measures = LeadsData.MeasurePoints10s.Where(m => m.Valid).ToArray();
                points = new PointF[measures.Count()];
                for (int i = 0; i < points.Length; i++)
                {
                    float pxs = (float)_sampledim.GetDistanceInPixel(((i + 1) * (int)(10000 / _sampledim.SampleTime)));
                    points[i] = new PointF(pxs, (float)measures[i].Value);
                }

            }

            // Converts one ADC count from nanovolts to millivolts: 5000 nV per count gives 0.005
            // mV.
            float lsb = (float)Rhythm.SamplesLSB_nV / 1000000F;

            // A missing filter setting is treated as filter off.
            if (!(LpFilter != null && LpFilter.HasValue))
            {
                LpFilter = LPPrint.LPOff;
            }

            // Filtered values overwrite Rhythm.Samples in place, so the caller's LeadsData holds
            // the filtered trace afterwards. The rate passed is 1000000 / SamplesDuration_us, so
            // 2000 µs gives 500 Hz. Only Rhythm is filtered (Avg in the averaged layout), never
            // the vector sets.
            if (LeadsData.IsAlreadyFiltered == false && LpFilter != LPPrint.LPOff)
            {
                for (int leadindex = 0; leadindex < Rhythm.LeadsCount; leadindex++)
                {
                    short[] filt = LPFilter.FilterLead((LPFilter.LPFreq)(int)LpFilter.Value, SmoothingFilter
                        , 1000000 / Rhythm.SamplesDuration_us, Rhythm.Samples[leadindex].LeadData);
                    for (int cnt = 0; cnt < Rhythm.Samples[leadindex].LeadData.Length; cnt++)
                    {
                        Rhythm.Samples[leadindex].LeadData[cnt] = filt[cnt];
                    }
                }
            }

            //fai il plot di tutti i channels
            for (int channel = 0; channel < Layout.LeadCount; channel++)
            {
                // Each channel is split below into a column cl = channel / Channels and a row ch =
                // channel % Channels. With 6 channels per column, channel 8 is row 2 of column 1.
                int yptr = 0;
                int _xptr = 0;

                //seleziona quale colonna del layout processare
                int cl = channel / Layout.Channels;

                //seleziona quale canale del layout
                int ch = channel % Layout.Channels;

                int RhythmLeadIndex = 0;

                // Starting position for every lead
                start = Layout.getFixedLeadStartSample(ch, cl, (int)_sampledim.SampleTime);

                // The layout fixes a lead per cell. Vector leads are looked up in VectorRhythm.
                // Code 0 means no fixed lead, so the channel's own name is parsed as a LEAD. Any
                // other code is looked up in Rhythm.
                LEAD leadcode = Layout.getFixedLead(ch, cl);

                //aggiornato con struttura dati file VECTORE sezione
                if (leadcode == LEAD.VECTOR_X || leadcode == LEAD.VECTOR_Y || leadcode == LEAD.VECTOR_Z)
                {
                    RhythmLeadIndex = LookingforLead(leadcode, VectorRhythm);
                }
                else if ((int)leadcode == 0)
                {
                    // A cell with neither a lead nor a name gets no series. Its slot in yvalues
                    // stays null and no line is drawn for it.
                    if (string.IsNullOrEmpty(channels[channel].Name))
                        continue;
                    // Enum.Parse throws if the name is not a LEAD member.
                    RhythmLeadIndex = LookingforLead((LEAD)Enum.Parse(typeof(LEAD), channels[channel].Name), Rhythm);
                }
                else
                {
                    //fai la ricerca del lead nell'array a seconda del tipo di layout
                    RhythmLeadIndex = LookingforLead(leadcode, Rhythm);
                }


                int lead_multiplier = Layout.getFixedLeadMultiplier(ch, cl);

                //indice dei fogli di stampa (per piu fogli)
                int pagenumber = 0;
                // Pages the whole trace needs at the current speed. The sample loop below starts a
                // new page every (sconta / GroupN) / numberofpages samples.
                int numberofpages = CalculateNumberOfPages(sconta, Layout);

                int pagecounter = 0;

                // Each column shows an equal share of the trace: 5000 samples over 4 groups give
                // 1250 per cell.
                PointF[] yseries = new PointF[sconta / GroupN];

                for (int sample = 0; sample < (sconta / GroupN); sample++)
                {
                    float y;
                    if (leadcode == LEAD.VECTOR_X || leadcode == LEAD.VECTOR_Y || leadcode == LEAD.VECTOR_Z)
                    {
                        // The sign is flipped because page y grows downward. The source index is
                        // offset by the cell's start sample and, after a page break, by
                        // pagecounter.
                        y = -VectorRhythm.Samples[RhythmLeadIndex].LeadData[sample + start + pagecounter] * (lsb) * lead_multiplier;
                    }
                    else
                    {
                        y = (-Rhythm.Samples[RhythmLeadIndex].LeadData[sample + start + pagecounter]) * (lsb) * lead_multiplier;
                    }

                    // y in millivolts becomes pixels through GainxPixels; x comes from the shared
                    // table.
                    yseries[yptr++] = new PointF((float)_x[_xptr++], (float)(y * _sampledim.GainxPixels));

                    // Page-boundary check for multi-column layouts. The averaged layout (GroupN 1)
                    // never breaks.
                    if (sample != 0 && GroupN != 1 && sample % ((sconta / GroupN) / numberofpages) == 0)
                    {
                        // A non-compacted layout with rest output enabled keeps reading
                        // consecutive samples across the boundary.
                        if (!Layout.Compacted && settings.IsRestOutput != false)
                            continue; //DISCONTINUOUS plot

                        //CONTINUOS plot
                        pagenumber++;
                        // Before the last page, pagecounter moves the source index forward. On the
                        // last page the remaining slots are padded with the last y at the
                        // remaining x positions, so the polyline still spans the cell, and the
                        // loop ends.
                        if (pagenumber < numberofpages)
                        {
                            // Moves the source index to SamplesCount * pagenumber. With
                            // SamplesCount 5000 and a break at sample 625 on page 1, pagecounter
                            // is 4375, so the next sample read is 5001 + start.
                            pagecounter = Rhythm.SamplesCount * pagenumber - sample;
                        }
                        else
                        {
                            //segnalazione che siamo all'ultima pagina di stampa (aggiungi le coordinate X per la grafica)
                            for (int i = yptr; i < yseries.Length; i++)
                                yseries[i] = new PointF((float)_x[_xptr++], (float)(y * _sampledim.GainxPixels));
                            break;
                        }
                    }
                }
                yvalues[channel] = yseries;
                yseries = null;
            }

            //GESTIONE RITMI
            for (int i = 0; i < Layout.Rhythm; i++)
            {
                // Rhythm strips follow the lead cells in yvalues and channels. Each takes all
                // sconta samples from sample 0, with no cell offset and no page break.
                int yptr = 0;
                int _xptr = 0;

                int RhythmLeadIndex = LookingforLead(LeadsData.RhythmLead[i], Rhythm);

                int lead_multiplier = GetMultiplier(LeadsData.RhythmLead[i]);

                PointF[] yseries = new PointF[sconta];

                for (int sample = 0; sample < sconta; sample++)
                {
                    float y = (-Rhythm.Samples[RhythmLeadIndex].LeadData[sample]) * (lsb) * lead_multiplier;
                    yseries[yptr++] = new PointF((float)_x[_xptr++], (float)(y * _sampledim.GainxPixels));
                }
                yvalues[i + Layout.LeadCount] = yseries;
                // Rhythm channels always draw a calibration mark.
                channels[i + Layout.LeadCount].CalibrationMark = true;
            }

            int nelementi = 0;
            //Delete channels rhythm null
            for (int chCounter = yvalues.Length - 1; chCounter >= 0; chCounter--)
            {
                if (yvalues[chCounter] != null)
                    break;
                nelementi++;
            }
            // Resize keeps the leading entries and drops the tail, so only the trailing null
            // slots are counted; null slots in the middle stay and are skipped below.
            Array.Resize(ref yvalues, yvalues.Length - nelementi);

            //Decimation plot
            PointF[][] _yvalues = new PointF[yvalues.Length][];
            // Samples per decimation step, taken from the scale object.
            int timestep = _sampledim.Decimation.Value;
            for (int ch = 0; ch < yvalues.Length; ch++)
            {
                // Decimation is dropped when it is disabled or when the step is 4 or less. The
                // first such channel clears useDecimation, after which every later channel also
                // just copies its reference.
                if (useDecimation == false || timestep <= 4)
                {
                    _yvalues[ch] = yvalues[ch];
                    useDecimation = false;
                }
            }
            if (useDecimation)
            {
                // Each pass calls Decimation.MaxMin for every non-null series with offset i and
                // step timestep and stores the result in _yvalues; null series stay null.
                for (int i = timestep; i < (sconta / GroupN); i += timestep)
                {
                    for (int ch = 0; ch < yvalues.Length; ch++)
                    {
                        _yvalues[ch] = yvalues[ch] == null ? null : Decimation.MaxMin(yvalues[ch], i, timestep).ToArray();
                    }
                }
            }

            // Compacted layout: one lead is cut into page-row windows, and each row channel draws
            // its own window.
            if (Layout.Compacted)
            {
                int pCount = 0;
                // A PDF document supplies its own page count. On the Graphics path the count comes
                // from PDFPrint, so pdfPrint must be set there.
                if (document is PdfFixedDocument) //Not's Avg Atta
                    pCount = ((PdfFixedDocument)document).Pages.Count;
                else
                    pCount = ((PDFPrint)pdfPrint).DocumentPages;

                for (int pages = 0; pages < pCount; pages++)
                {
                    for (int ch = 0; ch < channels.Length; ch++)
                    {
                        // Window number of this row across all pages; its x range is the channel
                        // width times the window number. With width 1000 px and Rows 6, row 2 on
                        // page 1 is window 8, covering (8000, 9000].
                        int page = ch + (pages * Layout.Rows);
                        float limitFrom = (channels[ch].PointXEndPdf * page) - (channels[ch].PointXStartPdf * page);
                        float limitTo = (channels[ch].PointXEndPdf * (page + 1)) - (channels[ch].PointXStartPdf * (page + 1));

                        IEnumerable<PointF> pMeasures = points.Where(p => p.X > limitFrom && p.X <= limitTo);

                        // The row's measurement is the truncated mean of the measurement points
                        // inside its window, or 0 if none fall there.
                        int measure = 0;
                        if (pMeasures != null && pMeasures.Count() != 0)
                            measure = (int)pMeasures.Average(a => a.Y);

                        // Sample indices at the window edges. An end index of 0 is replaced by the
                        // sample count, so the last window runs to the end of the trace.
                        int idxStart = Array.IndexOf(_x, _x.FirstOrDefault(a => a >= limitFrom));
                        int idxStop = Array.IndexOf(_x, _x.FirstOrDefault(a => a >= limitTo)); ;
                        if (idxStop == 0)
                            idxStop = _x.Count();

                        // Elapsed times of the window edges as DateTime from tick 0: with
                        // SampleTime 2 ms, index 4000 gives 8 s.
                        DateTime? dtStart = new DateTime(0).AddMilliseconds(SampleDimension.SampleTime * idxStart);
                        DateTime? dtStop = new DateTime(0).AddMilliseconds(SampleDimension.SampleTime * idxStop);

                        // Every row takes its points from the first series only. A window with no
                        // points ends this page's rows, and the next page is still tried.
                        var listPDF = _yvalues[0].ToList().FindAll(p => p.X > limitFrom && p.X <= limitTo);
                        if (listPDF.Count == 0)
                            break;

                        // The same channel object is reused for every page, so it is reset before
                        // each window is drawn.
                        channels[ch].ResetPdf();
                        channels[ch].Page = pages;
                        channels[ch].StartDrawLines(document, listPDF.ToArray()
                                                    , measure
                                                    , dtStart
                                                    , dtStop
                                                    , (float)SampleDimension.Pixelmm
                                                    , _sampledim.GainxPixels
                                                    , font
                                                    , smallFont);
                    }
                }
                // Compacted output ends here, without the per-channel loop or the vector plot.
                return;
            }

            for (int idx = 0; idx < _yvalues.Length; idx++)
            {
                // Page assignment happens only on the Graphics path. PDF channels keep the Page
                // set in SetPDFLeadsFormat.
                if (document.GetType() != typeof(PdfFixedDocument)) //Not's Avg Atta
                {

                    // 6x2 at 50 mm/s spreads over two print pages. Page 0 draws series 0–5; later
                    // pages jump idx to 6 and draw the rest on their page 0.
                    if (Layout.Name == LeadView._6x2 && (SampleDimension.Rate == 50))
                    {
                        if (((PDFPrint)pdfPrint).CurrentPageNumber == 0 && idx > 5)
                            break;
                        else if (((PDFPrint)pdfPrint).CurrentPageNumber > 0)
                        {
                            if (idx == 0)
                                idx = 6; //Uscita da indice 5 e restituzione 0
                            channels[idx].Page = 0;
                        }
                    }
                    else if (Layout.Name == LeadView._12COMPLEX)
                    {
                        // Averaged cells drop the lead mark and always draw on page 0.
                        channels[idx].LeadMark = false;
                        channels[idx].Page = 0;
                    }
                    else
                    {
                        // Other layouts count the non-REST jobs in the print queue and subtract
                        // that count plus one from the current page. Page 3 with two such jobs
                        // gives 0, and negative results are clamped to 0.
                        int countRythm = ((PDFPrint)pdfPrint).PrintQueue.Where(a => a != PDFPrint.PRINT_JOB_TYPE.REST).Count();
                        channels[idx].Page = ((PDFPrint)pdfPrint).CurrentPageNumber - (countRythm + 1);
                        if (channels[idx].Page < 0)
                            channels[idx].Page = 0;
                    }

                }
                // Null series (empty cells) keep their channel setup but draw nothing.
                if (_yvalues[idx] == null)
                    continue;
                // Non-compacted channels get no measurement and no time labels.
                channels[idx].StartDrawLines(document, _yvalues[idx]
                                                    , 0
                                                    , null
                                                    , null
                                                    , (float)SampleDimension.Pixelmm
                                                    , _sampledim.GainxPixels
                                                    , font
                                                    , smallFont);
            }

            //VECTOR plot
            if (Layout.Name == LeadView._12COMPLEX)
            {
                // The vector loops are drawn after the traces and reuse the first channels with
                // new areas.
                DrawVectorialECG(document, Layout, LeadsData, font, smallFont, canvasSize);
            }
        }

        public void Plot(Mivoza.Pdf.PdfFixedDocument document
                        , AutoPrintLayout Layout
                        , Pdf_LeadsData LeadsData
                        , PdfFont font
                        , PdfFont smallFont
                        , bool SupportColor
                        , Settings settings
                        , RectangleF canvasSize)
        {
            // SupportColor is not read and pdfPrint is passed as null, so only the
            // PdfFixedDocument branches of the core Plot apply.
            Plot(document, Layout, LeadsData, (object)font, (object)smallFont, settings, canvasSize, null);
        }

        public void Plot(System.Drawing.Graphics graphics
                        , PDFPrint print
                        , AutoPrintLayout Layout
                        , Pdf_LeadsData LeadsData
                        , System.Drawing.Font font
                        , System.Drawing.Font smallFont
                        , Settings settings
                        , RectangleF canvasSize)
        {
            // The canvasSize argument is replaced by print.SizeGridPlot. print also supplies the
            // page number and queue that the core Plot reads.
            Plot(graphics, Layout, LeadsData, (object)font, (object)smallFont, settings, print.SizeGridPlot, print);
        }

        /// <summary>
        /// Metodo che evoca il disegno del tracciato vettoriale all'interno di una SCP a 12provvisorio
        /// </summary>
        public void DrawVectorialECG(object document, AutoPrintLayout Layout, Pdf_LeadsData LeadsData, object font, object smallFont, RectangleF canvasSize)
        {
            _logger.Trace("BEGIN");

            int rows = Layout.Rows;
            // The loops are placed to the right of channel 14's end, so channels must hold at
            // least 15 entries.
            float x_start = channels[14].PointXEndPdf;

            // Leaves a 5 mm gap between the traces and the loops.
            float space = (float)_sampledim.Pixelmm * 5;

            List<PointF>[] vExternalLeadSeries = new List<PointF>[rows];

            LeadSet avectorial = LeadsData.VectorAVG;

            // Nanovolts per count converted to millivolts, as in Plot.
            float lsb = avectorial.SamplesLSB_nV / 1000000F;

            float Ylsb = 0;
            float Xlsb = 0;

            // Magnification constant
            float magnitude = (float)_sampledim.Pixelmm * 20;

            // magnitude draws 1 mV as 20 mm, so 0.5 mV becomes 10 mm, which is 40 px at Pixelmm 4.
            for (int idx = 0; idx < rows; idx++)
            {
                vExternalLeadSeries[idx] = new List<PointF>();

                // Pairs sample set idx with set idx + 1, except row 2, which pairs with set 0.
                // Three rows give the pairs (0,1), (1,2) and (2,0).
                int i = idx + 1;
                if (idx == 2)
                {
                    i = 0;
                }


                // The loop length comes from set idx, and set i is read at the same indices.
                for (int j = 0; j < avectorial.Samples[idx].LeadData.Length; j++)
                {
                    Xlsb = avectorial.Samples[idx].LeadData[j] * lsb; // no gain
                    // Only y is negated, so positive values of the second set point upward; no
                    // gain is applied, only magnitude.
                    Ylsb = -avectorial.Samples[i].LeadData[j] * lsb;  // no gain
                    vExternalLeadSeries[idx].Add(new PointF(Xlsb * magnitude, Ylsb * magnitude));
                }

                // initialize the print area defition for each lead 
                channels[idx].InitializePdf(new System.Drawing.SizeF(sizePdf.Width - x_start, sizePdf.Height / rows)
                                            , x_start + space
                                            , sizePdf.Width
                                            , (sizePdf.Height / rows) * idx);

                // Channel idx is reused for the loop. Its area becomes a panel to the right of
                // x_start plus the gap, sizePdf.Height / rows high, and its name becomes the two
                // lead IDs joined by '|'.
                channels[idx].Name = avectorial.Samples[idx].LeadID.ToString() + "|" + avectorial.Samples[i].LeadID.ToString();
                channels[idx].LeadMark = false;

                // actual drawing operation                 
                channels[idx].StartDrawVector(document, vExternalLeadSeries[idx].ToArray()
                                                      , canvasSize
                                                      , channels[idx].Name
                                                      , (float)SampleDimension.Pixelmm
                                                      , magnitude
                                                      , font
                                                      , smallFont);
            }
        }

        public int CalculateNumberOfPages(int sampleCount, AutoPrintLayout layout)
        {
            // Trace length in whole ms, then in mm at Rate. 5000 samples at 2 ms give 10000 ms:
            // 250 mm and 1 page at 25 mm/s, or 500 mm and 2 pages at 50 mm/s.
            int msec = (int)(sampleCount * _sampledim.SampleTime);
            double width = _sampledim.Rate * ((msec / 1000.0));
            int useNumberOfPages = (int)Math.Ceiling((float)width / MM_IN_GRID_PAGE);
            // An empty trace still gets one page.
            if (useNumberOfPages == 0)
            {
                useNumberOfPages = 1;
            }
            // Compacted layouts fit twelve page widths per page. 1500 mm (60 s at 25 mm/s) is 6
            // pages normally and ceil(6 / 12) = 1 compacted.
            if (layout.Compacted && useNumberOfPages > 1)
            {
                useNumberOfPages = (int)Math.Ceiling((float)width / MM_IN_GRID_PAGE / 12);
            }
            return useNumberOfPages;
        }

        private void SetPDFLeadsFormat(AutoPrintLayout Layout,
                                                Pdf_LeadsData Leadsdata,
                                                int pagestart,
                                                PrintSpeed? speed)
        {
            // Computes each column's start and end x (x_pdf, y_pdf), a page per column, a row size
            // and a baseline y per channel, then creates the channels. All lengths come from
            // _sampledim and sizePdf, so both must already be set.
            float gndoffset = 0;
            float[] x_pdf;
            float[] y_pdf;
            int[] pages;
            SizeF[] sizes;

            int page_rows = Layout.Rows;
            // Compacted rows get one row per 10 s of trace at 25 mm/s, scaled by speed. With rate
            // = (int)speed / 25, an enum value of 50 gives 5000 ms per row, so 30 s of trace needs
            // 6 rows; the count is capped at Layout.Rows.
            if (Layout.Compacted)
            {
                int count = Leadsdata.Rhythm.Samples.First(l => l.LeadID == Leadsdata.ScpLayout.Leads.First())
                                                    .LeadData.Length;
                float rate = (int)speed.Value / (float)(25);
                double numPag = count * (Leadsdata.Rhythm.SamplesDuration_us / 1000.0) / (10000 / rate);
                page_rows = (int)Math.Ceiling(numPag);
                if (page_rows > Layout.Rows)
                    page_rows = Layout.Rows;
                sizes = new SizeF[page_rows];
                pages = new int[Layout.Rows];
            }
            else
            {
                pages = new int[Layout.Groups + Layout.Rhythm];
                sizes = new SizeF[Layout.Groups + Layout.Rhythm];
            }
            // y_pdf holds each column's end x, not a y value. Both arrays have one slot per column
            // plus one per rhythm strip.
            x_pdf = new float[Layout.Groups + Layout.Rhythm];
            y_pdf = new float[Layout.Groups + Layout.Rhythm];

            int nSample = 0;
            AutoPrintLayout Layout12 = Layout;
            // The averaged layout sizes its columns from the standard 12-lead averaged layout and
            // passes 0 samples to CalculateNumberOfPages, which then returns 1.
            if (Layout.Name == LeadView._12COMPLEX)
                Layout12 = SupportedLayouts.Standard12AdultLayout.First(a => a.Name == LeadView._12COMPLEX);
            else
                nSample = Leadsdata.Rhythm.Samples[0].LeadData.Length;

            int numberofpages = CalculateNumberOfPages(nSample, Layout);

            float channelLenghtInPx = ChannelLenghtInPx(Layout12);
            float lenghtInPixel = PageLenghtInPx(Layout12);

            // A channel is never longer than the page.
            if (channelLenghtInPx > lenghtInPixel)
                channelLenghtInPx = lenghtInPixel;

            x_pdf[0] = sizePdf.X;
            y_pdf[0] = sizePdf.X + channelLenghtInPx;
            pages[0] = 0;

            // Columns are laid end to end. Once the previous column ends at or past the page
            // length, the next one restarts at sizePdf.X on page 1. With a 1000 px page and 250 px
            // channels, columns 0–3 start at 0, 250, 500 and 750, and column 4 wraps. The page is
            // set to 1, not incremented.
            for (int i = 1; i < x_pdf.Length; i++)
            {
                pages[i] = 0;
                if (y_pdf[i - 1] >= lenghtInPixel)
                {
                    x_pdf[i] = (sizePdf.X);
                    pages[i] = 1;
                }
                else
                {
                    x_pdf[i] = y_pdf[i - 1];
                    pages[i] = pages[i - 1];
                }
                y_pdf[i] = x_pdf[i] + channelLenghtInPx;
            }

            // rhythm strip has a dedicated inch wide page
            for (int i = Layout.Groups; i < Layout.Groups + Layout.Rhythm; i++)
            {
                // Rhythm slots are overwritten to span the whole page length from the left edge.
                x_pdf[i] = sizePdf.X;
                y_pdf[i] = sizePdf.X + lenghtInPixel;
            }

            for (int i = 0; i < sizes.Length; i++)
                sizes[i] = new SizeF(0, 0);

            // Every row gets an equal share of the height, so 600 px over 6 rows gives 100 px
            // rows. Lead cells are one channel long.
            for (int i = 0; i < sizes.Length; i++)
            {
                sizes[i].Height = (sizePdf.Height) / page_rows;
                sizes[i].Width = channelLenghtInPx;
            }

            // Rhythm sizes take the full page length. In compacted mode sizes has only page_rows
            // entries, so this loop runs only when that number exceeds Groups.
            for (int i = Layout.Groups; i < sizes.Length; i++)
            {
                sizes[i].Height = sizePdf.Height / page_rows;
                sizes[i].Width = lenghtInPixel;
            }
            // Baselines sit in the middle of each row: Y + 50, Y + 150 and so on for 100 px rows.
            gndoffset = sizes[0].Height / 2;
            float[] channels_y;
            if (Layout.Compacted)
            {
                channels_y = new float[page_rows];
            }
            else
            {
                channels_y = new float[Layout.LeadCount + Layout.Rhythm];
            }
            channels_y[0] = (gndoffset) + (sizePdf.Y);
            for (int i = 1; i < channels_y.Length; i++)
                channels_y[i] = (sizes[0].Height) + channels_y[i - 1];

            // Later columns reuse the first column's baselines, so row j sits at the same height
            // in every column.
            for (int i = 1; i < Layout.Groups; i++)
            {
                for (int j = 0; j < Layout.Channels; j++)
                    channels_y[i * Layout.Channels + j] = channels_y[j];
            }

            // Rhythm baselines continue below the last lead row: the k-th strip sits k row heights
            // under it.
            for (int i = Layout.LeadCount; i < Layout.LeadCount + Layout.Rhythm; i++)
                channels_y[i] = channels_y[(Layout.Channels * Layout.Groups) - 1] + ((i + 1 - Layout.LeadCount) * sizes[0].Height);


            //Channels for single print page
            if (Layout.Compacted)
            {
                channels = new Channel[page_rows];
            }
            else
            {
                channels = new Channel[Layout.LeadCount + Layout.Rhythm];
            }
            for (int i = 0; i < channels.Length - Layout.Rhythm; i++)
            {
                channels[i] = new Channel();
                // Page is the column's page plus pagestart, so an averaged attachment continues
                // from the document's last page.
                channels[i].Page = pages[i / Layout.Channels] + pagestart;

                if (Layout.Compacted)
                {
                    // Compacted rows all carry the layout's first lead label and the first
                    // column's span, each with a calibration mark.
                    channels[i].Name = Layout.getFixedLeadLabel(0, 0);
                    channels[i].InitializePdf(sizes[i / Layout.Channels], x_pdf[0], y_pdf[0], channels_y[i]);
                    channels[i].CalibrationMark = true;
                }
                else
                {
                    channels[i].Name = Layout.getFixedLeadLabel(i % Layout.Channels, i / Layout.Channels);
                    channels[i].InitializePdf(
                        sizes[i / Layout.Channels],
                        x_pdf[i / Layout.Channels],
                        y_pdf[i / Layout.Channels], channels_y[i]);
                    // Calibration marks go only on cells whose column starts at the left edge, and
                    // never in the averaged layout.
                    if ((x_pdf[i / Layout.Channels] == sizePdf.X) && Layout.Name != LeadView._12COMPLEX)
                    {
                        channels[i].CalibrationMark = true;
                    }
                }

            }

            // plot rhytm
            for (int i = Layout.LeadCount; i < Layout.LeadCount + Layout.Rhythm; i++)
            {
                channels[i] = new Channel();
                channels[i].Page = pagestart;
                channels[i].Name = Layout.getRhythmLabel(Leadsdata.RhythmLead[i - Layout.LeadCount]);

                // Rhythm channel i uses column i / Channels plus its strip offset. With 12 leads,
                // 3 channels and 4 groups, the first strip lands at index 4, the slot set up for
                // rhythm strips above.
                int column = i / Layout.Channels;
                channels[i].InitializePdf(
                                        sizes[(i / Layout.Channels) + (i - Layout.LeadCount)],
                                        x_pdf[column + (i - Layout.LeadCount)],
                                        y_pdf[column + (i - Layout.LeadCount)],
                                        channels_y[i]);
            }

        }


        /// <param name="print"></param>
        /// <param name="LeadsData"></param>
        public void setPageToPrint(PDFPrint print, Pdf_LeadsData LeadsData)
        {
            int pointNumber = 0;
            if (LeadsData.ScpLayout.Name != LeadView._12COMPLEX)
                pointNumber = LeadsData.Rhythm.Samples[0].LeadData.Length;
            else
                pointNumber = LeadsData.Avg.Samples[0].LeadData.Length;
        }

        /// <param name="document"></param>
        /// <param name="size"></param>
        /// <param name="LeadsData"></param>
        public void DrawingPDF(PdfFixedDocument document,
                                    RectangleF size,
                                    Pdf_LeadsData LeadsData,
                                    PdfFont streamFont,
                                    PdfFont streamSmallFont,
                                    Settings UserSettings,
                                    bool AVGattachment)
        {
            _logger.Info("BEGIN");

            AutoPrintLayout PrintLayout = null;
            int mypagestart = 0;
            // For an averaged-beat attachment the channels start on the last existing page.
            if (AVGattachment)
                mypagestart = document.Pages.Count - 1;
            // Order matters: InitializePrint builds the channels that ResetPdf and Plot then use.
            PrintLayout = InitializePrint(size, LeadsData
                                        , AVGattachment
                                        , mypagestart, UserSettings.Speed.Value);
            ResetPdf(PrintLayout);
            Plot((object)document, PrintLayout, LeadsData, streamFont, streamSmallFont, UserSettings, size, null);
        }

        /// <param name="xColorGrid"></param>
        /// <param name="xColorGridHi"></param>
        /// <param name="pen"></param>
        /// <param name="penHi"></param>
        /// <param name="SupportsColor"></param>
        /// <param name="drawGridPatter"></param>
        private void SetPenForGrid(PdfRgbColor xColorGrid,
                                        PdfRgbColor xColorGridHi,
                                        PdfPen pen,
                                        PdfPen penHi,
                                        bool SupportsColor,
                                        bool drawGridPatter)
        {
            // Configures the two pens passed in, in place. Widths and dashes are derived from
            // Pixelmm.
            double scaleMmToDp = _sampledim.Pixelmm;
            // Monochrome output: both pens are black, 0.2 wide, with butt caps. With a pattern,
            // minor lines are dashed one fifth of a mm on and one fifth off, offset by one fifth.
            if (!SupportsColor)
            {
                pen.Color = PdfRgbColor.Black;
                penHi.Color = PdfRgbColor.Black;

                if (drawGridPatter)
                {
                    pen.DashPattern = new double[] { scaleMmToDp / 5, scaleMmToDp / 5 };
                    pen.DashOffset = scaleMmToDp / 5;
                }
                pen.Width = 0.2F;
                pen.LineCap = PdfLineCap.Butt;

                penHi.Width = 0.2F;
                penHi.LineCap = PdfLineCap.Butt;

            }
            else
            {
                // Colour output: both pens are 0.18 mm wide. With a pattern the minor pen draws
                // 0.25-unit dots every quarter mm and the major pen 0.2-unit dots; at Pixelmm 4
                // the minor dot is 0.25 with a 0.75 gap.
                pen.Color = xColorGrid;
                pen.Width = scaleMmToDp * 0.18;
                if (drawGridPatter)
                {
                    pen.DashPattern = new double[] { 0.25, (scaleMmToDp * 0.25) - 0.25 };
                    pen.DashOffset = 0;
                }

                penHi.Color = xColorGridHi;
                penHi.Width = scaleMmToDp * 0.18;
                if (drawGridPatter)
                {
                    penHi.DashPattern = new double[] { 0.2F, (scaleMmToDp * 0.25) - 0.2F };
                    penHi.DashOffset = 0;
                }

            }
        }

        public void setGridPrint(PdfPage page,
                                    RectangleF sizePage,
                                    GridSettings displayGrid,
                                    System.Drawing.Color colorGridHi,
                                    System.Drawing.Color colorGrid,
                                    bool SupportsColor,
                                    bool drawGridPattern)
        {
            _logger.Info("BEGIN");
            PdfRgbColor xColorGrid = new PdfRgbColor(colorGrid.R, colorGrid.G, colorGrid.B);
            PdfRgbColor xColorGridHi = new PdfRgbColor(colorGridHi.R, colorGridHi.G, colorGridHi.B);

            float scaleMmToDp = (float)_sampledim.Pixelmm;

            PdfPen pen = new PdfPen();
            PdfPen penHi = new PdfPen();

            SetPenForGrid(xColorGrid, xColorGridHi, pen, penHi, SupportsColor, drawGridPattern);

            float rX = (float)(sizePage.X);
            // Dividing and multiplying by the same float leaves each value as it was, up to
            // rounding. So ry is the top edge, lx the bottom and ly the right edge, whatever the
            // names suggest.
            float ry = sizePage.Y / (5 * scaleMmToDp) * (5 * scaleMmToDp);
            float lx = sizePage.Bottom / (5 * scaleMmToDp) * (5 * scaleMmToDp);
            float ly = 0F;
            ly = (float)(sizePage.Right) / (5 * scaleMmToDp) * (5 * scaleMmToDp);

            //linee verticali normali
            if (displayGrid != GridSettings.grid5mm)
            {
                if (displayGrid == GridSettings.grid1mm)
                {
                    // Minor lines are drawn every mm. Every fifth position (counter % 5 == 0) is
                    // skipped and left for the major pen drawn afterwards.
                    int linee = 0;
                    //linea verticale
                    for (float fline = rX; fline <= ly; fline += scaleMmToDp)
                    {
                        if (linee++ % 5 != 0)
                        {
                            // Monochrome output draws each minor line as a chain of 1 mm pieces;
                            // colour output draws each one as a single line.
                            if (!SupportsColor)
                            {
                                for (float varLn = ry; varLn <= lx; varLn += scaleMmToDp)
                                {
                                    page.Graphics.DrawLine(pen,
                                                            new PdfPoint(fline, varLn),
                                                            new PdfPoint(fline, varLn + scaleMmToDp));
                                } //line bottom
                            }
                            else
                            {
                                page.Graphics.DrawLine(pen, fline, ry, fline, lx);
                            }
                        }
                    }
                    //linea orizzontale
                    linee = 0;
                    for (float fline = ry; fline <= lx; fline += scaleMmToDp)
                    {
                        if (linee++ % 5 != 0)
                        {
                            if (!SupportsColor)
                            {
                                for (float varLn = rX; varLn <= ly; varLn += scaleMmToDp)
                                {
                                    page.Graphics.DrawLine(pen,
                                                            new PdfPoint(varLn, fline),
                                                            new PdfPoint(varLn + scaleMmToDp, fline));
                                } //line right
                            }
                            else
                            {
                                page.Graphics.DrawLine(pen, rX, fline, ly, fline);
                            }
                        }
                    }

                    //linee orrizontali
                    for (float i = ry; i <= lx; i += 5 * scaleMmToDp) //print
                    {
                        page.Graphics.DrawLine(penHi, new PdfPoint(rX, i), new PdfPoint(ly, i));
                    }
                    //linee verticali
                    for (float j = rX; j <= ly; j += 5 * scaleMmToDp) //print
                    {
                        page.Graphics.DrawLine(penHi, new PdfPoint(j, ry), new PdfPoint(j, lx));
                    }
                    return;
                }
            }
            else
            {
                // The 5 mm grid draws only the major lines.
                for (float i = ry; i <= lx; i += 5 * scaleMmToDp) //print
                {
                    page.Graphics.DrawLine(penHi, new PdfPoint(rX, i), new PdfPoint(ly, i));
                }
                //linee verticali
                for (float j = rX; j <= ly; j += 5 * scaleMmToDp) //print
                {
                    page.Graphics.DrawLine(penHi, new PdfPoint(j, ry), new PdfPoint(j, lx));
                }
            }
        }

        /// <summary>
        /// get the size of a pixel (mm)
        /// </summary>
        /// <returns></returns>
        public static double WidthXmm(double pixel, float DpiX)
        {
            // Uses 25.4 mm per inch over the DPI, so one pixel at 96 dpi is about 0.265 mm.
            return (pixel * (25.4 / DpiX));
        }

        /// <param name="xGraphics"></param>
        /// <param name="sizePage"></param>
        /// <param name="displayGrid"></param>
        /// <param name="xColorGridHi"></param>
        /// <param name="xColorGrid"></param>
        /// <param name="SupportsColor"></param>
        public void setGridPrint(System.Drawing.Graphics xGraphics,
                                RectangleF sizePage,
                                GridSettings displayGrid,
                                System.Drawing.Color xColorGridHi,
                                System.Drawing.Color xColorGrid,
                                bool SupportsColor)
        {
            // Monochrome output switches to dashed black lines; colour output keeps the given
            // colours and solid lines.
            bool dash = false;
            if (SupportsColor)
            {
                dash = false;
            }
            else
            {
                dash = true;
                xColorGrid = System.Drawing.Color.Black;
                xColorGridHi = System.Drawing.Color.Black;
            }

            // Works in device pixels so that line spacing follows the DPI.
            xGraphics.PageUnit = System.Drawing.GraphicsUnit.Pixel;
            // add is millimetres per pixel from DpiX only; the vertical spacing uses the same
            // value.
            double add = (WidthXmm(1.0, xGraphics.DpiX));
            WidthXmm(1.0, xGraphics.DpiY);
            System.Drawing.Pen canvs_pen = new System.Drawing.Pen(xColorGrid);
            System.Drawing.Pen penhi = new System.Drawing.Pen(xColorGridHi);

            xGraphics.PageUnit = System.Drawing.GraphicsUnit.Pixel;

            var p = sizePage;
            canvs_pen.Width = 1;
            penhi.Width = 1;
            // p.Width cancels out, so grid is pixels per mm, 1 / add, about 3.78 at 96 dpi.
            float grid = (float)((p.Width) / (add * p.Width));
            if (dash == true)
            {
                // Minor dashes are one fifth of a mm on and off.
                canvs_pen.DashPattern = new float[] { grid / 5, grid / 5 };


                canvs_pen.DashOffset = (grid / 5);
            }
            // The major pen is 1 px wide in monochrome and 1.5 px in colour, and always solid.
            if (dash == true)
            {
                penhi.Width = 1;
            }
            else
            {
                penhi.Width = (float)1.5;
            }
            penhi.DashOffset = 0;
            // As in the PDF overload, only grid1mm and grid5mm draw anything.
            if (displayGrid != GridSettings.grid5mm)
            {
                if (displayGrid == GridSettings.grid1mm)
                {
                    int linee = 0;
                    // Loop bounds run to Right + grid - 1, so a line slightly past the edge is
                    // still drawn. Minor lines skip every fifth position, which the major pen
                    // takes.
                    for (float fline = p.X; fline <= (p.Right + grid - 1); fline += grid)
                    {
                        if (linee++ % 5 != 0)
                        {
                            if (!SupportsColor)
                            {
                                for (float varLn = p.Y; varLn <= (p.Bottom + grid - 1); varLn += grid)
                                {
                                    // A 1 mm piece is drawn only if its end stays within the same
                                    // bound.
                                    if ((varLn + grid) <= (p.Bottom + grid - 1))
                                        xGraphics.DrawLine(canvs_pen, fline, varLn, fline, varLn + grid);
                                } //line bottom
                            }
                            else
                            {
                                xGraphics.DrawLine(canvs_pen, fline, p.Y, fline, p.Bottom);
                            }
                        }
                    }
                    //linea orizzontale
                    linee = 0;
                    for (float fline = p.Y; fline <= (p.Bottom + grid - 1); fline += grid)
                    {
                        if (linee++ % 5 != 0)
                        {
                            if (!SupportsColor)
                            {
                                for (float varLn = p.X; varLn <= (p.Right + grid - 1); varLn += grid)
                                {
                                    if ((varLn + grid) <= (p.Right + grid - 1))
                                        xGraphics.DrawLine(canvs_pen, varLn, fline, varLn + grid, fline);
                                } //line right
                            }
                            else
                            {
                                xGraphics.DrawLine(canvs_pen, p.X, fline, p.Right, fline);
                            }
                        }
                    }

                    //linee verticali
                    for (float i = p.X; i <= (p.Right + grid - 1); i += (5) * grid) //print
                    {
                        // Major vertical lines every 5 mm across the full height.
                        xGraphics.DrawLine(penhi, i, p.Y, i, p.Bottom);
                    }
                    //linee orrizontali
                    for (float j = p.Y; j <= (p.Bottom + grid - 1); j += 5 * grid) //print
                    {
                        xGraphics.DrawLine(penhi, p.X, j, p.Right, j);
                    }
                    return;
                }
            }
            else
            {
                // The 5 mm grid draws only the major lines, vertical and then horizontal.
                for (float i = p.X; i <= (p.Right + grid - 1); i += (5) * grid) //print
                {
                    xGraphics.DrawLine(penhi, i, p.Y, i, p.Bottom);
                }
                //linee orrizontali
                for (float j = p.Y; j <= (p.Bottom + grid - 1); j += 5 * grid) //print
                {
                    xGraphics.DrawLine(penhi, p.X, j, p.Right, j);
                }
            }
        }
    }
}
