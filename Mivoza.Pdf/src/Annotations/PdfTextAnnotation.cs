/*
 * Implements the sticky-note text annotation: its properties read and write entries of the
 * annotation dictionary, and changes to a known icon name, the interior colour or the outline
 * colour regenerate a 20 by 20 Form XObject appearance through BuildAppearance. The public
 * constructor writes defaults and builds the appearance at once. The internal constructor wraps an
 * existing dictionary, enforces a minimum size and fills in a missing interior colour.
 * BuildAppearance writes an optional opacity state, the outline and interior colours and one fixed
 * icon path, compresses the stream, and installs it both as the AP entry and as the cached
 * appearance that NormalAppearance returns.
 */
using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Defines a text annotation that displays a pop-up window for entering and editing text, 
	/// with the look of a sticky note on the page.
	/// </summary>
	public class PdfTextAnnotation : PdfMarkupAnnotation
	{
		/// <summary>
		/// Initializes a new instance of the Mivoza.Pdf.Annotations.PdfTextAnnotation class.
		/// </summary>
		public PdfTextAnnotation() : base()
		{
			// Defaults are the Note icon, a 20 by 20 Rect and a white C array. They are set before
			// BuildAppearance, which reads them.
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Text;
			AnnotationDictionary[PdfNames.Name] = PdfNames.Note;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 20, 20 });
			AnnotationDictionary[PdfNames.C] = new PdfCosArray(new double[] { 1, 1, 1 });
			annotationType = PdfAnnotationType.Text;
			NoZoom = true;
			NoRotate = true;
			base.Print = true;
			BuildAppearance();
		}

		/// <summary>
		/// Wraps a dictionary already present in a document. No default Name or C is written here,
		/// so IconName and the colours come from the loaded dictionary.
		/// </summary>
		internal PdfTextAnnotation(PdfCosDictionary dictionary) : base(dictionary)
		{

			annotationType = PdfAnnotationType.Text;

			/* check the width and height */
			PdfStandardRectangle vrect = PageRectangle;

			// A rectangle narrower or shorter than 20 gets width 20, and its bottom moves to 20
			// below the top, so the top edge stays fixed. For example, 100,100 to 110,130 has
			// width 10, so LLY becomes 130 - 20 = 110.
			if (vrect.Width < 20 || vrect.Height < 20)
			{
				vrect.Width = 20;
				vrect.LLY = vrect.URY - 20;
			}

			/* check color */
			if (InteriorColor == null)
			{
				// Going through the InteriorColor setter also rebuilds the appearance, so a
				// dictionary without C leaves this constructor with a generated white-filled icon.
				InteriorColor = PdfRgbColor.White;
			}

			/* check color */
			if (OutlineColor == null)
			{
				OutlineColor = PdfRgbColor.Black;
			}
		}

		#region Annotation Appearance stream

		/// <summary>
		/// Each icon string is a content-stream fragment in the 0..20 box declared as BBox in
		/// BuildAppearance. It relies on the colours and opacity written before it, so keep these
		/// strings free of their own resources.
		/// </summary>
		private static String commentIconContent = " 0 i 0.60 w 4 M 1 j 0 J []0 d 19.62 7.52 m 19.62 5.72 18.12 4.26 16.28 4.26 c 9.07 4.25 l 4.93 0.32 l 6.03 4.26 l 3.70 4.26 l 1.86 4.26 0.36 5.72 0.36 7.52 c 0.36 14.37 l 0.36 16.17 1.86 17.63 3.70 17.63 c 16.28 17.63 l 18.12 17.63 19.62 16.17 19.62 14.37 c 19.62 7.52 l h B 0 g 3.87 14.41 m 3.70 14.41 3.57 14.28 3.57 14.11 c 3.57 13.95 3.70 13.81 3.87 13.81 c 16.10 13.81 l 16.27 13.81 16.41 13.95 16.41 14.11 c 16.41 14.28 16.27 14.41 16.10 14.41 c 3.87 14.41 l h f 3.87 11.23 m 3.70 11.23 3.57 11.10 3.57 10.93 c 3.57 10.76 3.70 10.63 3.87 10.63 c 16.10 10.63 l 16.27 10.63 16.41 10.76 16.41 10.93 c 16.41 11.10 16.27 11.23 16.10 11.23 c 3.87 11.23 l h f 3.87 8.05 m 3.70 8.05 3.57 7.91 3.57 7.75 c 3.57 7.58 3.70 7.45 3.87 7.45 c 12.84 7.45 l 13.01 7.45 13.15 7.58 13.15 7.75 c 13.15 7.91 13.01 8.05 12.84 8.05 c 3.87 8.05 l h f ";

		/// <summary>
		/// Fills the shape with the interior colour, then sets the stroke to black with 0 G before
		/// stroking, so the OutlineColor written earlier does not reach this outline; the Circle,
		/// Cross, RightArrow and RightPointer strings do the same.
		/// </summary>
		private static String checkIconContent = " 0 i  15.30 16.62 m 9.51 12.17 6.22 5.87 5.96 5.56 c 5.77 6.06 4.79 8.89 4.73 9.92 c 2.99 9.02 0.31 8.84 y 3.28 5.03 5.87 0.30 v 6.02 0.32 7.64 7.10 18.65 13.45 c 16.32 15.02 15.26 16.59 15.30 16.62 c h f 0 G 0.61 w 4 M 1 j 0 J []0 d  15.30 16.62 m 9.51 12.17 6.22 5.87 5.96 5.56 c 5.77 6.06 4.79 8.89 4.73 9.92 c 2.99 9.02 0.31 8.84 y 3.28 5.03 5.87 0.30 v 6.02 0.32 7.64 7.10 18.65 13.45 c 16.32 15.02 15.26 16.59 15.30 16.62 c h S";

		private static String circleIconContent = " 0 i  9.97 19.59 m 4.68 19.59 0.40 15.28 0.40 9.97 c 0.40 4.66 4.68 0.36 9.97 0.36 c 15.26 0.36 19.55 4.66 19.55 9.97 c 19.55 15.28 15.26 19.59 9.97 19.59 c 9.97 3.40 m 6.36 3.40 3.42 6.34 3.42 9.97 c 3.42 13.60 6.36 16.55 9.97 16.55 c 13.59 16.55 16.52 13.60 16.52 9.97 c 16.52 6.34 13.59 3.40 9.97 3.40 c h f 0 G 0.60 w 4 M 1 j 0 J []0 d  9.97 19.59 m 4.68 19.59 0.40 15.28 0.40 9.97 c 0.40 4.66 4.68 0.36 9.97 0.36 c 15.26 0.36 19.55 4.66 19.55 9.97 c 19.55 15.28 15.26 19.59 9.97 19.59 c 9.97 3.40 m 6.36 3.40 3.42 6.34 3.42 9.97 c 3.42 13.60 6.36 16.55 9.97 16.55 c 13.59 16.55 16.52 13.60 16.52 9.97 c 16.52 6.34 13.59 3.40 9.97 3.40 c h S ";

		private static String crossIconContent = " 0 i  19.49 17.40 m 17.46 19.43 l 9.98 11.96 l 2.57 19.38 l 0.54 17.35 l 7.95 9.93 l 0.53 2.51 l 2.56 0.48 l 9.98 7.90 l 17.45 0.43 l 19.48 2.46 l 12.01 9.93 l 19.49 17.40 l h f 0 G 0.59 w 4 M 0 j 0 J []0 d  19.49 17.40 m 17.46 19.43 l 9.98 11.96 l 2.57 19.38 l 0.54 17.35 l 7.95 9.93 l 0.53 2.51 l 2.56 0.48 l 9.98 7.90 l 17.45 0.43 l 19.48 2.46 l 12.01 9.93 l 19.49 17.40 l h S ";

		/// <summary>
		/// The circle is filled and stroked with the annotation colours by B, then 1 1 1 rg
		/// switches the fill to white for the question mark drawn on top.
		/// </summary>
		private static String helpIconContent = " 0 i 0.59 w 4 M 1 j 0 J []0 d  19.62 9.96 m 19.62 4.64 15.31 0.33 9.99 0.33 c 4.67 0.33 0.36 4.64 0.36 9.96 c 0.36 15.28 4.67 19.59 9.99 19.59 c 15.31 19.59 19.62 15.28 19.62 9.96 c h B 1 1 1 rg 5.58 12.79 m 5.58 13.36 5.76 13.93 6.12 14.51 c 6.48 15.09 7.01 15.57 7.70 15.95 c 8.40 16.33 9.20 16.52 10.13 16.52 c 10.99 16.52 11.75 16.36 12.40 16.04 c 13.06 15.73 13.57 15.30 13.93 14.75 c 14.29 14.21 14.47 13.61 14.47 12.97 c 14.47 12.47 14.37 12.03 14.16 11.65 c 13.96 11.27 13.71 10.94 13.43 10.67 c 13.15 10.39 12.64 9.93 11.91 9.28 c 11.71 9.09 11.54 8.93 11.42 8.79 c 11.30 8.65 11.21 8.52 11.14 8.41 c 11.09 8.29 11.04 8.18 11.01 8.06 c 10.97 7.95 10.92 7.74 10.86 7.45 c 10.74 6.84 10.39 6.53 9.80 6.53 c 9.49 6.53 9.23 6.63 9.02 6.83 c 8.81 7.03 8.71 7.33 8.71 7.73 c 8.71 8.23 8.78 8.66 8.94 9.02 c 9.09 9.39 9.30 9.71 9.56 9.98 c 9.81 10.26 10.16 10.59 10.59 10.96 c 10.97 11.30 11.25 11.55 11.42 11.72 c 11.59 11.88 11.73 12.07 11.85 12.28 c 11.96 12.49 12.02 12.71 12.02 12.96 c 12.02 13.43 11.84 13.83 11.49 14.16 c 11.14 14.48 10.68 14.64 10.13 14.64 c 9.48 14.64 9.00 14.48 8.69 14.15 c 8.38 13.82 8.12 13.34 7.91 12.69 c 7.71 12.03 7.32 11.69 6.76 11.69 c 6.43 11.69 6.15 11.81 5.92 12.04 c 5.69 12.27 5.58 12.52 5.58 12.79 c 9.90 3.07 m 9.54 3.07 9.22 3.19 8.95 3.42 c 8.68 3.65 8.55 3.98 8.55 4.40 c 8.55 4.77 8.68 5.08 8.94 5.34 c 9.20 5.59 9.52 5.72 9.90 5.72 c 10.27 5.72 10.58 5.59 10.84 5.34 c 11.09 5.08 11.22 4.77 11.22 4.40 c 11.22 3.99 11.09 3.66 10.82 3.42 c 10.55 3.19 10.25 3.07 9.90 3.07 c h B ";

		private static String insertIconContent = " 0 i 0.59 w 4 M 0 j 0 J []0 d  10.01 0.33 m 0.54 0.33 l 5.27 8.35 l 10.01 16.36 l 14.74 8.35 l 19.47 0.33 l 10.01 0.33 l h B ";

		private static String keyIconContent = " 0 i  9.17 10.50 m 9.85 11.19 l 9.89 11.43 9.74 11.45 v 9.50 11.48 8.97 11.35 8.61 11.77 c 8.03 12.45 10.02 14.27 8.43 15.86 c 7.18 17.11 6.21 16.52 4.78 15.96 c 4.38 16.31 3.22 16.91 1.79 15.54 c 0.42 14.11 1.02 12.95 1.37 12.55 c 0.81 11.12 0.22 10.15 1.47 8.89 c 3.06 7.31 4.88 9.30 5.56 8.72 c 5.98 8.36 5.85 7.83 5.88 7.59 c 5.90 7.44 6.14 7.47 y 6.83 8.16 l 8.85 6.13 l 9.96 6.18 l 11.19 4.95 l 11.48 3.76 l 12.46 2.78 l 13.42 2.89 l 14.19 2.12 l 13.81 1.03 l 14.28 0.55 l 16.61 0.62 l 17.30 1.30 l 17.33 2.34 l 9.17 10.50 l 3.61 13.72 m 3.27 13.37 2.76 13.32 2.48 13.61 c 2.20 13.89 2.25 14.40 2.59 14.74 c 2.93 15.08 3.44 15.13 3.72 14.85 c 4.01 14.57 3.96 14.06 3.61 13.72 c h f 0.59 w 4 M 1 j 0 J []0 d  9.17 10.50 m 9.85 11.19 l 9.89 11.43 9.74 11.45 v 9.50 11.48 8.97 11.35 8.61 11.77 c 8.03 12.45 10.02 14.27 8.43 15.86 c 7.18 17.11 6.21 16.52 4.78 15.96 c 4.38 16.31 3.22 16.91 1.79 15.54 c 0.42 14.11 1.02 12.95 1.37 12.55 c 0.81 11.12 0.22 10.15 1.47 8.89 c 3.06 7.31 4.88 9.30 5.56 8.72 c 5.98 8.36 5.85 7.83 5.88 7.59 c 5.90 7.44 6.14 7.47 y 6.83 8.16 l 8.85 6.13 l 9.96 6.18 l 11.19 4.95 l 11.48 3.76 l 12.46 2.78 l 13.42 2.89 l 14.19 2.12 l 13.81 1.03 l 14.28 0.55 l 16.61 0.62 l 17.30 1.30 l 17.33 2.34 l 9.17 10.50 l 3.61 13.72 m 3.27 13.37 2.76 13.32 2.48 13.61 c 2.20 13.89 2.25 14.40 2.59 14.74 c 2.93 15.08 3.44 15.13 3.72 14.85 c 4.01 14.57 3.96 14.06 3.61 13.72 c h S 1 1 0 RG 9.26 9.04 m 8.88 8.66 l 16.55 0.99 l 16.93 1.36 l 9.26 9.04 l h f";

		private static String newParagraphIconContent = " 0 i 0.58 w 4 M 0 j 0 J []0 d 6.49 8.83 m 0.58 8.83 l 3.53 14.10 l 6.49 19.37 l 9.44 14.10 l 12.39 8.83 l 6.49 8.83 l h B 1 1 0 RG 0.97 0.12 m 0.97 7.13 l 2.77 7.13 l 4.18 4.56 l 4.58 3.82 4.98 2.95 5.29 2.16 c 5.31 2.16 l 5.22 3.08 5.19 4.03 5.19 5.09 c 5.19 7.13 l 6.60 7.13 l 6.60 0.12 l 4.99 0.12 l 3.54 2.82 l 3.13 3.58 2.68 4.48 2.36 5.30 c 2.32 5.30 l 2.37 4.36 2.39 3.37 2.39 2.23 c 2.39 0.12 l 0.97 0.12 l h f 7.93 7.03 m 8.41 7.12 9.07 7.18 10.01 7.18 c 10.96 7.18 11.64 6.99 12.10 6.61 c 12.53 6.26 12.81 5.68 12.81 5.00 c 12.81 4.30 12.60 3.72 12.20 3.33 c 11.67 2.83 10.89 2.60 9.98 2.60 c 9.78 2.60 9.60 2.61 9.46 2.64 c 9.46 0.12 l 7.93 0.12 l 7.93 7.03 l 9.46 3.85 m 9.59 3.82 9.75 3.81 9.97 3.81 c 10.79 3.81 11.29 4.24 11.29 4.94 c 11.29 5.59 10.87 5.97 10.09 5.97 c 9.78 5.97 9.57 5.95 9.46 5.92 c 9.46 3.85 l h f ";

		private static String noteIconContent = " 0 i 0.61 w 4 M 0 j 0 J []0 d  11.28 0.54 m 11.70 0.88 11.65 7.15 y 17.69 6.79 17.53 6.54 v 17.44 6.41 11.07 0.36 11.28 0.54 c h B 10.97 0.41 m 11.48 0.41 11.80 1.25 11.79 2.30 c 11.78 3.98 11.79 5.98 y 14.71 5.98 16.36 6.00 v 17.11 6.00 17.61 6.41 17.62 6.84 c 17.62 8.26 17.62 19.65 y 0.38 19.65 l 0.38 0.40 l 10.97 0.42 l B 0 g 4.36 15.91 m 4.23 15.91 4.12 15.75 4.12 15.55 c 4.12 15.36 4.23 15.20 4.36 15.20 c 13.79 15.20 l 13.92 15.20 14.03 15.36 14.03 15.55 c 14.03 15.75 13.92 15.91 13.79 15.91 c 4.36 15.91 l h f 4.36 12.16 m 4.23 12.16 4.12 12.00 4.12 11.81 c 4.12 11.61 4.23 11.45 4.36 11.45 c 13.79 11.45 l 13.92 11.45 14.03 11.61 14.03 11.81 c 14.03 12.00 13.92 12.16 13.79 12.16 c 4.36 12.16 l h f 4.36 8.41 m 4.23 8.41 4.12 8.25 4.12 8.06 c 4.12 7.86 4.23 7.70 4.36 7.70 c 11.27 7.70 l 11.41 7.70 11.51 7.86 11.51 8.06 c 11.51 8.25 11.41 8.41 11.27 8.41 c 4.36 8.41 l h f ";

		private static String paragraphIconContent = " 0 i 0.59 w 4 M 1 j 0 J []0 d  0.52 14.81 m 1.36 19.69 6.83 19.71 10.61 19.43 c 10.61 13.02 10.61 6.73 10.61 0.37 c 10.14 0.37 9.67 0.37 9.01 0.37 c 9.01 6.24 9.01 11.54 9.01 17.78 c 8.32 17.78 7.86 17.78 7.20 17.78 c 7.20 11.92 7.20 6.19 7.20 0.37 c 6.69 0.37 6.25 0.37 5.65 0.37 c 5.65 3.29 5.65 5.79 5.65 8.77 c 2.43 8.63 -0.03 11.59 0.52 14.81 c h B ";

		private static String rightArrowIconContent = " 0 i  12.89 13.65 m 9.12 13.65 l 14.45 8.32 l 0.34 8.32 l 0.34 5.65 l 14.45 5.65 l 9.12 0.31 l 12.89 0.31 l 19.56 6.98 l 12.89 13.65 l h f 0 G 0.59 w 4 M 0 j 0 J []0 d  12.89 13.65 m 9.12 13.65 l 14.45 8.32 l 0.34 8.32 l 0.34 5.65 l 14.45 5.65 l 9.12 0.31 l 12.89 0.31 l 19.56 6.98 l 12.89 13.65 l h S ";

		private static String rightPointerIconContent = " 0 i  19.17 8.42 m 0.61 16.25 l 3.93 8.42 l 0.61 0.59 l 19.17 8.42 l h f 0 G 0.59 w 4 M 0 j 0 J []0 d  19.17 8.42 m 0.61 16.25 l 3.93 8.42 l 0.61 0.59 l 19.17 8.42 l h S ";

		private static String starIconContent = " 0 i 0.59 w 4 M 1 j 0 J []0 d  9.96 18.61 m 12.93 12.60 l 19.56 11.64 l 14.76 6.96 l 15.89 0.36 l 9.96 3.47 l 4.04 0.36 l 5.17 6.96 l 0.37 11.64 l 7.00 12.60 l 9.96 18.61 l h B ";

		private static String upArrowIconContent = " 0 i 0.59 w 4 M 1 j 0 J []0 d  0.42 7.29 m 9.38 19.64 l 18.59 7.29 l 12.75 7.84 l 12.75 0.36 l 6.13 0.36 l 6.13 7.84 l 0.42 7.29 l h B ";

		private static String upLeftArrowIconContent = " 0 i 0.59 w 4 M 1 j 0 J []0 d 2.93 1.36 m 0.41 16.55 l 15.78 14.20 l 11.25 10.47 l 16.61 5.11 l 11.93 0.43 l 6.57 5.79 l 2.93 1.36 l h B";

		#endregion
		#region Properties

		/// <summary>
		/// Gets or sets the state of the annotation.
		/// </summary>
		public PdfTextAnnotationState State
		{
			// StateModel only gives the fallback when State is missing or unrecognised: Review
			// gives None and Marked gives Unmarked. A recognised State value then overrides it.
			// For example, StateModel Marked with no State reads as Unmarked, while State Accepted
			// reads as Accepted under either model.
			get
			{
				PdfTextAnnotationState returnValue = PdfTextAnnotationState.NoState;
				String stateModel = AnnotationDictionary.GetString("/StateModel", "");

				if (stateModel == "Review")
				{
					returnValue = PdfTextAnnotationState.None;
				}
				else if (stateModel == "Marked")
				{
					returnValue = PdfTextAnnotationState.Unmarked;
				}

				String state = AnnotationDictionary.GetString("/State", "");

				if (state == "NoState") { returnValue = PdfTextAnnotationState.NoState; }
				else if (state == "Marked") { returnValue = PdfTextAnnotationState.Marked; }
				else if (state == "Unmarked") { returnValue = PdfTextAnnotationState.Unmarked; }
				else if (state == "Accepted") { returnValue = PdfTextAnnotationState.Accepted; }
				else if (state == "Rejected") { returnValue = PdfTextAnnotationState.Rejected; }
				else if (state == "Cancelled") { returnValue = PdfTextAnnotationState.Cancelled; }
				else if (state == "Completed") { returnValue = PdfTextAnnotationState.Completed; }
				else if (state == "None") { returnValue = PdfTextAnnotationState.None; }

				return returnValue;
			}
			set
			{
				// Comparing with the current State skips writing when nothing changes, so
				// reassigning the same state leaves the dictionary untouched.
				if (value != State)
				{
					if (value == PdfTextAnnotationState.NoState)
					{
						// NoState clears both keys together, so the getter's fallback from
						// StateModel cannot report a stale state afterwards.
						AnnotationDictionary[PdfNames.State] = null;
						AnnotationDictionary[PdfNames.StateModel] = null;
					}
					else
					{
						// The enum member name is stored as the State string, which matches the
						// strings the getter compares against, so each value reads back as itself.
						AnnotationDictionary[PdfNames.State] = new PdfCosString(value.ToString());

						if (value == PdfTextAnnotationState.Marked || value == PdfTextAnnotationState.Unmarked)
						{
							AnnotationDictionary[PdfNames.StateModel] = new PdfCosString("Marked");
						}
						else
						{
							AnnotationDictionary[PdfNames.StateModel] = new PdfCosString("Review");
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns or sets the text annotation name.
		/// </summary>
		public String IconName
		{
			get
			{
				// The stored name keeps its leading slash, so Substring(1) removes it before
				// unescaping. When Name is absent, the default "/" yields an empty string, which
				// matches no icon in BuildAppearance.
				return PdfSyntaxHelper.UnescapeName(AnnotationDictionary.GetString("/Name", "/").Substring(1));
			}
			set
			{
				// Both null and empty are rejected because an empty name would store a bare slash.
				if (value == null || value == "")
				{
					throw new ArgumentNullException("Name");
				}

				if (value != IconName)
				{
					// Only names accepted by AllocateNode rebuild the appearance. Other names are
					// stored after EscapeName and leave the current appearance as it is.
					if (PdfTextAnnotationName.IsKnownName(value))
					{
						AnnotationDictionary[PdfNames.Name] = new PdfCosName("/" + value);
						BuildAppearance();
					}
					else
					{
						AnnotationDictionary[PdfNames.Name] = new PdfCosName("/" + PdfSyntaxHelper.EscapeName(value));
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the annotation interior or fill color.
		/// </summary>
		public PdfColor InteriorColor
		{
			get
			{
				PdfColor returnValue = null;
				// Only arrays of 1, 3 or 4 numbers map to Gray, RGB or CMYK. A missing C or any
				// other length returns null, which makes BuildAppearance skip the fill colour.
				PdfCosArray cArray = AnnotationDictionary[PdfNames.C] as PdfCosArray;
				if (cArray != null)
				{
					double[] c = cArray.GetDoubleArray();
					switch (c.Length)
					{
						case 1:
							{
								returnValue = new PdfGrayColor(c[0]);
								break;
							}
						case 3:
							{
								// RGB components from 0 to 1 are rounded to bytes by adding 0.5
								// before the truncating cast. For example, 0.5 gives 128.0, so
								// 128, and 1 gives 255.5, so 255.
								returnValue = new PdfRgbColor((Byte)(c[0] * 255 + 0.5), (Byte)(c[1] * 255 + 0.5), (Byte)(c[2] * 255 + 0.5));
								break;
							}
						case 4:
							{
								returnValue = new PdfCmykColor(c[0], c[1], c[2], c[3]);
								break;
							}
					}
				}

				return returnValue;
			}
			set
			{
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("InteriorColor", "InteriorColor must be Gray, RGB or CMYK.");
					}
					else
					{
						double[] components = value.Components;
						AnnotationDictionary[PdfNames.C] = new PdfCosArray(components);
					}
				}
				else
				{
					// Clearing C is allowed here, unlike OutlineColor, because BuildAppearance
					// writes the interior colour only when one is present.
					AnnotationDictionary[PdfNames.C] = null;
				}
				// Runs after both the null and non-null branches, so even clearing the colour
				// regenerates the appearance, which is then drawn without a fill colour.
				BuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets the annotation outline color.
		/// </summary>
		public PdfColor OutlineColor
		{
			get
			{
				PdfColor returnValue = new PdfRgbColor(0, 0, 0);
				// The outline colour lives under this private key, not under a standard entry.
				// When the key is absent or its array has another length, the getter falls back to
				// black, so it never returns null.
				PdfCosArray cArray = AnnotationDictionary["/XFPDF:OC"] as PdfCosArray;
				if (cArray != null)
				{
					double[] c = cArray.GetDoubleArray();
					switch (c.Length)
					{
						case 1:
							{
								returnValue = new PdfGrayColor(c[0]);
								break;
							}
						case 3:
							{
								returnValue = new PdfRgbColor((Byte)(c[0] * 255 + 0.5), (Byte)(c[1] * 255 + 0.5), (Byte)(c[2] * 255 + 0.5));
								break;
							}
						case 4:
							{
								returnValue = new PdfCmykColor(c[0], c[1], c[2], c[3]);
								break;
							}
					}
				}

				return returnValue;
			}
			set
			{
				// Unlike InteriorColor, null is rejected because BuildAppearance always writes the
				// outline colour.
				if (value == null)
				{
					throw new ArgumentNullException("OutlineColor");
				}

				if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
				{
					throw new ArgumentOutOfRangeException("OutlineColor", "OutlineColor must be Gray, RGB or CMYK.");
				}
				else
				{
					double[] components = value.Components;
					AnnotationDictionary["/XFPDF:OC"] = new PdfCosArray(components);
				}
				BuildAppearance();
			}
		}

		/// <summary>
		/// Gets or sets a flag specifying whether the annotation should initially be displayed open.
		/// </summary>
		public bool Open
		{
			get
			{
				// A missing Open entry reads as false. Setting Open writes only the flag and does
				// not rebuild the appearance.
				return AnnotationDictionary.GetBool("/Open", false);
			}
			set
			{
				AnnotationDictionary[PdfNames.Open] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Returns or sets the appearance used by the Viewer application when the annotation is not selected.
		/// </summary>
		public override PdfAnnotationAppearance NormalAppearance
		{
			get
			{
				return appearance;
			}
			set
			{
				// Casting to object forces a reference comparison, so assigning the same instance
				// again does nothing.
				if ((object)appearance != (object)value)
				{
					appearance = value;
					if (appearance != null)
					{
						/* set AP in annotation dict */
						PdfCosDictionary ap = new PdfCosDictionary();
						ap[PdfNames.N] = appearance.ContentStreamContainer;
						AnnotationDictionary[PdfNames.AP] = ap;
						// Marks the appearance as supplied by the caller. BuildAppearance still
						// replaces it whenever an icon name or colour change calls it.
						isStandardAppearance = false;
						/* update rect */
						PdfVisualRectangle vrect = VisualRectangle;
						if (vrect != null)
						{
							// The visual rectangle takes the custom appearance's size, replacing
							// the 20 by 20 default.
							vrect.Width = appearance.Width;
							vrect.Height = appearance.Height;
							// Without a page there is no conversion to page space, so Rect keeps
							// its old value.
							if (page != null)
							{
								PdfStandardRectangle srect = PageSpaceHelper.VisualToPageRectangle(vrect, page);
								AnnotationDictionary[PdfNames.Rect] = srect.CosArray;
							}
						}
					}
					else
					{
						// A null appearance removes AP, but the cached appearance field becomes
						// null too, so NormalAppearance then returns null until the next rebuild.
						AnnotationDictionary[PdfNames.AP] = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets a location of the annotation.
		/// </summary>
		public PdfPoint Location
		{
			get
			{
				if (VisualRectangle != null)
				{
					// Reports the top-left corner, which is the same corner the Location setter
					// places.
					return new PdfPoint(VisualRectangle.Left, VisualRectangle.Top);
				}
				else
				{
					return null;
				}
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Location");
				}
				else
				{
					// Goes through base.VisualRectangle because this class's own setter always
					// throws. The size is always 20 by 20, even after a custom NormalAppearance
					// resized the rectangle.
					base.VisualRectangle = new PdfVisualRectangle(value.X, value.Y, 20, 20);
				}
			}
		}

		/// <summary>
		/// Gets the visual rectangle of the annotation.
		/// </summary>
		public override PdfVisualRectangle VisualRectangle
		{
			get
			{
				return base.VisualRectangle;
			}
			set
			{
				// Rejecting direct rectangle changes keeps the icon size fixed; only Location may
				// move it.
				throw new InvalidOperationException("VisualRectangle property cannot be set for text annotations, use the Location property instead.");
			}
		}
		#endregion

		internal override void BuildAppearance()
		{
			PdfCosStream apStream = new PdfCosStream();
			apStream[PdfNames.Type] = PdfNames.XObject;
			apStream[PdfNames.Subtype] = PdfNames.Form;
			apStream[PdfNames.FormType] = new PdfCosNumber(1);

			PdfCosArray procset = new PdfCosArray();
			procset.Add(PdfNames.PDF);

			PdfCosDictionary resources = new PdfCosDictionary();
			resources[PdfNames.ProcSet] = procset;
			String extGStateCorpus = "";
			// The graphics state is added only for opacity in the range 0 up to but not including
			// 1. A value of 1 or more, or a negative one, writes no state, and the icon draws
			// fully opaque.
			if (Opacity < 1)
			{
				if (Opacity >= 0)
				{
					PdfCosDictionaryContainer extGState = new PdfCosDictionaryContainer();
					extGState[PdfNames.Type] = PdfNames.ExtGState;
					extGState[PdfNames.CA] = new PdfCosNumber(Opacity);
					extGState[PdfNames.ca] = new PdfCosNumber(Opacity);
					PdfCosDictionary m = new PdfCosDictionary();
					m["/Opacity"] = extGState;
					resources[PdfNames.ExtGState] = m;
					// CA and ca receive the same value, so strokes and fills share the opacity.
					// For example, Opacity 0.5 gives CA 0.5 and ca 0.5. The resource name Opacity
					// here must match the name used by this gs operator.
					extGStateCorpus = "/Opacity gs\r\n";
				}
			}

			apStream[PdfNames.Resources] = resources;

			// The box matches the 0..20 coordinates of every icon string, whatever size Rect has.
			double[] bbox = { 0, 0, 20, 20 };
			apStream[PdfNames.BBox] = new PdfCosArray(bbox);

			apStream.InternalStream = new PdfBlockStream();

			/* add opacity state */
			PdfTokenWriter.WriteText(apStream.InternalStream, extGStateCorpus);

			/* add pen ( outline color )*/
			int outCount = OutlineColor.WriteComponents(doubleBuffer, 0);
			// OutlineColor never returns null, so its components are written unconditionally. The
			// last argument is true for the outline and false for the interior below.
			PdfTokenWriter.WriteColor(apStream.InternalStream, doubleBuffer, 0, outCount, true);

			/* add interior color */
			if (InteriorColor != null)
			{
				// When no interior colour exists, no fill colour is written, and fills in the icon
				// use the PDF initial fill colour, black.
				outCount = InteriorColor.WriteComponents(doubleBuffer, 0);
				PdfTokenWriter.WriteColor(apStream.InternalStream, doubleBuffer, 0, outCount, false);
			}

			// A name that matches no case writes no path, leaving a stream that holds only the
			// opacity and colour operators and so draws nothing.
			switch (IconName)
			{
				case "Check":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, checkIconContent);
						break;
					}
				case "Circle":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, circleIconContent);
						break;
					}
				// Both spellings draw the same speech-bubble icon.
				case "Comment":
				case "Comments":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, commentIconContent);
						break;
					}
				case "Cross":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, crossIconContent);
						break;
					}
				case "Help":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, helpIconContent);
						break;
					}
				case "Insert":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, insertIconContent);
						break;
					}
				case "Key":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, keyIconContent);
						break;
					}
				case "NewParagraph":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, newParagraphIconContent);
						break;
					}
				case "Note":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, noteIconContent);
						break;
					}
				case "Paragraph":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, paragraphIconContent);
						break;
					}
				case "RightArrow":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, rightArrowIconContent);
						break;
					}
				case "RightPointer":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, rightPointerIconContent);
						break;
					}
				case "Star":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, starIconContent);
						break;
					}
				case "UpArrow":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, upArrowIconContent);
						break;
					}
				case "UpLeftArrow":
					{
						PdfTokenWriter.WriteText(apStream.InternalStream, upLeftArrowIconContent);
						break;
					}
			}

			// The Filter entry declares the data as FlateDecode, so this line and the next must
			// change together.
			apStream.InternalStream = Filter.Compress(apStream.InternalStream);
			apStream[PdfNames.Filter] = PdfNames.FlateDecode;

			// The new AP holds only N, so any other appearance entries present before are dropped.
			PdfCosDictionary t = new PdfCosDictionary();
			t[PdfNames.N] = apStream;
			AnnotationDictionary[PdfNames.AP] = t;
			// The cached appearance is replaced on every rebuild, so a custom NormalAppearance is
			// overwritten by any later change that calls BuildAppearance.
			appearance = new PdfAnnotationAppearance(apStream);
		}
	}
}
