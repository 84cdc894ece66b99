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
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicShading
    {
        internal GraphicShading(PdfCosDictionary shadingDictionary)
        {
            _sourceDictionary = shadingDictionary;
            _bbox = new double[] { 1, 1, -1, -1 };
            _useBackground = false;
            _background = new double[256];
            _useFunction = false;
            _function = new double[256][];
            for (int i = 0; i < _function.Length; i++)
            {
                _function[i] = new double[InterpolationCount];
            }
            _extend = new bool[2];
            _shadingType = 2;
            _mesh = new List<double>();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfCosDictionary CosShading
        {
            get { return _sourceDictionary; }
            set { _sourceDictionary = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int Type
        {
            get { return _shadingType; }
            set { _shadingType = value; }
        }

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

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UseFunction
        {
            get { return _useFunction; }
            set { _useFunction = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[][] Function
        {
            get { return _function; }
            set { _function = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool[] Extend
        {
            get { return _extend; }
            set { _extend = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<double> Mesh
        {
            get { return _mesh; }
            set { _mesh = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfFunction[] Functions
        {
            get { return _functions; }
            set { _functions = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public BoundingBox GetBounds(PdfMatrix matrix)
        {
            int offset = 0;
            double minX, minY, maxX, maxY;
            PdfPoint point = new PdfPoint();
            matrix = new PdfMatrix(matrix);
            matrix.Multiply(_matrix, false);

            int vc;
            int cc = _useFunction ? 3 : 2 + _colorSpace.ColorComponentCount;
            int pointCount = _mesh.Count / cc;

            if (_shadingType == 0 || _shadingType == 1)
            {
                return new BoundingBox(1, 1, -1, -1);
            }

            if (pointCount == 0)
            {
                return new BoundingBox(0, 0, 0, 0);
            }

            point.X = _mesh[0];
            point.Y = _mesh[1];

            offset += cc;

            point = matrix.TransformPoint(point);

            minX = maxX = point.X;
            minY = maxY = point.Y;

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
            result.UseFunction = false;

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
            result.Extend[0] = extend0;
            result.Extend[1] = extend1;

            Stream dataStream = null;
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

        private static void ProcessFunctionBasedShading(PdfCosDictionary shadingDictionary, GraphicShading result, PdfFunction function)
        {
            ShadingVertex[] contexts = new ShadingVertex[] { new ShadingVertex(), new ShadingVertex(), new ShadingVertex(), new ShadingVertex()};

            double x0 = 0;
            double y0 = 0;
            double x1 = 1;
            double y1 = 1;

            PdfCosArray decode = shadingDictionary[PdfNames.Domain] as PdfCosArray;

            if (decode != null)
            {
                if (decode.Length == 4)
                {
                    double[] domain = NumberArrayReader.ToNumbers(decode);
                    x0 = domain[0];
                    x1 = domain[1];
                    y0 = domain[2];
                    y1 = domain[3];
                }
            }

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
                double cy0 = y0 + ((y1 - y0) * y) / InterpolationCount;
                double cy1 = y0 + ((y1 - y0) * (y + 1.0)) / InterpolationCount;

                for (int x = 0; x < InterpolationCount; x++)
                {
                    double cx0 = x0 + ((x1 - x0) * x) / InterpolationCount;
                    double cx1 = x0 + ((x1 - x0) * (x + 1.0)) / InterpolationCount;

                    contexts[0].address = cx0;
                    contexts[0].previousAddress = cy0;

                    contexts[1].address = cx1;
                    contexts[1].previousAddress = cy0;

                    contexts[2].address = cx1;
                    contexts[2].previousAddress = cy1;

                    contexts[3].address = cx0;
                    contexts[3].previousAddress = cy1;

                    for (int vertice = 0; vertice < 4; vertice++)
                    {
                        input[0] = contexts[vertice].address;
                        input[1] = contexts[vertice].previousAddress;

                        contexts[vertice].outputMap = result.CalculateColor(input);

                        point.X = contexts[vertice].address;
                        point.Y = contexts[vertice].previousAddress;
                        point = matrix.TransformPoint(point.X, point.Y);

                        contexts[vertice].address = point.X;
                        contexts[vertice].previousAddress = point.Y;
                    }

                    AddQuad(result, contexts[0], contexts[1], contexts[2], contexts[3]);
                }
            }
        }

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

            SampleFunctions(result, functions, t0, t1);

            result.Type = 0;
            result.Extend[0] = extend0;
            result.Extend[1] = extend1;

            ShadingVertex TempProcessContext0 = new ShadingVertex();

            TempProcessContext0.address = x0;
            TempProcessContext0.previousAddress = y0;
            TempProcessContext0.outputMap[0] = 0;
            AddVertex(result, TempProcessContext0);

            ShadingVertex TempProcessContext1 = new ShadingVertex();

            TempProcessContext1.address = x1;
            TempProcessContext1.previousAddress = y1;
            TempProcessContext1.outputMap[0] = 0;
            AddVertex(result, TempProcessContext1);
        }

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

            TempProcessContext0.address = x0;
            TempProcessContext0.previousAddress = y0;
            TempProcessContext0.outputMap[0] = r0;
            AddVertex(result, TempProcessContext0);

            ShadingVertex TempProcessContext1 = new ShadingVertex();

            TempProcessContext1.address = x1;
            TempProcessContext1.previousAddress = y1;
            TempProcessContext1.outputMap[0] = r1;
            AddVertex(result, TempProcessContext1);
        }

        internal static void ProcessFreeFormGouraudShading(PdfCosDictionary shadingDictionary, GraphicShading result, List<PdfFunction> functions, Stream data)
        {
            MeshShadingParameters shadingInformation = GetShadingInformationFromCosDictionary(shadingDictionary);

            int cc;
            if (functions.Count > 0)
            {
                cc = 1;
                SampleFunctions(result, functions, shadingInformation.parentUrl[0], shadingInformation.uriList[0]);
            }
            else
            {
                cc = result.ColorSpace.ColorComponentCount;
            }

            ShadingVertex TempProcessContext0 = new ShadingVertex();
            ShadingVertex TempProcessContext1 = new ShadingVertex();
            ShadingVertex TempProcessContext2 = new ShadingVertex();
            ShadingVertex TempProcessContext3 = new ShadingVertex();
            ShadingVertex spare;

            BitStreamReader reader = new BitStreamReader(data);
            while (reader.MoreData)
            {
                int edgeFlag = reader.ReadBits(shadingInformation.previousAddress);

                TempProcessContext3.address = ReadDecodedValue(reader, shadingInformation.outputMap, shadingInformation.variableEnabled, shadingInformation.parentContainer);
                TempProcessContext3.previousAddress = ReadDecodedValue(reader, shadingInformation.outputMap, shadingInformation.idHandle, shadingInformation.parentWindow);

                for (int i = 0; i < cc; i++)
                {
                    TempProcessContext3.outputMap[i] = ReadDecodedValue(reader, shadingInformation.containerSet, shadingInformation.parentUrl[i], shadingInformation.uriList[i]);
                }

                switch (edgeFlag)
                {
                    case 0:
                        spare = TempProcessContext0;
                        TempProcessContext0 = TempProcessContext3;
                        TempProcessContext3 = spare;

                        int edgeFlags1 = reader.ReadBits(shadingInformation.previousAddress); // just read edge flags1

                        TempProcessContext1.address = ReadDecodedValue(reader, shadingInformation.outputMap, shadingInformation.variableEnabled, shadingInformation.parentContainer);
                        TempProcessContext1.previousAddress = ReadDecodedValue(reader, shadingInformation.outputMap, shadingInformation.idHandle, shadingInformation.parentWindow);

                        for (int i = 0; i < cc; i++)
                        {
                            TempProcessContext1.outputMap[i] = ReadDecodedValue(reader, shadingInformation.containerSet, shadingInformation.parentUrl[i], shadingInformation.uriList[i]);
                        }

                        int edgeFlags2 = reader.ReadBits(shadingInformation.previousAddress);  // just read edge flags2

                        TempProcessContext2.address = ReadDecodedValue(reader, shadingInformation.outputMap, shadingInformation.variableEnabled, shadingInformation.parentContainer);
                        TempProcessContext2.previousAddress = ReadDecodedValue(reader, shadingInformation.outputMap, shadingInformation.idHandle, shadingInformation.parentWindow);

                        for (int i = 0; i < cc; i++)
                        {
                            TempProcessContext2.outputMap[i] = ReadDecodedValue(reader, shadingInformation.containerSet, shadingInformation.parentUrl[i], shadingInformation.uriList[i]);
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
                        continue;
                }
            }
        }

        internal static void ProcessLatticeShading(PdfCosDictionary shadingDictionary, GraphicShading result, List<PdfFunction> functions, Stream data)
        {
            MeshShadingParameters shadingInformation = GetShadingInformationFromCosDictionary(shadingDictionary);

            int cc;
            if (functions.Count > 0)
            {
                cc = 1;
                SampleFunctions(result, functions, shadingInformation.parentUrl[0], shadingInformation.uriList[0]);
            }
            else
            {
                cc = result.ColorSpace.ColorComponentCount;
            }

            long bitsPerVertex = (2L * shadingInformation.outputMap) + ((long)cc * shadingInformation.containerSet);
            if (data != null && data.CanSeek && (long)shadingInformation.address * bitsPerVertex > (data.Length - data.Position) * 8L)
            {
                return;
            }

            ShadingVertex[] cell0 = new ShadingVertex[shadingInformation.address];
            ShadingVertex[] cell1 = new ShadingVertex[shadingInformation.address];

            int index;
            for (index = 0; index < shadingInformation.address; index++)
            {
                cell0[index] = new ShadingVertex();
                cell1[index] = new ShadingVertex();
            }

            bool first = true;

            BitStreamReader reader = new BitStreamReader(data);
            while (reader.MoreData)
            {
                for (index = 0; index < shadingInformation.address; index++)
                {
                    cell0[index].address = ReadDecodedValue(reader, shadingInformation.outputMap, shadingInformation.variableEnabled, shadingInformation.parentContainer);
                    cell0[index].previousAddress = ReadDecodedValue(reader, shadingInformation.outputMap, shadingInformation.idHandle, shadingInformation.parentWindow);

                    for (int i = 0; i < cc; i++)
                    {
                        cell0[index].outputMap[i] = ReadDecodedValue(reader, shadingInformation.containerSet, shadingInformation.parentUrl[i], shadingInformation.uriList[i]);
                    }
                }

                if (!first)
                {
                    for (index = 0; index < shadingInformation.address - 1; index++)
                    {
                        AddQuad(result, cell1[index], cell1[index + 1], cell0[index + 1], cell0[index]);
                    }
                }

                ShadingVertex[] temp = cell1;
                cell1 = cell0;
                cell0 = temp;
                first = false;
            }
        }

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

        private static void AddVertex(GraphicShading result, ShadingVertex p)
        {
            int cc = result.UseFunction ? 1 : result.ColorSpace.ColorComponentCount;

            result.Mesh.Add(p.address);
            result.Mesh.Add(p.previousAddress);

            for (int i = 0; i < cc; i++)
            {
                result.Mesh.Add(p.outputMap[i]);
            }
        }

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
                input[0] = t0 + (i / 255.0) * (t1 - t0);

                double[] color = function.Calculate(input);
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
                while (count < functions.Count)
                {
                    double[] color = functions[count].Calculate(input);
                    graphicShading.Function[j][count] = color[0];
                    ++count;
                }

                graphicShading.Function[j][count] = 1.0;
            }
        }

        internal static MeshShadingParameters GetShadingInformationFromCosDictionary(PdfCosDictionary shadingDictionary)
        {
            int i;
            MeshShadingParameters result = new MeshShadingParameters();
            result.variableEnabled = result.idHandle = 0.0;
            result.parentContainer = result.parentWindow = 1.0;
            for (i = 0; i < result.parentUrl.Length; i++)
            {
                result.parentUrl[i] = 0.0;
                result.uriList[i] = 1.0;
            }

            result.address = (int)shadingDictionary.GetKeyValueAsNumber(PdfNames.VerticesPerRow, 0); // vertices per row
            result.previousAddress = (int)shadingDictionary.GetKeyValueAsNumber(PdfNames.BitsPerFlag, 0);   // bits per flag
            result.outputMap = (int)shadingDictionary.GetKeyValueAsNumber(PdfNames.BitsPerCoordinate, 0); // bits per coordinate
            result.containerSet = (int)shadingDictionary.GetKeyValueAsNumber(PdfNames.BitsPerComponent, 0); // bits per component

            PdfCosArray decodeArray = shadingDictionary[PdfNames.Decode] as PdfCosArray;
            if (decodeArray != null)
            {
                if (decodeArray.Length >= 6)
                {
                    double[] decode = NumberArrayReader.ToNumbers(decodeArray);
                    int n = Math.Min((decode.Length - 4) / 2, result.parentUrl.Length);
                    result.variableEnabled = decode[0];
                    result.parentContainer = decode[1];
                    result.idHandle = decode[2];
                    result.parentWindow = decode[3];
                    for (i = 0; i < n; i++)
                    {
                        result.parentUrl[i] = decode[4 + (i * 2)];
                        result.uriList[i] = decode[5 + (i * 2)];
                    }
                }
            }

            if (result.address < 2)
            {
                result.address = 2;
            }

            if (result.previousAddress != 2 && result.previousAddress != 4 && result.previousAddress != 8)
            {
                result.previousAddress = 8;
            }

            if (result.outputMap != 1 &&
                result.outputMap != 2 &&
                result.outputMap != 4 &&
                result.outputMap != 8 &&
                result.outputMap != 12 &&
                result.outputMap != 16 &&
                result.outputMap != 24 &&
                result.outputMap != 32)
            {
                result.outputMap = 8;
            }

            if (result.containerSet != 1 &&
                result.containerSet != 2 &&
                result.containerSet != 4 &&
                result.containerSet != 8 &&
                result.containerSet != 12 &&
                result.containerSet != 16)
            {
                result.containerSet = 8;
            }

            return result;
        }

        internal static double ReadDecodedValue(BitStreamReader reader, int bits, double x, double y)
        {
            double max = 1.0 / (Math.Pow(2.0, bits) - 1.0);
            return x + (reader.ReadBits(bits) * (y - x) * max);
        }

        internal static TensorPatch GetPatchFromEdgeFlag(int edgeFlag, ControlPoint[] temp)
        {
            TensorPatch result = new TensorPatch();

            if (edgeFlag == 6)
            {
                result.address[0][0] = temp[0];
                result.address[0][1] = temp[1];
                result.address[0][2] = temp[2];
                result.address[0][3] = temp[3];
                result.address[1][3] = temp[4];
                result.address[2][3] = temp[5];
                result.address[3][3] = temp[6];
                result.address[3][2] = temp[7];
                result.address[3][1] = temp[8];
                result.address[3][0] = temp[9];
                result.address[2][0] = temp[10];
                result.address[1][0] = temp[11];
                result.address[1][1] = GetInteriorControlPoint(result.address[0][0], result.address[0][1], result.address[1][0], result.address[0][3], result.address[3][0], result.address[3][1], result.address[1][3], result.address[3][3]);
                result.address[1][2] = GetInteriorControlPoint(result.address[0][3], result.address[0][2], result.address[1][3], result.address[0][0], result.address[3][3], result.address[3][2], result.address[1][0], result.address[3][0]);
                result.address[2][1] = GetInteriorControlPoint(result.address[3][0], result.address[3][1], result.address[2][0], result.address[3][3], result.address[0][0], result.address[0][1], result.address[2][3], result.address[0][3]);
                result.address[2][2] = GetInteriorControlPoint(result.address[3][3], result.address[3][2], result.address[2][3], result.address[3][0], result.address[0][3], result.address[0][2], result.address[2][0], result.address[0][0]);
            }
            else if (edgeFlag == 7)
            {
                result.address[0][0] = temp[0];
                result.address[0][1] = temp[1];
                result.address[0][2] = temp[2];
                result.address[0][3] = temp[3];
                result.address[1][3] = temp[4];
                result.address[2][3] = temp[5];
                result.address[3][3] = temp[6];
                result.address[3][2] = temp[7];
                result.address[3][1] = temp[8];
                result.address[3][0] = temp[9];
                result.address[2][0] = temp[10];
                result.address[1][0] = temp[11];
                result.address[1][1] = temp[12];
                result.address[1][2] = temp[13];
                result.address[2][2] = temp[14];
                result.address[2][1] = temp[15];
            }

            return result;
        }

        internal static ControlPoint GetInteriorControlPoint(ControlPoint p0, ControlPoint p1, ControlPoint p2, ControlPoint p3, ControlPoint p4, ControlPoint p5, ControlPoint p6, ControlPoint p7)
        {
            ControlPoint result = new ControlPoint();
            result.ListMemory = -4.0 * p0.ListMemory;
            result.ListMemory += 6.0 * (p1.ListMemory + p2.ListMemory);
            result.ListMemory += -2.0 * (p3.ListMemory + p4.ListMemory);
            result.ListMemory += 3.0 * (p5.ListMemory + p6.ListMemory);
            result.ListMemory += -1.0 * p7.ListMemory;
            result.ListMemory = result.ListMemory / 9.0;
            result.CloseBitmap = -4.0 * p0.CloseBitmap;
            result.CloseBitmap += 6.0 * (p1.CloseBitmap + p2.CloseBitmap);
            result.CloseBitmap = result.CloseBitmap + -2.0 * (p3.CloseBitmap + p4.CloseBitmap);
            result.CloseBitmap += 3.0 * (p5.CloseBitmap + p6.CloseBitmap);
            result.CloseBitmap += -1.0 * p7.CloseBitmap;
            result.CloseBitmap = result.CloseBitmap / 9.0;
            return result;
        }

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

        internal static void SplitPatch(TensorPatch p, TensorPatch q0, TensorPatch q1)
        {
            Q0u(p.address[0], q0.address[0], q1.address[0], 1);
            Q0u(p.address[1], q0.address[1], q1.address[1], 1);
            Q0u(p.address[2], q0.address[2], q1.address[2], 1);
            Q0u(p.address[3], q0.address[3], q1.address[3], 1);

            Array.Copy(p.previousAddress[0], q0.previousAddress[0], p.previousAddress[0].Length);
            Q0u(q0.previousAddress[1], p.previousAddress[0], p.previousAddress[1]);
            Q0u(q0.previousAddress[2], p.previousAddress[2], p.previousAddress[3]);
            Array.Copy(p.previousAddress[3], q0.previousAddress[3], p.previousAddress[3].Length);

            Array.Copy(q0.previousAddress[1], q1.previousAddress[0], q0.previousAddress[1].Length);
            Array.Copy(p.previousAddress[1], q1.previousAddress[1], p.previousAddress[1].Length);
            Array.Copy(p.previousAddress[2], q1.previousAddress[2], p.previousAddress[2].Length);
            Array.Copy(q0.previousAddress[2], q1.previousAddress[3], q0.previousAddress[2].Length);
        }

        internal static void Q0u(double[] a, double[] b, double[] c)
        {
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = (b[i] + c[i]) * 0.5;
            }
        }

        internal static void Q0u(ControlPoint[] p, ControlPoint[] q0, ControlPoint[] q1, int i)
        {
            double x = (p[i].ListMemory + p[i + i].ListMemory) * 0.5;
            double y = (p[i].CloseBitmap + p[i + i].CloseBitmap) * 0.5;

            q0[i].ListMemory = (p[0].ListMemory + p[i].ListMemory) * 0.5;
            q0[i].CloseBitmap = (p[0].CloseBitmap + p[i].CloseBitmap) * 0.5;

            q1[i + i].ListMemory = (p[i + i].ListMemory + p[i + i + i].ListMemory) * 0.5;
            q1[i + i].CloseBitmap = (p[i + i].CloseBitmap + p[i + i + i].CloseBitmap) * 0.5;

            q0[i + i].ListMemory = (q0[i].ListMemory + x) * 0.5;
            q0[i + i].CloseBitmap = (q0[i].CloseBitmap + y) * 0.5;

            q1[i].ListMemory = (x + q1[i + i].ListMemory) * 0.5;
            q1[i].CloseBitmap = (y + q1[i + i].CloseBitmap) * 0.5;

            q0[i + i + i].ListMemory = (q0[i + i].ListMemory + q1[i].ListMemory) * 0.5;
            q0[i + i + i].CloseBitmap = (q0[i + i].CloseBitmap + q1[i].CloseBitmap) * 0.5;

            q1[0].ListMemory = (q0[i + i].ListMemory + q1[i].ListMemory) * 0.5;
            q1[0].CloseBitmap = (q0[i + i].CloseBitmap + q1[i].CloseBitmap) * 0.5;

            q0[0].ListMemory = p[0].ListMemory;
            q0[0].CloseBitmap = p[0].CloseBitmap;

            q1[i + i + i].ListMemory = p[i + i + i].ListMemory;
            q1[i + i + i].CloseBitmap = p[i + i + i].CloseBitmap;
        }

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

        internal static void SplitPatchV(TensorPatch p, TensorPatch q0, TensorPatch q1)
        {
            SplitColumn(p, q0, q1, 0);
            SplitColumn(p, q0, q1, 1);
            SplitColumn(p, q0, q1, 2);
            SplitColumn(p, q0, q1, 3);

            Array.Copy(p.previousAddress[0], q0.previousAddress[0], p.previousAddress[0].Length);
            Array.Copy(p.previousAddress[1], q0.previousAddress[1], p.previousAddress[1].Length);
            Q0u(q0.previousAddress[2], p.previousAddress[1], p.previousAddress[2]);
            Q0u(q0.previousAddress[3], p.previousAddress[0], p.previousAddress[3]);

            Array.Copy(q0.previousAddress[3], q1.previousAddress[0], q0.previousAddress[3].Length);
            Array.Copy(q0.previousAddress[2], q1.previousAddress[1], q0.previousAddress[2].Length);
            Array.Copy(p.previousAddress[2], q1.previousAddress[2], p.previousAddress[2].Length);
            Array.Copy(p.previousAddress[3], q1.previousAddress[3], p.previousAddress[3].Length);
        }

        private static void SplitColumn(TensorPatch p, TensorPatch q0, TensorPatch q1, int j)
        {
            ControlPoint[] pc = { p.address[0][j], p.address[1][j], p.address[2][j], p.address[3][j] };
            ControlPoint[] c0 = { q0.address[0][j], q0.address[1][j], q0.address[2][j], q0.address[3][j] };
            ControlPoint[] c1 = { q1.address[0][j], q1.address[1][j], q1.address[2][j], q1.address[3][j] };
            Q0u(pc, c0, c1, 1);
            for (int k = 0; k < 4; k++)
            {
                q0.address[k][j] = c0[k];
                q1.address[k][j] = c1[k];
            }
        }

        internal static void ProcessPatch(TensorPatch p, GraphicShading result)
        {
            ShadingVertex temp0 = new ShadingVertex();
            ShadingVertex temp1 = new ShadingVertex();
            ShadingVertex temp2 = new ShadingVertex();
            ShadingVertex temp3 = new ShadingVertex();

            temp0.address = p.address[0][0].ListMemory;
            temp0.previousAddress = p.address[0][0].CloseBitmap;
            Array.Copy(p.previousAddress[0], temp0.outputMap, temp0.outputMap.Length);

            temp1.address = p.address[0][3].ListMemory;
            temp1.previousAddress = p.address[0][3].CloseBitmap;
            Array.Copy(p.previousAddress[1], temp1.outputMap, temp1.outputMap.Length);

            temp2.address = p.address[3][3].ListMemory;
            temp2.previousAddress = p.address[3][3].CloseBitmap;
            Array.Copy(p.previousAddress[2], temp2.outputMap, temp2.outputMap.Length);

            temp3.address = p.address[3][0].ListMemory;
            temp3.previousAddress = p.address[3][0].CloseBitmap;
            Array.Copy(p.previousAddress[3], temp3.outputMap, temp3.outputMap.Length);

            AddQuad(result, temp0, temp1, temp2, temp3);
        }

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

        internal const int InterpolationCount = 32;
    }
}
