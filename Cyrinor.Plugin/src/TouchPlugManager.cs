/*
 * Loads ECG plug-ins through MEF from zip archives with a .cab extension and exposes the composed
 * ITouchPlug instances in Plugins. Each archive is unpacked into its own folder, wrapped in a
 * DirectoryCatalog of its DLLs, and added to one AggregateCatalog unless a catalog already added
 * carries the same plug-in name metadata. Archives come either from folders (the per-user
 * Documents and Local Application Data "touchECG/plugins" folders, then an optional caller path)
 * or from named streams. Scan order decides which duplicate wins. CheckPath and CheckDirectory
 * resolve and create those folders, and ParseDobDatePattern is a separate static date helper.
 */
namespace Cyrinor.plugin
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.Reflection;
    using System.IO;
    using System.IO.Compression;
    using Cyrinor.ECG.SCPDefs;

    /// <summary>
    /// The manager is itself an attributed part. Because IHost carries InheritedExport, passing
    /// this instance to ComposeParts also offers it to plug-ins that import IHost.
    /// </summary>
    [Export]
    public class TouchPlugManager : IHost
    {
        public enum PATH_TYPE_OUTPUT
        {
            /// <summary>Standard path</summary>
            APPLICATION,

            /// <summary>Documents path</summary>
            DOCUMENTS,

            /// <summary>App Data Local path</summary>
            APP_DATA_LOCAL,
        }

        private const String TC3_ROOT_PATH = "touchECG/";
        /// <summary>
        /// Relative folder name that CheckPath resolves under each user root, and the base folder
        /// for archives unpacked from streams.
        /// </summary>
        private const String DIR_PLUGIN = "plugins";
        /// <summary>
        /// Export metadata key whose value identifies a plug-in; an archive whose value matches one
        /// already in the catalog is left out.
        /// </summary>
        private const String KEY_PLUGIN_NAME = "Cyrinor.plugin.name";

        /// <summary>
        /// The container owns the composed plug-in instances, so it is kept for the manager's
        /// lifetime rather than dropped after composition.
        /// </summary>
        private CompositionContainer _container;

        /// <summary>
        /// Filled by ComposeParts at the end of ComposeSimple with one instance per ITouchPlug
        /// export found in the accepted archives.
        /// </summary>
        [ImportMany]
        public IEnumerable<ITouchPlug> Plugins { get; set; }

        #region [ Interface: IHost ]

        public String Version
        {
            get
            {
                Version version = Assembly.GetEntryAssembly().GetName().Version;

                return String.Concat(
                    version.Major.ToString(),
                    ".",
                    version.Minor.ToString(),
                    ".",
                    version.Build.ToString(),
                    ".",
                    version.Revision.ToString());
            }
        }

        #endregion [ Interface: IHost ]

        /// <summary>
        /// Each key names the subfolder of "plugins" that its archive is unpacked into.
        /// </summary>
        public TouchPlugManager(Dictionary<String, System.IO.Stream> streamAssets)
        {
            ComposeSimple(streamAssets);
        }

        /// <summary>TouchPlugManager</summary>
        /// <param name="pathPlugIns">Path of plugins</param>
        public TouchPlugManager(String pathPlugIns)
        {
            // The given folder is scanned after the two per-user folders, so a plug-in name
            // already found there wins over one in this folder.
            ComposeSimple(pathPlugIns);
        }

        /// <summary>
        /// An empty path adds no folder to the scan list, so only the Documents and Local
        /// Application Data folders are read.
        /// </summary>
        public TouchPlugManager()
        {
            ComposeSimple(String.Empty);
        }

        /// <summary>Compose Simple</summary>
        /// <param name="pathPlugIns">Path of plugins</param>
        private void ComposeSimple(String pathPlugIns)
        {
            AggregateCatalog catalog = new AggregateCatalog();

            #region [ Tripla lettura dei plugins da ...]

            // The order of this list is the precedence order for archives that declare the same
            // plug-in name.
            List<String> listFileCab = new List<String>();

            // Documents
            String sPath = DIR_PLUGIN;
            // With "plugins" and DOCUMENTS, CheckPath turns sPath into
            // "<Documents>/touchECG/plugins/" and creates missing folders. It returns false when
            // the Documents root itself is absent. sPath is overwritten through ref, so it is
            // reset before the next call.
            if (CheckPath(ref sPath, PATH_TYPE_OUTPUT.DOCUMENTS)) { listFileCab.Add(sPath); }

            // LocalApplicationData
            sPath = DIR_PLUGIN;
            if (CheckPath(ref sPath, PATH_TYPE_OUTPUT.APP_DATA_LOCAL)) { listFileCab.Add(sPath); }

            // pathPlugIns: base directory
            if (!String.IsNullOrEmpty(pathPlugIns)) { listFileCab.Add(pathPlugIns); }

            #endregion [ Tripla lettura dei plugins da ...]

            #region [ Incapsula dll nei file con estensione .cab ]

            foreach (String sDirPlugIns in listFileCab)
            {
                // Unlike the two per-user folders, pathPlugIns is not checked, so it must name an
                // existing folder when it is non-empty.
                foreach (String sFileCab in Directory.GetFiles(sDirPlugIns, "*.cab"))
                {
                    // All archives share one temp root, with a subfolder per scanned folder and
                    // inside it one named after the archive file, so two archives with the same
                    // file name in different folders keep their extracted files apart.
                    String sTempPathCab = Path.Combine(Path.GetTempPath(), "touchECG", listFileCab.IndexOf(sDirPlugIns).ToString());

                    // ExtractCab returns the folder it filled, and the catalog reads only the DLLs
                    // directly inside it.
                    DirectoryCatalog subCatalogDirectory = new DirectoryCatalog(ExtractCab(sFileCab, sTempPathCab), "*.dll");
                    AggregateCatalog subCatalog = new AggregateCatalog(subCatalogDirectory);

                    // If several exports carry the name key, the last value read is kept. An
                    // archive with no such key keeps an empty name.
                    String sPluginName = String.Empty;
                    foreach (ComposablePartDefinition ctdef in subCatalog.Parts)
                    {
                        foreach (ExportDefinition edef in ctdef.ExportDefinitions)
                        {
                            foreach (var o in edef.Metadata)
                            {
                                if (o.Key == KEY_PLUGIN_NAME)
                                {
                                    sPluginName = o.Value.ToString();
                                }
                            }
                        }
                    }

                    // The flag stays true once set, even though break only leaves the innermost
                    // loop, so the remaining iterations cannot clear it.
                    Boolean isAlreadyPlugin = false;
                    foreach (ComposablePartCatalog ccatalog in catalog.Catalogs)
                    {
                        foreach (ComposablePartDefinition ctdef in ccatalog.Parts)
                        {
                            foreach (ExportDefinition edef in ctdef.ExportDefinitions)
                            {
                                foreach (var o in edef.Metadata)
                                {
                                    if (o.Key == KEY_PLUGIN_NAME && o.Value.ToString() == sPluginName)
                                    {
                                        isAlreadyPlugin = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // A skipped archive still leaves its extracted files in the temp folder.
                    if (!isAlreadyPlugin) { catalog.Catalogs.Add(subCatalog); }
                }
            }

            #endregion [ Incapsula dll nei file con estensione .cab ]

            _container = new CompositionContainer(catalog);
            // Composition runs only once, after every accepted archive is in the catalog, so
            // Plugins reflects the whole set.
            AttributedModelServices.ComposeParts(_container, this);
        }


        /// <summary>Compose Simple</summary>
        /// <param name="streamAssets">Streams of the plugin archives</param>
        private void ComposeSimple(Dictionary<String, System.IO.Stream> streamAssets)
        {
            AggregateCatalog catalog = new AggregateCatalog();

            #region [ Incapsula dll nei file con estensione .cab ]

            // Archives are taken in the dictionary's enumeration order, and that order decides
            // which duplicate name is kept.
            foreach (var item in streamAssets)
            {
                // Every stream archive extracts into its own subfolder of the relative "plugins"
                // folder, named after its key, so the DirectoryCatalog reads only its DLLs.
                DirectoryCatalog subCatalogDirectory = new DirectoryCatalog(ExtractCab(item), "*.dll");
                AggregateCatalog subCatalog = new AggregateCatalog(subCatalogDirectory);

                String sPluginName = String.Empty;
                foreach (ComposablePartDefinition ctdef in subCatalog.Parts)
                {
                    foreach (ExportDefinition edef in ctdef.ExportDefinitions)
                    {
                        foreach (var o in edef.Metadata)
                        {
                            if (o.Key == KEY_PLUGIN_NAME)
                            {
                                sPluginName = o.Value.ToString();
                            }
                        }
                    }
                }

                Boolean isAlreadyPlugin = false;
                foreach (ComposablePartCatalog ccatalog in catalog.Catalogs)
                {
                    foreach (ComposablePartDefinition ctdef in ccatalog.Parts)
                    {
                        foreach (ExportDefinition edef in ctdef.ExportDefinitions)
                        {
                            foreach (var o in edef.Metadata)
                            {
                                if (o.Key == KEY_PLUGIN_NAME && o.Value.ToString() == sPluginName)
                                {
                                    isAlreadyPlugin = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (!isAlreadyPlugin) { catalog.Catalogs.Add(subCatalog); }
            }

            #endregion [ Incapsula dll nei file con estensione .cab ]

            _container = new CompositionContainer(catalog);
            AttributedModelServices.ComposeParts(_container, this);
        }

        /// <summary>Extract a cab archive</summary>
        /// <param name="fileCab">cab to be uncompress</param>
        /// <param name="outputFolder">folder generated for this cab</param>
        /// <returns>Foldere number of cab name</returns>
        private String ExtractCab(String fileCab, String outputFolder)
        {
            // Returns an empty string instead of throwing when the archive file is missing.
            if (!File.Exists(fileCab)) { return String.Empty; }

            // For example, ".../plugins/ecg.cab" with outputFolder "<temp>/touchECG/0" is unpacked
            // into "<temp>/touchECG/0/ecg".
            String folderCab = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(fileCab));

            if (!Directory.Exists(folderCab)) { Directory.CreateDirectory(folderCab); }

            // The full path with a trailing separator keeps the prefix test below from accepting a
            // sibling folder such as ".../ecg2".
            String sFullFolderCab = Path.GetFullPath(folderCab);
            if (!sFullFolderCab.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                sFullFolderCab += Path.DirectorySeparatorChar;
            }

            ZipStorer zip = null;
            try
            {
                zip = ZipStorer.Open(fileCab, FileAccess.Read);
                List<ZipStorer.ZipFileEntry> dir = zip.ReadCentralDir();

                foreach (ZipStorer.ZipFileEntry entry in dir)
                {
                    // Keeps the entry's subfolder. For "lib/a.dll", sPath becomes "lib//", giving
                    // "<folderCab>/lib//a.dll"; an entry with no folder gives an empty sPath.
                    String sPath = Path.GetDirectoryName(entry.FilenameInZip);
                    if (sPath != String.Empty) { sPath += "//"; }
                    String sPathFinale = Path.Combine(folderCab, sPath + Path.GetFileName(entry.FilenameInZip));

                    // An entry whose resolved path falls outside folderCab, such as "../x.dll", is
                    // skipped without an error.
                    if (!Path.GetFullPath(sPathFinale).StartsWith(sFullFolderCab, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // A file is written only when it is missing or its creation time differs from
                    // the entry's modification time. Otherwise the copy on disk is kept.
                    if (!File.Exists(sPathFinale) || new FileInfo(sPathFinale).CreationTime != entry.ModifyTime)
                    {
                        // A failed extraction throws, which aborts the whole composition in the
                        // constructor.
                        if (!zip.ExtractFile(entry, sPathFinale))
                        {
                            throw new Exception("error ZipStorer.ExtractFile(" + entry + "," + sPathFinale + ")");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The archive is closed on both success and failure.
                if (zip != null) { zip.Close(); }
            }

            // Returns folderCab as built, not the full path computed for the containment check.
            return folderCab;
        }

        /// <summary>
        /// Unpacks a stream archive into "plugins/&lt;key&gt;/", resolved against the current
        /// working directory. Entry folders are dropped, so two entries with the same file name in
        /// different subfolders write to the same file.
        /// </summary>
        private String ExtractCab(KeyValuePair<String, System.IO.Stream> item)
        {
            ZipStorer zip = new ZipStorer();

            String sPathFinale = String.Empty;
            using (var ms = new System.IO.MemoryStream())
            {
                // The whole stream is copied from its current position into memory before the
                // archive is opened on the copy.
                item.Value.CopyTo(ms); // Save Stream as 

                zip.EncodeUTF8 = true;
                zip = ZipStorer.Open(ms, FileAccess.Read);

                List<ZipStorer.ZipFileEntry> dir = zip.ReadCentralDir();

                foreach (ZipStorer.ZipFileEntry entry in dir)
                {
                    sPathFinale = Path.Combine(DIR_PLUGIN + "/", item.Key, Path.GetFileName(entry.FilenameInZip));

                    if (!System.IO.File.Exists(sPathFinale) || new FileInfo(sPathFinale).CreationTime != entry.ModifyTime)
                    {
                        if (!zip.ExtractFile(entry, sPathFinale))
                        {
                            throw new Exception("error ZipStorer.ExtractFile(" + entry + "," + sPathFinale + ")");
                        }
                    }
                }
            }

            // Every entry resolves into the same "plugins/<key>" folder, so the folder of the last
            // entry is that folder.
            return Path.GetDirectoryName(sPathFinale);
        }

        #region [ Helper method ]

        /// <summary>Check path</summary>
        /// <param name="sPath">Path to be checked</param>
        /// <param name="pathTypeOutput">Path output</param>
        /// <returns>True if path not exist, creates it</returns>
        private static Boolean CheckPath(ref String sPath, PATH_TYPE_OUTPUT pathTypeOutput)
        {
            // The path is classified once, after backslashes are turned into forward slashes.
            Boolean isDrivePath = false;    // Type: C:/Documento
            Boolean isNetPath = false;      // Type: //server.example/Documento
            Boolean isAbsolutePath = false; // Type: /appcyrinor o \appcyrinor
            Boolean isHomeRefPath = false;  // Type: /Temp o \Temp  wher the first dir is: /Temp/* or \Temp\*

            // A blank path resolves to nothing and returns false.
            if (sPath.Trim() == String.Empty) { return false; }
            sPath = sPath.Replace('\\', '/');

            // A colon in second place marks a drive path such as "C:/x"; a leading "//" marks a
            // network path. Both are only checked for existence at the end, never created or
            // rebased.
            if (sPath.IndexOf(':') == 1) { isDrivePath = true; }
            if (sPath.IndexOf("//") == 0) { isNetPath = true; }

            // A leading slash is treated as relative to the chosen root; the slash is removed at
            // the rebase step below.
            if (sPath.StartsWith("/") && !(isDrivePath || isNetPath))
            {
                isAbsolutePath = true;
                isHomeRefPath = true;
            }

            // A path with no leading slash, such as "plugins", also goes through the rebase
            // branch.
            if (!sPath.StartsWith("/") && !(isDrivePath || isNetPath) && !isHomeRefPath)
            {
                isAbsolutePath = true;
                isHomeRefPath = false;
            }

            Boolean isEndingWithSlash = false;
            if (sPath.EndsWith("/") && !(isDrivePath || isNetPath))
            {
                isEndingWithSlash = true;
            }

            // For example, "plugins" with DOCUMENTS becomes "plugins/", then
            // "<Documents>/touchECG/plugins/", and that folder is created if needed.
            if (isAbsolutePath && !(isDrivePath || isNetPath))
            {
                if (isHomeRefPath) { sPath = sPath.Remove(0, 1); }
                if (!isEndingWithSlash) { sPath += "/"; }

                String sPatRootCheck = String.Empty;

                switch (pathTypeOutput)
                {
                    case PATH_TYPE_OUTPUT.APPLICATION:
                        sPatRootCheck = AppDomain.CurrentDomain.BaseDirectory;
                        break;

                    case PATH_TYPE_OUTPUT.DOCUMENTS:
                        sPatRootCheck = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        break;

                    case PATH_TYPE_OUTPUT.APP_DATA_LOCAL:
                    default:
                        sPatRootCheck = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        break;
                }

                sPatRootCheck = sPatRootCheck.Replace('\\', '/');
                // The root folder itself must already exist; it is never created here.
                if (!CheckDirectory(sPatRootCheck, false)) { return false; }
                if (!sPatRootCheck.EndsWith("/")) { sPatRootCheck += "/"; }

                // The per-user roots get a "touchECG/" folder, created on demand. The application
                // folder is used as it is.
                if (pathTypeOutput != PATH_TYPE_OUTPUT.APPLICATION)
                {
                    if (!CheckDirectory(sPatRootCheck + TC3_ROOT_PATH, true))
                    {
                        return false;
                    }
                }

                if (pathTypeOutput == PATH_TYPE_OUTPUT.APPLICATION)
                {
                    sPath = sPatRootCheck + sPath;
                }
                else
                {
                    sPath = sPatRootCheck + TC3_ROOT_PATH + sPath;
                }

                Boolean isNotFoundCreate = false;
                // Only folders under the per-user roots are created. Under the application folder,
                // a missing target returns false.
                if (pathTypeOutput != PATH_TYPE_OUTPUT.APPLICATION) { isNotFoundCreate = true; }

                if (!CheckDirectory(sPath, isNotFoundCreate)) { return false; }

                return true;
            }
            else
            {
                // Drive and network paths keep only the slash conversion and must already exist.
                if (!CheckDirectory(sPath, false)) { return false; }

                return true;
            }
        }

        /// <summary>Check Directory</summary>
        /// <param name="sDirPath">Directory path to be checked</param>
        /// <param name="isNotFoundCreate"></param>
        /// <returns>True if directory exist or was created</returns>
        private static Boolean CheckDirectory(String sDirPath, Boolean isNotFoundCreate)
        {
            Boolean isCheck = false;

            // An existing folder returns true whether or not creation is allowed.
            if (Directory.Exists(sDirPath)) { return true; }
            if (!isNotFoundCreate) { return isCheck; }

            try
            {
                // A creation failure returns false instead of throwing, so CheckPath reports it
                // the same way as a missing folder.
                Directory.CreateDirectory(sDirPath);
                isCheck = true;
            }
            catch (Exception)
            {
                isCheck = false;
            }

            return isCheck;
        }

        /// <summary>
        ///      Dans le fichier .XML, le nombre de caractère est variable suivant la précision désirée.
        ///// ・"YYYYMMDD" ： Il contient l'année, le mois et le jour.
        ///// ・"YYYYMM"   ： Le jour ne figure pas.
        ///// ・"YYYY"     ： Le mois et le jour ne figure pas.
        /// </summary>
        /// <param name="dobDatePattern">Field types of the Date</param>
        /// <param name="dateValue">Date to be parsed</param>
        /// <returns>The date converted from the inoput string value</returns>
        public static DateTime ParseDobDatePattern(DOB_DATE_PATTERN dobDatePattern, String dateValue)
        {
            // This initial pattern is always replaced in the switch below.
            String sDatePattern = "d";

            switch (dobDatePattern)
            {
                // For example, "198503" parses as 1 March 1985, and "1985" under DOB_DATE_YYYY
                // parses as 1 January 1985.
                case DOB_DATE_PATTERN.DOB_DATE_YYYYMM:
                    {
                        sDatePattern = "yyyyMM";
                        break;
                    }
                case DOB_DATE_PATTERN.DOB_DATE_YYYY:
                    {
                        sDatePattern = "yyyy";
                        break;
                    }
                // Any other pattern value expects all eight digits, for example "19850317".
                default:
                    {
                        sDatePattern = "yyyyMMdd";
                        break;
                    }
            }
            // The invariant culture makes the result independent of the device locale. Text that
            // does not match the pattern throws a FormatException.
            return DateTime.ParseExact(dateValue, sDatePattern, System.Globalization.CultureInfo.InvariantCulture);
        }

        #endregion [ Helper method ]
    }
}
