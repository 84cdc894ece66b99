/*
 * Turns a PDF shading dictionary into data a renderer can draw directly.
 * CreateFromCosShadingDictionary reads the shared keys (color space, Background, BBox, Function,
 * Extend), then hands off by ShadingType to a processor. That processor either stores two axial or
 * radial end points, or flattens the shading into triangles appended to the flat Mesh list through
 * AddQuad, AddTriangle and AddVertex. When a color function applies to a parametric value, it is
 * sampled once into the 256-row Function table. Each vertex then carries that single value instead
 * of full color components, which UseFunction records and every later reader of Mesh must respect.
 * Tensor-patch helpers split Bezier patches in half with de Casteljau steps until each piece is
 * emitted as a quad of its corners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.PdfFunctions;
using Mivoza.Pdf.Render.NetStandard;

namespace Mivoza.Pdf.Rendering.Core
{
    /// <summary>
    /// Holds one parsed shading: its parameters plus either two end points (Type 0 or 1) or a
    /// triangle list (Type 2) in Mesh. Instances come from CreateFromCosShadingDictionary, since
    /// the constructor is internal.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicShading
    {
        /// <summary>
        /// Sets defaults that the processors overwrite: an inverted bbox with min greater than max,
        /// a 256-slot background, a 256 by InterpolationCount function table, two false extend
        /// flags, Type 2 and an empty mesh.
        /// </summary>
        internal GraphicShading(PdfCosDictionary shadingDictionary)
        {
            _sourceDictionary = shadingDictionary;
            _bbox = new double[] { 1, 1, -1, -1 };
            _useBackground = false;
            _background = new double[256];
            _useFunction = false;
            // Every row is allocated here because SampleFunction and SampleComponentFunctions
            // write into existing rows rather than replacing them.
            _function = new double[256][];
            for (int i = 0; i < _function.Length; i++)
            {
                _function[i] = new double[InterpolationCount];
            }
            _extend = new bool[2];
            // Type 2 stays for every shading that ends up as triangles, function-based ones
            // included; only the axial and radial processors change it.
            _shadingType = 2;
            _mesh = new List<double>();
        }

        /// <summary>
        /// The dictionary this shading was built from.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosDictionary CosShading
        {
            get { return _sourceDictionary; }
            set { _sourceDictionary = value; }
        }

        /// <summary>
        /// Internal layout code, not the PDF ShadingType: 0 means Mesh holds an axial segment, 1 a
        /// pair of circles, 2 a triangle list. GetBounds relies on these values.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Type
        {
            get { return _shadingType; }
            set { _shadingType = value; }
        }

        /// <summary>
        /// Holds the BBox numbers when the dictionary has them; otherwise the constructor's
        /// inverted default remains.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Bbox
        {
            get { return _bbox; }
            set { _bbox = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfColorSpace ColorSpace
        {
            get { return _colorSpace; }
            set { _colorSpace = value; }
        }

        /// <summary>
        /// Combined with the caller's matrix in GetBounds before mesh points are transformed, so it
        /// has to be set before GetBounds is called on a mesh shading.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfMatrix Matrix
        {
            get { return _matrix; }
            set { _matrix = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfMatrix CTM
        {
            get { return _ctm; }
            set { _ctm = value; }
        }

        /// <summary>
        /// True only when the dictionary has a Background array, in which case Background holds its
        /// numbers.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UseBackground
        {
            get { return _useBackground; }
            set { _useBackground = value; }
        }

        public double[] Background
        {
            get { return _background; }
            set { _background = value; }
        }

        /// <summary>
        /// When true, each vertex in Mesh carries one value (a parameter, or a radius for radial
        /// shadings) instead of ColorSpace.ColorComponentCount components. It must be settled
        /// before the first AddVertex call, since AddVertex reads it to choose the stride.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UseFunction
        {
            get { return _useFunction; }
            set { _useFunction = value; }
        }

        /// <summary>
        /// 256 samples of the color function over its input range; row i holds the output
        /// components followed by 1.0 in the next slot, so each row fits at most InterpolationCount
        /// - 1 components.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[][] Function
        {
            get { return _function; }
            set { _function = value; }
        }

        /// <summary>
        /// Two flags for the start and end of an axial or radial shading, read from Extend only
        /// when that array has exactly two entries.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool[] Extend
        {
            get { return _extend; }
            set { _extend = value; }
        }

        /// <summary>
        /// Flat vertex list: X, Y and then either one value or the full color components, depending
        /// on UseFunction. Triangles are consecutive groups of three vertices, while Types 0 and 1
        /// hold just two vertices.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<double> Mesh
        {
            get { return _mesh; }
            set { _mesh = value; }
        }

        /// <summary>
        /// The parsed color functions: either one function that returns all components, or one per
        /// component whose first output CalculateColor and SampleComponentFunctions take.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfFunction[] Functions
        {
            get { return _functions; }
            set { _functions = value; }
        }

        /// <summary>
        /// Returns the box around all mesh vertices after mapping them through the caller's matrix
        /// combined with Matrix. Types 0 and 1 have no triangles to measure and get the inverted
        /// (1, 1, -1, -1) box, and an empty mesh gives a zero box.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BoundingBox GetBounds(PdfMatrix matrix)
        {
            int offset = 0;
            double minX, minY, maxX, maxY;
            PdfPoint point = new PdfPoint();
            // The combination with Matrix is done on a new PdfMatrix built from the argument.
            matrix = new PdfMatrix(matrix);
            matrix.Multiply(_matrix, false);

            int vc;
            // Vertex stride matching what AddVertex writes; the conditional binds as useFunction ?
            // 3 : (2 + count). For example, an RGB mesh without functions has stride 5, so 15
            // values make pointCount 3.
            int cc = _useFunction ? 3 : 2 + _colorSpace.ColorComponentCount;
            int pointCount = _mesh.Count / cc;

            if (_shadingType == 0 || _shadingType == 1)
            {
                return new BoundingBox(1, 1, -1, -1);
            }

            // Reached only for Type 2; a mesh shorter than one full stride counts as having no
            // points.
            if (pointCount == 0)
            {
                return new BoundingBox(0, 0, 0, 0);
            }

            // The first point seeds min and max, so the loop starts at vertex 1 with offset
            // already one stride in.
            point.X = _mesh[0];
            point.Y = _mesh[1];

            offset += cc;

            point = matrix.TransformPoint(point);

            minX = maxX = point.X;
            minY = maxY = point.Y;

            // Each pass reads X and Y at the start of a vertex and skips its color values by
            // advancing one stride, so with stride 3 vertices start at offsets 0, 3, 6.
            for (vc = 1; vc < pointCount; vc++)
            {
                point.X = _mesh[offset];
                point.Y = _mesh[offset + 1];

                point = matrix.TransformPoint(point);

                offset += cc;

                if (point.X < minX)
                {
                    minX = point.X;
                }

                if (point.Y < minY)
                {
                    minY = point.Y;
                }

                if (point.X > maxX)
                {
                    maxX = point.X;
                }

                if (point.Y > maxY)
                {
                    maxY = point.Y;
                }
            }

            return new BoundingBox(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Builds a GraphicShading from a shading dictionary or stream. It returns null when
        /// ColorSpace is missing or a Function array's length differs from the component count.
        /// ShadingType defaults to -1 when absent; types 1 to 5 are processed, and any other value
        /// returns the common fields with Mesh empty.
        /// </summary>
        internal static GraphicShading CreateFromCosShadingDictionary(PdfCosDictionary shadingDictionary)
        {
            List<PdfFunction> functions = new List<PdfFunction>();
            GraphicShading result = new GraphicShading(shadingDictionary);
            int shadingType = (int)shadingDictionary.GetKeyValueAsNumber(PdfNames.ShadingType, -1);

            if (shadingDictionary[PdfNames.ColorSpace] == null)
            {
                return null;
            }

            result.ColorSpace = PdfColorSpace.CreateFromCosColorSpace(shadingDictionary[PdfNames.ColorSpace]);

            PdfCosArray background = shadingDictionary[PdfNames.Background] as PdfCosArray;
            if (background != null)
            {
                result.UseBackground = true;
                result.Background = NumberArrayReader.ToNumbers(background);
            }

            PdfCosArray bbox = shadingDictionary[PdfNames.BBox] as PdfCosArray;
            if (bbox != null)
            {
                result.Bbox = NumberArrayReader.ToNumbers(bbox);
            }

            // Function is either a single dictionary yielding every component or an array with one
            // function per component; when neither is present the list stays empty.
            PdfCosDictionary function = shadingDictionary[PdfNames.Function] as PdfCosDictionary;

            if (function != null)
            {
                PdfFunction pdfFunction = PdfFunction.CreateFromCosFunction(function);
                functions.Add(pdfFunction);
            }
            else
            {
                PdfCosArray functionArray = shadingDictionary[PdfNames.Function] as PdfCosArray;
                if (functionArray != null)
                {
                    // Per-component functions must match the components one for one, because
                    // CalculateColor and the sampling code index them by component.
                    if (functionArray.Length != result.ColorSpace.ColorComponentCount)
                    {
                        return null;
                    }

                    for (int i = 0; i < functionArray.Length; i++)
                    {
                        PdfFunction currentFunction = PdfFunction.CreateFromCosFunction(functionArray[i] as PdfCosDictionary);
                        functions.Add(currentFunction);
                    }
                }
            }

            result.Functions = functions.ToArray();
            // Starts in raw-color mode. The axial, radial and mesh processors switch UseFunction
            // on through SampleFunctions, while function-based shading leaves it off and stores
            // full colors.
            result.UseFunction = false;

            bool extend0 = false;
            bool extend1 = false;

            // An Extend array whose length is not two is ignored, and both flags stay false.
            PdfCosArray extend = shadingDictionary[PdfNames.Extend] as PdfCosArray;
            if (extend != null)
            {
                if (extend.Length == 2)
                {
                    extend0 = extend.GetElementAsBool(0);
                    extend1 = extend.GetElementAsBool(1);
                }
            }
            result.Extend[0] = extend0;
            result.Extend[1] = extend1;

            Stream dataStream = null;
            // Only the mesh types carry vertex data in a stream body, so only types 4 to 7 treat
            // the dictionary as a stream.
            if (shadingType >= 4 && shadingType <= 7)
            {
                dataStream = (shadingDictionary as PdfCosStream).DecodedStream;
            }

            if (shadingType == 1)
            {
                ProcessFunctionBasedShading(shadingDictionary, result, functions[0]);
            }
            else if (shadingType == 2)
            {
                ProcessAxialShading(shadingDictionary, result, functions);
            }
            else if (shadingType == 3)
            {
                ProcessRadialShading(shadingDictionary, result, functions);
            }
            else if (shadingType == 4)
            {
                ProcessFreeFormGouraudShading(shadingDictionary, result, functions, dataStream);
            }
            else if (shadingType == 5)
            {
                ProcessLatticeShading(shadingDictionary, result, functions, dataStream);
            }

            return result;
        }

        /// <summary>
        /// Approximates a function of (x, y) with a 32 by 32 grid over Domain [x0 x1 y0 y1], which
        /// defaults to the unit square. Each cell's corners get a color from CalculateColor at
        /// their domain coordinates, are then mapped through the shading's Matrix, and the cell is
        /// added as two triangles. That gives 1024 quads and 6144 vertices, each with full color
        /// components since UseFunction is false.
        /// </summary>
        private static void ProcessFunctionBasedShading(PdfCosDictionary shadingDictionary, GraphicShading result, PdfFunction function)
        {
            // The four vertices are reused for every cell. That is harmless because each cell
            // overwrites all their coordinates first, and AddVertex copies the values into Mesh.
            ShadingVertex[] contexts = new ShadingVertex[] { new ShadingVertex(), new ShadingVertex(), new ShadingVertex(), new ShadingVertex()};

            double x0 = 0;
            double y0 = 0;
            double x1 = 1;
            double y1 = 1;

            PdfCosArray decode = shadingDictionary[PdfNames.Domain] as PdfCosArray;

            if (decode != null)
            {
                // Domain is used only with exactly four numbers, in the order x0, x1, y0, y1.
                if (decode.Length == 4)
                {
                    double[] domain = NumberArrayReader.ToNumbers(decode);
                    x0 = domain[0];
                    x1 = domain[1];
                    y0 = domain[2];
                    y1 = domain[3];
                }
            }

            // Identity unless the dictionary supplies a six-number Matrix.
            PdfMatrix matrix = new PdfMatrix();

            PdfCosArray pdfMatix = shadingDictionary[PdfNames.Matrix] as PdfCosArray;

            if (pdfMatix != null)
            {
                if (pdfMatix.Length == 6)
                {
                    double[] m = NumberArrayReader.ToNumbers(pdfMatix);
                    matrix = new PdfMatrix(m[0], m[1], m[2], m[3], m[4], m[5]);
                }
            }

            PdfPoint point = new PdfPoint();
            double[] input = new double[2];

            for (int y = 0; y < InterpolationCount; y++)
            {
                // Cell edges in domain space. For example, domain 0..1 with y = 3 gives cy0 = 3/32
                // = 0.09375 and cy1 = 4/32 = 0.125, and the last cell ends exactly at y1.
                double cy0 = y0 + ((y1 - y0) * y) / InterpolationCount;
                double cy1 = y0 + ((y1 - y0) * (y + 1.0)) / InterpolationCount;

                for (int x = 0; x < InterpolationCount; x++)
                {
                    double cx0 = x0 + ((x1 - x0) * x) / InterpolationCount;
                    double cx1 = x0 + ((x1 - x0) * (x + 1.0)) / InterpolationCount;

                    contexts[0].X = cx0;
                    contexts[0].Y = cy0;

                    contexts[1].X = cx1;
                    contexts[1].Y = cy0;

                    contexts[2].X = cx1;
                    contexts[2].Y = cy1;

                    contexts[3].X = cx0;
                    contexts[3].Y = cy1;

                    for (int vertice = 0; vertice < 4; vertice++)
                    {
                        input[0] = contexts[vertice].X;
                        input[1] = contexts[vertice].Y;

                        // Color is taken before the transform because the function is evaluated at
                        // domain coordinates; the transform then overwrites X and Y in place.
                        contexts[vertice].Color = result.CalculateColor(input);

                        point.X = contexts[vertice].X;
                        point.Y = contexts[vertice].Y;
                        point = matrix.TransformPoint(point.X, point.Y);

                        contexts[vertice].X = point.X;
                        contexts[vertice].Y = point.Y;
                    }

                    // The corners go around the cell as (cx0,cy0), (cx1,cy0), (cx1,cy1),
                    // (cx0,cy1), which is AddQuad's p00, p10, p11, p01.
                    AddQuad(result, contexts[0], contexts[1], contexts[2], contexts[3]);
                }
            }
        }

        /// <summary>
        /// Records an axial shading as two vertices, the start and end points from Coords (default
        /// (0,0) to (1,1)), each with 0 in its value slot. The functions are first sampled over
        /// Domain t0..t1. Setting Type 0 makes GetBounds and the renderer treat Mesh as a segment
        /// rather than triangles.
        /// </summary>
        internal static void ProcessAxialShading(PdfCosDictionary shadingDictionary, GraphicShading result, List<PdfFunction> functions)
        {
            double x0 = 0;
            double y0 = 0;
            double x1 = 1;
            double y1 = 1;

            PdfCosArray coords = shadingDictionary[PdfNames.Coords] as PdfCosArray;

            if (coords != null)
            {
                if (coords.Length == 4)
                {
                    double[] coordinates = NumberArrayReader.ToNumbers(coords);
                    x0 = coordinates[0];
                    y0 = coordinates[1];
                    x1 = coordinates[2];
                    y1 = coordinates[3];
                }
            }

            double t0 = 0.0;
            double t1 = 1.0;

            PdfCosArray decode = shadingDictionary[PdfNames.Domain] as PdfCosArray;

            if (decode != null)
            {
                if (decode.Length == 2)
                {
                    double[] domain = NumberArrayReader.ToNumbers(decode);
                    t0 = domain[0];
                    t1 = domain[1];
                }
            }

            bool extend0 = false;
            bool extend1 = false;

            PdfCosArray extend = shadingDictionary[PdfNames.Extend] as PdfCosArray;
            if (extend != null)
            {
                if (extend.Length == 2)
                {
                    extend0 = extend.GetElementAsBool(0);
                    extend1 = extend.GetElementAsBool(1);
                }
            }

            // Must run before AddVertex because it sets UseFunction, which gives each vertex three
            // slots: x0, y0, 0, x1, y1, 0.
            SampleFunctions(result, functions, t0, t1);

            result.Type = 0;
            result.Extend[0] = extend0;
            result.Extend[1] = extend1;

            ShadingVertex TempProcessContext0 = new ShadingVertex();

            TempProcessContext0.X = x0;
            TempProcessContext0.Y = y0;
            TempProcessContext0.Color[0] = 0;
            AddVertex(result, TempProcessContext0);

            ShadingVertex TempProcessContext1 = new ShadingVertex();

            TempProcessContext1.X = x1;
            TempProcessContext1.Y = y1;
            TempProcessContext1.Color[0] = 0;
            AddVertex(result, TempProcessContext1);
        }

        /// <summary>
        /// Same as the axial case, but with six Coords x0 y0 r0 x1 y1 r1 (defaults: centers (0,0)
        /// and (1,1), both radii 1). Each circle is a vertex whose single value slot holds its
        /// radius, so Mesh becomes x0, y0, r0, x1, y1, r1 with Type 1.
        /// </summary>
        internal static void ProcessRadialShading(PdfCosDictionary shadingDictionary, GraphicShading result, List<PdfFunction> functions)
        {
            double x0 = 0;
            double y0 = 0;
            double r0 = 1;
            double x1 = 1;
            double y1 = 1;
            double r1 = 1;

            PdfCosArray coords = shadingDictionary[PdfNames.Coords] as PdfCosArray;

            if (coords != null)
            {
                if (coords.Length == 6)
                {
                    double[] coordinates = NumberArrayReader.ToNumbers(coords);
                    x0 = coordinates[0];
                    y0 = coordinates[1];
                    r0 = coordinates[2];
                    x1 = coordinates[3];
                    y1 = coordinates[4];
                    r1 = coordinates[5];
                }
            }

            double t0 = 0.0;
            double t1 = 1.0;

            PdfCosArray decode = shadingDictionary[PdfNames.Domain] as PdfCosArray;

            if (decode != null)
            {
                if (decode.Length == 2)
                {
                    double[] domain = NumberArrayReader.ToNumbers(decode);
                    t0 = domain[0];
                    t1 = domain[1];
                }
            }

            bool extend0 = false;
            bool extend1 = false;

            PdfCosArray extend = shadingDictionary[PdfNames.Extend] as PdfCosArray;
            if (extend != null)
            {
                if (extend.Length == 2)
                {
                    extend0 = extend.GetElementAsBool(0);
                    extend1 = extend.GetElementAsBool(1);
                }
            }

            SampleFunctions(result, functions, t0, t1);

            result.Type = 1;
            result.Extend[0] = extend0;
            result.Extend[1] = extend1;

            ShadingVertex TempProcessContext0 = new ShadingVertex();

            TempProcessContext0.X = x0;
            TempProcessContext0.Y = y0;
            TempProcessContext0.Color[0] = r0;
            AddVertex(result, TempProcessContext0);

            ShadingVertex TempProcessContext1 = new ShadingVertex();

            TempProcessContext1.X = x1;
            TempProcessContext1.Y = y1;
            TempProcessContext1.Color[0] = r1;
            AddVertex(result, TempProcessContext1);
        }

        /// <summary>
        /// Decodes a free-form triangle stream in which each record is a flag, x, y and cc values,
        /// all scaled through the Decode ranges by ReadDecodedValue. With functions present, cc is
        /// 1 and the value is a parameter whose range is the first Decode component pair, also used
        /// as the sampling range. Otherwise cc is the full component count.
        /// </summary>
        internal static void ProcessFreeFormGouraudShading(PdfCosDictionary shadingDictionary, GraphicShading result, List<PdfFunction> functions, Stream data)
        {
            MeshShadingParameters shadingInformation = GetShadingInformationFromCosDictionary(shadingDictionary);

            int cc;
            if (functions.Count > 0)
            {
                cc = 1;
                SampleFunctions(result, functions, shadingInformation.DecodeComponentMin[0], shadingInformation.DecodeComponentMax[0]);
            }
            else
            {
                cc = result.ColorSpace.ColorComponentCount;
            }

            // Slots 0 to 2 hold the current triangle and slot 3 receives each new vertex. Rotating
            // references through spare keeps four distinct objects, so filling slot 3 never
            // overwrites a vertex still in use.
            ShadingVertex TempProcessContext0 = new ShadingVertex();
            ShadingVertex TempProcessContext1 = new ShadingVertex();
            ShadingVertex TempProcessContext2 = new ShadingVertex();
            ShadingVertex TempProcessContext3 = new ShadingVertex();
            ShadingVertex spare;

            BitStreamReader reader = new BitStreamReader(data);
            while (reader.MoreData)
            {
                int edgeFlag = reader.ReadBits(shadingInformation.BitsPerFlag);

                TempProcessContext3.X = ReadDecodedValue(reader, shadingInformation.BitsPerCoordinate, shadingInformation.DecodeXMin, shadingInformation.DecodeXMax);
                TempProcessContext3.Y = ReadDecodedValue(reader, shadingInformation.BitsPerCoordinate, shadingInformation.DecodeYMin, shadingInformation.DecodeYMax);

                for (int i = 0; i < cc; i++)
                {
                    TempProcessContext3.Color[i] = ReadDecodedValue(reader, shadingInformation.BitsPerComponent, shadingInformation.DecodeComponentMin[i], shadingInformation.DecodeComponentMax[i]);
                }

                // Flag 0 starts a triangle from the vertex just read plus the next two records.
                // Flag 1 drops vertex 0 and flag 2 drops vertex 1, each adding the new vertex. For
                // example, after A, B, C, a flag-1 vertex D gives B, C, D while a flag-2 D gives
                // A, C, D.
                switch (edgeFlag)
                {
                    case 0:
                        spare = TempProcessContext0;
                        TempProcessContext0 = TempProcessContext3;
                        TempProcessContext3 = spare;

                        // The flags of a new triangle's second and third vertices are read only to
                        // advance the bit position; their values do not affect the triangle.
                        int edgeFlags1 = reader.ReadBits(shadingInformation.BitsPerFlag); // just read edge flags1

                        TempProcessContext1.X = ReadDecodedValue(reader, shadingInformation.BitsPerCoordinate, shadingInformation.DecodeXMin, shadingInformation.DecodeXMax);
                        TempProcessContext1.Y = ReadDecodedValue(reader, shadingInformation.BitsPerCoordinate, shadingInformation.DecodeYMin, shadingInformation.DecodeYMax);

                        for (int i = 0; i < cc; i++)
                        {
                            TempProcessContext1.Color[i] = ReadDecodedValue(reader, shadingInformation.BitsPerComponent, shadingInformation.DecodeComponentMin[i], shadingInformation.DecodeComponentMax[i]);
                        }

                        int edgeFlags2 = reader.ReadBits(shadingInformation.BitsPerFlag);  // just read edge flags2

                        TempProcessContext2.X = ReadDecodedValue(reader, shadingInformation.BitsPerCoordinate, shadingInformation.DecodeXMin, shadingInformation.DecodeXMax);
                        TempProcessContext2.Y = ReadDecodedValue(reader, shadingInformation.BitsPerCoordinate, shadingInformation.DecodeYMin, shadingInformation.DecodeYMax);

                        for (int i = 0; i < cc; i++)
                        {
                            TempProcessContext2.Color[i] = ReadDecodedValue(reader, shadingInformation.BitsPerComponent, shadingInformation.DecodeComponentMin[i], shadingInformation.DecodeComponentMax[i]);
                        }

                        AddTriangle(result, TempProcessContext0, TempProcessContext1, TempProcessContext2);
                        break;
                    case 1:
                        spare = TempProcessContext0;
                        TempProcessContext0 = TempProcessContext1;
                        TempProcessContext1 = TempProcessContext2;
                        TempProcessContext2 = TempProcessContext3;
                        TempProcessContext3 = spare;
                        AddTriangle(result, TempProcessContext0, TempProcessContext1, TempProcessContext2);
                        break;
                    case 2:
                        spare = TempProcessContext1;
                        TempProcessContext1 = TempProcessContext2;
                        TempProcessContext2 = TempProcessContext3;
                        TempProcessContext3 = spare;
                        AddTriangle(result, TempProcessContext0, TempProcessContext1, TempProcessContext2);
                        break;
                    default:
                        // Any other flag drops the vertex just read, whose bits are already
                        // consumed, and moves on to the next record.
                        continue;
                }
            }
        }

        /// <summary>
        /// Decodes a lattice mesh made of rows of VerticesPerRow vertices, each x, y and cc values
        /// with no flags. Every row after the first is joined to the previous one by VerticesPerRow
        /// - 1 quads of two triangles each.
        /// </summary>
        internal static void ProcessLatticeShading(PdfCosDictionary shadingDictionary, GraphicShading result, List<PdfFunction> functions, Stream data)
        {
            MeshShadingParameters shadingInformation = GetShadingInformationFromCosDictionary(shadingDictionary);

            int cc;
            if (functions.Count > 0)
            {
                cc = 1;
                SampleFunctions(result, functions, shadingInformation.DecodeComponentMin[0], shadingInformation.DecodeComponentMax[0]);
            }
            else
            {
                cc = result.ColorSpace.ColorComponentCount;
            }

            // Computed in long so large widths cannot overflow int. For example, 8-bit coordinates
            // with one 8-bit component give 24 bits per vertex; with 3 per row a row needs 72
            // bits, so a seekable stream with fewer than 9 bytes left yields an empty mesh.
            long bitsPerVertex = (2L * shadingInformation.BitsPerCoordinate) + ((long)cc * shadingInformation.BitsPerComponent);
            if (data != null && data.CanSeek && (long)shadingInformation.VerticesPerRow * bitsPerVertex > (data.Length - data.Position) * 8L)
            {
                return;
            }

            // cell0 receives the row being read and cell1 holds the previous row. They are swapped
            // after each row, so vertex objects are reused rather than reallocated.
            ShadingVertex[] cell0 = new ShadingVertex[shadingInformation.VerticesPerRow];
            ShadingVertex[] cell1 = new ShadingVertex[shadingInformation.VerticesPerRow];

            int index;
            for (index = 0; index < shadingInformation.VerticesPerRow; index++)
            {
                cell0[index] = new ShadingVertex();
                cell1[index] = new ShadingVertex();
            }

            bool first = true;

            BitStreamReader reader = new BitStreamReader(data);
            while (reader.MoreData)
            {
                for (index = 0; index < shadingInformation.VerticesPerRow; index++)
                {
                    cell0[index].X = ReadDecodedValue(reader, shadingInformation.BitsPerCoordinate, shadingInformation.DecodeXMin, shadingInformation.DecodeXMax);
                    cell0[index].Y = ReadDecodedValue(reader, shadingInformation.BitsPerCoordinate, shadingInformation.DecodeYMin, shadingInformation.DecodeYMax);

                    for (int i = 0; i < cc; i++)
                    {
                        cell0[index].Color[i] = ReadDecodedValue(reader, shadingInformation.BitsPerComponent, shadingInformation.DecodeComponentMin[i], shadingInformation.DecodeComponentMax[i]);
                    }
                }

                if (!first)
                {
                    for (index = 0; index < shadingInformation.VerticesPerRow - 1; index++)
                    {
                        // Previous row at index and index+1, then current row at index+1 and
                        // index, which is p00, p10, p11, p01 in AddQuad's terms.
                        AddQuad(result, cell1[index], cell1[index + 1], cell0[index + 1], cell0[index]);
                    }
                }

                ShadingVertex[] temp = cell1;
                cell1 = cell0;
                cell0 = temp;
                first = false;
            }
        }

        /// <summary>
        /// Splits the quad along the diagonal p10 to p01 into (p00, p10, p01) and (p10, p01, p11),
        /// appending six vertices.
        /// </summary>
        private static void AddQuad(GraphicShading graphicShading, ShadingVertex p00, ShadingVertex p10, ShadingVertex p11, ShadingVertex p01)
        {
            AddTriangle(graphicShading, p00, p10, p01);
            AddTriangle(graphicShading, p10, p01, p11);
        }

        private static void AddTriangle(GraphicShading result, ShadingVertex p0, ShadingVertex p1, ShadingVertex p2)
        {
            AddVertex(result, p0);
            AddVertex(result, p1);
            AddVertex(result, p2);
        }

        /// <summary>
        /// Copies the vertex's values into Mesh, so callers may reuse or overwrite the
        /// ShadingVertex afterwards. It writes one color value when UseFunction is set and the
        /// component count otherwise, the same stride GetBounds uses to walk the list.
        /// </summary>
        private static void AddVertex(GraphicShading result, ShadingVertex p)
        {
            int cc = result.UseFunction ? 1 : result.ColorSpace.ColorComponentCount;

            result.Mesh.Add(p.X);
            result.Mesh.Add(p.Y);

            for (int i = 0; i < cc; i++)
            {
                result.Mesh.Add(p.Color[i]);
            }
        }

        /// <summary>
        /// Switches the shading to sampled-function mode and fills Function over t0..t1. It uses a
        /// single function's full output, or the first output of each when there are several.
        /// </summary>
        internal static void SampleFunctions(GraphicShading graphicShading, List<PdfFunction> functions, double t0, double t1)
        {
            graphicShading.UseFunction = true;

            if (functions.Count == 1)
            {
                SampleFunction(graphicShading, functions[0], t0, t1);
                return;
            }

            SampleComponentFunctions(graphicShading, functions, t0, t1);
        }

        internal static void SampleFunction(GraphicShading graphicShading, PdfFunction function, double t0, double t1)
        {
            int i;
            double[] input = new double[1];
            for (i = 0; i < 256; i++)
            {
                // 256 evenly spaced inputs including both ends: i = 0 gives t0 and i = 255 gives
                // t1. For example, with t0 = 0 and t1 = 2, i = 51 gives 0.4.
                input[0] = t0 + (i / 255.0) * (t1 - t0);

                double[] color = function.Calculate(input);
                // Copies as many values as the function returns into the existing row, so its
                // output must fit in InterpolationCount slots; 1.0 then goes just after the color
                // components.
                Array.Copy(color, 0, graphicShading.Function[i], 0, color.Length);
                graphicShading.Function[i][graphicShading.ColorSpace.ColorComponentCount] = 1.0;
            }
        }

        internal static void SampleComponentFunctions(GraphicShading graphicShading, List<PdfFunction> functions, double t0, double t1)
        {
            int j;
            int count;
            double[] input = new double[1];
            for (j = 0; j < 256; j++)
            {
                input[0] = t0 + (j / 255.0) * (t1 - t0);
                count = 0;
                // Function number count fills column count. When the loop ends, count equals the
                // number of functions, so the 1.0 lands right after the last component.
                while (count < functions.Count)
                {
                    double[] color = functions[count].Calculate(input);
                    graphicShading.Function[j][count] = color[0];
                    ++count;
                }

                graphicShading.Function[j][count] = 1.0;
            }
        }

        /// <summary>
        /// Reads the mesh stream layout keys and Decode ranges into a MeshShadingParameters.
        /// Coordinates and each component default to 0..1, missing or unsupported sizes fall back
        /// to 8 bits, and VerticesPerRow is raised to at least 2.
        /// </summary>
        internal static MeshShadingParameters GetShadingInformationFromCosDictionary(PdfCosDictionary shadingDictionary)
        {
            int i;
            MeshShadingParameters result = new MeshShadingParameters();
            result.DecodeXMin = result.DecodeYMin = 0.0;
            result.DecodeXMax = result.DecodeYMax = 1.0;
            for (i = 0; i < result.DecodeComponentMin.Length; i++)
            {
                result.DecodeComponentMin[i] = 0.0;
                result.DecodeComponentMax[i] = 1.0;
            }

            result.VerticesPerRow = (int)shadingDictionary.GetKeyValueAsNumber(PdfNames.VerticesPerRow, 0); // vertices per row
            result.BitsPerFlag = (int)shadingDictionary.GetKeyValueAsNumber(PdfNames.BitsPerFlag, 0);   // bits per flag
            result.BitsPerCoordinate = (int)shadingDictionary.GetKeyValueAsNumber(PdfNames.BitsPerCoordinate, 0); // bits per coordinate
            result.BitsPerComponent = (int)shadingDictionary.GetKeyValueAsNumber(PdfNames.BitsPerComponent, 0); // bits per component

            PdfCosArray decodeArray = shadingDictionary[PdfNames.Decode] as PdfCosArray;
            if (decodeArray != null)
            {
                // Decode is used only with at least six numbers: the x range, the y range and one
                // or more component ranges, capped by the DecodeComponentMin capacity. For
                // example, 10 numbers give (10 - 4) / 2 = 3 ranges, and an odd trailing number is
                // dropped.
                if (decodeArray.Length >= 6)
                {
                    double[] decode = NumberArrayReader.ToNumbers(decodeArray);
                    int n = Math.Min((decode.Length - 4) / 2, result.DecodeComponentMin.Length);
                    result.DecodeXMin = decode[0];
                    result.DecodeXMax = decode[1];
                    result.DecodeYMin = decode[2];
                    result.DecodeYMax = decode[3];
                    for (i = 0; i < n; i++)
                    {
                        result.DecodeComponentMin[i] = decode[4 + (i * 2)];
                        result.DecodeComponentMax[i] = decode[5 + (i * 2)];
                    }
                }
            }

            // A lattice row needs at least two vertices to form a quad with the next row.
            if (result.VerticesPerRow < 2)
            {
                result.VerticesPerRow = 2;
            }

            if (result.BitsPerFlag != 2 && result.BitsPerFlag != 4 && result.BitsPerFlag != 8)
            {
                result.BitsPerFlag = 8;
            }

            if (result.BitsPerCoordinate != 1 &&
                result.BitsPerCoordinate != 2 &&
                result.BitsPerCoordinate != 4 &&
                result.BitsPerCoordinate != 8 &&
                result.BitsPerCoordinate != 12 &&
                result.BitsPerCoordinate != 16 &&
                result.BitsPerCoordinate != 24 &&
                result.BitsPerCoordinate != 32)
            {
                result.BitsPerCoordinate = 8;
            }

            if (result.BitsPerComponent != 1 &&
                result.BitsPerComponent != 2 &&
                result.BitsPerComponent != 4 &&
                result.BitsPerComponent != 8 &&
                result.BitsPerComponent != 12 &&
                result.BitsPerComponent != 16)
            {
                result.BitsPerComponent = 8;
            }

            return result;
        }

        /// <summary>
        /// Reads an unsigned value of the given width and maps 0..2^bits-1 linearly onto x..y. For
        /// example, with 8 bits, x = 0 and y = 10, raw 255 gives 10 and raw 51 gives 2. The widths
        /// accepted by GetShadingInformationFromCosDictionary keep the divisor nonzero.
        /// </summary>
        internal static double ReadDecodedValue(BitStreamReader reader, int bits, double x, double y)
        {
            double max = 1.0 / (Math.Pow(2.0, bits) - 1.0);
            return x + (reader.ReadBits(bits) * (y - x) * max);
        }

        /// <summary>
        /// Builds a tensor patch from points listed around it: row 0 left to right, down column 3,
        /// row 3 back, then up column 0. Flag 7 supplies the interior points as temp[12..15] for
        /// [1][1], [1][2], [2][2], [2][1], while flag 6 derives them with GetInteriorControlPoint.
        /// Other flags return a patch with no points assigned, and corner colors are never set
        /// here.
        /// </summary>
        internal static TensorPatch GetPatchFromEdgeFlag(int edgeFlag, ControlPoint[] temp)
        {
            TensorPatch result = new TensorPatch();

            if (edgeFlag == 6)
            {
                result.ControlPoints[0][0] = temp[0];
                result.ControlPoints[0][1] = temp[1];
                result.ControlPoints[0][2] = temp[2];
                result.ControlPoints[0][3] = temp[3];
                result.ControlPoints[1][3] = temp[4];
                result.ControlPoints[2][3] = temp[5];
                result.ControlPoints[3][3] = temp[6];
                result.ControlPoints[3][2] = temp[7];
                result.ControlPoints[3][1] = temp[8];
                result.ControlPoints[3][0] = temp[9];
                result.ControlPoints[2][0] = temp[10];
                result.ControlPoints[1][0] = temp[11];
                // Each interior point is given, in order: the nearest corner, its two neighbouring
                // edge points, the two adjacent corners, the far edge points next to those
                // corners, and the opposite corner.
                result.ControlPoints[1][1] = GetInteriorControlPoint(result.ControlPoints[0][0], result.ControlPoints[0][1], result.ControlPoints[1][0], result.ControlPoints[0][3], result.ControlPoints[3][0], result.ControlPoints[3][1], result.ControlPoints[1][3], result.ControlPoints[3][3]);
                result.ControlPoints[1][2] = GetInteriorControlPoint(result.ControlPoints[0][3], result.ControlPoints[0][2], result.ControlPoints[1][3], result.ControlPoints[0][0], result.ControlPoints[3][3], result.ControlPoints[3][2], result.ControlPoints[1][0], result.ControlPoints[3][0]);
                result.ControlPoints[2][1] = GetInteriorControlPoint(result.ControlPoints[3][0], result.ControlPoints[3][1], result.ControlPoints[2][0], result.ControlPoints[3][3], result.ControlPoints[0][0], result.ControlPoints[0][1], result.ControlPoints[2][3], result.ControlPoints[0][3]);
                result.ControlPoints[2][2] = GetInteriorControlPoint(result.ControlPoints[3][3], result.ControlPoints[3][2], result.ControlPoints[2][3], result.ControlPoints[3][0], result.ControlPoints[0][3], result.ControlPoints[0][2], result.ControlPoints[2][0], result.ControlPoints[0][0]);
            }
            else if (edgeFlag == 7)
            {
                result.ControlPoints[0][0] = temp[0];
                result.ControlPoints[0][1] = temp[1];
                result.ControlPoints[0][2] = temp[2];
                result.ControlPoints[0][3] = temp[3];
                result.ControlPoints[1][3] = temp[4];
                result.ControlPoints[2][3] = temp[5];
                result.ControlPoints[3][3] = temp[6];
                result.ControlPoints[3][2] = temp[7];
                result.ControlPoints[3][1] = temp[8];
                result.ControlPoints[3][0] = temp[9];
                result.ControlPoints[2][0] = temp[10];
                result.ControlPoints[1][0] = temp[11];
                result.ControlPoints[1][1] = temp[12];
                result.ControlPoints[1][2] = temp[13];
                result.ControlPoints[2][2] = temp[14];
                result.ControlPoints[2][1] = temp[15];
            }

            return result;
        }

        /// <summary>
        /// Computes (-4 p0 + 6 (p1 + p2) - 2 (p3 + p4) + 3 (p5 + p6) - p7) / 9 separately for X and
        /// Y. The weights sum to 9, so if all eight points share a coordinate the result keeps it;
        /// for example, all X = 5 gives 45 / 9 = 5.
        /// </summary>
        internal static ControlPoint GetInteriorControlPoint(ControlPoint p0, ControlPoint p1, ControlPoint p2, ControlPoint p3, ControlPoint p4, ControlPoint p5, ControlPoint p6, ControlPoint p7)
        {
            ControlPoint result = new ControlPoint();
            result.X = -4.0 * p0.X;
            result.X += 6.0 * (p1.X + p2.X);
            result.X += -2.0 * (p3.X + p4.X);
            result.X += 3.0 * (p5.X + p6.X);
            result.X += -1.0 * p7.X;
            result.X = result.X / 9.0;
            result.Y = -4.0 * p0.Y;
            result.Y += 6.0 * (p1.Y + p2.Y);
            result.Y = result.Y + -2.0 * (p3.Y + p4.Y);
            result.Y += 3.0 * (p5.Y + p6.Y);
            result.Y += -1.0 * p7.Y;
            result.Y = result.Y / 9.0;
            return result;
        }

        /// <summary>
        /// Halves the patch along the second control-point index level times, then SubdividePatchV
        /// halves each piece along the first index verticalLevel times. For example, level 2 and
        /// verticalLevel 3 give 4 * 8 = 32 quads and 192 vertices. Both counts must start at 1 or
        /// more, since recursion stops only when a counter hits exactly zero.
        /// </summary>
        internal static void SubdividePatch(GraphicShading result, TensorPatch patch, int level, int verticalLevel)
        {
            TensorPatch p0 = new TensorPatch();
            TensorPatch p1 = new TensorPatch();

            SplitPatch(patch, p0, p1);

            level--;

            if (level == 0)
            {
                SubdividePatchV(p0, result, verticalLevel);
                SubdividePatchV(p1, result, verticalLevel);
                return;
            }

            SubdividePatch(result, p0, level, verticalLevel);
            SubdividePatch(result, p1, level, verticalLevel);
        }

        /// <summary>
        /// Splits every row of control points at its midpoint, with q0 taking the first half and q1
        /// the second. Corner colors use ProcessPatch's order (0 at [0][0], 1 at [0][3], 2 at
        /// [3][3], 3 at [3][0]). Corners on the split line get the averages of corners 0 and 1 and
        /// of corners 3 and 2, and the outer corners are copied.
        /// </summary>
        internal static void SplitPatch(TensorPatch p, TensorPatch q0, TensorPatch q1)
        {
            Q0u(p.ControlPoints[0], q0.ControlPoints[0], q1.ControlPoints[0], 1);
            Q0u(p.ControlPoints[1], q0.ControlPoints[1], q1.ControlPoints[1], 1);
            Q0u(p.ControlPoints[2], q0.ControlPoints[2], q1.ControlPoints[2], 1);
            Q0u(p.ControlPoints[3], q0.ControlPoints[3], q1.ControlPoints[3], 1);

            Array.Copy(p.CornerColors[0], q0.CornerColors[0], p.CornerColors[0].Length);
            Q0u(q0.CornerColors[1], p.CornerColors[0], p.CornerColors[1]);
            Q0u(q0.CornerColors[2], p.CornerColors[2], p.CornerColors[3]);
            Array.Copy(p.CornerColors[3], q0.CornerColors[3], p.CornerColors[3].Length);

            Array.Copy(q0.CornerColors[1], q1.CornerColors[0], q0.CornerColors[1].Length);
            Array.Copy(p.CornerColors[1], q1.CornerColors[1], p.CornerColors[1].Length);
            Array.Copy(p.CornerColors[2], q1.CornerColors[2], p.CornerColors[2].Length);
            Array.Copy(q0.CornerColors[2], q1.CornerColors[3], q0.CornerColors[2].Length);
        }

        /// <summary>
        /// Writes the component-wise average of b and c into a, whose length sets how many entries
        /// are used.
        /// </summary>
        internal static void Q0u(double[] a, double[] b, double[] c)
        {
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = (b[i] + c[i]) * 0.5;
            }
        }

        /// <summary>
        /// One de Casteljau split at t = 0.5 of the cubic p[0..3]; each call in this class passes i
        /// = 1, so i, i + i and i + i + i are indices 1, 2, 3. q0 gets the first half and q1 the
        /// second, sharing the midpoint. For example, X values 0, 3, 6, 9 give q0 = 0, 1.5, 3, 4.5
        /// and q1 = 4.5, 6, 7.5, 9.
        /// </summary>
        internal static void Q0u(ControlPoint[] p, ControlPoint[] q0, ControlPoint[] q1, int i)
        {
            double x = (p[i].X + p[i + i].X) * 0.5;
            double y = (p[i].Y + p[i + i].Y) * 0.5;

            q0[i].X = (p[0].X + p[i].X) * 0.5;
            q0[i].Y = (p[0].Y + p[i].Y) * 0.5;

            q1[i + i].X = (p[i + i].X + p[i + i + i].X) * 0.5;
            q1[i + i].Y = (p[i + i].Y + p[i + i + i].Y) * 0.5;

            q0[i + i].X = (q0[i].X + x) * 0.5;
            q0[i + i].Y = (q0[i].Y + y) * 0.5;

            q1[i].X = (x + q1[i + i].X) * 0.5;
            q1[i].Y = (y + q1[i + i].Y) * 0.5;

            q0[i + i + i].X = (q0[i + i].X + q1[i].X) * 0.5;
            q0[i + i + i].Y = (q0[i + i].Y + q1[i].Y) * 0.5;

            q1[0].X = (q0[i + i].X + q1[i].X) * 0.5;
            q1[0].Y = (q0[i + i].Y + q1[i].Y) * 0.5;

            q0[0].X = p[0].X;
            q0[0].Y = p[0].Y;

            q1[i + i + i].X = p[i + i + i].X;
            q1[i + i + i].Y = p[i + i + i].Y;
        }

        /// <summary>
        /// Same recursion as SubdividePatch, but along the first control-point index; at the last
        /// level each half goes to ProcessPatch.
        /// </summary>
        internal static void SubdividePatchV(TensorPatch patch, GraphicShading result, int level)
        {
            TensorPatch p0 = new TensorPatch();
            TensorPatch p1 = new TensorPatch();

            SplitPatchV(patch, p0, p1);

            level--;

            if (level == 0)
            {
                ProcessPatch(p0, result);
                ProcessPatch(p1, result);
                return;
            }

            SubdividePatchV(p0, result, level);
            SubdividePatchV(p1, result, level);
        }

        /// <summary>
        /// Splits each column through SplitColumn, with q0 taking the rows nearer row 0 and q1
        /// those nearer row 3. Corners on the split line get the averages of corners 1 and 2 and of
        /// corners 0 and 3.
        /// </summary>
        internal static void SplitPatchV(TensorPatch p, TensorPatch q0, TensorPatch q1)
        {
            SplitColumn(p, q0, q1, 0);
            SplitColumn(p, q0, q1, 1);
            SplitColumn(p, q0, q1, 2);
            SplitColumn(p, q0, q1, 3);

            Array.Copy(p.CornerColors[0], q0.CornerColors[0], p.CornerColors[0].Length);
            Array.Copy(p.CornerColors[1], q0.CornerColors[1], p.CornerColors[1].Length);
            Q0u(q0.CornerColors[2], p.CornerColors[1], p.CornerColors[2]);
            Q0u(q0.CornerColors[3], p.CornerColors[0], p.CornerColors[3]);

            Array.Copy(q0.CornerColors[3], q1.CornerColors[0], q0.CornerColors[3].Length);
            Array.Copy(q0.CornerColors[2], q1.CornerColors[1], q0.CornerColors[2].Length);
            Array.Copy(p.CornerColors[2], q1.CornerColors[2], p.CornerColors[2].Length);
            Array.Copy(p.CornerColors[3], q1.CornerColors[3], p.CornerColors[3].Length);
        }

        /// <summary>
        /// Q0u works on one-dimensional arrays, so column j is gathered into temporary arrays,
        /// split, and the results are stored back into column j of q0 and q1.
        /// </summary>
        private static void SplitColumn(TensorPatch p, TensorPatch q0, TensorPatch q1, int j)
        {
            ControlPoint[] pc = { p.ControlPoints[0][j], p.ControlPoints[1][j], p.ControlPoints[2][j], p.ControlPoints[3][j] };
            ControlPoint[] c0 = { q0.ControlPoints[0][j], q0.ControlPoints[1][j], q0.ControlPoints[2][j], q0.ControlPoints[3][j] };
            ControlPoint[] c1 = { q1.ControlPoints[0][j], q1.ControlPoints[1][j], q1.ControlPoints[2][j], q1.ControlPoints[3][j] };
            Q0u(pc, c0, c1, 1);
            for (int k = 0; k < 4; k++)
            {
                q0.ControlPoints[k][j] = c0[k];
                q1.ControlPoints[k][j] = c1[k];
            }
        }

        /// <summary>
        /// Emits only the four corner points with their corner colors as a quad, ignoring the inner
        /// control points, so curvature shows only through the subdivision that produced the patch.
        /// Each vertex copies as many values as its Color array holds, so every CornerColors entry
        /// must be at least that long.
        /// </summary>
        internal static void ProcessPatch(TensorPatch p, GraphicShading result)
        {
            ShadingVertex temp0 = new ShadingVertex();
            ShadingVertex temp1 = new ShadingVertex();
            ShadingVertex temp2 = new ShadingVertex();
            ShadingVertex temp3 = new ShadingVertex();

            temp0.X = p.ControlPoints[0][0].X;
            temp0.Y = p.ControlPoints[0][0].Y;
            Array.Copy(p.CornerColors[0], temp0.Color, temp0.Color.Length);

            temp1.X = p.ControlPoints[0][3].X;
            temp1.Y = p.ControlPoints[0][3].Y;
            Array.Copy(p.CornerColors[1], temp1.Color, temp1.Color.Length);

            temp2.X = p.ControlPoints[3][3].X;
            temp2.Y = p.ControlPoints[3][3].Y;
            Array.Copy(p.CornerColors[2], temp2.Color, temp2.Color.Length);

            temp3.X = p.ControlPoints[3][0].X;
            temp3.Y = p.ControlPoints[3][0].Y;
            Array.Copy(p.CornerColors[3], temp3.Color, temp3.Color.Length);

            AddQuad(result, temp0, temp1, temp2, temp3);
        }

        /// <summary>
        /// Evaluates a color at the input. A single function returns its whole output; otherwise
        /// function i supplies component i from its first output, so Functions needs at least
        /// ColorComponentCount entries.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] CalculateColor(double[] input)
        {
            double[] result;

            if (_functions.Length == 1)
            {
                result = _functions[0].Calculate(input);
            }
            else
            {
                result = new double[this._colorSpace.ColorComponentCount];
                for (int i = 0; i < result.Length; i++)
                {
                    double[] color = _functions[i].Calculate(input);
                    result[i] = color[0];
                }
            }

            return result;
        }

        private PdfCosDictionary _sourceDictionary;

        private int _shadingType;

        private double[] _bbox;
        private PdfColorSpace _colorSpace;
        private PdfMatrix _matrix;
        private PdfMatrix _ctm;
        private bool _useBackground;
        private double[] _background;
        private bool _useFunction;
        private double[][] _function;
        private bool[] _extend;
        private List<double> _mesh;

        private PdfFunction[] _functions;

        /// <summary>
        /// Grid cells per axis in function-based shading, and also the row width of the sampled
        /// Function table.
        /// </summary>
        internal const int InterpolationCount = 32;
    }
}
