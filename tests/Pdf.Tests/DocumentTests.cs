/*
 * Each test builds a document with the library, saves it to a fresh path from PdfTestFiles.NewPath
 * and then checks the saved file. The checks either run the file through PdfTestFiles
 * (AssertValid, PdfInfo, Qpdf) or load it back with PdfFixedDocument and compare what was set.
 * SavePages gives the extract and merge tests source files whose pages can be told apart by width,
 * so page identity and order show up as plain numbers. The duplicate-image test calls a non-public
 * static merger through reflection, and the password test is a theory that runs once for each kind
 * in SecurityHandlers.
 */
using System.IO;
using System.Reflection;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Spatial;
using Mivoza.Pdf.Standards;
using Mivoza.Pdf.Utilities;

namespace Pdf.Tests
{
    /// <summary>
    /// The document jobs of the library: create and load, extract pages, merge, passwords.
    /// </summary>
    public class DocumentTests
    {
        /// <summary>
        /// Saves a document whose pages have the given widths (height 500).
        /// </summary>
        private static string SavePages(params double[] widths)
        {
            // A fresh document per call. The returned path is the only handle to the result, so
            // callers reopen it from disk.
            PdfFixedDocument document = new PdfFixedDocument();
            foreach (double width in widths)
            {
                // Pages.Add returns the new page, so width and height are set on the page that is
                // actually in the document. The heights are all the same so that width alone
                // identifies a page, for example 300, 400 and 500 for three pages.
                PdfPage page = document.Pages.Add();
                page.Width = width;
                page.Height = 500;
            }
            string path = PdfTestFiles.NewPath();
            document.Save(path);
            return path;
        }

        [Fact]
        public void CreatedDocumentLoadsBackWithItsInformation()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation();
            document.DocumentInformation.Title = "ECG report";
            document.DocumentInformation.Author = "Zoë Müller";
            document.DocumentInformation.CosDictionary["/PatientId"] = new PdfCosString("A-17 (test)");
            string path = PdfTestFiles.NewPath();
            document.Save(path);

            PdfTestFiles.AssertValid(path);
            // The null argument is the password. This file has no encryption, so PdfInfo needs
            // none.
            Assert.Contains("ECG report", PdfTestFiles.PdfInfo(path, null));
            PdfFixedDocument loaded = new PdfFixedDocument(path);
            Assert.Equal(2, loaded.Pages.Count);
            Assert.Equal("ECG report", loaded.DocumentInformation.Title);
            Assert.Equal("Zoë Müller", loaded.DocumentInformation.Author);
            Assert.Equal("A-17 (test)", loaded.DocumentInformation.CosDictionary.GetKeyValueAsString("/PatientId", null));
        }


        [Fact]
        public void ExtractedPageMakesANewDocument()
        {
            string source = SavePages(300, 400, 500);
            PdfFixedDocument extracted = new PdfFixedDocument();
            // The extraction and the save both happen inside this using block, so the source
            // stream stays open until the extracted pages have been written out.
            using (FileStream stream = File.OpenRead(source))
            {
                PdfFile file = new PdfFile(stream);
                Assert.Equal(3, file.PageCount);
                // Per the assertions below, ExtractPages(1, 1) yields exactly one page, the one at
                // zero-based position 1. With SavePages(300, 400, 500) that is the 400-wide page.
                foreach (PdfPage page in file.ExtractPages(1, 1))
                {
                    extracted.Pages.Add(page);
                }
                string path = PdfTestFiles.NewPath();
                extracted.Save(path);
                PdfTestFiles.AssertValid(path);
                PdfFixedDocument loaded = new PdfFixedDocument(path);
                Assert.Single(loaded.Pages);
                Assert.Equal(400, loaded.Pages[0].Width);
            }
        }

        [Fact]
        public void MergedFileHoldsThePagesOfBothFilesInOrder()
        {
            string first = SavePages(300, 400);
            string second = SavePages(500);
            string merged = PdfTestFiles.NewPath();

            PdfMerger.MergeFiles(merged, new[] { first, second });

            PdfTestFiles.AssertValid(merged);
            PdfFixedDocument loaded = new PdfFixedDocument(merged);
            Assert.Equal(3, loaded.Pages.Count);
            Assert.Equal(300, loaded.Pages[0].Width);
            Assert.Equal(400, loaded.Pages[1].Width);
            Assert.Equal(500, loaded.Pages[2].Width);
        }

        /// <summary>A PDF/A save over an existing file that fails validation (no XMP metadata) leaves the file as it was.</summary>
        [Fact]
        public void FailedPdfASaveKeepsTheExistingFile()
        {
            // The existing file at path is a valid one-page PDF. Its bytes are kept so that any
            // change after the failed save can be detected.
            string path = SavePages(300);
            byte[] before = File.ReadAllBytes(path);
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();

            Assert.Throws<PdfAAggregateException>(() => PdfAFormatter.Save(document, path, PdfAFormat.PdfA3a));
            Assert.Equal(before, File.ReadAllBytes(path));
        }

        /// <summary>Names are byte strings: a name holding a raw byte (0x80) is loaded and saved back unchanged.</summary>
        [Fact]
        public void NameWithARawByteIsSavedBackUnchanged()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation();
            document.DocumentInformation.CosDictionary["/Kind"] = new PdfCosName("/A\u0080B");
            string path = PdfTestFiles.NewPath();
            document.Save(path);
            Assert.Contains("/A\u0080B", File.ReadAllText(path, System.Text.Encoding.Latin1));

            string resaved = PdfTestFiles.NewPath();
            // Loading and saving again puts the name through the parser as well as the writer. The
            // second Contains only passes if the byte survives both.
            new PdfFixedDocument(path).Save(resaved);
            PdfTestFiles.AssertValid(resaved);
            Assert.Contains("/A\u0080B", File.ReadAllText(resaved, System.Text.Encoding.Latin1));
        }

        /// <summary>Two images alike in size, depth and colour space but not in pixels are not merged as duplicates.</summary>
        [Fact]
        public void ImagesWithDifferentPixelsAreNotMergedAsDuplicates()
        {
            // Both image streams share this dictionary text, so only their data ("AB" against
            // "CD") differs. Objects are numbered in order from 1, as the references assume: 1
            // catalog, 2 page tree, 3 and 4 pages, 5 and 6 images.
            string image = "/Type /XObject /Subtype /Image /Width 2 /Height 1 /ColorSpace /DeviceGray /BitsPerComponent 8";
            string page = "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 20 10] /Resources << /XObject << /Im0 {0} 0 R >> >> >>";
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(PdfTestFiles.RawPdf(
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R 4 0 R] /Count 2 >>",
                string.Format(page, 5), string.Format(page, 6),
                PdfTestFiles.RawStream(image, "AB"), PdfTestFiles.RawStream(image, "CD"))));

            // The merger is non-public, so it is found by its type name and method name. Renaming
            // either one breaks this test at run time, not at compile time.
            typeof(PdfFixedDocument).Assembly.GetType("Mivoza.Pdf.NetStandard.DuplicateImageMerger")
                .GetMethod("MergeDuplicateImages", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(PdfFixedDocument) })
                .Invoke(null, new object[] { document });

            // The second page refers to object 6. If the two images had been folded into one, its
            // /Im0 would point at the "AB" data instead of "CD".
            PdfCosDictionary resources = document.Pages[1].CosDictionary["/Resources"] as PdfCosDictionary;
            Assert.Equal("CD"u8.ToArray(), ((resources["/XObject"] as PdfCosDictionary)["/Im0"] as PdfCosStream).Stream);
        }

        [Fact]
        public void ObjectStreamsAndCrossReferenceStreamsAreWrittenAndRead()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation();
            document.DocumentInformation.Title = "Compressed";
            document.XmpMetadata = new PdfXmpMetadata();
            string path = PdfTestFiles.NewPath();
            using (FileStream stream = File.Create(path))
            {
                document.Save(stream, true);
            }
            PdfTestFiles.AssertValid(path);
            Assert.Contains("/ObjStm", File.ReadAllText(path));

            // qpdf rewrites the file with its own object streams and compresses the metadata.
            string rewritten = PdfTestFiles.NewPath();
            // The Qpdf helper writes its output to rewritten. The exit code is asserted with the
            // tool's output as the failure message, so a qpdf error shows up in the test result.
            var result = PdfTestFiles.Qpdf("--object-streams=generate --compress-streams=y \"" + path + "\"", rewritten);
            Assert.True(result.ExitCode == 0, result.Output);
            PdfFixedDocument loaded = new PdfFixedDocument(rewritten);
            Assert.Equal(2, loaded.Pages.Count);
            Assert.Equal("Compressed", loaded.DocumentInformation.Title);
            string resaved = PdfTestFiles.NewPath();
            loaded.Save(resaved);
            PdfTestFiles.AssertValid(resaved);
            Assert.Contains("Compressed", PdfTestFiles.PdfInfo(resaved, null));
        }

        /// <summary>A loaded rectilinear measure gives back the number formats stored in it.</summary>
        [Fact]
        public void LoadedRectilinearMeasureKeepsItsNumberFormats()
        {
            PdfRectilinearMeasure measure = new PdfRectilinearMeasure();
            measure.X = new PdfNumberFormatCollection();
            measure.Distance = new PdfNumberFormatCollection();
            PdfViewport viewport = new PdfViewport();
            viewport.Measure = measure;
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().Viewports = new PdfViewportCollection { viewport };
            string path = PdfTestFiles.NewPath();
            document.Save(path);

            measure = (PdfRectilinearMeasure)new PdfFixedDocument(path).Pages[0].Viewports[0].Measure;
            Assert.NotNull(measure.X);
            Assert.NotNull(measure.Distance);
            Assert.Null(measure.Area);
        }

        /// <summary>
        /// Each string selects a handler in CreateHandler, so adding a kind here also needs a
        /// matching branch there.
        /// </summary>
        public static TheoryData<string> SecurityHandlers => new TheoryData<string> { "RC4-128", "AES-128", "AES-256" };

        private static PdfSecurityHandler CreateHandler(string kind)
        {
            // RC4-128 gets the RC4 handler, and both AES kinds get the AES handler. Only AES-256
            // changes KeySize; the other two keep the handler's default key size. All kinds use
            // the same user and owner passwords.
            PdfStandardSecurityHandler handler = kind == "RC4-128" ? (PdfStandardSecurityHandler)new PdfRc4SecurityHandler() : new PdfAesSecurityHandler();
            if (kind == "AES-256")
            {
                handler.KeySize = 256;
            }
            handler.UserPassword = "user";
            handler.OwnerPassword = "owner";
            return handler;
        }

        [Fact]
        public void IdMapOfALoadedDocumentFindsTheElementStoredUnderAnId()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            // The same section object is both the root of the structure tree and the value stored
            // in the ID map under "rhythm".
            document.StructureTree = new PdfStructureTree();
            PdfStructureElement section = new PdfStructureElement("Sect");
            section.ID = "rhythm";
            document.StructureTree.StructureElements = section;
            document.StructureTree.IdentifierMap = new PdfIdMap();
            document.StructureTree.IdentifierMap["rhythm"] = section;
            string path = PdfTestFiles.NewPath();
            document.Save(path);

            PdfFixedDocument loaded = new PdfFixedDocument(path);
            PdfStructureElement found = loaded.StructureTree.IdentifierMap["rhythm"];
            Assert.NotNull(found);
            Assert.Same(loaded.StructureTree.StructureElements, found);
            Assert.Null(loaded.StructureTree.IdentifierMap["missing"]);
        }

        [Theory]
        [MemberData(nameof(SecurityHandlers))]
        public void PasswordProtectedDocumentOpensOnlyWithThePassword(string kind)
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add();
            document.DocumentInformation = new PdfDocumentInformation();
            document.DocumentInformation.Title = "Secret";
            string path = PdfTestFiles.NewPath();
            using (FileStream stream = File.Create(path))
            {
                // The file is written through the handler from CreateHandler, so it is encrypted
                // with the user password "user" and the owner password "owner".
                document.Save(stream, CreateHandler(kind), false);
            }

            // The validity check and PdfInfo both need the user password to read the encrypted
            // file.
            PdfTestFiles.AssertValid(path, "user");
            Assert.Contains("Secret", PdfTestFiles.PdfInfo(path, "user"));
            PdfFixedDocument loaded = new PdfFixedDocument(path, "user");
            Assert.Equal("Secret", loaded.DocumentInformation.Title);
            // A user password is set, so opening with no password, or with a wrong one, must throw
            // PdfInvalidPasswordException rather than return a document.
            Assert.Throws<PdfInvalidPasswordException>(() => new PdfFixedDocument(path));
            Assert.Throws<PdfInvalidPasswordException>(() => new PdfFixedDocument(path, "wrong"));
        }

    }
}
