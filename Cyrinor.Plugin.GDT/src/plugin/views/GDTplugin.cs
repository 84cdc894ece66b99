/*
 * Moves ECG recordings between the host and GDT files on disk. Get reads every file in the input
 * folder, turns each into an SCP byte array through GDTToScp.GdtToScp, wraps it in a PluginContext
 * and deletes the inputs once all have parsed. Send goes the other way: it writes one GDT file per
 * recording and, when enabled, a PDF rendered by PDFCore. All configuration lives in the shared
 * SETTINGS object: Parameters holds values and Translation holds label texts, both under keys
 * built from the plugin name and a FIELDS member. The Xamarin.Forms control binds to the
 * configuration properties, so edits in the UI write straight into Parameters.
 */
using Cyrinor.plugin.controls;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using PDFCore = Cyrinor.PDF.PDFCore;
using LeadView = Cyrinor.PDF.PDFCore.LeadView;
using PrintSpeed = Cyrinor.PDF.PDFCore.PrintSpeed;
using Cyrinor.ECG.SCPDefs;

namespace Cyrinor.plugin.views
{
    /// <summary>
    /// Exported through MEF as an ITouchPlug. The metadata name repeats PLUGIN_NAME, so both must
    /// be changed together.
    /// </summary>
    [Export(typeof(ITouchPlug)), PartCreationPolicy(CreationPolicy.Any), ExportMetadata("Cyrinor.plugin.name", "Cyrinor.GDTplugin")]
    public class GDTPlugin : NotifyModelBase, ITouchPlug
    {
        #region My Fields
        /// <summary>
        /// Built lazily by UserControl on first access and then reused, so its bindings and label
        /// texts are set up only once.
        /// </summary>
        private GDTControl _myCntPage;

        /// <summary>
        /// Prefix of every Parameters and Translation key this plugin reads or writes. Renaming it
        /// orphans values already saved under the old prefix.
        /// </summary>
        private const string PLUGIN_NAME = "Cyrinor.GDTplugin";
        private const INTERFACE _interface = INTERFACE.EXPORTGDT;
        private const string _description = "GDT data exchange";
        /// <summary>
        /// Default file-name pattern for the PDF, used while Parameters has no FilePatternOut
        /// entry. Send hands it, with the recording's SCP bytes, to PDFCore.ParseToken to build the
        /// PDF file name.
        /// </summary>
        private const string PATTERN = "{ID}_{PATIENTID}_{FIRSTNAME}_{LASTNAME}_{GENDER}_{BIRTHDATE}_{AGE}_{TIMEOFACQUISITION}_{ACCESSIONNUMBER}_{CART}_{CONFIRMED}";
        private const string EXT_PDF = ".PDF";
        /// <summary>
        /// Compared with CurrentCultureIgnoreCase, so ".gdt" and ".Gdt" also mark an output path as
        /// a single file.
        /// </summary>
        private const string EXT_GDT = ".GDT";       

        /// <summary>
        /// Used only by Send when a PDF is written. It is wrapped in a PDFCore.LocalizationHandler
        /// that passes the token as a string. When it is null, PDFCore keeps its own default
        /// lookup.
        /// </summary>
        public LocalizationHandler LocalizationLookupHandler { get; set; }

        /// <summary>
        /// Every getter and setter dereferences this object, so Settings must be assigned before
        /// any property, Get or Send is used. Parameters and Translation may be null, and most
        /// accessors check for that.
        /// </summary>
        private SETTINGS _settings;

        public INTERFACE Interface
        {
            get { return _interface; }
        }

        public string Name
        {
            get { return PLUGIN_NAME; }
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

        public Type FieldsType
        {
            get
            {
                return typeof(FIELDS);
            }
        }

        /// <summary>
        /// Member names do double duty. They form the key suffix in Parameters and Translation, and
        /// UserControl also uses them as binding paths. PathFolderIn, PathFolderOut, FilePatternOut
        /// and PDFEnabled must therefore keep the same names as the properties below.
        /// </summary>
        public enum FIELDS
        {
            PathFolderIn,
            PathFolderOut,
            PDFEnabled,
            Description,
            FilePatternOut
        };

        public string Version
        {
            get
            {
                Version v = Assembly.GetEntryAssembly().GetName().Version;
                return v.Major + "." + v.Minor + "." + v.Build + "." + v.Revision;
            }
        }

        /// <summary>
        /// Returns the stored text unchanged, or an empty string when Parameters is null or has no
        /// entry. The setter creates Parameters on first use and raises change notification, which
        /// keeps the bound Entry in sync.
        /// </summary>
        public string PathFolderIn
        {
            get
            {
                string val = String.Empty;
                if (_settings.Parameters == null)
                {
                    return val;
                }
                // Parameter keys are the plugin name, a dot and the field name, for example
                // "Cyrinor.GDTplugin.PathFolderIn". Send builds the same keys from PLUGIN_NAME,
                // so Name and PLUGIN_NAME must stay equal.
                if (_settings.Parameters.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.PathFolderIn.ToString()))
                {
                    val = _settings.Parameters[this.Name + "." + GDTPlugin.FIELDS.PathFolderIn.ToString()];
                }
                return val;
            }
            set
            {
                if (_settings.Parameters == null)
                {
                    _settings.Parameters = new Dictionary<string, string>();

                }
                // A trailing separator is always stored, so "/in" is saved as "/in/". The
                // value must not be null.
                if (!value.EndsWith(Path.DirectorySeparatorChar)) value = value + Path.DirectorySeparatorChar;
                if (_settings.Parameters.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.PathFolderIn.ToString()))
                {
                    _settings.Parameters[this.Name + "." + GDTPlugin.FIELDS.PathFolderIn.ToString()] = value;
                }
                else
                {
                    _settings.Parameters.Add(this.Name + "." + GDTPlugin.FIELDS.PathFolderIn.ToString(), value);
                }

                NotifyChangedThis("PathFolderIn");
            }
        }
        /// <summary>
        /// Falls back to PATTERN when nothing is stored. The setter stores the value as given, with
        /// no checks.
        /// </summary>
        public string FilePatternOut
        {
            get
            {
                string val = PATTERN;
                if (_settings.Parameters == null)
                {
                    return val;
                }
                if (_settings.Parameters.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.FilePatternOut.ToString()))
                {
                    val = _settings.Parameters[this.Name + "." + GDTPlugin.FIELDS.FilePatternOut.ToString()];
                }
                return val;
            }
            set
            {
                if (_settings.Parameters == null)
                {
                    _settings.Parameters = new Dictionary<string, string>();
                }

                if (_settings.Parameters.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.FilePatternOut.ToString()))
                {
                    _settings.Parameters[this.Name + "." + GDTPlugin.FIELDS.FilePatternOut.ToString()] = value;
                }
                else
                {
                    _settings.Parameters.Add(this.Name + "." + GDTPlugin.FIELDS.FilePatternOut.ToString(), value);
                }
                NotifyChangedThis("FilePatternOut");
            }
        }

        /// <summary>
        /// Holds either a folder or a single ".GDT" file path. Send tells the two apart by the
        /// extension. For example, "/out" is stored as "/out/", while "/out/result.gdt" is kept
        /// unchanged.
        /// </summary>
        public string PathFolderOut
        {
            get
            {
                string val = String.Empty;
                if (_settings.Parameters == null)
                {
                    return val;
                }
                if (_settings.Parameters.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.PathFolderOut.ToString()))
                {
                    val = _settings.Parameters[this.Name + "." + GDTPlugin.FIELDS.PathFolderOut.ToString()];
                }
                return val;
            }
            set
            {
                if (_settings.Parameters == null)
                {
                    _settings.Parameters = new Dictionary<string, string>();
                }
                // A trailing separator is added only when the value does not already end in one or
                // in ".GDT", so a file path entered here stays a file path.
                if (!value.EndsWith(Path.DirectorySeparatorChar) & !value.EndsWith(EXT_GDT, StringComparison.CurrentCultureIgnoreCase)) value = value + Path.DirectorySeparatorChar;
                if (_settings.Parameters.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.PathFolderOut.ToString()))
                {
                    _settings.Parameters[this.Name + "." + GDTPlugin.FIELDS.PathFolderOut.ToString()] = value;
                }
                else
                {
                    _settings.Parameters.Add(this.Name + "." + GDTPlugin.FIELDS.PathFolderOut.ToString(), value);
                }
                NotifyChangedThis("PathFolderOut");
            }
        }
        /// <summary>
        /// Reads every recording waiting in the input folder and returns one PluginContext per
        /// file, in the order DirectoryInfo.GetFiles lists them. Any failure is rethrown as a
        /// PluginException whose ErrorCode sorts it by cause. Contexts parsed before the failure
        /// are discarded, and no input file is deleted.
        /// </summary>
        public List<IPluginContext> Get()
        {
            string pathFolderIn = String.Empty;
            List<IPluginContext> contexts = new List<IPluginContext>();
            #region Retreive PathFolderIn
            if (_settings.Parameters.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.PathFolderIn.ToString()))
            {
                pathFolderIn = _settings.Parameters[this.Name + "." + GDTPlugin.FIELDS.PathFolderIn.ToString()];
                // Appends a separator here too, because the value may have been put into
                // Parameters without going through the PathFolderIn setter.
                if (!pathFolderIn.EndsWith(Path.DirectorySeparatorChar)) pathFolderIn += Path.DirectorySeparatorChar;
            }
            #endregion
            try
            {
                // With no stored folder the path stays empty, and DirectoryInfo throws
                // ArgumentException, which surfaces as DIRECTORY_NOT_FOUND. The "*.*" filter takes
                // every file in the folder, whatever its extension, but not subfolders.
                var folderIN = new DirectoryInfo(pathFolderIn);
                var filesIN = folderIN.GetFiles("*.*");
                List<string> parsedPaths = new List<string>();
                for (int i = 0; i < filesIN.Length; i++)
                {                    
                    string filePathIN = pathFolderIn + filesIN[i].Name;
                    // The stream is closed before File.Delete because an open handle keeps the
                    // file from being deleted. Files are removed only after every file has been
                    // parsed, so if a later file fails, none of them are deleted.
                    using (FileStream fs = new FileStream(filePathIN, FileMode.Open))
                    {
                        // Each file's content is converted into SCP bytes, and the context keeps
                        // that array as its scp payload.
                        PluginContext context = new PluginContext(GDTToScp.GdtToScp(fs));
                        contexts.Add(context);
                        fs.Dispose();
                        parsedPaths.Add(filePathIN);
                    }
                }
                foreach (string parsedPath in parsedPaths)
                {
                    File.Delete(parsedPath);
                }
            }
            catch (GDTUncompatibleFileEx cfe)
            {
                // A file GDTToScp cannot read maps to FILE_FORMAT. Because all files are parsed
                // before any are deleted, none of the inputs are removed in this case.
                throw new PluginException(cfe.ToString(), cfe) { ErrorCode = PluginExceptionCode.FILE_FORMAT };
            }
            catch (FileNotFoundException fnfe)
            {
                throw new PluginException(fnfe.ToString(), fnfe) { ErrorCode = PluginExceptionCode.FILE_NOT_FOUND };
            }
            catch (DirectoryNotFoundException dee)
            {
                throw new PluginException(dee.ToString(), dee) { ErrorCode = PluginExceptionCode.DIRECTORY_NOT_FOUND };
            }
            catch (ArgumentException ae)
            {
                // ArgumentException also covers an empty or malformed input path, so it maps to
                // DIRECTORY_NOT_FOUND rather than GENERIC.
                throw new PluginException(ae.ToString(), ae) { ErrorCode = PluginExceptionCode.DIRECTORY_NOT_FOUND };
            }
            catch (Exception e)
            {
                throw new PluginException(e.ToString(), e) { ErrorCode = PluginExceptionCode.GENERIC };
            }

            return contexts;
        }
        /// <summary>
        /// Writes each recording in the list to the output location, creating the target folder
        /// first if needed. Per recording, it optionally writes a PDF, then the GDT file that
        /// receives the PDF path. Settings are read once per call, before the loop, so changes made
        /// during the loop do not apply to it.
        /// </summary>
        private void Send(List<IPluginContext> scp)
        {
            string pathFolderOut = String.Empty;
            bool printPdf = false;
            bool singleFile = false;
            #region Retreive PathFolderOut
            // Builds keys from PLUGIN_NAME rather than Name. Both return the same constant, so
            // they address the same entries the properties write.
            if (_settings.Parameters.ContainsKey(PLUGIN_NAME + "." + GDTPlugin.FIELDS.PathFolderOut.ToString()))
            {
                pathFolderOut = _settings.Parameters[PLUGIN_NAME + "." + GDTPlugin.FIELDS.PathFolderOut.ToString()];
                // A setting that ends in ".GDT" (any case) names one output file instead of a
                // folder. In that mode no separator is appended, and every recording in the list
                // is written to that same path.
                if (pathFolderOut.EndsWith(EXT_GDT, StringComparison.CurrentCultureIgnoreCase)) singleFile = true;
                if (!pathFolderOut.EndsWith(Path.DirectorySeparatorChar) & !singleFile) pathFolderOut += Path.DirectorySeparatorChar;
            }
            #endregion
            #region Retreive printPDF
            if (_settings.Parameters.ContainsKey(PLUGIN_NAME + "." + GDTPlugin.FIELDS.PDFEnabled.ToString()))
            {
                // A missing entry or text that is not "True" or "False" (any case) leaves printPdf
                // false.
                Boolean.TryParse(_settings.Parameters[PLUGIN_NAME + "." + GDTPlugin.FIELDS.PDFEnabled.ToString()], out printPdf);
            }
            #endregion

            try
            {
                if (!singleFile)
                {
                    if (!Directory.Exists(pathFolderOut))
                    {
                        Directory.CreateDirectory(pathFolderOut);
                    }
                }
                else
                {
                    // In single-file mode, only the folder part of the path is created. For
                    // "/out/result.gdt", that is "/out".
                    string dirName = Path.GetDirectoryName(pathFolderOut);
                    if (!Directory.Exists(dirName))
                    {
                        Directory.CreateDirectory(dirName);
                    }
                }
                for (int i = 0; i < scp.Count; i++)
                {
                    string pathPDFFile = String.Empty;
                    string pathGDTFile = String.Empty;
                    string fileNameNoExt = String.Empty;
                    // In folder mode, each recording gets a fresh GUID base name, so repeated
                    // calls never overwrite earlier GDT files. In single-file mode, the base name
                    // is the configured file path itself.
                    if (!singleFile) fileNameNoExt = pathFolderOut + Guid.NewGuid().ToString();
                    else fileNameNoExt = pathFolderOut;
                    if (printPdf)
                    {
                        var pdfSettings = new Cyrinor.PDF.PDFCore.Settings();
                        // When no printer settings exist, a default PrinterSettings is stored on
                        // the shared settings, and this recording keeps PDFCore's own defaults.
                        // Later recordings in the loop, and later calls, find the stored object
                        // and copy its values.
                        if (_settings.Printer == null)
                        {
                            _settings.Printer = new PrinterSettings();
                        }
                        else
                        {
                            pdfSettings.AttachMedianPage                    = _settings.Printer.AttachMedianPage;
                            pdfSettings.ColorGrid1mm                        = _settings.Printer.ColorGrid1mm;
                            pdfSettings.ColorGrid5mm                        = _settings.Printer.ColorGrid5mm;
                            pdfSettings.CopiesNumber                        = _settings.Printer.CopiesNumber;
                            pdfSettings.FooterString                        = _settings.Printer.FooterString;
                            pdfSettings.Gain                                = (PDFCore.PrintGain)_settings.Printer.Gain;
                            pdfSettings.Grid                                = (PDFCore.GridSettings)_settings.Printer.Grid;
                            pdfSettings.LPFilterFreq                        = (PDFCore.LPPrint)_settings.Printer.LPFilterFreq;
                            // Copies exactly the first three rhythm leads, so Printer.RhythmLead
                            // must hold at least three entries.
                            pdfSettings.RhythmLead                          = new LEAD?[] { _settings.Printer.RhythmLead[0], _settings.Printer.RhythmLead[1], _settings.Printer.RhythmLead[2] };
                            pdfSettings.ShowAccessionNumber                 = _settings.Printer.ShowAccessionNumber;
                            pdfSettings.ShowInterp                          = _settings.Printer.ShowInterp;
                            pdfSettings.ShowQTcB                            = _settings.Printer.ShowQTcB;
                            pdfSettings.ShowQTcF                            = _settings.Printer.ShowQTcF;
                            pdfSettings.ShowRace                            = _settings.Printer.ShowRace;
                            pdfSettings.ShowReportStatus                    = _settings.Printer.ShowReportStatus;
                            pdfSettings.LayoutName                          = ParsePDFLeadView(_settings.Printer.View);
                            pdfSettings.Speed                               = (PrintSpeed)_settings.Printer.Speed;
                            pdfSettings.ShowSecondsInTimestamp              = _settings.Printer.ShowSecondsInTimestamp;
                            pdfSettings.RemoveEmptyFields                   = _settings.Printer.RemoveEmptyFields;
                            // 50 mm/s is not kept for the heart-rate averaged layouts listed
                            // below. For example, Speed S50 with View HR_AVG_DIFF_AUTO_4_COL
                            // prints at S25 with layout V4avF. HR_AVG_DIFF_AUTO_12_COL and _15_COL
                            // are not in the list, so they keep S50.
                            if(pdfSettings.Speed == PrintSpeed.S50)
                            {
                                if(_settings.Printer.View == PrinterSettings.LEADS_VIEW.HR_AVG_DIFF_AUTO ||
                                    _settings.Printer.View == PrinterSettings.LEADS_VIEW.HR_AVG_DIFF_AUTO_6_COL ||
                                    _settings.Printer.View == PrinterSettings.LEADS_VIEW.HR_AVG_DIFF_AUTO_3_COL||
                                    _settings.Printer.View == PrinterSettings.LEADS_VIEW.HR_AVG_DIFF_AUTO_4_COL ||
                                    _settings.Printer.View == PrinterSettings.LEADS_VIEW.HR_AVG_DIFF_AUTO_5_COL)
                                {
                                    pdfSettings.Speed = PrintSpeed.S25;
                                }
                            }
                            // Any LeadsOrder other than STANDARD_ORDER turns StandardLeadOrder
                            // off.
                            if (_settings.Printer.LeadsOrder == PrinterSettings.LEADS_ORDER.STANDARD_ORDER) pdfSettings.StandardLeadOrder = true;
                            else pdfSettings.StandardLeadOrder = false;
                        }
                        if (LocalizationLookupHandler != null)
                        {
                            // The lambda captures the property, so it uses whatever handler is
                            // assigned at the moment PDFCore calls it.
                            pdfSettings.LocalizationLookupHandler = new Cyrinor.PDF.PDFCore.LocalizationHandler(tok => LocalizationLookupHandler(tok.ToString()));
                        }
                        pdfSettings.CultureInfo = _settings.CultureInfo;
                        // The PDF name comes from FilePatternOut, not from the GUID, and is placed
                        // in the folder of fileNameNoExt. In folder mode, "/out/<guid>" gives
                        // "/out". Two recordings that yield the same pattern text therefore write
                        // to the same PDF.
                        pathPDFFile = Path.GetDirectoryName(fileNameNoExt) + Path.DirectorySeparatorChar + PDFCore.ParseToken(this.FilePatternOut, scp.ElementAt(i).scp) + EXT_PDF;
                        // FileMode.Create truncates an existing file, so a PDF with the same name
                        // is replaced.
                        using (FileStream fs = new FileStream(pathPDFFile, FileMode.Create))
                            Cyrinor.PDF.PDFCore.ScpToPDF(scp.ElementAt(i).scp, fs, pdfSettings, null);
                    }
                    // In folder mode, the GDT is "<guid>.GDT" in the output folder. In single-file
                    // mode, each pass recreates the configured file, so after the loop it holds
                    // only the last recording of the list.
                    if (!singleFile)
                    {
                        pathGDTFile = fileNameNoExt + EXT_GDT;
                    }
                    else
                    {
                        pathGDTFile = fileNameNoExt;
                    }
                    // pathPDFFile is still empty here when PDF output is off.
                    using (FileStream fs = new FileStream(pathGDTFile, FileMode.Create))
                    {
                        ScpToGDT.ScpToGdt(scp.ElementAt(i).scp, fs, pathPDFFile, _settings.CultureInfo);
                    }
                }
            }
            catch (FileNotFoundException fnfe)
            {
                throw new PluginException(fnfe.ToString(), fnfe) { ErrorCode = PluginExceptionCode.FILE_NOT_FOUND };
            }
            catch (DirectoryNotFoundException dee)
            {
                throw new PluginException(dee.ToString(), dee) { ErrorCode = PluginExceptionCode.DIRECTORY_NOT_FOUND };
            }
            catch (ArgumentException ae)
            {
                throw new PluginException(ae.ToString(), ae) { ErrorCode = PluginExceptionCode.DIRECTORY_NOT_FOUND };
            }
            catch(InvalidOperationException ioe)
            {
                // InvalidOperationException is reported as FILE_WRITE_PROTECTED. Catches run in
                // order, so only exceptions not matched above reach GENERIC.
                throw new PluginException(ioe.ToString(), ioe) { ErrorCode = PluginExceptionCode.FILE_WRITE_PROTECTED };
            }
            catch (Exception e)
            {
                throw new PluginException(e.ToString(), e) { ErrorCode = PluginExceptionCode.GENERIC };
            }
        }
        #endregion
        /// <summary>
        /// Public entry point for one recording. It wraps the context in a one-item list so it
        /// takes the same path as a batch.
        /// </summary>
        public void Send(IPluginContext scp)
        {
            List<IPluginContext> oneScp = new List<IPluginContext>();
            oneScp.Add(scp);
            Send(oneScp);

        }
        /// <summary>
        /// Maps the printer layout choice onto a PDFCore LeadView. Every branch assigns, so the V6
        /// start value is never returned, and any view not listed falls to V6Col. Several views
        /// share a target: for example, LEADS_3_AUTO_COL and HR_AVG_DIFF_AUTO_3_COL both give
        /// V3avF.
        /// </summary>
        internal static LeadView ParsePDFLeadView(PrinterSettings.LEADS_VIEW view)
        {
            var pdfView = LeadView.V6;
            switch (view)
            {
                case PrinterSettings.LEADS_VIEW.HR_AVG_DIFF_AUTO:
                    pdfView = LeadView.V6avFHR;
                    break;
                case PrinterSettings.LEADS_VIEW.HR_AVG_DIFF_AUTO_12_COL:
                    pdfView = LeadView.V6;
                    break;
                case PrinterSettings.LEADS_VIEW.HR_AVG_DIFF_AUTO_15_COL:
                    pdfView = LeadView.V6;
                    break;
                case PrinterSettings.LEADS_VIEW.LEADS_1:
                    pdfView = LeadView.L;
                    break;
                case PrinterSettings.LEADS_VIEW.LEADS_1_FOUR_CH:
                    pdfView = LeadView.LF;
                    break;
                case PrinterSettings.LEADS_VIEW.LEADS_3_COL:
                    pdfView = LeadView.V3;
                    break;
                case PrinterSettings.LEADS_VIEW.LEADS_4_COL:
                    pdfView = LeadView.V4;
                    break;
                case PrinterSettings.LEADS_VIEW.LEADS_5_COL:
                    pdfView = LeadView.V5;
                    break;
                case PrinterSettings.LEADS_VIEW.LEADS_1B_F:
                    pdfView = LeadView.V1BF;
                    break;
                // LEADS_12 renders the same way as LEADS_1B_F.
                case PrinterSettings.LEADS_VIEW.LEADS_12:
                    pdfView = LeadView.V1BF;
                    break;
                case PrinterSettings.LEADS_VIEW.LEADS_3_AUTO_COL:
                    pdfView = LeadView.V3avF;
                    break;
                case PrinterSettings.LEADS_VIEW.LEADS_4_AUTO_COL:
                    pdfView = LeadView.V4avF;
                    break;
                case PrinterSettings.LEADS_VIEW.LEADS_5_AUTO_COL:
                    pdfView = LeadView.V5avF;
                    break;
                case PrinterSettings.LEADS_VIEW.HR_AVG_DIFF_AUTO_3_COL:
                    pdfView = LeadView.V3avF;
                    break;
                case PrinterSettings.LEADS_VIEW.HR_AVG_DIFF_AUTO_4_COL:
                    pdfView = LeadView.V4avF;
                    break;
                case PrinterSettings.LEADS_VIEW.HR_AVG_DIFF_AUTO_5_COL:
                    pdfView = LeadView.V5avF;
                    break;
                case PrinterSettings.LEADS_VIEW.LEADS_6_COL:
                case PrinterSettings.LEADS_VIEW.LEADS_6_COL_ALT:
                // LEADS_6_COL, LEADS_6_COL_ALT and any view not named above all print as V6Col.
                default:
                    pdfView = LeadView.V6Col;
                    break;
            }
            return pdfView;
        }
        /// <summary>
        /// Uses the translated text under the "&lt;plugin&gt;.Description" key when Translation has
        /// it, and otherwise the built-in English description.
        /// </summary>
        public String Description
        {
            get
            {
                string val = _description;
                if (_settings.Translation == null)
                {
                    return val;
                }
                if (_settings.Translation.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.Description.ToString()))
                {
                    val = _settings.Translation[this.Name + "." + GDTPlugin.FIELDS.Description.ToString()];
                }
                return val;
            }
        }

        /// <summary>
        /// Creates and wires the control on first access, so Settings must already be assigned when
        /// the host first reads this property.
        /// </summary>
        public View UserControl
        {
            get
            {
                if (_myCntPage == null)
                {
                    InitializeUserControl();
                }
                return _myCntPage;
            }
        }

        private void InitializeUserControl()
        {
            _myCntPage = new GDTControl();
            _myCntPage.BindingContext = this;
            // Binding paths are the FIELDS names resolved against this plugin as BindingContext.
            // Text typed into the entries runs through the property setters, including the
            // separator handling for the two paths.
            _myCntPage.txtPathFolderIn.SetBinding(Entry.TextProperty, new Binding(FIELDS.PathFolderIn.ToString()));
            _myCntPage.txtPathFolderOut.SetBinding(Entry.TextProperty, new Binding(FIELDS.PathFolderOut.ToString()));
            _myCntPage.txtFilePatternOut.SetBinding(Entry.TextProperty, new Binding(FIELDS.FilePatternOut.ToString()));
            _myCntPage.chkPDFEnabled.SetBinding(CheckBox.IsCheckedProperty, new Binding(FIELDS.PDFEnabled.ToString()));
            // Labels are copied once, not bound, so Translation changes made after the control
            // exists are not shown.
            _myCntPage.lblPathFolderIn.Text = lblPathFolderIn;
            _myCntPage.lblPathFolderOut.Text = lblPathFolderOut;
            _myCntPage.lblFilePatternOut.Text = lblFilePatternOut;
            _myCntPage.lblPDFEnabled.Text = lblPDFEnabled;
            _myCntPage.chkPDFEnabled.IsChecked = PDFEnabled;
        }

        /// <summary>
        /// Stored as the text of a bool ("True" or "False"). The getter starts from false and keeps
        /// it when the entry is missing or does not parse.
        /// </summary>
        public bool PDFEnabled
        {
            get
            {
                var val = new Boolean();
                var valStr = val.ToString();
                if (_settings.Parameters == null)
                {
                    return val;
                }
                if (_settings.Parameters.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.PDFEnabled.ToString()))
                {
                    valStr = _settings.Parameters[this.Name + "." + GDTPlugin.FIELDS.PDFEnabled.ToString()];
                }
                Boolean.TryParse(valStr, out val);
                return val;
            }
            set
            {
                if (_settings.Parameters == null)
                {
                    _settings.Parameters = new Dictionary<string, string>();
                    // This placeholder entry is overwritten by the branch below in the same call.
                    _settings.Parameters.Add(this.Name + "." + GDTPlugin.FIELDS.PDFEnabled.ToString(), String.Empty);
                }
                if (_settings.Parameters.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.PDFEnabled.ToString()))
                {
                    _settings.Parameters[this.Name + "." + GDTPlugin.FIELDS.PDFEnabled.ToString()] = value.ToString();
                }
                else
                {
                    _settings.Parameters.Add(this.Name + "." + GDTPlugin.FIELDS.PDFEnabled.ToString(), value.ToString());
                }
                NotifyChangedThis("PDFEnabled");
            }
        }

        /// <summary>
        /// Returns a new empty context on each read, with scp left null.
        /// </summary>
        public IPluginContext Context
        {
            get { return new PluginContext(); }
        }

        #region labels
        /// <summary>
        /// Each label getter uses the Translation entry under the same key as its field, and
        /// otherwise falls back to its English default.
        /// </summary>
        public string lblPDFEnabled
        {
            get
            {
                string val = "PDF Enabled";
                if (_settings.Translation == null)
                {
                    return val;
                }
                if (_settings.Translation.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.PDFEnabled.ToString()))
                {
                    val = _settings.Translation[this.Name + "." + GDTPlugin.FIELDS.PDFEnabled.ToString()];
                }
                return val;
            }
        }

        public string lblPathFolderIn
        {
            get
            {
                string val = "Path Folder In";
                if (_settings.Translation == null)
                {
                    return val;
                }
                if (_settings.Translation.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.PathFolderIn.ToString()))
                {
                    val = _settings.Translation[this.Name + "." + GDTPlugin.FIELDS.PathFolderIn.ToString()];
                }
                return val;
            }
        }
        public string lblPathFolderOut
        {
            get
            {
                string val = "Path Folder Out";
                if (_settings.Translation == null)
                {
                    return val;
                }
                if (_settings.Translation.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.PathFolderOut.ToString()))
                {
                    val = _settings.Translation[this.Name + "." + GDTPlugin.FIELDS.PathFolderOut.ToString()];
                }
                return val;
            }
        }
        public string lblFilePatternOut
        {
            get
            {
                string val = "File Pattern Out";
                if (_settings.Translation == null)
                {
                    return val;
                }
                if (_settings.Translation.ContainsKey(this.Name + "." + GDTPlugin.FIELDS.FilePatternOut.ToString()))
                {
                    val = _settings.Translation[this.Name + "." + GDTPlugin.FIELDS.FilePatternOut.ToString()];
                }
                return val;
            }
        }
        #endregion

        /// <summary>
        /// Carries one recording as an SCP byte array between the host and this plugin. Get fills
        /// it from parsed GDT files, and Send reads scp back when writing output.
        /// </summary>
        public class PluginContext : IPluginContext
        {
            byte[] _byteArray;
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
    }
}
