/*
 * Draws one ECG report page onto a Graphics surface, and turns a finished PDF stream into bitmaps
 * or printed sheets. PrintPage and PrintAVG run the same sequence: leads, then the short or full
 * header, then the footer, then a watermark for demo data. PrintAVG first forces 25 mm/s, builds a
 * new LeadDrawing and refreshes print.PixeXlmm, so the logo box and the layout follow the new
 * scale. SavePDFToBitmap renders each page in black and white, rotates it and resizes it to 1728
 * pixels wide, then appends it to one stream. PrintPDFToImage renders each page and sends it to a
 * Windows printer, centred on the paper.
 */
using Cyrinor.PDF.UI;
using static Cyrinor.PDF.PDFCore;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Rendering;
using Mivoza.Pdf.Rendering.Imaging;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Cyrinor.PDF
{
	internal partial class PDFSettings
	{
		private bool ShowMeasureAndDiagno = true;

		private float MarginsLeft = 14f;

		private float MarginsRight = 14f;

		private float MarginsTop = 22f;

		private float MarginsBottom = 45f;

		private float CustomReportFooter = 50f;

		public string XmlConfigurationPath { get; set; } = string.Empty;

		/// <summary>
		/// Static, so a single logger is shared by every instance of the partial class.
		/// </summary>
		private static NLog.Logger myLogger = NLog.LogManager.GetCurrentClassLogger();

		public void PrintPage(Graphics graphics, Pdf_LeadsData leadsData, Pdf_PatientData data, Font normalFont, Font boldFont, Font smallFont, Font watermarlFont, PDFPrint print, bool smoothingFilter, int PageNumber)
		{
			myLogger.Info("BEGIN");
			// The logo box stays empty unless the report logo setting is on. When it is on, the
			// box is 40 by 25 mm at the print origin, scaled by pixels per millimetre: at 11.81
			// px/mm that is about 472 by 295 pixels. It is passed to whichever header is drawn.
			RectangleF empty = RectangleF.Empty;
			if (UserSettings.IsReportLogo.GetValueOrDefault())
			{
				empty = new RectangleF(print.SizePrint.X, print.SizePrint.Y, (float)(40.0 * print.PixeXlmm), (float)(25.0 * print.PixeXlmm));
			}
			// Uses the layout already stored in leadsData and the caller's smoothing flag;
			// PrintAVG computes both itself.
			PrintLeads(graphics, print, leadsData, leadsData.ScpLayout, print.SupportColor, smoothingFilter, normalFont, boldFont, smallFont);
			if (UserSettings.ShortHeader.GetValueOrDefault())
			{
				PrintShortHeader(graphics, data, print, normalFont, boldFont, smallFont, empty, PageNumber);
			}
			else
			{
				PrintFullHeader(graphics, data, print, normalFont, boldFont, smallFont, empty, PageNumber);
			}
			// The footer takes the current page and the page total from print, while the header
			// gets the PageNumber argument.
			PrintFooter(graphics, print.CurrentPageNumber, print.DocumentPages, data, print, normalFont);
			if (data.DemoMode)
			{
				PrintWaterMark(graphics, print, watermarlFont);
			}
		}

		public void PrintAVG(Graphics graphics, Pdf_LeadsData LeadsData, int fontSizeHeight, Font normalFont, Font boldFont, Font smallFont, Font watermarkFont, Pdf_PatientData data, PDFPrint print, int PageNumber)
		{
			myLogger.Info("BEGIN");
			// The forced speed is written back into UserSettings, so it stays in effect after this
			// call returns.
			if (UserSettings.Speed.GetValueOrDefault() != PrintSpeed.speed25mms)
			{
				NLog.Logger logger = myLogger;
				PrintSpeed? speed = UserSettings.Speed;
				logger.Warn("Forced AVG to speed from " + speed.ToString() + " to 25mm/s");
				UserSettings.Speed = PrintSpeed.speed25mms;
			}
			// SetPixelDimension must run before PixeXlmm is copied, and that copy must come before
			// the logo rectangle, which is sized with it.
			LeadPDFDrawing = new LeadDrawing(compacted: false);
			LeadPDFDrawing.SetPixelDimension(graphics, UserSettings, LeadsData.Rhythm.SamplesDuration_us);
			print.PixeXlmm = LeadPDFDrawing.SampleDimension.Pixelmm;
			_ = LeadsData.Rhythm.Samples[0].LeadData.Length;
			AutoPrintLayout autoPrintLayout = null;
			// Builds a fresh layout for the plot area with the AVG flag set; PrintPage uses the
			// stored ScpLayout instead.
			autoPrintLayout = LeadPDFDrawing.InitializePrint(print.SizePrintPlot, LeadsData, AVGattachment: true, print.CurrentPageNumber, UserSettings.Speed);
			RectangleF empty = RectangleF.Empty;
			if (UserSettings.IsReportLogo.GetValueOrDefault())
			{
				empty = new RectangleF(print.SizePrint.X, print.SizePrint.Y, (float)(40.0 * print.PixeXlmm), (float)(25.0 * print.PixeXlmm));
			}
			PrintLeads(graphics, print, LeadsData, autoPrintLayout, print.SupportColor, CheckSmoothingFilter(), normalFont, boldFont, smallFont);
			if (UserSettings.ShortHeader.GetValueOrDefault())
			{
				PrintShortHeader(graphics, data, print, normalFont, boldFont, smallFont, empty, PageNumber);
			}
			else
			{
				PrintFullHeader(graphics, data, print, normalFont, boldFont, smallFont, empty, PageNumber);
			}
			PrintFooter(graphics, print.CurrentPageNumber, print.DocumentPages, data, print, normalFont);
			if (data.DemoMode)
			{
				PrintWaterMark(graphics, print, watermarkFont);
			}
		}

		public Stream SavePDFToBitmap(Stream targetStream, short copies, bool InverseColors = false)
		{
			// Convenience overload that uses the default resolution pair 203 and 508.
			return SavePDFToBitmap(targetStream, copies, new PointF(203f, 508f), InverseColors);
		}

		public Stream SavePDFToBitmap(Stream targetStream, short copies, PointF dpi, bool InverseColors = false)
		{
			myLogger.Info("BEGIN");
			MemoryStream memoryStream = new MemoryStream();
			// PointF.IsEmpty is true only when both coordinates are zero, so a pair with just one
			// zero is kept as given.
			if (dpi.IsEmpty)
			{
				dpi = new PointF(203f, 508f);
			}
			PdfFixedDocument pdfFixedDocument = new PdfFixedDocument(targetStream);
			for (int i = 0; i < pdfFixedDocument.Pages.Count; i++)
			{
				using (MemoryStream memoryStream2 = new MemoryStream())
				{
					PdfPageRenderer pdfPageRenderer = new PdfPageRenderer(pdfFixedDocument.Pages[i]);
					PdfRendererSettings pdfRendererSettings = new PdfRendererSettings();
					// The axes are crossed: the X density comes from dpi.Y and the Y density from
					// dpi.X. With the defaults the page renders at 508 across and 203 down. After
					// the 90 degree turn below, the 508 axis runs vertically.
					pdfRendererSettings.DpiX = dpi.Y;
					pdfRendererSettings.DpiY = dpi.X;
					pdfRendererSettings.SnapRectanglesToGrid = false;
					PdfBlackWhiteRenderingSurface pdfBlackWhiteRenderingSurface = pdfPageRenderer.CreateRenderingSurface<PdfBlackWhiteRenderingSurface>(pdfRendererSettings.DpiX, pdfRendererSettings.DpiY);
					pdfBlackWhiteRenderingSurface.BinarizationFilter = new PdfThresholdFilter(DRAW_SIZE_WIDTH_MM);
					pdfRendererSettings.RenderingSurface = pdfBlackWhiteRenderingSurface;
					pdfPageRenderer.ConvertPageToImage(memoryStream2, PdfPageImageFormat.Bitmap, pdfRendererSettings);
					// The rendered bitmap is rewound and passed through the WPF BMP encoder, then
					// reloaded by System.Drawing from a second stream. This gives a GDI+ Bitmap
					// for the inversion, rotation and resize steps.
					memoryStream2.Position = 0L;
					System.Windows.Media.Imaging.BmpBitmapEncoder bmpBitmapEncoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
					bmpBitmapEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(memoryStream2));
					using (MemoryStream memoryStream3 = new MemoryStream())
					{
						bmpBitmapEncoder.Save(memoryStream3);
						memoryStream3.Flush();
						memoryStream3.Position = 0L;
						Bitmap bitmap = (Bitmap)Image.FromStream(memoryStream3);
						memoryStream3.Close();
						if (InverseColors)
						{
							BitmapUtils.InvertImageColor(bitmap);
						}
						// Rotation comes after inversion and before resizing. The 1728 width
						// therefore applies to the rotated image, and the height is taken from the
						// rotated bitmap.
						bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
						Image image = BitmapUtils.ResizeBitmap(bitmap, 1728, bitmap.Height, InverseColors);
						// Every page's BMP is appended to the same output stream with no
						// separator. The stream is returned with its position at the end of the
						// data.
						image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
					}
				}
			}
			return memoryStream;
		}

		public void PrintPDFToImage(Stream targetStream, short copies, bool SupportsColor, ushort DpiImage = 300)
		{
			myLogger.Info("BEGIN");
			// num starts at 300 and can only be raised by the listed resolutions, and anything
			// above 300 is cut back to 300. It therefore ends at 300 and only sets the printer
			// resolution; page rendering uses DpiImage.
			double num = 300.0;
			PdfFixedDocument pdfFixedDocument = new PdfFixedDocument(targetStream);
			foreach (PrinterResolution printerResolution in new PrintDocument().PrinterSettings.PrinterResolutions)
			{
				if (num < (double)printerResolution.X)
				{
					num = printerResolution.X;
				}
			}
			if (num > 300.0 || num == 0.0)
			{
				num = 300.0;
			}
			
			for (int i = 0; i < pdfFixedDocument.Pages.Count; i++)
			{
				using (MemoryStream memStream = new MemoryStream())
				{
					PdfPageRenderer pdfPageRenderer = new PdfPageRenderer(pdfFixedDocument.Pages[i]);
					PdfRendererSettings pdfRendererSettings = new PdfRendererSettings();
					pdfRendererSettings.DpiX = (pdfRendererSettings.DpiY = DpiImage);
					pdfRendererSettings.SnapRectanglesToGrid = false;
					if (SupportsColor)
					{
						pdfPageRenderer.ConvertPageToImage(memStream, PdfPageImageFormat.Bitmap, pdfRendererSettings);
					}
					else
					{
						PdfBlackWhiteRenderingSurface pdfBlackWhiteRenderingSurface = pdfPageRenderer.CreateRenderingSurface<PdfBlackWhiteRenderingSurface>(pdfRendererSettings.DpiX, pdfRendererSettings.DpiX);
						pdfBlackWhiteRenderingSurface.BinarizationFilter = new PdfThresholdFilter(DRAW_SIZE_WIDTH_MM);
						pdfRendererSettings.RenderingSurface = pdfBlackWhiteRenderingSurface;
						pdfPageRenderer.ConvertPageToImage(memStream, PdfPageImageFormat.Bitmap, pdfRendererSettings);
					}
					PrintDocument printDocument = new PrintDocument();
					// With no printer name configured, the default printer is used through
					// StandardPrintController, which prints without a progress dialog. Otherwise
					// the named printer is selected.
					if (string.IsNullOrEmpty(Settings.WindowsPrinterName))
					{
						StandardPrintController standardPrintController = new StandardPrintController();
						printDocument.PrintController = standardPrintController;
					}
					else
					{
						printDocument.PrinterSettings.PrinterName = Settings.WindowsPrinterName;
					}
					printDocument.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
					printDocument.OriginAtMargins = true;
					// Orientation is chosen per page: a page wider than it is tall prints
					// landscape.
					if (pdfFixedDocument.Pages[i].Width > pdfFixedDocument.Pages[i].Height)
					{
						printDocument.DefaultPageSettings.Landscape = true;
					}
					else
					{
						printDocument.DefaultPageSettings.Landscape = false;
					}
					// num2 is hundredths of an inch per centimetre (100 / 2.54), the unit
					// PaperSize uses. So 27.0 * num2 is a 27 cm side of about 1063 units, and 20.2
					// * num2 a 20.2 cm side of about 795 units.
					double num2 = 39.37007874015748;
					printDocument.DefaultPageSettings.PrinterResolution.X = (int)num;
					printDocument.DefaultPageSettings.PrinterResolution.Y = (int)num;
					// num3 and num4 are the offsets that centre a 27 by 20.2 cm image on the
					// paper's height and width. For paper 827 wide and 1169 tall: num3 = (1169 -
					// 1063) / 2 ≈ 53, and num4 = (827 - 795.3) / 2 ≈ 15.9.
					float num3 = (printDocument.DefaultPageSettings.PaperSize.Height - (float)(27.0 * num2)) / 2f;
					float num4 = (printDocument.DefaultPageSettings.PaperSize.Width - (float)(20.2 * num2)) / 2f;
					// The handler runs during each Print call inside this using block, so
					// memStream and the loop's i are still current. The stream is rewound because
					// every copy reloads the image. Landscape pages swap the offsets and sides so
					// that the 27 cm edge runs across.
					printDocument.PrintPage += delegate (object sender, PrintPageEventArgs args)
					{
						memStream.Position = 0L;
						Image image = Image.FromStream(memStream);
						if (pdfFixedDocument.Pages[i].Width > pdfFixedDocument.Pages[i].Height)
						{
							args.Graphics.DrawImage(image, new RectangleF(num3, num4, (float)(27.0 * num2), (float)(20.2 * num2)));
						}
						else
						{
							args.Graphics.DrawImage(image, num4, num3, (float)(20.2 * num2), (float)(27.0 * num2));
						}
					};
					for (int j = -1; j < copies; j++)
					{
						printDocument.Print();
					}
				}
			}
		}
	}
}
