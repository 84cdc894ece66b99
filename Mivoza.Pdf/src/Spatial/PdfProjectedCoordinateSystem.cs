/*
 * Marks a coordinate system dictionary as projected by setting its Type to PROJCS, or wraps an
 * existing dictionary unchanged.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Spatial
{
    public class PdfProjectedCoordinateSystem : PdfCoordinateSystem
    {
        public PdfProjectedCoordinateSystem()
        {
            cosCoodinateSystem[PdfNames.Type] = PdfNames.PROJCS;
        }

        internal PdfProjectedCoordinateSystem(PdfCosDictionary dictionary)
        {
            cosCoodinateSystem = dictionary; 
        }
    }
}
