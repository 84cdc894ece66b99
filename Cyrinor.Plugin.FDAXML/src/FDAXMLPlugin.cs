/*
 * Turns an SCP-ECG recording handed to the plug-in into an exam XML document and writes it to a
 * configured folder. The class is exported through MEF as an ITouchPlug so the host can find it.
 * Settings holds Parameters and Translation dictionaries whose keys have the form "<plug-in
 * name>.<field>"; the folder path, the description and the label are all read from there. Send
 * reads the folder, decodes and converts the record in ScpToXml, then writes one file, wrapping
 * any failure in a PluginException with an error code. UserControl builds a settings page on first
 * use, bound to PathFolderOut of this same instance.
 */
using Cyrinor.plugin.controls;
using Cyrinor.ECG;
using Cyrinor.ECGXmlLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using Xamarin.Forms;
using TAGS = Cyrinor.ECG.SCPDefs.TAGS;
using LEAD = Cyrinor.ECG.SCPDefs.LEAD;

namespace Cyrinor.plugin.views
{
    /// <summary>
    /// Exports each exam sent to it as an exam XML document (Cyrinor.ECGXmlLibrary) into the
    /// output folder chosen in FDAXMLControl.
    /// </summary>
    [Export(typeof(ITouchPlug)), PartCreationPolicy(CreationPolicy.Any), ExportMetadata("Cyrinor.plugin.name", "Cyrinor.FDAXMLplugin")]
    public class FDAXMLPlugin : NotifyModelBase, ITouchPlug
    {
        /// <summary>
        /// Null until UserControl is first read; after that the same page is returned every time.
        /// </summary>
        private FDAXMLControl _myCntPage;

        /// <summary>
        /// Also the prefix of every key this class reads from or writes to the settings
        /// dictionaries.
        /// </summary>
        private const string PLUGIN_NAME = "Cyrinor.FDAXMLplugin";
        private const INTERFACE _interface = INTERFACE.SEND;
        private const string _description = "FDA XML export";
        /// <summary>
        /// Label caption used when Translation holds no entry for the folder field.
        /// </summary>
        private const string PLUGIN_PATHFOLDEROUT_CPT = "Output folder";
        private const string EXT_XML = ".xml";

        /// <summary>SCP lead codes and the exam document's lead ids.</summary>
        private static readonly Dictionary<LEAD, LeadId> LEAD_IDS = new Dictionary<LEAD, LeadId>
        {
            { LEAD.I, LeadId.I }, { LEAD.II, LeadId.II }, { LEAD.III, LeadId.III },
            { LEAD.AVR, LeadId.aVR }, { LEAD.AVL, LeadId.aVL }, { LEAD.AVF, LeadId.aVF },
            { LEAD.V1, LeadId.V1 }, { LEAD.V2, LeadId.V2 }, { LEAD.V3, LeadId.V3 },
            { LEAD.V4, LeadId.V4 }, { LEAD.V5, LeadId.V5 }, { LEAD.V6, LeadId.V6 },
            { LEAD.V3R, LeadId.V3R }, { LEAD.V4R, LeadId.V4R },
            { LEAD.X, LeadId.X }, { LEAD.Y, LeadId.Y }, { LEAD.Z, LeadId.Z },
        };

        public LocalizationHandler LocalizationLookupHandler { get; set; }

        /// <summary>
        /// Holds the Parameters and Translation dictionaries; either may be null, and each property
        /// checks that before looking up its key.
        /// </summary>
        private SETTINGS _settings;

        /// <summary>
        /// The member names are the key suffixes, so PathFolderOut is stored under PLUGIN_NAME +
        /// ".PathFolderOut"; FieldsType hands this enum to the host.
        /// </summary>
        public enum FIELDS
        {
            PathFolderOut,
            Description
        };

        public INTERFACE Interface
        {
            get { return _interface; }
        }

        public string Name
        {
            get { return PLUGIN_NAME; }
        }

        public string Description
        {
            get
            {
                // Falls back to the built-in text when there is no Translation dictionary or no
                // "<name>.Description" entry in it.
                string val = _description;
                if (_settings.Translation == null)
                {
                    return val;
                }
                if (_settings.Translation.ContainsKey(this.Name + "." + FIELDS.Description.ToString()))
                {
                    val = _settings.Translation[this.Name + "." + FIELDS.Description.ToString()];
                }
                return val;
            }
        }

        public string Version
        {
            get
            {
                // Reports the version of the host's entry assembly, as the other plug-ins do.
                Version v = Assembly.GetEntryAssembly().GetName().Version;
                return v.Major + "." + v.Minor + "." + v.Build + "." + v.Revision;
            }
        }

        public Type FieldsType
        {
            get { return typeof(FIELDS); }
        }

        public SETTINGS Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        public IPluginContext Context
        {
            // Each read yields a new, empty context whose scp is null; nothing is kept between
            // reads.
            get { return new PluginContext(); }
        }

        /// <summary>Parameter "Cyrinor.FDAXMLplugin.PathFolderOut": the folder the XML files go to.</summary>
        public string PathFolderOut
        {
            get
            {
                // An unset folder reads as an empty string, which Send then passes on to the
                // directory calls.
                string val = String.Empty;
                if (_settings.Parameters == null)
                {
                    return val;
                }
                if (_settings.Parameters.ContainsKey(this.Name + "." + FIELDS.PathFolderOut.ToString()))
                {
                    val = _settings.Parameters[this.Name + "." + FIELDS.PathFolderOut.ToString()];
                }
                return val;
            }
            set
            {
                // Creates the dictionary on first write, so a setting can be stored even when the
                // host supplied none.
                if (_settings.Parameters == null)
                {
                    _settings.Parameters = new Dictionary<string, string>();
                }
                _settings.Parameters[this.Name + "." + FIELDS.PathFolderOut.ToString()] = value;
                // Raises the change so the Entry bound on the settings page shows the stored
                // value.
                NotifyChangedThis("PathFolderOut");
            }
        }

        public string lblPathFolderOut
        {
            get
            {
                // Same key as PathFolderOut, but looked up in Translation instead of Parameters.
                string str = PLUGIN_PATHFOLDEROUT_CPT;
                if (_settings.Translation != null)
                    if (_settings.Translation.ContainsKey(PLUGIN_NAME + "." + FIELDS.PathFolderOut.ToString()))
                        str = _settings.Translation[PLUGIN_NAME + "." + FIELDS.PathFolderOut.ToString()];

                return str;
            }
        }

        /// <summary>An export-only plug-in: there is nothing to get.</summary>
        public List<IPluginContext> Get()
        {
            return new List<IPluginContext>();
        }

        /// <summary>
        /// Writes the recording as "&lt;GUID&gt;.xml" into PathFolderOut, creating the folder.
        /// </summary>
        public void Send(IPluginContext scp)
        {
            // Every failure leaves this method as a PluginException with the original as inner
            // exception; the specific catches must stay above the catch of Exception, which would
            // otherwise take them all.
            try
            {
                // Read once, so the folder created and the folder written to are the same value.
                string pathFolderOut = PathFolderOut;
                if (!Directory.Exists(pathFolderOut))
                {
                    // CreateDirectory also makes missing parent folders; an empty path throws
                    // ArgumentException, which is reported below as DIRECTORY_NOT_FOUND.
                    Directory.CreateDirectory(pathFolderOut);
                }
                // Converted before anything is written, so a record that fails to decode leaves no
                // file behind.
                string xml = ScpToXml(scp.scp);
                // A fresh GUID names each file, so sending the same record twice yields two files
                // rather than one overwritten.
                File.WriteAllText(Path.Combine(pathFolderOut, Guid.NewGuid().ToString() + EXT_XML), xml);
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
                // ArgumentException comes from an empty or malformed folder path, so it is
                // reported as a folder problem.
                throw new PluginException(ae.ToString(), ae) { ErrorCode = PluginExceptionCode.DIRECTORY_NOT_FOUND };
            }
            catch (UnauthorizedAccessException uae)
            {
                throw new PluginException(uae.ToString(), uae) { ErrorCode = PluginExceptionCode.FILE_WRITE_PROTECTED };
            }
            catch (Exception e)
            {
                // Anything else, including the InvalidDataException thrown for an undecodable
                // record, gets the GENERIC code.
                throw new PluginException(e.ToString(), e) { ErrorCode = PluginExceptionCode.GENERIC };
            }
        }

        /// <summary>
        /// The exam document of an SCP-ECG record: patient, exam data, the rhythm leads and the
        /// interpretation statement when there is one.
        /// </summary>
        private static string ScpToXml(byte[] scp)
        {
            // The decoded record is disposed when the using block ends, which is after ToXml has
            // produced the string.
            using (SCP2000 record = SCP2000.SCPDecode(scp, false))
            {
                if (record == null)
                {
                    // Send turns this into a PluginException with the GENERIC code.
                    throw new InvalidDataException("empty SCP record");
                }

                // Reused as the out target for sex, race, priority and department in turn; each
                // SCPGetInteger call overwrites it.
                int value;
                SingleLeadExam exam = new SingleLeadExam();

                // The record carries no database key.
                exam.PatientDemographics = new PatientDemographics
                {
                    Key = 0,
                    LastName = record.SCPGetString(TAGS.LASTNAME),
                    FirstName = record.SCPGetString(TAGS.FIRSTNAME),
                    PatientId = record.SCPGetString(TAGS.ID),
                    DateOfBirth = record.SCPGetDate(TAGS.BIRTHDATE),
                };
                record.SCPGetInteger(TAGS.SEX, out value);
                // Only the male and female codes are copied, numerically, into GenderAttribute;
                // any other value leaves Gender unset.
                if (value == (int)SCPDefs.SEX.SEX_MALE || value == (int)SCPDefs.SEX.SEX_FEMALE)
                {
                    exam.PatientDemographics.Gender = (GenderAttribute)value;
                }
                SCP2000.Age age = record.SCPGetAge(TAGS.AGE);
                // An age with unspecified units is left out entirely rather than written without
                // units.
                if (age.type != SCPDefs.AGE_TYPE.AGE_UNITS_UNSPEC)
                {
                    // SCP age units and AgeUnits share their order: years, months, weeks, days, hours.
                    exam.PatientDemographics.Age = new Cyrinor.ECGXmlLibrary.Age { Value = age.value, Units = (AgeUnits)(int)age.type };
                }
                record.SCPGetInteger(TAGS.RACE, out value);
                // Inclusive range check, so only codes from RACE_CAUCASIAN up to RACE_ORIENTAL are
                // copied; other codes leave Race unset.
                if (value >= (int)SCPDefs.RACE.RACE_CAUCASIAN && value <= (int)SCPDefs.RACE.RACE_ORIENTAL)
                {
                    exam.PatientDemographics.Race = (RaceAttribute)value;
                }

                // A record without an exam date takes the current time; acquisition, creation and
                // last modification all get this one value.
                DateTime acquired = record.SCPGetDate(TAGS.EXAMHDATE) ?? DateTime.Now;
                record.SCPGetInteger(TAGS.STAT, out value);
                string serial = record.SCPGetString(TAGS.ACQ_SERNUM);
                // Any non-zero STAT value marks the exam Stat. NullIfEmpty turns empty text fields
                // into null, and an empty or missing serial becomes "UNKNOWN".
                exam.ExamData = new ExamData
                {
                    DataType = DataType.Resting,
                    Priority = value != 0 ? Priority.Stat : Priority.Normal,
                    AcquisitionDateTime = acquired,
                    CreationDateTime = acquired,
                    LastModifyDateTime = acquired,
                    DepartmentName = NullIfEmpty(record.SCPGetString(TAGS.ACQ_DEPARTMENT)),
                    ReasonForStudy = NullIfEmpty(record.SCPGetString(TAGS.INDICATION)),
                    Notes = NullIfEmpty(record.SCPGetString(TAGS.FREETEXT)),
                    Device = new AcquiringDevice
                    {
                        Vendor = DeviceVendor.Cyrinor,
                        Type = DeviceType.Ecg,
                        Model = NullIfEmpty(record.SCPGetString(TAGS.ACQDEV_MODEL)),
                        Serial = String.IsNullOrEmpty(serial) ? "UNKNOWN" : serial,
                    },
                };
                // DepartmentId is set only when SCPGetInteger returns non-zero for this tag;
                // otherwise it keeps its default.
                if (record.SCPGetInteger(TAGS.ACQDEV_DEP_NUM, out value) != 0)
                {
                    exam.ExamData.DepartmentId = value;
                }

                string accessionNumber = record.SCPGetString(TAGS.ACCESSIONNUMBER);
                // OrderInformation is created only when there is an accession number.
                if (!String.IsNullOrEmpty(accessionNumber))
                {
                    exam.OrderInformation = new OrderInformation { AccessionNumber = accessionNumber };
                }

                // Only the rhythm lead set is exported; no other lead set of the record is read.
                SCP2000.LeadSet rhythm = record.SCPFetchRhythmLeadsSet();
                List<Lead> leads = new List<Lead>();
                for (int i = 0; i < rhythm.LeadsCount; i++)
                {
                    LeadId id;
                    // Leads without samples, or whose code has no entry in LEAD_IDS, are skipped,
                    // so the exported list can be shorter than LeadsCount.
                    if (rhythm.Samples[i].LeadData == null || !LEAD_IDS.TryGetValue(rhythm.Samples[i].LeadID, out id))
                    {
                        continue;
                    }
                    // Each 16-bit sample becomes two bytes in the host's memory order: a lead of
                    // 5000 samples gives a 10000-byte array, and BlockCopy fills all of it.
                    byte[] data = new byte[rhythm.Samples[i].LeadData.Length * sizeof(short)];
                    Buffer.BlockCopy(rhythm.Samples[i].LeadData, 0, data, 0, data.Length);
                    leads.Add(new Lead { Id = id, WaveFormData = data });
                }
                // Turns the sample period in microseconds into an integer rate: 2000 µs gives
                // 1000000 / 2000 = 500 Hz and 3 µs gives 333; a period of zero or less gives 0
                // instead of dividing by zero.
                int samplesPerSecond = rhythm.SamplesDuration_us > 0 ? 1000000 / rhythm.SamplesDuration_us : 0;
                // NumberOfLeads and LeadCount count the exported leads, not the leads in the
                // record; the bytes per channel use the set's SamplesCount at two bytes per
                // sample.
                exam.Ecg = new Ecg
                {
                    WaveformType = WaveformType.Rhythm,
                    NumberOfLeads = leads.Count,
                    SamplingFrequency = new Frequency { Value = samplesPerSecond, Units = FrequencyUnits.Hertz },
                    LeadData = new LeadData
                    {
                        LeadBytePerSampleChannel = sizeof(short),
                        LeadBytePerChannel = rhythm.SamplesCount * sizeof(short),
                        LeadSamplePerSec = samplesPerSecond,
                        LeadSamplesCount = rhythm.SamplesCount,
                        LeadAmplitudeUnitsPerBit = new Amplitude { Value = rhythm.SamplesLSB_nV, Units = LeadAmplitudeUnits.NanoVolts },
                        LeadCount = leads.Count,
                        Lead = leads,
                    },
                };

                string conclusion = record.SCPGetString(TAGS.INT_STATEMENT);
                // Annotations, with an empty EcgMeasures, exist only when the record has an
                // interpretation statement.
                if (!String.IsNullOrEmpty(conclusion))
                {
                    exam.Annotations = new Annotations { Conclusion = conclusion, Measures = new EcgMeasures() };
                }

                // Always an empty Measures object; no measurements are taken from the record.
                exam.Measures = new Measures();

                return exam.ToXml();
            }
        }

        /// <summary>
        /// Lets empty text fields reach the document as null rather than as empty strings.
        /// </summary>
        private static string NullIfEmpty(string value)
        {
            return String.IsNullOrEmpty(value) ? null : value;
        }

        public View UserControl
        {
            get
            {
                // Built on first use and reused afterwards, keeping this instance as BindingContext.
                if (_myCntPage == null)
                {
                    InitializeUserControl();
                }
                return _myCntPage;
            }
        }

        /// <summary>
        /// Binds the page to this instance, so the Entry edits PathFolderOut through its getter and
        /// setter.
        /// </summary>
        private void InitializeUserControl()
        {
            _myCntPage = new FDAXMLControl();
            _myCntPage.BindingContext = this;
            // Entry.TextProperty binds two-way by default, so typing writes straight into
            // Settings.Parameters.
            _myCntPage.txtPathFolderOut.SetBinding(Entry.TextProperty, new Binding(FIELDS.PathFolderOut.ToString()));
            // The label text is copied once, so later translation changes do not reach a page that
            // is already built.
            _myCntPage.lblPathFolderOut.Text = lblPathFolderOut;
        }

        /// <summary>
        /// The context this plug-in hands out; it only carries the raw SCP bytes that Send
        /// converts.
        /// </summary>
        public class PluginContext : IPluginContext
        {
            public byte[] scp { get; set; }
        }
    }
}
