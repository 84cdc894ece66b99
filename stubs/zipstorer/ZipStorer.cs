// Stand-in for ZipStorer, the small zip-archive library that Cyrinor.Plugin's TouchPlugManager uses to
// unpack plug-in archives (*.cab, which are zip files). That library is not served by a package registry;
// this replacement has only the members TouchPlugManager calls and hands the work on to
// System.IO.Compression.ZipArchive.
using System.Collections.Generic;

namespace System.IO.Compression
{
    public class ZipStorer
    {
        /// <summary>An entry of the archive's central directory.</summary>
        public class ZipFileEntry
        {
            public string FilenameInZip;
            public DateTime ModifyTime;

            public override string ToString()
            {
                return FilenameInZip;
            }
        }

        private ZipArchive _archive;

        /// <summary>Kept for the callers; entry names are read as the archive declares them.</summary>
        public bool EncodeUTF8 { get; set; }

        public ZipStorer() { }

        public static ZipStorer Open(string filename, FileAccess access)
        {
            return Open(new FileStream(filename, FileMode.Open, access == FileAccess.Read ? FileAccess.Read : FileAccess.ReadWrite), access, false);
        }

        /// <summary>The stream is read from its start; it stays open after Close.</summary>
        public static ZipStorer Open(Stream stream, FileAccess access)
        {
            return Open(stream, access, true);
        }

        private static ZipStorer Open(Stream stream, FileAccess access, bool leaveOpen)
        {
            if (stream.CanSeek) { stream.Position = 0; }
            ZipArchiveMode mode = access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update;
            return new ZipStorer { _archive = new ZipArchive(stream, mode, leaveOpen) };
        }

        /// <summary>Files of the archive (folder entries left out).</summary>
        public List<ZipFileEntry> ReadCentralDir()
        {
            List<ZipFileEntry> entries = new List<ZipFileEntry>();
            foreach (ZipArchiveEntry entry in _archive.Entries)
            {
                if (entry.FullName.EndsWith("/")) { continue; }
                entries.Add(new ZipFileEntry { FilenameInZip = entry.FullName, ModifyTime = entry.LastWriteTime.LocalDateTime });
            }
            return entries;
        }

        /// <summary>
        /// Writes the entry to filename, creating its folder. The file is written beside and then moved
        /// into place, so a file already in use (a loaded assembly) is replaced rather than overwritten.
        /// </summary>
        public bool ExtractFile(ZipFileEntry entry, string filename)
        {
            ZipArchiveEntry zipEntry = _archive.GetEntry(entry.FilenameInZip);
            if (zipEntry == null) { return false; }

            string folder = Path.GetDirectoryName(Path.GetFullPath(filename));
            Directory.CreateDirectory(folder);
            string temp = filename + "." + Guid.NewGuid().ToString("N") + ".tmp";
            zipEntry.ExtractToFile(temp, true);
            File.SetLastWriteTime(temp, entry.ModifyTime);
            File.Move(temp, filename, true);
            return true;
        }

        public void Close()
        {
            if (_archive != null) { _archive.Dispose(); _archive = null; }
        }
    }
}
