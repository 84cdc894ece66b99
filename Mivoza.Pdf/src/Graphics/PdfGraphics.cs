using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics.Fonts;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.Graphics.Svg;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Holds the destination stream, the container that owns its resources, the graphics-state
    /// stack and the MCID counter. Subclasses reach all four through the protected fields and can
    /// override Reset and CompressAndClose.
    /// </summary>
    public class PdfGraphics
    {
        /// <summary>
        /// Next marked-content identifier to hand out. BeginStructureElement uses the current value
        /// and then increments it, so identifiers on one object run 0, 1, 2 and so on in drawing
        /// order.
        /// </summary>
        protected int mcidCount;

        /// <summary>
        /// Owner of the resource dictionaries. Each Add…Resource call returns the name under which
        /// a font, image, shading, form or graphics state is referenced by the operators written
        /// here. The container also records which structure element each MCID belongs to.
        /// </summary>
        protected PdfContentStreamContainer graphicsContainer;

        /// <summary>
        /// Stream that receives all operators. Drawing methods always write to its InternalStream,
        /// so replacing either the stream or its InternalStream redirects everything written
        /// afterwards.
        /// </summary>
        protected PdfCosStream cosContentStream;

        /// <summary>
        /// Stack kept in step with the q/Q nesting in the stream. RestoreGraphicsState refuses to
        /// pop the bottom entry, so Peek in CurrentState always has a state to return.
        /// </summary>
        protected Stack<PdfGraphicsState> graphicsState;

        /// <summary>
        /// Starts with one state on the stack, an empty block stream flagged as generated content,
        /// and the MCID counter at 0.
        /// </summary>
        internal PdfGraphics(PdfContentStreamContainer container)
        {
            this.graphicsContainer = container;
            this.graphicsState = new Stack<PdfGraphicsState>();
            // The first state gets the dash phase, dash pattern, line cap and line join values set
            // here. Reset instead pushes a default-constructed PdfGraphicsState, so a new object
            // and a reset one begin from different line settings.
            PdfGraphicsState initialState = new PdfGraphicsState();
            initialState.DashPhase = 99999999.0;
            initialState.DashPattern = new double[0];
            initialState.LineCap = (PdfLineCap)99999;
            initialState.LineJoin = (PdfLineJoin)99999;
            this.mcidCount = 0;
            this.graphicsState.Push(initialState);
            this.cosContentStream = new PdfCosStream();
            this.cosContentStream.InternalStream = new PdfBlockStream();
            this.cosContentStream.IsGeneratedContent = true;
        }

        /// <summary>
        /// Lets library code read or continue the numbering. Setting it lower makes later
        /// BeginStructureElement calls issue identifiers that were already used on this container.
        /// </summary>
        internal int McidCount
        {
            get { return this.mcidCount; }
            set { this.mcidCount = value; }
        }

        internal PdfContentStreamContainer GraphicsContainer
        {
            get { return this.graphicsContainer; }
        }

        /// <summary>
        /// Setting this redirects all later drawing to the new stream.
        /// </summary>
        internal PdfCosStream CosContentStream
        {
            get { return this.cosContentStream; }
            set { this.cosContentStream = value; }
        }

        /// <summary>
        /// Top of the state stack, which every Apply call in this class targets. After
        /// SaveGraphicsState, pen and brush settings land on the pushed copy and are discarded by
        /// the matching RestoreGraphicsState.
        /// </summary>
        internal PdfGraphicsState CurrentState
        {
            get { return this.graphicsState.Peek(); }
        }

        /// <summary>
        /// Prepares the object for a fresh content stream. The Filter entry written by
        /// CompressAndClose is cleared because the stream will be refilled with uncompressed
        /// operators. Existing bytes are discarded and the stack returns to a single default state.
        /// The MCID counter keeps its value.
        /// </summary>
        internal virtual void Reset()
        {
            this.cosContentStream[PdfNames.Filter] = null;
            // CompressAndClose replaces InternalStream with compressed data, so an existing stream
            // is truncated in place and a missing one is recreated.
            if (this.cosContentStream.InternalStream != null) {
                this.cosContentStream.InternalStream.SetLength(0L);
            } else {
                this.cosContentStream.InternalStream = new PdfBlockStream();
            }
            // Clearing rather than popping drops any states left open by unmatched
            // SaveGraphicsState calls.
            this.graphicsState.Clear();
            this.graphicsState.Push(new PdfGraphicsState());
        }

        /// <summary>
        /// A null pen writes nothing. Otherwise the pen is applied, one segment is written and it
        /// is stroked; there is no brush variant.
        /// </summary>
        public void DrawLine(PdfPen pen, double x1, double y1, double x2, double y2)
        {
            if (pen != null) {
                this.CurrentState.Apply(this.cosContentStream.InternalStream, pen,
                    this.graphicsContainer);
                ContentOperatorWriter.Line(this.cosContentStream.InternalStream, x1, y1, x2, y2);
                ContentOperatorWriter.Stroke(this.cosContentStream.InternalStream);
            }
        }

        public void DrawLine(PdfPen pen, PdfPoint pt1, PdfPoint pt2)
        {
            this.DrawLine(pen, pt1.X, pt1.Y, pt2.X, pt2.Y);
        }

        /// <summary>
        /// The rectangle overloads forward to the seven-argument core, passing null for the missing
        /// pen or brush and 0.0 when no rotation is given.
        /// </summary>
        public void DrawRectangle(PdfPen pen, double x, double y, double width, double height)
        {
            this.DrawRectangle(pen, null, x, y, width, height, 0.0);
        }

        public void DrawRectangle(PdfPen pen, double x, double y, double width, double height, double rotation)
        {
            this.DrawRectangle(pen, null, x, y, width, height, rotation);
        }

        public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height)
        {
            this.DrawRectangle(null, brush, x, y, width, height, 0.0);
        }

        public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height, double rotation)
        {
            this.DrawRectangle(null, brush, x, y, width, height, rotation);
        }

        public void DrawRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
        {
            this.DrawRectangle(pen, brush, x, y, width, height, 0.0);
        }

        /// <summary>
        /// Core rectangle method. With neither pen nor brush nothing is written. Both Apply calls
        /// run whichever of the two is null, and x, y, width, height and rotation go to the writer
        /// unchanged.
        /// </summary>
        public void DrawRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height,
            double rotation)
        {
            if (pen != null || brush != null) {
                this.CurrentState.Apply(this.cosContentStream.InternalStream, pen, this.graphicsContainer);
                this.CurrentState.Apply(this.cosContentStream.InternalStream, brush, this.graphicsContainer);
                ContentOperatorWriter.Rectangle(this.cosContentStream.InternalStream, x, y, width, height, rotation);

                // The painting operator depends only on which tools are non-null: both gives one
                // fill-and-stroke, pen alone a stroke, brush alone a fill. The same three-way
                // choice ends every shape method below.
                if (pen != null && brush != null) {
                    ContentOperatorWriter.FillStroke(this.cosContentStream.InternalStream);
                } else if (pen != null) {
                    ContentOperatorWriter.Stroke(this.cosContentStream.InternalStream);
                } else {
                    ContentOperatorWriter.Fill(this.cosContentStream.InternalStream);
                }
            }
        }

        /// <summary>
        /// Round-rectangle overloads chain to the nine-argument core the same way as the rectangle
        /// ones.
        /// </summary>
        public void DrawRoundRectangle(PdfPen pen, double x, double y, double width, double height,
            double ellipseWidth, double ellipseHeight)
        {
            this.DrawRoundRectangle(pen, null, x, y, width, height, ellipseWidth, ellipseHeight, 0.0);
        }

        public void DrawRoundRectangle(PdfPen pen, double x, double y, double width, double height,
            double ellipseWidth, double ellipseHeight, double rotation)
        {
            this.DrawRoundRectangle(pen, null, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
        }

        public void DrawRoundRectangle(PdfBrush brush, double x, double y, double width, double height,
            double ellipseWidth, double ellipseHeight)
        {
            this.DrawRoundRectangle(null, brush, x, y, width, height, ellipseWidth, ellipseHeight, 0.0);
        }

        public void DrawRoundRectangle(PdfBrush brush, double x, double y, double width, double height,
            double ellipseWidth, double ellipseHeight, double rotation)
        {
            this.DrawRoundRectangle(null, brush, x, y, width, height, ellipseWidth, ellipseHeight, rotation);
        }

        public void DrawRoundRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height,
            double ellipseWidth, double ellipseHeight)
        {
            this.DrawRoundRectangle(pen, brush, x, y, width, height, ellipseWidth, ellipseHeight, 0.0);
        }

        /// <summary>
        /// Same flow as the rectangle core; ellipseWidth, ellipseHeight and rotation are passed to
        /// the writer unchanged.
        /// </summary>
        public void DrawRoundRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height,
            double ellipseWidth, double ellipseHeight, double rotation)
        {
            if (pen != null || brush != null) {
                this.CurrentState.Apply(this.cosContentStream.InternalStream, pen, this.graphicsContainer);
                this.CurrentState.Apply(this.cosContentStream.InternalStream, brush, this.graphicsContainer);
                ContentOperatorWriter.RoundRectangle(this.cosContentStream.InternalStream, x, y, width, height,
                    ellipseWidth, ellipseHeight, rotation);

                if (pen != null && brush != null) {
                    ContentOperatorWriter.FillStroke(this.cosContentStream.InternalStream);
                } else if (pen != null) {
                    ContentOperatorWriter.Stroke(this.cosContentStream.InternalStream);
                } else {
                    ContentOperatorWriter.Fill(this.cosContentStream.InternalStream);
                }
            }
        }

        /// <summary>
        /// The pen-only and brush-only path overloads supply null for the other tool.
        /// </summary>
        public void DrawPath(PdfPen pen, PdfPath path)
        {
            this.DrawPath(pen, null, path);
        }

        public void DrawPath(PdfBrush brush, PdfPath path)
        {
            this.DrawPath(null, brush, path);
        }

        public void DrawPath(PdfBrush brush, PdfPath path, PdfFillMode fillMode)
        {
            this.DrawPath(null, brush, path, fillMode);
        }

        /// <summary>
        /// Non-zero winding is used whenever no fill mode is given.
        /// </summary>
        public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path)
        {
            this.DrawPath(pen, brush, path, PdfFillMode.NonZeroWinding);
        }

        /// <summary>
        /// The only shape method that validates its argument: a null path throws even when pen and
        /// brush are both null. The path's PathStream is written into the content stream, then the
        /// painting operator follows.
        /// </summary>
        public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path, PdfFillMode fillMode)
        {
            if (path == null) {
                throw new ArgumentNullException("path", "path cannot be null.");
            }

            if (pen != null || brush != null) {
                this.CurrentState.Apply(this.cosContentStream.InternalStream, pen, this.graphicsContainer);
                this.CurrentState.Apply(this.cosContentStream.InternalStream, brush, this.graphicsContainer);
                path.PathStream.WriteTo(this.cosContentStream.InternalStream);

                // fillMode matters only when a brush is involved, and a pen-only path is stroked
                // regardless of it. Any value other than NonZeroWinding selects the even-odd
                // operators.
                if (pen != null && brush != null) {
                    if (fillMode == PdfFillMode.NonZeroWinding) {
                        ContentOperatorWriter.FillStroke(this.cosContentStream.InternalStream);
                    } else {
                        ContentOperatorWriter.FillStrokeEvenOdd(this.cosContentStream.InternalStream);
                    }
                } else if (pen != null) {
                    ContentOperatorWriter.Stroke(this.cosContentStream.InternalStream);
                } else {
                    if (fillMode == PdfFillMode.NonZeroWinding) {
                        ContentOperatorWriter.Fill(this.cosContentStream.InternalStream);
                    } else {
                        ContentOperatorWriter.FillEvenOdd(this.cosContentStream.InternalStream);
                    }
                }
            }
        }

        /// <summary>
        /// Ellipse overloads forward with null for the missing tool and rotation 0.0 when not
        /// given.
        /// </summary>
        public void DrawEllipse(PdfPen pen, double x, double y, double width, double height)
        {
            this.DrawEllipse(pen, null, x, y, width, height, 0.0);
        }

        public void DrawEllipse(PdfPen pen, double x, double y, double width, double height, double rotation)
        {
            this.DrawEllipse(pen, null, x, y, width, height, rotation);
        }

        public void DrawEllipse(PdfBrush brush, double x, double y, double width, double height)
        {
            this.DrawEllipse(null, brush, x, y, width, height, 0.0);
        }

        public void DrawEllipse(PdfBrush brush, double x, double y, double width, double height, double rotation)
        {
            this.DrawEllipse(null, brush, x, y, width, height, rotation);
        }

        public void DrawEllipse(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
        {
            this.DrawEllipse(pen, brush, x, y, width, height, 0.0);
        }

        /// <summary>
        /// Core ellipse method: apply both tools, write the ellipse through the writer, then paint
        /// by the usual rule.
        /// </summary>
        public void DrawEllipse(PdfPen pen, PdfBrush brush, double x, double y, double width, double height,
            double rotation)
        {
            if (pen != null || brush != null) {
                this.CurrentState.Apply(this.cosContentStream.InternalStream, pen, this.graphicsContainer);
                this.CurrentState.Apply(this.cosContentStream.InternalStream, brush, this.graphicsContainer);
                ContentOperatorWriter.Ellipse(this.cosContentStream.InternalStream, x, y, width, height, rotation);

                if (pen != null && brush != null) {
                    ContentOperatorWriter.FillStroke(this.cosContentStream.InternalStream);
                } else if (pen != null) {
                    ContentOperatorWriter.Stroke(this.cosContentStream.InternalStream);
                } else {
                    ContentOperatorWriter.Fill(this.cosContentStream.InternalStream);
                }
            }
        }

        /// <summary>
        /// Arc overloads forward with null for the missing tool and rotation 0.0 when not given.
        /// </summary>
        public void DrawArc(PdfPen pen, double x, double y, double width, double height, double startAngle,
            double sweepAngle)
        {
            this.DrawArc(pen, null, x, y, width, height, startAngle, sweepAngle, 0.0);
        }

        public void DrawArc(PdfPen pen, double x, double y, double width, double height, double startAngle,
            double sweepAngle, double rotation)
        {
            this.DrawArc(pen, null, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        public void DrawArc(PdfBrush brush, double x, double y, double width, double height, double startAngle,
            double sweepAngle)
        {
            this.DrawArc(null, brush, x, y, width, height, startAngle, sweepAngle, 0.0);
        }

        public void DrawArc(PdfBrush brush, double x, double y, double width, double height, double startAngle,
            double sweepAngle, double rotation)
        {
            this.DrawArc(null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        public void DrawArc(PdfPen pen, PdfBrush brush, double x, double y, double width, double height,
            double startAngle, double sweepAngle)
        {
            this.DrawArc(pen, brush, x, y, width, height, startAngle, sweepAngle, 0.0);
        }

        /// <summary>
        /// Core arc method. Every shape built on ContentOperatorWriter.Arc passes a mode value: 0
        /// here, 1 for pies, 2 for chords and 3 for both edges of a donut. The trailing flag is
        /// true only for the donut's inner edge. A brush makes the arc path be filled as well.
        /// </summary>
        public void DrawArc(PdfPen pen, PdfBrush brush, double x, double y, double width, double height,
            double startAngle,
            double sweepAngle, double rotation)
        {
            if (pen != null || brush != null) {
                this.CurrentState.Apply(this.cosContentStream.InternalStream, pen, this.graphicsContainer);
                this.CurrentState.Apply(this.cosContentStream.InternalStream, brush, this.graphicsContainer);
                ContentOperatorWriter.Arc(this.cosContentStream.InternalStream, x, y, width, height, startAngle,
                    sweepAngle, rotation, 0, false);

                if (pen != null && brush != null) {
                    ContentOperatorWriter.FillStroke(this.cosContentStream.InternalStream);
                } else if (pen != null) {
                    ContentOperatorWriter.Stroke(this.cosContentStream.InternalStream);
                } else {
                    ContentOperatorWriter.Fill(this.cosContentStream.InternalStream);
                }
            }
        }

        /// <summary>
        /// Pie and chord overloads without rotation call the matching overload with rotation 0.0,
        /// which then supplies null for the missing tool.
        /// </summary>
        public void DrawPie(PdfPen pen, double x, double y, double width, double height, double startAngle,
            double sweepAngle)
        {
            this.DrawPie(pen, x, y, width, height, startAngle, sweepAngle, 0.0);
        }

        public void DrawPie(PdfPen pen, double x, double y, double width, double height, double startAngle,
            double sweepAngle, double rotation)
        {
            this.DrawPie(pen, null, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        public void DrawPie(PdfBrush brush, double x, double y, double width, double height, double startAngle,
            double sweepAngle)
        {
            this.DrawPie(brush, x, y, width, height, startAngle, sweepAngle, 0.0);
        }

        public void DrawPie(PdfBrush brush, double x, double y, double width, double height, double startAngle,
            double sweepAngle, double rotation)
        {
            this.DrawPie(null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        public void DrawPie(PdfPen pen, PdfBrush brush, double x, double y, double width, double height,
            double startAngle,
            double sweepAngle)
        {
            this.DrawPie(pen, brush, x, y, width, height, startAngle, sweepAngle, 0.0);
        }

        /// <summary>
        /// Core pie method; identical to the arc core apart from the mode value passed to the
        /// writer.
        /// </summary>
        public void DrawPie(PdfPen pen, PdfBrush brush, double x, double y, double width, double height,
            double startAngle,
            double sweepAngle, double rotation)
        {
            if (pen != null || brush != null) {
                this.CurrentState.Apply(this.cosContentStream.InternalStream, pen, this.graphicsContainer);
                this.CurrentState.Apply(this.cosContentStream.InternalStream, brush, this.graphicsContainer);
                ContentOperatorWriter.Arc(this.cosContentStream.InternalStream, x, y, width, height, startAngle,
                    sweepAngle, rotation, 1, false);

                if (pen != null && brush != null) {
                    ContentOperatorWriter.FillStroke(this.cosContentStream.InternalStream);
                } else if (pen != null) {
                    ContentOperatorWriter.Stroke(this.cosContentStream.InternalStream);
                } else {
                    ContentOperatorWriter.Fill(this.cosContentStream.InternalStream);
                }
            }
        }

        /// <summary>
        /// Donut overloads chain the same way as pies: first to rotation 0.0, then to the core with
        /// null for the missing tool.
        /// </summary>
        public void DrawDonut(PdfPen pen, double x, double y, double width, double height, double startAngle,
            double sweepAngle,
            double donutHeight)
        {
            this.DrawDonut(pen, x, y, width, height, startAngle, sweepAngle, donutHeight, 0.0);
        }

        public void DrawDonut(PdfPen pen, double x, double y, double width, double height, double startAngle,
            double sweepAngle, double donutHeight, double rotation)
        {
            this.DrawDonut(pen, null, x, y, width, height, startAngle, sweepAngle, donutHeight, rotation);
        }

        public void DrawDonut(PdfBrush brush, double x, double y, double width, double height, double startAngle,
            double sweepAngle, double donutHeight)
        {
            this.DrawDonut(brush, x, y, width, height, startAngle, sweepAngle, donutHeight, 0.0);
        }

        public void DrawDonut(PdfBrush brush, double x, double y, double width, double height, double startAngle,
            double sweepAngle, double donutHeight, double rotation)
        {
            this.DrawDonut(null, brush, x, y, width, height, startAngle, sweepAngle, donutHeight, rotation);
        }

        public void DrawDonut(PdfPen pen, PdfBrush brush, double x, double y, double width, double height,
            double startAngle,
            double sweepAngle, double donutHeight)
        {
            this.DrawDonut(pen, brush, x, y, width, height, startAngle, sweepAngle, donutHeight, 0.0);
        }

        /// <summary>
        /// Draws a ring segment whose thickness donutHeight is measured inward from the ellipse's
        /// bounding box. Two extreme thickness values fall back to the arc and pie methods.
        /// </summary>
        public void DrawDonut(PdfPen pen, PdfBrush brush, double x, double y, double width, double height,
            double startAngle,
            double sweepAngle, double donutHeight, double rotation)
        {
            // Zero or negative thickness falls back to a plain arc drawn with the pen only. The
            // brush is dropped in this case, so a brush-only call writes nothing.
            if (donutHeight <= 0.0) {
                this.DrawArc(pen, null, x, y, width, height, startAngle, sweepAngle, rotation);
            } else if (donutHeight >= height / 2.0) {
                this.DrawPie(pen, brush, x, y, width, height, startAngle, sweepAngle, rotation);
            } else if (pen != null || brush != null) {
                this.CurrentState.Apply(this.cosContentStream.InternalStream, pen, this.graphicsContainer);
                this.CurrentState.Apply(this.cosContentStream.InternalStream, brush, this.graphicsContainer);

                // The outer edge is written first, running from startAngle through sweepAngle.
                ContentOperatorWriter.Arc(this.cosContentStream.InternalStream, x, y, width, height, startAngle,
                    sweepAngle, rotation, 3, false);

                // The inner edge uses the box inset by donutHeight on every side and is traced
                // backwards, starting at the outer edge's end angle with a negated sweep. The
                // outline therefore runs forward along the outer edge and back along the inner
                // one. Example: box 0,0 of 100 by 60, donutHeight 10, start 30 and sweep 90 gives
                // an inner box at 10,10 of 80 by 40, swept from 120 by -90.
                ContentOperatorWriter.Arc(this.cosContentStream.InternalStream, x + donutHeight,
                    y + donutHeight,
                    width - 2.0 * donutHeight,
                    height - 2.0 * donutHeight, startAngle + sweepAngle, -sweepAngle,
                    rotation, 3, true);

                if (pen != null && brush != null) {
                    ContentOperatorWriter.FillStroke(this.cosContentStream.InternalStream);
                } else if (pen != null) {
                    ContentOperatorWriter.Stroke(this.cosContentStream.InternalStream);
                } else {
                    ContentOperatorWriter.Fill(this.cosContentStream.InternalStream);
                }
            }
        }

        public void DrawChord(PdfPen pen, double x, double y, double width, double height, double startAngle,
            double sweepAngle)
        {
            this.DrawChord(pen, x, y, width, height, startAngle, sweepAngle, 0.0);
        }

        public void DrawChord(PdfPen pen, double x, double y, double width, double height, double startAngle,
            double sweepAngle, double rotation)
        {
            this.DrawChord(pen, null, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        public void DrawChord(PdfBrush brush, double x, double y, double width, double height, double startAngle,
            double sweepAngle)
        {
            this.DrawChord(brush, x, y, width, height, startAngle, sweepAngle, 0.0);
        }

        public void DrawChord(PdfBrush brush, double x, double y, double width, double height, double startAngle,
            double sweepAngle, double rotation)
        {
            this.DrawChord(null, brush, x, y, width, height, startAngle, sweepAngle, rotation);
        }

        public void DrawChord(PdfPen pen, PdfBrush brush, double x, double y, double width, double height,
            double startAngle,
            double sweepAngle)
        {
            this.DrawChord(pen, brush, x, y, width, height, startAngle, sweepAngle, 0.0);
        }

        /// <summary>
        /// Core chord method; identical to the arc core apart from the mode value passed to the
        /// writer.
        /// </summary>
        public void DrawChord(PdfPen pen, PdfBrush brush, double x, double y, double width, double height,
            double startAngle,
            double sweepAngle, double rotation)
        {
            if (pen != null || brush != null) {
                this.CurrentState.Apply(this.cosContentStream.InternalStream, pen, this.graphicsContainer);
                this.CurrentState.Apply(this.cosContentStream.InternalStream, brush, this.graphicsContainer);
                ContentOperatorWriter.Arc(this.cosContentStream.InternalStream, x, y, width, height, startAngle,
                    sweepAngle, rotation, 2, false);

                if (pen != null && brush != null) {
                    ContentOperatorWriter.FillStroke(this.cosContentStream.InternalStream);
                } else if (pen != null) {
                    ContentOperatorWriter.Stroke(this.cosContentStream.InternalStream);
                } else {
                    ContentOperatorWriter.Fill(this.cosContentStream.InternalStream);
                }
            }
        }

        /// <summary>
        /// Folds a degree value into [0, 360) by repeated subtraction or addition: 725 becomes 5,
        /// -30 becomes 330, and 360 becomes 0. A NaN fails both loop tests and comes back
        /// unchanged.
        /// </summary>
        private static double NormalizeAngle(double angle)
        {
            while (angle >= 360.0) {
                angle -= 360.0;
            }

            while (angle < 0.0) {
                angle += 360.0;
            }

            return angle;
        }

        /// <summary>
        /// For two circle centres of the same radius, returns in radians the direction from each
        /// centre to one of the two points where the circles cross. DrawCloud uses these directions
        /// to cut each circle into the arc that forms the cloud's edge.
        /// </summary>
        private static double[] GetArcAngles(CloudPoint start, CloudPoint end,
            double radius)
        {
            double dx = end.X - start.X;
            double dy = end.Y - start.Y;
            double distance = Math.Sqrt(dx * dx + dy * dy);
            // Half the centre distance over the radius is the cosine of the angle between the
            // centre line and the line to the crossing point. Clamping keeps Math.Acos from
            // returning NaN: centres more than two radii apart give cosine 1 and a half angle of
            // 0.
            double cosine = 0.5 * distance / radius;
            if (cosine < -1.0) {
                cosine = -1.0;
            }

            if (cosine > 1.0) {
                cosine = 1.0;
            }

            double direction = Math.Atan2(dy, dx);
            double halfAngle = Math.Acos(cosine);
            // The first angle is the crossing as seen from start; the second is the reverse
            // direction turned by the half angle, which is the same crossing seen from end.
            // Example: start (0,0), end (10,0), radius 10 gives distance 10, cosine 0.5 and half
            // angle pi/3. That yields -pi/3 and 4pi/3, which are 300 and 240 degrees after
            // normalising, both aiming at (5, -8.66).
            return new double[]
            {
                direction - halfAngle,
                Math.PI + direction + halfAngle
            };
        }

        /// <summary>
        /// Draws a cloud border around a closed polygon. Circle centres are spaced along every
        /// edge, and the border is made of each circle's arc between its crossings with the
        /// previous and next circle. extension is clamped to 0 to 90 degrees and is subtracted from
        /// the provisional sweep before it becomes each arc's length.
        /// </summary>
        public void DrawCloud(PdfPen pen, PdfBrush brush, PdfPoint[] polygon, double radius, double extension,
            bool niceCorners)
        {
            if (pen != null || brush != null) {
                if (extension < 0.0) {
                    extension = 0.0;
                }

                if (extension > 90.0) {
                    extension = 90.0;
                }

                // Pen and brush are applied once here; the DrawPath and DrawArc calls below apply
                // them again.
                this.CurrentState.Apply(this.cosContentStream.InternalStream, pen, this.graphicsContainer);
                this.CurrentState.Apply(this.cosContentStream.InternalStream, brush, this.graphicsContainer);

                List<CloudPoint> points = new List<CloudPoint>();

                // Centres are 5/6 of a diameter apart, less than one diameter, so neighbouring
                // circles overlap and have crossing points. Example: radius 6 gives a step of 10
                // against a diameter of 12.
                double step = 2.0 * radius * 5.0 / 6.0;
                // Starting from the last vertex makes the first edge the closing one, from the
                // last vertex to the first.
                PdfPoint previousVertex = polygon[polygon.Length - 1];
                for (int i = 0; i < polygon.Length; i++) {
                    PdfPoint vertex = polygon[i];
                    double dx = vertex.X - previousVertex.X;
                    double dy = vertex.Y - previousVertex.Y;
                    // The edge direction is reduced to a unit vector, so the distances below are
                    // in the polygon's own units.
                    double length = Math.Sqrt(dx * dx + dy * dy);
                    dx /= length;
                    dy /= length;

                    double edgeStep = step;
                    // With niceCorners the step is adjusted so a whole number of steps fits the
                    // edge and the gap before the next vertex equals the others. Example: edge 25
                    // with step 10 gives count (int)(2.5 + 0.5) = 3 and edgeStep 8.33. An edge
                    // shorter than half a step still gets count 1.
                    if (niceCorners) {
                        int count = (int)(length / step + 0.5);
                        if (count < 1) {
                            count = 1;
                        }

                        edgeStep = length / (double)count;
                    }

                    // Centres run from the edge's start vertex up to, but not including, its end
                    // vertex, which starts the next edge. The 0.1 * edgeStep margin drops a centre
                    // that would fall within a tenth of a step of the end. Example: edge 25 at
                    // step 10 gives 0, 10 and 20, while edge 20.5 gives only 0 and 10 because 20 +
                    // 1 is not below 20.5.
                    for (double distance = 0.0; distance + 0.1 * edgeStep < length; distance += edgeStep) {
                        points.Add(new CloudPoint(previousVertex.X + distance * dx,
                            previousVertex.Y + distance * dy));
                    }

                    previousVertex = vertex;
                }

                // CloudPoint is a class, so assigning through previousPoint changes the list entry
                // itself. Each pair sets Angle on its earlier point and a provisional Sweep on its
                // later one. Pairing the last point with the first closes the loop, so every point
                // receives both values.
                CloudPoint previousPoint = points[points.Count - 1];
                for (int i = 0; i < points.Count; i++) {
                    CloudPoint point = points[i];
                    double[] angles = PdfGraphics.GetArcAngles(previousPoint, point, radius);
                    // Angle is the direction in degrees from this centre to where its circle meets
                    // the next one.
                    previousPoint.Angle =
                        PdfGraphics.NormalizeAngle(angles[0] * 180.0 / Math.PI);
                    // The provisional Sweep is the direction from the later centre to its crossing
                    // with the earlier circle, less extension.
                    point.Sweep =
                        PdfGraphics.NormalizeAngle(angles[1] * 180.0 / Math.PI) -
                        extension;
                    previousPoint = point;
                }

                // Turns the provisional value into the arc's extent, from the crossing with the
                // previous circle to the crossing with the next, kept positive. Example: Angle 300
                // and provisional 240 give 60; Angle 10 and provisional 350 give -340 + 360 = 20.
                for (int i = 0; i < points.Count; i++) {
                    CloudPoint point = points[i];
                    point.Sweep = point.Angle - point.Sweep;
                    if (point.Sweep < 0.0) {
                        point.Sweep += 360.0;
                    }
                }

                // The fill is one path of consecutive arcs, each bounded by the square around its
                // centre. Each arc starts at 360 minus Angle and spans Sweep. The last argument is
                // false only for the first arc.
                if (brush != null) {
                    PdfPath fillPath = new PdfPath();
                    for (int j = 0; j < points.Count; j++) {
                        fillPath.AddArcFromCurrentPoint(points[j].X - radius,
                            points[j].Y - radius, 2.0 * radius, 2.0 * radius,
                            360.0 - points[j].Angle,
                            points[j].Sweep, j > 0);
                    }

                    fillPath.CloseSubpath();
                    this.DrawPath(brush, fillPath);
                }

                // With an extension below 0.01 after clamping, the border is stroked as one path
                // built exactly like the fill path, and the method returns.
                if (pen != null) {
                    if (extension < 0.01) {
                        PdfPath strokePath = new PdfPath();
                        for (int j = 0; j < points.Count; j++) {
                            strokePath.AddArcFromCurrentPoint(points[j].X - radius,
                                points[j].Y - radius, 2.0 * radius, 2.0 * radius,
                                360.0 - points[j].Angle,
                                points[j].Sweep, j > 0);
                        }

                        strokePath.CloseSubpath();
                        this.DrawPath(pen, strokePath);
                        return;
                    }

                    // Otherwise each arc is stroked separately through DrawArc, starting extension
                    // degrees further back than in the fill path.
                    for (int j = 0; j < points.Count; j++) {
                        this.DrawArc(pen, points[j].X - radius, points[j].Y - radius,
                            2.0 * radius, 2.0 * radius,
                            360.0 - points[j].Angle - extension,
                            points[j].Sweep);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the four points' coordinates in order to the coordinate overload.
        /// </summary>
        public void DrawBezier(PdfPen pen, PdfPoint pt1, PdfPoint pt2, PdfPoint pt3, PdfPoint pt4)
        {
            this.DrawBezier(pen, pt1.X, pt1.Y, pt2.X, pt2.Y, pt3.X, pt3.Y, pt4.X, pt4.Y);
        }

        /// <summary>
        /// Strokes one Bezier curve through the four points passed in order. A null pen writes
        /// nothing, and there is no fill variant.
        /// </summary>
        public void DrawBezier(PdfPen pen, double x1, double y1, double x2, double y2, double x3, double y3,
            double x4, double y4)
        {
            if (pen != null) {
                this.CurrentState.Apply(this.cosContentStream.InternalStream, pen, this.graphicsContainer);
                ContentOperatorWriter.Bezier(this.cosContentStream.InternalStream, x1, y1, x2, y2, x3, y3, x4, y4);
                ContentOperatorWriter.Stroke(this.cosContentStream.InternalStream);
            }
        }

        /// <summary>
        /// The image overloads default rotation to 0.0 and flip to NoFlip.
        /// </summary>
        public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height)
        {
            return this.DrawImage(image, x, y, width, height, 0.0);
        }

        public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height, double rotation)
        {
            return this.DrawImage(image, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
        }

        /// <summary>
        /// Places an image and returns the size actually used, which differs from the arguments
        /// when one dimension is derived from the image's aspect ratio.
        /// </summary>
        public PdfSize DrawImage(PdfImage image, double x, double y, double width, double height, double rotation,
            PdfFlipDirection flipDirection)
        {
            if (image == null) {
                throw new ArgumentNullException("image", "image cannot be null");
            }

            // At least one dimension is required; the sign of each decides how the other is
            // derived below.
            if (width == 0.0 && height == 0.0) {
                throw new ArgumentOutOfRangeException("Image width and image height cannot be both zero");
            }

            PdfSize result = new PdfSize(width, height);
            // The aspect ratio comes from the image's logical size, so 200 by 100 gives 2.
            double aspectRatio = (double)image.LogicalWidth / (double)image.LogicalHeight;
            // Both negative means the absolute values form a box, and the image is fitted inside
            // it keeping its ratio. Example with ratio 2: -50, -40 gives 50 by 25. With -100, -30
            // the fitted height of 50 is too tall, so the result is 60 by 30.
            if (width < 0.0 && height < 0.0) {
                width = -width;
                height = -height;

                result.Width = width;
                result.Height = height;

                double fittedHeight = width / aspectRatio;
                if (fittedHeight > height) {
                    width = height * aspectRatio;
                    result.Width = width;
                } else {
                    height = fittedHeight;
                    result.Height = height;
                }
            } else if (height <= 0.0) {
                height = width / aspectRatio;
                result.Height = height;
            } else if (width <= 0.0) {
                width = height * aspectRatio;
                result.Width = width;
            }

            // The image's structure element is opened only while its Children is null;
            // BeginStructureElement appends a child to it.
            bool structureElementStarted = false;
            if (image.StructureElement != null) {
                if (image.StructureElement.Children == null) {
                    this.BeginStructureElement(image.StructureElement);
                    structureElementStarted = true;
                }
            }

            // A TopLeft image is placed directly as an image XObject, scaled to the target size.
            // Any other orientation is wrapped in a form XObject built from the image, and
            // DrawFormXObject places it.
            if (image.Orientation == PdfImageOrientation.TopLeft) {
                string imageName = this.graphicsContainer.AddXObjectResource(image.ImageStream);
                // Each flip flag becomes a -1 multiplier and its absence a +1; both flags can be
                // set together.
                int verticalFlip = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip
                    ? -1
                    : 1;
                int horizontalFlip = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip
                    ? -1
                    : 1;
                ContentOperatorWriter.DrawXObject(this.cosContentStream.InternalStream, imageName, x, y, width, height,
                    rotation, width, height, verticalFlip, horizontalFlip, false);
            } else {
                PdfFormXObject formXObject = new PdfFormXObject(image);
                this.DrawFormXObject(formXObject, x, y, width, height, rotation, flipDirection);
            }

            if (structureElementStarted) {
                this.EndStructureElement();
            }

            return result;
        }

        /// <summary>
        /// The stencil-mask overloads default rotation to 0.0 and flip to NoFlip.
        /// </summary>
        public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width,
            double height)
        {
            return this.DrawStencilMask(stencilMask, brush, x, y, width, height, 0.0);
        }

        public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width,
            double height, double rotation)
        {
            return this.DrawStencilMask(stencilMask, brush, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
        }

        /// <summary>
        /// Paints a stencil mask in the brush's colour and returns the size used. The sizing rules
        /// match DrawImage; the mask contributes only its shape.
        /// </summary>
        public PdfSize DrawStencilMask(PdfStencilMask stencilMask, PdfBrush brush, double x, double y, double width,
            double height, double rotation, PdfFlipDirection flipDirection)
        {
            if (stencilMask == null) {
                throw new ArgumentNullException("stencilMask", "stencilMask cannot be null");
            }

            // A stencil mask has no colour of its own, so a brush that carries a Color is
            // required.
            if (brush == null || brush.Color == null) {
                throw new ArgumentNullException("brush", "brush cannot be null");
            }

            if (width == 0.0 && height == 0.0) {
                throw new ArgumentOutOfRangeException("Stencil mask width and stencil mask heigt cannot be both zero");
            }

            // The mask is registered as a resource before sizing. Its size comes from the stream's
            // /Width and /Height entries, and each is 0 when absent.
            PdfCosStream maskStream = stencilMask.GetMaskObject() as PdfCosStream;
            string maskName = this.graphicsContainer.AddXObjectResource(maskStream);
            double maskWidth = maskStream.GetNumber("/Width", 0.0);
            double maskHeight = maskStream.GetNumber("/Height", 0.0);

            PdfSize result = new PdfSize(width, height);
            // Same four sizing cases as DrawImage, with the ratio taken from the mask's sample
            // dimensions.
            double aspectRatio = maskWidth / maskHeight;
            if (width < 0.0 && height < 0.0) {
                width = -width;
                height = -height;

                result.Width = width;
                result.Height = height;

                double fittedHeight = width / aspectRatio;
                if (fittedHeight > height) {
                    width = height * aspectRatio;
                    result.Width = width;
                } else {
                    height = fittedHeight;
                    result.Height = height;
                }
            } else if (height <= 0.0) {
                height = width / aspectRatio;
                result.Height = height;
            } else if (width <= 0.0) {
                width = height * aspectRatio;
                result.Width = width;
            }

            int verticalFlip = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
            int horizontalFlip = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip ? -1 : 1;

            // The brush is applied just before the mask, because a stencil mask is painted in the
            // current fill colour.
            this.CurrentState.Apply(this.cosContentStream.InternalStream, brush, this.graphicsContainer);
            ContentOperatorWriter.DrawXObject(this.cosContentStream.InternalStream, maskName, x, y, width, height, rotation,
                width, height, verticalFlip, horizontalFlip, false);

            return result;
        }

        /// <summary>
        /// The overloads without a structure element pass null, which leaves the text untagged.
        /// </summary>
        public void DrawString(string s, PdfFont font, PdfBrush brush, double x, double y)
        {
            this.DrawString(s, font, brush, x, y, null);
        }

        /// <summary>
        /// Only X and Y are set on the layout options; Width, alignment and rotation stay at the
        /// options' defaults.
        /// </summary>
        public void DrawString(string s, PdfFont font, PdfBrush brush, double x, double y,
            PdfStructureElement structureElement)
        {
            PdfStringAppearanceOptions stringAppearanceOptions =
                new PdfStringAppearanceOptions(font, null, brush);
            PdfStringLayoutOptions pdfStringLayoutOptions = new PdfStringLayoutOptions();
            pdfStringLayoutOptions.X = x;
            pdfStringLayoutOptions.Y = y;
            this.DrawString(s, stringAppearanceOptions, pdfStringLayoutOptions, structureElement);
        }

        public void DrawString(string s, PdfFont font, PdfBrush brush, PdfVisualRectangle rectangle)
        {
            this.DrawString(s, font, brush, rectangle, null);
        }

        /// <summary>
        /// The rectangle's Left and Top become the anchor and its Width and Height the box, so a
        /// positive width sends the text through wrapping in DrawStringBox.
        /// </summary>
        public void DrawString(string s, PdfFont font, PdfBrush brush, PdfVisualRectangle rectangle,
            PdfStructureElement structureElement)
        {
            if (rectangle == null) {
                throw new ArgumentNullException("rectangle");
            }

            PdfStringAppearanceOptions stringAppearanceOptions =
                new PdfStringAppearanceOptions(font, null, brush);
            PdfStringLayoutOptions pdfStringLayoutOptions = new PdfStringLayoutOptions();
            pdfStringLayoutOptions.X = rectangle.Left;
            pdfStringLayoutOptions.Y = rectangle.Top;
            pdfStringLayoutOptions.Width = rectangle.Width;
            pdfStringLayoutOptions.Height = rectangle.Height;
            this.DrawString(s, stringAppearanceOptions, pdfStringLayoutOptions, structureElement);
        }

        public void DrawString(string s, PdfStringAppearanceOptions stringAppearanceOptions,
            PdfStringLayoutOptions stringLayoutOptions)
        {
            this.DrawString(s, stringAppearanceOptions, stringLayoutOptions, null);
        }

        /// <summary>
        /// Checks arguments, then picks the path by layout width. Zero or negative width draws one
        /// unwrapped line; the single-line path reads only X, Y, Rotation and the two alignments
        /// from the options. A positive width wraps and aligns the text inside a box.
        /// </summary>
        public void DrawString(string s, PdfStringAppearanceOptions stringAppearanceOptions,
                               PdfStringLayoutOptions stringLayoutOptions, PdfStructureElement structureElement)
        {
            if (s == null) {
                throw new ArgumentNullException("s");
            }

            if (stringAppearanceOptions == null) {
                throw new ArgumentNullException("stringAppearanceOptions");
            }

            if (stringLayoutOptions == null) {
                throw new ArgumentNullException("stringlayoutOptions");
            }

            if (stringLayoutOptions.Width <= 0.0) {
                this.DrawStringLine(s, stringAppearanceOptions.Font, stringAppearanceOptions.Pen,
                    stringAppearanceOptions.Brush, stringLayoutOptions.X, stringLayoutOptions.Y,
                    stringLayoutOptions.Rotation, stringLayoutOptions.HorizontalAlign,
                    stringLayoutOptions.VerticalAlign, structureElement);
                return;
            }

            this.DrawStringBox(s, stringAppearanceOptions, stringLayoutOptions, structureElement);
        }

        /// <summary>
        /// Writes one line of text as a self-contained text object at an anchor adjusted for
        /// alignment and rotation. Underline and strikethrough are then added as stroked lines
        /// rotated with the text.
        /// </summary>
        private void DrawStringLine(string text, PdfFont font, PdfPen pen, PdfBrush brush,
                                double x,
                                double y, double rotation, PdfStringHorizontalAlign horizontalAlign,
                                PdfStringVerticalAlign verticalAlign, PdfStructureElement structureElement)
        {
            // A null font, null text or an empty string draws nothing and registers no font.
            if (font != null && text != null && text != "") {
                // Pen and brush are applied only when at least one is given; otherwise the colours
                // already in effect are left alone.
                if (pen != null || brush != null) {
                    this.CurrentState.Apply(this.cosContentStream.InternalStream, pen,
                        this.graphicsContainer);
                    this.CurrentState.Apply(this.cosContentStream.InternalStream, brush,
                        this.graphicsContainer);
                }

                // Registering the font returns the resource name that the text operator uses.
                string fontName = this.graphicsContainer.AddFontResource(font);

                // For a TrueType font whose dictionary holds a PendingFontProgram under the
                // private FontProgram key, that program is attached as the font's OtfFont before
                // subsetting and encoding. The 'as' cast yields null if the program is some other
                // type.
                PdfTrueTypeFont trueTypeFont = font as PdfTrueTypeFont;
                if (trueTypeFont != null) {
                    PendingFontProgram vectorSettings = font.FontDictionary[
                        PrivateNames.FontProgram] as PendingFontProgram;
                    if (vectorSettings != null) {
                        trueTypeFont.Font = vectorSettings.FontProgram as OtfFont;
                    }
                }

                // Records the text's characters in the font's subset; every text path in this
                // class does this before encoding.
                font.AddToSubset(text);

                // A TextRenderingMode of -1 makes the mode depend on which of pen and brush is
                // present.
                int renderingMode = (int)font.TextRenderingMode;
                if (renderingMode == -1) {
                    renderingMode = TextLayoutHelper.GetTextRenderingMode(pen, brush);
                }

                byte[] encodedText =
                    font.EncodeStringOperand(text, font.UseKerning);
                // The anchor is shifted by reference for the alignments and rotation. From here on
                // x and y are the text origin for both the text and its decorations.
                TextLayoutHelper.AlignAnchor(text, font, horizontalAlign,
                    verticalAlign, ref x, ref y, rotation);

                // Only the text object is tagged; underline and strikethrough are written
                // afterwards as artifacts.
                if (structureElement != null) {
                    this.BeginStructureElement(structureElement);
                }

                ContentOperatorWriter.TextObject(this.cosContentStream.InternalStream, encodedText, fontName, font.Size,
                    renderingMode,
                    font.CharacterSpacing,
                    x,
                    y, rotation);
                if (structureElement != null) {
                    this.EndStructureElement();
                }

                if (font.Underline || font.Strikethrough) {
                    if (structureElement != null) {
                        this.BeginArtifactMarkedContent();
                    }

                    double iWidth = font.GetTextWidth("i");
                    double mWidth = font.GetTextWidth("m");
                    // Thickness comes from glyph widths. When 'i' and 'm' are equally wide it is a
                    // tenth of the 'i' width, otherwise a third. Example: i 2.5 and m 8 give
                    // 0.833; i = m = 6 gives 0.6.
                    double lineThickness = iWidth == mWidth ? iWidth / 10.0 : iWidth / 3.0;
                    // The pen is 0.75 of that thickness and takes the brush's colour, not the
                    // pen's.
                    PdfPen decorationPen = new PdfPen(brush.Color, lineThickness * 0.75);

                    // The underline sits one thickness from the baseline in +y, measured before
                    // rotation. Both ends are rotated about the anchor by the text's rotation, and
                    // the segment is drawn through DrawLine.
                    if (font.Underline) {
                        double startX = x;
                        double startY = y + lineThickness;
                        double endX = startX + font.GetTextWidth(text);
                        double endY = y + lineThickness;
                        ContentOperatorWriter.RotatePoint(x, y, startX,
                            startY, rotation, out startX, out startY);
                        ContentOperatorWriter.RotatePoint(x, y, endX,
                            endY, rotation, out endX, out endY);
                        this.DrawLine(decorationPen, startX, startY, endX, endY);
                    }

                    if (font.Strikethrough) {
                        double startX = x;
                        double endX = startX + font.GetTextWidth(text);
                        double startY = y;
                        double endY = y;
                        // A StrikethroughOffset of 0 falls back to half the cap height less one
                        // thickness; any other value is subtracted from y as given.
                        if (font.StrikethroughOffset == 0.0) {
                            startY -= font.CapHeight / 2.0 - lineThickness;
                            endY -= font.CapHeight / 2.0 - lineThickness;
                        } else {
                            startY -= font.StrikethroughOffset;
                            endY -= font.StrikethroughOffset;
                        }

                        ContentOperatorWriter.RotatePoint(x, y, startX,
                            startY, rotation, out startX, out startY);
                        ContentOperatorWriter.RotatePoint(x, y, endX,
                            endY, rotation, out endX, out endY);
                        this.DrawLine(decorationPen, startX, startY, endX, endY);
                    }

                    // Closes the artifact opened above; both are skipped when no structure element
                    // was given, so they stay paired.
                    if (structureElement != null) {
                        this.EndMarkedContent();
                    }
                }
            }
        }

        /// <summary>
        /// Wraps text into a box and writes all lines in one text object. Each line is placed with
        /// a relative move that accounts for alignment. Line positions are recorded so underline
        /// and strikethrough can be drawn afterwards.
        /// </summary>
        private void DrawStringBox(string text, PdfStringAppearanceOptions appearanceOptions,
                                 PdfStringLayoutOptions layoutOptions, PdfStructureElement structureElement)
        {
            // Colours are applied only when the pen or brush actually carries a Color.
            bool hasColor =
                (appearanceOptions.Pen != null && appearanceOptions.Pen.Color != null) ||
                (appearanceOptions.Brush != null && appearanceOptions.Brush.Color != null);
            if (hasColor) {
                this.CurrentState.Apply(this.cosContentStream.InternalStream, appearanceOptions.Pen,
                    this.graphicsContainer);
                this.CurrentState.Apply(this.cosContentStream.InternalStream, appearanceOptions.Brush,
                    this.graphicsContainer);
            }

            string fontName = this.graphicsContainer.AddFontResource(appearanceOptions.Font);

            PdfTrueTypeFont trueTypeFont = appearanceOptions.Font as PdfTrueTypeFont;
            if (trueTypeFont != null) {
                PendingFontProgram vectorSettings = appearanceOptions.Font.FontDictionary[
                    PrivateNames.FontProgram] as PendingFontProgram;
                if (vectorSettings != null) {
                    trueTypeFont.Font = vectorSettings.FontProgram as OtfFont;
                }
            }

            if (appearanceOptions.Font != null) {
                appearanceOptions.Font.AddToSubset(text);
            }

            int renderingMode = (int)appearanceOptions.Font.TextRenderingMode;
            if (renderingMode == -1) {
                renderingMode = TextLayoutHelper.GetTextRenderingMode(appearanceOptions.Pen,
                    appearanceOptions.Brush);
            }

            // The text is split into lines that fit the width, then reduced to what fits the
            // height. FitLinesToHeight also returns firstLineOffset, the vertical offset at which
            // the first line is placed.
            List<string> lines = TextLayoutHelper.SplitIntoLines(text, appearanceOptions.Font, layoutOptions);
            double firstLineOffset = 0.0;
            lines = TextLayoutHelper.FitLinesToHeight(lines, appearanceOptions, layoutOptions,
                out firstLineOffset);
            // When no line fits, nothing is written, including the structure element.
            if (lines.Count > 0) {
                double originX = layoutOptions.X;
                double originY = layoutOptions.Y;
                // Flat list of three values per drawn line (x, y, width) in unrotated coordinates
                // about the layout origin, read back by the decoration loop.
                List<double> lineMetrics = new List<double>();
                double startX = layoutOptions.X;
                double startY = layoutOptions.Y;
                // The first line starts at the layout origin, moved by firstLineOffset along the
                // rotated vertical axis.
                TextLayoutHelper.OffsetAndRotateAnchor(ref startX, ref startY, 0.0,
                    firstLineOffset, layoutOptions.Rotation);

                if (structureElement != null) {
                    this.BeginStructureElement(structureElement);
                }

                double previousOffsetX = 0.0;
                double lineAdvance = 0.0;
                double lineY = firstLineOffset;
                // One text object covers all lines. Rendering mode, character spacing, start
                // point, rotation and font are each set once, since every line uses the same font.
                ContentOperatorWriter.BeginText(this.cosContentStream.InternalStream, renderingMode,
                    appearanceOptions.Font.CharacterSpacing,
                    startX, startY, layoutOptions.Rotation);
                ContentOperatorWriter.SetFont(this.cosContentStream.InternalStream, fontName,
                    appearanceOptions.Font.Size);
                for (int i = 0; i < lines.Count; i++) {
                    // Whether the line ended in a break is read before trimming, because
                    // justification skips such lines. CR, LF and trailing spaces are then removed
                    // so widths and alignment ignore them.
                    bool endsWithBreak = lines[i].EndsWith("\r") || lines[i].EndsWith("\n");
                    string line = lines[i].TrimEnd(new char[]
                    {
                        '\r',
                        '\n',
                        ' '
                    });
                    // Horizontal offset from the box's left edge. Left and Justified leave it at
                    // 0; Center and Right use the spare width, which turns negative when a line is
                    // wider than the box.
                    double offsetX = 0.0;
                    double lineWidth = appearanceOptions.Font.GetTextWidth(line);
                    if (layoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Left) {
                        offsetX = 0.0;
                    }

                    if (layoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Center) {
                        offsetX = (layoutOptions.Width - lineWidth) / 2.0;
                    }

                    if (layoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Right) {
                        offsetX = layoutOptions.Width - lineWidth;
                    }

                    ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, offsetX - previousOffsetX,
                        lineAdvance);
                    byte[] encodedLine = null;
                    // Justified lines are stretched to the box width. The last line and any line
                    // that ended with a break keep natural spacing.
                    if (layoutOptions.HorizontalAlign == PdfStringHorizontalAlign.Justified &&
                        !endsWithBreak) {
                        if (i != lines.Count - 1) {
                            encodedLine = appearanceOptions.Font.EncodeJustifiedStringOperand(line, layoutOptions.Width,
                                appearanceOptions.Font.UseKerning);
                        } else {
                            encodedLine = appearanceOptions.Font.EncodeStringOperand(line,
                                appearanceOptions.Font.UseKerning);
                        }
                    } else {
                        encodedLine = appearanceOptions.Font.EncodeStringOperand(line,
                            appearanceOptions.Font.UseKerning);
                    }

                    ContentOperatorWriter.ShowText(this.cosContentStream.InternalStream, encodedLine);
                    // Stored x is origin plus offset; y is origin plus lineY, which starts at
                    // firstLineOffset. The stored width is the natural width, even for a stretched
                    // justified line.
                    lineMetrics.Add(originX + offsetX);
                    lineMetrics.Add(originY + lineY);
                    lineMetrics.Add(lineWidth);
                    // The next line steps by LineHeight plus the spacing adjustment, negative in
                    // text space. lineY accumulates the same amount with the opposite sign.
                    lineAdvance = -(appearanceOptions.Font.LineHeight + layoutOptions.LineSpacingAdjustment);
                    previousOffsetX = offsetX;
                    lineY -= lineAdvance;
                }

                ContentOperatorWriter.EndText(this.cosContentStream.InternalStream);
                if (structureElement != null) {
                    this.EndStructureElement();
                }

                if (appearanceOptions.Font.Underline || appearanceOptions.Font.Strikethrough) {
                    if (structureElement != null) {
                        this.BeginArtifactMarkedContent();
                    }

                    double iWidth = appearanceOptions.Font.GetTextWidth("i");
                    double mWidth = appearanceOptions.Font.GetTextWidth("m");
                    double lineThickness = iWidth == mWidth ? iWidth / 10.0 : iWidth / 3.0;
                    // Same thickness rule as the single-line path, but the pen here uses the full
                    // thickness. Its colour comes from the brush.
                    PdfPen decorationPen = new PdfPen(appearanceOptions.Brush.Color, lineThickness);
                    // One pass per stored line, stepping three values at a time.
                    for (int j = 0; j < lineMetrics.Count; j += 3) {
                        if (appearanceOptions.Font.Underline) {
                            double lineStartX = lineMetrics[j];
                            double lineStartY = lineMetrics[j + 1] + lineThickness;
                            double lineEndX = lineStartX + lineMetrics[j + 2];
                            double lineEndY = lineMetrics[j + 1] + lineThickness;
                            // Both ends are rotated about the layout origin X, Y, which is also
                            // the reference for the stored metrics.
                            ContentOperatorWriter.RotatePoint(originX, originY, lineStartX,
                                lineStartY, layoutOptions.Rotation, out lineStartX, out lineStartY);
                            ContentOperatorWriter.RotatePoint(originX, originY, lineEndX,
                                lineEndY, layoutOptions.Rotation, out lineEndX, out lineEndY);
                            this.DrawLine(decorationPen, lineStartX, lineStartY, lineEndX, lineEndY);
                        }

                        if (appearanceOptions.Font.Strikethrough) {
                            double lineStartX = lineMetrics[j];
                            // Strikethrough is fixed at half the cap height below the stored y;
                            // StrikethroughOffset is not read here.
                            double lineStartY = lineMetrics[j + 1] - appearanceOptions.Font.CapHeight / 2.0;
                            double lineEndX = lineStartX + lineMetrics[j + 2];
                            double lineEndY = lineMetrics[j + 1] - appearanceOptions.Font.CapHeight / 2.0;
                            ContentOperatorWriter.RotatePoint(originX, originY, lineStartX,
                                lineStartY, layoutOptions.Rotation, out lineStartX, out lineStartY);
                            ContentOperatorWriter.RotatePoint(originX, originY, lineEndX,
                                lineEndY, layoutOptions.Rotation, out lineEndX, out lineEndY);
                            this.DrawLine(decorationPen, lineStartX, lineStartY, lineEndX, lineEndY);
                        }
                    }

                    if (structureElement != null) {
                        this.EndMarkedContent();
                    }
                }
            }
        }

        /// <summary>
        /// Without a size, 0 is passed for width and height. Wrapping then happens at width 0, and
        /// the zero height is replaced by the large fixed height below.
        /// </summary>
        public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y)
        {
            this.DrawFormattedContent(formattedContent, x, y, 0.0);
        }

        public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double rotation)
        {
            this.DrawFormattedContent(formattedContent, x, y, 0.0, 0.0, rotation);
        }

        public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double width,
            double height)
        {
            this.DrawFormattedContent(formattedContent, x, y, width, height, 0.0);
        }

        /// <summary>
        /// Validates size arguments, then hands over to the core drawing routine.
        /// </summary>
        public void DrawFormattedContent(PdfFormattedContent formattedContent, double x, double y, double width,
            double height,
            double rotation)
        {
            if (formattedContent == null) {
                throw new ArgumentNullException("formattedContent");
            }

            // Negative width or height is rejected; zero width is allowed and passed to Wrap
            // unchanged.
            if (width < 0.0) {
                throw new ArgumentOutOfRangeException("width");
            }

            if (height < 0.0) {
                throw new ArgumentOutOfRangeException("height");
            }

            // A zero height is replaced by a large fixed height, so in practice the box height
            // does not cut lines off.
            if (height == 0.0) {
                height = 9999999.0;
            }

            this.DrawFormattedContentCore(formattedContent, x, y, width, height, rotation);
        }

        /// <summary>
        /// Wraps the content, then draws the lines that fit in four passes inside one q/Q pair:
        /// backgrounds, text and decorations. Link annotations for blocks with actions are added
        /// after the pair closes. Every pass recomputes the same line offsets, so a change to
        /// spacing rules must be made in all of them.
        /// </summary>
        private void DrawFormattedContentCore(PdfFormattedContent formattedContent, double x, double y,
            double width,
            double height, double rotation)
        {
            // Wrapping yields lines with heights and block lists; content whose total height is
            // zero or less draws nothing.
            FormattedLineCollection lines = formattedContent.Wrap(width);
            if (lines.TotalHeight <= 0.0) {
                return;
            }

            // The first line's height above its baseline shifts the whole block, and every pass
            // then measures line positions from the first baseline at 0.
            double firstLineOffset = lines[0].HeightAboveBaseline;
            // Makes sure the container has a Resources dictionary with a Font sub-dictionary,
            // creating either one when missing, before any font is registered.
            PdfCosDictionary resources =
                this.graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            if (resources == null) {
                resources = new PdfCosDictionary();
                this.graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resources;
            }

            PdfCosDictionary fonts = resources[PdfNames.Font] as PdfCosDictionary;
            if (fonts == null) {
                fonts = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts;
            }

            // All drawing happens inside q/Q with a pushed copy of the state, so the transform and
            // any colours applied while drawing are undone afterwards.
            PdfGraphicsState item =
                new PdfGraphicsState(this.CurrentState);
            this.graphicsState.Push(item);
            ContentOperatorWriter.SaveState(this.cosContentStream.InternalStream);
            // A translation to x, y combined with the rotation, then a second translation by
            // firstLineOffset, sets up the coordinates that every pass below uses.
            PdfMatrix pdfMatrix = new PdfMatrix(1.0, 0.0, 0.0, 1.0, x, y);
            pdfMatrix.Rotate(rotation);
            ContentOperatorWriter.ConcatMatrix(this.cosContentStream.InternalStream, pdfMatrix.M11, pdfMatrix.M12,
                pdfMatrix.M21, pdfMatrix.M22, pdfMatrix.TX, pdfMatrix.TY);
            ContentOperatorWriter.ConcatMatrix(this.cosContentStream.InternalStream, 1.0, 0.0, 0.0, 1.0, 0.0,
                firstLineOffset);

            // Only the lines that fit in the height are drawn, and the same count limits every
            // pass.
            int lineCount = formattedContent.GetNumberOfLinesFittingIntoBox(height, out double fitHeight);

            // Backgrounds go first, tagged as artifacts, so the text painted afterwards lies on
            // top. Paragraph backgrounds span the given width, or the content's own Width when 0
            // was passed.
            this.BeginArtifactMarkedContent();
            this.DrawParagraphBackgrounds(lines,
                lineCount, width == 0.0 ? formattedContent.Width : width);
            this.DrawBlockBackgrounds(lines, lineCount);
            this.EndMarkedContent();

            // The content's structure element wraps the whole text pass, enclosing any paragraph
            // and block sequences that DrawBlockText opens.
            if (formattedContent.StructureElement != null) {
                this.BeginStructureElement(formattedContent.StructureElement);
            }

            // Leaders are measured to the content's own Width, not the width argument.
            this.DrawBlockText(lines, lineCount, formattedContent.Width);
            if (formattedContent.StructureElement != null) {
                this.EndStructureElement();
            }

            this.BeginArtifactMarkedContent();
            this.DrawBlockDecorations(lines, lineCount);
            this.EndMarkedContent();

            // The state is restored before links are added, keeping the stack and q/Q paired. Link
            // rectangles are built in the container's coordinates from x and y + firstLineOffset,
            // without the rotation used for drawing.
            ContentOperatorWriter.RestoreState(this.cosContentStream.InternalStream);
            this.graphicsState.Pop();
            this.AddBlockLinks(lines, x, y + firstLineOffset,
                lineCount, formattedContent.Width, formattedContent.StructureElement);
        }

        /// <summary>
        /// Fills one rectangle per paragraph that has a background colour, spanning the given width
        /// and covering the paragraph's lines and spacing. Only paragraphs whose last line falls
        /// within lineCount are filled.
        /// </summary>
        private void DrawParagraphBackgrounds(FormattedLineCollection lines, int lineCount, double width)
        {
            double paragraphTop = 0.0;
            double lineY = 0.0;
            double firstLineHeight = 0.0;
            for (int i = 0; i < lineCount; i++) {
                // SpacingBefore counts toward the paragraph's area. firstLineHeight is the first
                // line's height only for the very first paragraph and 0 for later ones.
                if (lines[i].IsFirstLine) {
                    lineY += lines[i].Paragraph.SpacingBefore;
                    firstLineHeight = i == 0 ? lines[i].Height : 0.0;
                }

                // At a paragraph's last line, after SpacingAfter is added, the background is
                // filled from lineY minus BackgroundBaselineOffset, reaching back to where the
                // previous paragraph ended. Example: one paragraph of two 10-high single-spaced
                // lines with spacing 2 before and 3 after. lineY goes 2, 12, 15, so the rectangle
                // sits at 15 minus the offset with height -(15 - 0 + 10) = -25.
                if (lines[i].IsLastLine) {
                    lineY += lines[i].Paragraph.SpacingAfter;
                    if (lines[i].Paragraph.BackgroundColor != null &&
                        lines[i].Paragraph.BackgroundColor.Color != null) {
                        this.CurrentState.Apply(this.cosContentStream.InternalStream,
                            lines[i].Paragraph.BackgroundColor, this.graphicsContainer);
                        ContentOperatorWriter.Rectangle(this.cosContentStream.InternalStream, 0.0,
                            lineY - lines[i].Paragraph.BackgroundBaselineOffset,
                            width, -(lineY - paragraphTop + firstLineHeight), 0.0);
                        ContentOperatorWriter.Fill(this.cosContentStream.InternalStream);
                    }

                    paragraphTop = lineY;
                }

                // The advance here uses this line's own height and its paragraph's spacing mode; a
                // paragraph's last line always advances by its height alone.
                if (lines[i].IsLastLine) {
                    lineY += lines[i].Height;
                } else {
                    switch (lines[i].Paragraph.LineSpacingMode) {
                        case PdfFormattedParagraphLineSpacing.Single:
                            lineY += lines[i].Height;
                            break;
                        case PdfFormattedParagraphLineSpacing.Exact:
                            lineY += lines[i].Paragraph.LineSpacing;
                            break;
                        case PdfFormattedParagraphLineSpacing.Multiple:
                            lineY += lines[i].Height *
                                    lines[i].Paragraph.LineSpacing;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the same lines and blocks as DrawBlockText, with the same widths and advances, and
        /// fills a rectangle behind each block or script that has a background colour.
        /// </summary>
        private void DrawBlockBackgrounds(FormattedLineCollection lines, int lineCount)
        {
            PdfFormattedTextBlock textBlock = null;
            PdfFormattedBlockCollection blocks = null;
            double blockX = 0.0;
            double lineY = 0.0;
            int blockIndex = 0;
            for (int i = 0; i < lineCount; i++) {
                // Each line starts at its LeftOffset. Every block must be a PdfFormattedTextBlock,
                // or the cast throws.
                blocks = lines[i].Blocks;
                blockX = lines[i].LeftOffset;

                if (lines[i].IsFirstLine) {
                    lineY += lines[i].Paragraph.SpacingBefore;
                }

                blockIndex = 0;
                while (blockIndex < blocks.Count) {
                    textBlock =
                        (PdfFormattedTextBlock)blocks[blockIndex];
                    // A block's text width is its justified width only on justified lines that
                    // neither end a paragraph nor end with a break, and its natural width
                    // otherwise. The wider of its superscripts and subscripts is then removed,
                    // since that space follows the text. Example: width 50 with superscripts 8 and
                    // subscripts 5 wide leaves 42 for the text; scripts start at 42 and the next
                    // block at 50.
                    double blockWidth = lines[i].Paragraph.HorizontalAlign !=
                                  PdfStringHorizontalAlign.Justified ||
                                  lines[i].IsLastLine || lines[i].EndsWithLineBreak
                                      ? textBlock.Width
                                      : textBlock.JustifiedWidth;
                    double blockSpacing =
                        Math.Max(textBlock.SuperscriptWidth,
                            textBlock.SubscriptWidth);
                    blockWidth -= blockSpacing;

                    if (textBlock.BackgroundColor != null &&
                        textBlock.BackgroundColor.Color != null) {
                        this.CurrentState.Apply(this.cosContentStream.InternalStream,
                            textBlock.BackgroundColor, this.graphicsContainer);
                        // The rectangle starts at the block's left edge, shifted by
                        // BackgroundBaselineOffset, and takes the line's height as a negative
                        // height.
                        ContentOperatorWriter.Rectangle(this.cosContentStream.InternalStream, blockX,
                            lineY - textBlock.BackgroundBaselineOffset,
                            blockWidth, -lines[i].Height, 0.0);
                        ContentOperatorWriter.Fill(this.cosContentStream.InternalStream);
                    }

                    blockX += blockWidth;
                    // Two passes, superscripts then subscripts, both starting at the end of the
                    // block's text. Each script background is moved by -scriptOffset and is as
                    // tall as its HeightAboveBaseline.
                    for (int j = 0; j < 2; j++) {
                        double scriptOffset = 0.0;
                        List<PdfFormattedTextBlock> scripts = null;
                        if (j == 0) {
                            scripts = textBlock.Superscript;
                            scriptOffset = textBlock.SuperscriptOffset;
                        } else {
                            scripts = textBlock.Subscript;
                            scriptOffset = textBlock.SubscriptOffset;
                        }

                        double scriptX = blockX;
                        for (int k = 0; k < scripts.Count; k++) {
                            PdfFormattedTextBlock scriptBlock = scripts[k];
                            double scriptWidth = scriptBlock.Width;
                            if (scriptBlock.BackgroundColor != null &&
                                scriptBlock.BackgroundColor.Color != null) {
                                this.CurrentState.Apply(
                                    this.cosContentStream.InternalStream,
                                    scriptBlock.BackgroundColor, this.graphicsContainer);
                                ContentOperatorWriter.Rectangle(this.cosContentStream.InternalStream, scriptX,
                                    -scriptOffset + lineY,
                                    scriptWidth, -scriptBlock.HeightAboveBaseline, 0.0);
                                ContentOperatorWriter.Fill(this.cosContentStream.InternalStream);
                            }

                            scriptX += scriptWidth;
                        }
                    }

                    blockX += blockSpacing;
                    blockIndex++;
                }

                // The step to the next line uses that line's height and its paragraph's spacing
                // mode, plus SpacingAfter when leaving a paragraph. These are the same amounts
                // DrawBlockText moves by. The bound is the full line count, not lineCount.
                if (i < lines.Count - 1) {
                    if (lines[i].IsLastLine) {
                        lineY += lines[i].Paragraph.SpacingAfter;
                        lineY += lines[i + 1].Height;
                    } else {
                        switch (lines[i + 1].Paragraph.LineSpacingMode) {
                            case PdfFormattedParagraphLineSpacing.Single:
                                lineY += lines[i + 1].Height;
                                break;
                            case PdfFormattedParagraphLineSpacing.Exact:
                                lineY += lines[i + 1].Paragraph.LineSpacing;
                                break;
                            case PdfFormattedParagraphLineSpacing.Multiple:
                                lineY += lines[i + 1].Height *
                                        lines[i + 1].Paragraph.LineSpacing;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes all fitted lines inside one text object using relative Td moves. After each block
        /// the position moves by the block's width; at a line's end it moves back by the
        /// accumulated blockX while stepping down. Paragraph, block and script structure elements
        /// open marked content only when their GenerateMarkedContentSequence is set.
        /// </summary>
        private void DrawBlockText(FormattedLineCollection lines, int lineCount, double width)
        {
            PdfFormattedTextBlock textBlock = null;
            string text = "";
            PdfFormattedBlockCollection blocks = null;
            double blockX = 0.0;
            int blockIndex = 0;
            int renderingMode = 2;
            // The text object opens at the origin with rendering mode 2 and no character spacing.
            // Each block then sets its own mode, spacing and font.
            ContentOperatorWriter.BeginText(this.cosContentStream.InternalStream, 2, 0.0, 0.0, 0.0, 0.0);
            for (int i = 0; i < lineCount; i++) {
                // When a paragraph starts with a bullet block, its structure element is opened
                // after the bullet instead, which keeps the bullet outside the paragraph's marked
                // content.
                if (lines[i].IsFirstLine) {
                    if (lines[i].Blocks.Count <= 0 ||
                        !lines[i].Blocks[0].IsBullet) {
                        if (lines[i].Paragraph.StructureElement != null) {
                            if (lines[i].Paragraph.StructureElement.
                                    GenerateMarkedContentSequence) {
                                this.BeginStructureElement(
                                    lines[i].Paragraph.StructureElement);
                            }
                        }
                    }

                    // SpacingBefore is applied as a separate vertical move before the paragraph's
                    // first line.
                    ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, 0.0,
                        -lines[i].Paragraph.SpacingBefore);
                }

                blocks = lines[i].Blocks;
                // Td is relative to the start of the current line, so LeftOffset is a step of its
                // own, and blockX carries the total to undo at the line's end.
                blockX = lines[i].LeftOffset;
                if (blockX != 0.0) {
                    ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, blockX, 0.0);
                }

                blockIndex = 0;
                while (blockIndex < blocks.Count) {
                    textBlock =
                        (PdfFormattedTextBlock)blocks[blockIndex];
                    text = textBlock.Text;
                    // Trailing spaces are trimmed only from a line's last block, so spaces between
                    // blocks are kept.
                    if (blockIndex == blocks.Count - 1) {
                        text = text.TrimEnd(new char[]
                        {
                            ' '
                        });
                    }

                    if (textBlock.TextColor != null &&
                        textBlock.TextColor.Color != null) {
                        this.CurrentState.Apply(this.cosContentStream.InternalStream,
                            textBlock.TextColor, this.graphicsContainer);
                    }

                    // Rendering mode and character spacing are written for every block, because
                    // each block carries its own font settings.
                    renderingMode = (int)textBlock.Font.TextRenderingMode;
                    if (renderingMode == -1) {
                        renderingMode = TextLayoutHelper.GetTextRenderingMode(null,
                            textBlock.TextColor);
                    }

                    ContentOperatorWriter.SetTextRenderingMode(this.cosContentStream.InternalStream, renderingMode);
                    ContentOperatorWriter.SetCharacterSpacing(this.cosContentStream.InternalStream, textBlock.Font.CharacterSpacing);
                    string fontName = this.graphicsContainer.AddFontResource(textBlock.Font);

                    PdfTrueTypeFont trueTypeFont =
                        textBlock.Font as PdfTrueTypeFont;
                    if (trueTypeFont != null) {
                        PendingFontProgram vectorSettings = textBlock.Font.FontDictionary[
                            PrivateNames.FontProgram] as PendingFontProgram;
                        if (vectorSettings != null) {
                            trueTypeFont.Font = vectorSettings.FontProgram as OtfFont;
                        }
                    }

                    textBlock.Font.AddToSubset(text);

                    ContentOperatorWriter.SetFont(this.cosContentStream.InternalStream, fontName, textBlock.Font.Size);

                    byte[] encodedText = null;
                    double blockWidth = 0.0;
                    double blockSpacing = Math.Max(textBlock.SubscriptWidth,
                        textBlock.SuperscriptWidth);
                    // Same justification rule as the background and decoration passes. The script
                    // area is then taken off the width used for moving.
                    if (lines[i].Paragraph.HorizontalAlign ==
                        PdfStringHorizontalAlign.Justified &&
                        !lines[i].IsLastLine && !lines[i].EndsWithLineBreak) {
                        blockWidth = textBlock.JustifiedWidth;
                        encodedText = textBlock.Font.EncodeJustifiedStringOperand(text, blockWidth,
                            textBlock.Font.UseKerning);
                    } else {
                        blockWidth = textBlock.Width;
                        encodedText = textBlock.Font.EncodeStringOperand(text,
                            textBlock.Font.UseKerning);
                    }

                    blockWidth -= blockSpacing;

                    // A block that is an AssistantDictionary is pushed right so it ends at the
                    // content width, and when Character is set the gap before it is filled with
                    // that character. Example: width 300, blockX 100, block 20 wide gives a gap of
                    // 180. With a 3.5-wide character, 51 copies fit: move 1.5, show 51 characters,
                    // move 178.5, and blockX becomes 280.
                    AssistantDictionary leaderBlock =
                        textBlock as AssistantDictionary;
                    if (leaderBlock != null) {
                        double leaderWidth = width - blockX - blockWidth;
                        if (leaderBlock.Character != '\0') {
                            double fillCharWidth = textBlock.Font.GetTextWidth(
                                leaderBlock.Character.ToString());
                            int fillCharCount = (int)(leaderWidth / fillCharWidth);
                            if (fillCharCount > 0) {
                                // The leftover fraction goes first, so the run of characters ends
                                // flush against the block.
                                ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream,
                                    leaderWidth - (double)fillCharCount * fillCharWidth, 0.0);
                                string fillText = "".PadLeft(fillCharCount, leaderBlock.Character);
                                byte[] encodedFill =
                                    leaderBlock.Font.EncodeStringOperand(fillText, false);
                                // The fill characters are tagged as an artifact and encoded
                                // without kerning.
                                this.BeginArtifactMarkedContent();
                                ContentOperatorWriter.ShowText(this.cosContentStream.InternalStream, encodedFill);
                                this.EndMarkedContent();
                                leaderWidth = (double)fillCharCount * fillCharWidth;
                            }
                        }

                        // Whether or not characters were shown, the position ends up moved by the
                        // whole gap, since Td does not follow shown text.
                        ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, leaderWidth, 0.0);
                        blockX = width - blockWidth;
                    }

                    // Each block with a sequence-generating structure element gets its own marked
                    // content and MCID around its text only.
                    if (textBlock.StructureElement != null) {
                        if (textBlock.StructureElement.
                                GenerateMarkedContentSequence) {
                            this.BeginStructureElement(textBlock.StructureElement);
                        }
                    }

                    ContentOperatorWriter.ShowText(this.cosContentStream.InternalStream, encodedText);
                    if (textBlock.StructureElement != null) {
                        if (textBlock.StructureElement.
                                GenerateMarkedContentSequence) {
                            this.EndStructureElement();
                        }
                    }

                    // Td does not follow shown text, so the position is moved past the block's
                    // text explicitly. The scripts are drawn from there, then the position moves
                    // past the script area.
                    ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, blockWidth, 0.0);
                    this.DrawSuperscriptsAndSubscripts(textBlock);
                    ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, blockSpacing, 0.0);

                    blockX = blockX + blockWidth + blockSpacing;
                    // After a bullet block the paragraph's structure element is opened, matching
                    // the skip at the paragraph's first line.
                    if (textBlock.IsBullet) {
                        if (lines[i].Paragraph.StructureElement != null) {
                            if (lines[i].Paragraph.StructureElement.
                                    GenerateMarkedContentSequence) {
                                this.BeginStructureElement(
                                    lines[i].Paragraph.StructureElement);
                            }
                        }
                    }

                    blockIndex++;
                }

                if (i < lines.Count - 1) {
                    if (lines[i].IsLastLine) {
                        ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, 0.0,
                            -lines[i].Paragraph.SpacingAfter);
                        ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, -blockX,
                            -lines[i + 1].Height);
                    } else {
                        switch (lines[i + 1].Paragraph.LineSpacingMode) {
                            case PdfFormattedParagraphLineSpacing.Single: {
                                ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, -blockX,
                                    -lines[i + 1].Height);
                                break;
                            }
                            case PdfFormattedParagraphLineSpacing.Exact: {
                                ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, -blockX,
                                    -lines[i + 1].Paragraph.LineSpacing);
                                break;
                            }
                            case PdfFormattedParagraphLineSpacing.Multiple: {
                                ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, -blockX,
                                    -lines[i + 1].Height *
                                    lines[i + 1].Paragraph.LineSpacing);
                                break;
                            }
                        }
                    }
                }

                // A paragraph's marked content closes at its last line, after the move to the next
                // line.
                if (lines[i].IsLastLine) {
                    if (lines[i].Paragraph.StructureElement != null) {
                        if (lines[i].Paragraph.StructureElement.
                                GenerateMarkedContentSequence) {
                            this.EndStructureElement();
                        }
                    }
                }
            }

            // One ET closes the text object opened at the top; all Td moves above stay inside it.
            ContentOperatorWriter.EndText(this.cosContentStream.InternalStream);
        }

        /// <summary>
        /// Draws a block's superscripts and then its subscripts, starting where the block's text
        /// ended. The text position is returned to that point afterwards, so the caller can step
        /// over the script area. Example: superscript offset 4 with scripts 5 and 3 wide gives
        /// Td(0,4), show, Td(5,0), show, Td(3,0), Td(-8,-4).
        /// </summary>
        private void DrawSuperscriptsAndSubscripts(PdfFormattedTextBlock textBlock)
        {
            PdfFormattedTextBlock scriptBlock = null;
            int renderingMode = 0;
            double scriptX = 0.0;
            double scriptOffset = 0.0;
            PdfStructureElement structureElement = null;
            for (int i = 0; i < 2; i++) {
                List<PdfFormattedTextBlock> scripts = null;
                if (i == 0) {
                    scripts = textBlock.Superscript;
                    scriptOffset = textBlock.SuperscriptOffset;
                } else {
                    scripts = textBlock.Subscript;
                    scriptOffset = textBlock.SubscriptOffset;
                }

                scriptX = 0.0;
                // Moves to the script baseline; scriptX is 0 here, so only the vertical offset
                // applies.
                ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, scriptX, scriptOffset);
                int j = 0;
                while (j < scripts.Count) {
                    scriptBlock = scripts[j];
                    if (scriptBlock.TextColor != null &&
                        scriptBlock.TextColor.Color != null) {
                        this.CurrentState.Apply(this.cosContentStream.InternalStream,
                            scriptBlock.TextColor, this.graphicsContainer);
                    }

                    renderingMode = (int)scriptBlock.Font.TextRenderingMode;
                    if (renderingMode == -1) {
                        renderingMode = TextLayoutHelper.GetTextRenderingMode(null,
                            scriptBlock.TextColor);
                    }

                    ContentOperatorWriter.SetTextRenderingMode(this.cosContentStream.InternalStream, renderingMode);
                    ContentOperatorWriter.SetCharacterSpacing(this.cosContentStream.InternalStream, scriptBlock.Font.CharacterSpacing);
                    string fontName = this.graphicsContainer.AddFontResource(scriptBlock.Font);
                    PdfTrueTypeFont trueTypeFont =
                        scriptBlock.Font as PdfTrueTypeFont;
                    if (trueTypeFont != null) {
                        PendingFontProgram vectorSettings = scriptBlock.Font.FontDictionary[
                            PrivateNames.FontProgram] as PendingFontProgram;
                        if (vectorSettings != null) {
                            trueTypeFont.Font = vectorSettings.FontProgram as OtfFont;
                        }
                    }

                    scriptBlock.Font.AddToSubset(scriptBlock.Text);
                    ContentOperatorWriter.SetFont(this.cosContentStream.InternalStream, fontName,
                        scriptBlock.Font.Size);
                    byte[] encodedText = null;
                    double scriptWidth = 0.0;
                    // Scripts are never justified. The width is reduced by the script's own
                    // spacing and the same amount is added back in the move, so each step equals
                    // the script's Width.
                    double scriptSpacing = Math.Max(scriptBlock.SubscriptWidth,
                        scriptBlock.SuperscriptWidth);
                    scriptWidth = scriptBlock.Width;
                    encodedText = scriptBlock.Font.EncodeStringOperand(scriptBlock.Text,
                        scriptBlock.Font.UseKerning);
                    scriptWidth -= scriptSpacing;
                    // A script without its own structure element is tagged with its block's. With
                    // GenerateMarkedContentSequence set, each script opens its own sequence with a
                    // new MCID.
                    if (scriptBlock.StructureElement != null) {
                        structureElement = scriptBlock.StructureElement;
                    } else {
                        structureElement = textBlock.StructureElement;
                    }

                    if (structureElement != null) {
                        if (structureElement.GenerateMarkedContentSequence) {
                            this.BeginStructureElement(structureElement);
                        }
                    }

                    ContentOperatorWriter.ShowText(this.cosContentStream.InternalStream, encodedText);

                    if (structureElement != null) {
                        if (structureElement.GenerateMarkedContentSequence) {
                            this.EndStructureElement();
                        }
                    }

                    ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, scriptWidth + scriptSpacing, 0.0);

                    scriptX = scriptX + scriptWidth + scriptSpacing;
                    j++;
                }

                // Undoes the horizontal travel and the baseline shift in one step.
                ContentOperatorWriter.MoveText(this.cosContentStream.InternalStream, -scriptX, -scriptOffset);
            }
        }

        /// <summary>
        /// Strokes underlines and strikethroughs for blocks and scripts, walking the lines with the
        /// same widths and advances as the background pass.
        /// </summary>
        private void DrawBlockDecorations(FormattedLineCollection lines, int lineCount)
        {
            PdfFormattedTextBlock textBlock = null;
            PdfFormattedBlockCollection blocks = null;
            double blockX = 0.0;
            double lineY = 0.0;
            int blockIndex = 0;

            for (int i = 0; i < lineCount; i++) {
                blocks = lines[i].Blocks;
                blockX = lines[i].LeftOffset;
                if (lines[i].IsFirstLine) {
                    lineY += lines[i].Paragraph.SpacingBefore;
                }

                blockIndex = 0;
                while (blockIndex < blocks.Count) {
                    textBlock =
                        (PdfFormattedTextBlock)blocks[blockIndex];
                    double blockWidth = lines[i].Paragraph.HorizontalAlign !=
                                  PdfStringHorizontalAlign.Justified ||
                                  lines[i].IsLastLine || lines[i].EndsWithLineBreak
                                      ? textBlock.Width
                                      : textBlock.JustifiedWidth;
                    double blockSpacing =
                        Math.Max(textBlock.SuperscriptWidth,
                            textBlock.SubscriptWidth);
                    blockWidth -= blockSpacing;

                    if (textBlock.TextColor != null &&
                        textBlock.TextColor.Color != null) {
                        // Blocks whose TextColor has no colour get no decoration, even when the
                        // font asks for one, because the pen's colour comes from TextColor.
                        if (textBlock.Font.Underline ||
                            textBlock.Font.Strikethrough) {
                            double iWidth = textBlock.Font.GetTextWidth("i");
                            double mWidth = textBlock.Font.GetTextWidth("m");
                            // Same thickness rule as plain strings, with the pen at 0.75 of it.
                            double lineThickness = iWidth == mWidth ? iWidth / 10.0 : iWidth / 3.0;
                            PdfPen decorationPen = new PdfPen(textBlock.TextColor.Color,
                                lineThickness * 0.75);

                            this.CurrentState.Apply(this.cosContentStream.InternalStream, decorationPen,
                                this.graphicsContainer);
                            if (textBlock.Font.Underline) {
                                // The underline runs at lineY plus 1.5 thicknesses across the
                                // block's text width.
                                ContentOperatorWriter.MoveTo(this.cosContentStream.InternalStream, blockX,
                                    lineY + lineThickness * 1.5);
                                ContentOperatorWriter.LineTo(this.cosContentStream.InternalStream,
                                    blockX + blockWidth, lineY + lineThickness * 1.5);
                            }

                            if (textBlock.Font.Strikethrough) {
                                // The strike position is StrikethroughOffset, or half the cap
                                // height when that is 0, subtracted from lineY.
                                double strikeOffset = textBlock.Font.StrikethroughOffset == 0.0
                                    ? textBlock.Font.CapHeight / 2.0
                                    : textBlock.Font.StrikethroughOffset;

                                ContentOperatorWriter.MoveTo(this.cosContentStream.InternalStream, blockX,
                                    lineY - strikeOffset);
                                ContentOperatorWriter.LineTo(this.cosContentStream.InternalStream,
                                    blockX + blockWidth, lineY - strikeOffset);
                            }

                            // One stroke paints underline and strikethrough together as two
                            // subpaths.
                            ContentOperatorWriter.Stroke(this.cosContentStream.InternalStream);
                        }
                    }

                    blockX += blockWidth;
                    // Script decorations use each script's own font, colour and thickness, shifted
                    // by -scriptOffset. A script's strikethrough always uses half the cap height.
                    for (int j = 0; j < 2; j++) {
                        double scriptOffset = 0.0;
                        List<PdfFormattedTextBlock> scripts = null;
                        if (j == 0) {
                            scripts = textBlock.Superscript;
                            scriptOffset = textBlock.SuperscriptOffset;
                        } else {
                            scripts = textBlock.Subscript;
                            scriptOffset = textBlock.SubscriptOffset;
                        }

                        double scriptX = blockX;

                        for (int k = 0; k < scripts.Count; k++) {
                            PdfFormattedTextBlock scriptBlock = scripts[k];
                            double scriptWidth = scriptBlock.Width;

                            if (scriptBlock.TextColor != null &&
                                scriptBlock.TextColor.Color != null) {
                                if (scriptBlock.Font.Underline ||
                                    scriptBlock.Font.Strikethrough) {
                                    double scriptIWidth = scriptBlock.Font.GetTextWidth("i");
                                    double scriptMWidth = scriptBlock.Font.GetTextWidth("m");
                                    double scriptLineThickness = scriptIWidth == scriptMWidth
                                        ? scriptIWidth / 10.0
                                        : scriptIWidth / 3.0;
                                    PdfPen scriptPen = new PdfPen(
                                        scriptBlock.TextColor.Color, scriptLineThickness * 0.75);

                                    this.CurrentState.Apply(
                                        this.cosContentStream.InternalStream, scriptPen,
                                        this.graphicsContainer);
                                    if (scriptBlock.Font.Underline) {
                                        ContentOperatorWriter.MoveTo(this.cosContentStream.InternalStream, scriptX,
                                            -scriptOffset + lineY + scriptLineThickness * 1.5);
                                        ContentOperatorWriter.LineTo(this.cosContentStream.InternalStream,
                                            scriptX + scriptWidth,
                                            -scriptOffset + lineY + scriptLineThickness * 1.5);
                                    }

                                    if (scriptBlock.Font.Strikethrough) {
                                        ContentOperatorWriter.MoveTo(this.cosContentStream.InternalStream,
                                            scriptX,
                                            -scriptOffset + lineY -
                                            scriptBlock.Font.CapHeight / 2.0);
                                        ContentOperatorWriter.LineTo(this.cosContentStream.InternalStream,
                                            scriptX + scriptWidth,
                                            -scriptOffset + lineY -
                                            scriptBlock.Font.CapHeight / 2.0);
                                    }

                                    ContentOperatorWriter.Stroke(this.cosContentStream.InternalStream);
                                }
                            }

                            scriptX += scriptWidth;
                        }
                    }

                    blockX += blockSpacing;
                    blockIndex++;
                }

                // Same advance as DrawBlockBackgrounds, so decorations line up with the
                // backgrounds.
                if (i < lines.Count - 1) {
                    if (lines[i].IsLastLine) {
                        lineY += lines[i].Paragraph.SpacingAfter;
                        lineY += lines[i + 1].Height;
                    } else {
                        switch (lines[i + 1].Paragraph.LineSpacingMode) {
                            case PdfFormattedParagraphLineSpacing.Single: {
                                lineY += lines[i + 1].Height;
                                break;
                            }
                            case PdfFormattedParagraphLineSpacing.Exact: {
                                lineY += lines[i + 1].Paragraph.LineSpacing;
                                break;
                            }
                            case PdfFormattedParagraphLineSpacing.Multiple: {
                                lineY += lines[i + 1].Height *
                                        lines[i + 1].Paragraph.LineSpacing;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a link annotation for each block or script that has an Action, over the area its
        /// text occupies, offset by x and y. Nothing is added when the container is not a PdfPage.
        /// </summary>
        private void AddBlockLinks(FormattedLineCollection lines, double x, double y,
            int lineCount, double width, PdfStructureElement contentStructureElement)
        {
            PdfFormattedTextBlock textBlock = null;
            PdfFormattedBlockCollection blocks = null;
            double blockX = 0.0;
            double lineY = 0.0;
            int blockIndex = 0;
            for (int i = 0; i < lineCount; i++) {
                blocks = lines[i].Blocks;
                blockX = lines[i].LeftOffset;
                if (lines[i].IsFirstLine) {
                    lineY += lines[i].Paragraph.SpacingBefore;
                }

                blockIndex = 0;
                while (blockIndex < blocks.Count) {
                    textBlock =
                        (PdfFormattedTextBlock)blocks[blockIndex];
                    double blockWidth = lines[i].Paragraph.HorizontalAlign !=
                                  PdfStringHorizontalAlign.Justified ||
                                  lines[i].IsLastLine || lines[i].EndsWithLineBreak
                                      ? textBlock.Width
                                      : textBlock.JustifiedWidth;
                    double blockSpacing =
                        Math.Max(textBlock.SuperscriptWidth,
                            textBlock.SubscriptWidth);
                    blockWidth -= blockSpacing;

                    // An AssistantDictionary block with an action stretches its link from blockX
                    // to the content width.
                    if (textBlock.Action != null) {
                        if (textBlock is AssistantDictionary) {
                            blockWidth = width - blockX;
                        }

                        PdfPage page = this.graphicsContainer as PdfPage;
                        if (page != null) {
                            // The annotation is added to the page first and then configured:
                            // zero-width border, no border colour, no highlight, the block's
                            // action, and the block's text as Contents.
                            PdfLinkAnnotation linkAnnotation = new PdfLinkAnnotation();
                            page.Annotations.Add(linkAnnotation);
                            linkAnnotation.Border = new PdfAnnotationBorder();
                            linkAnnotation.Border.Width = 0.0;
                            linkAnnotation.Border.Color = null;
                            linkAnnotation.Action = textBlock.Action;
                            linkAnnotation.HighlightStyle = PdfLinkAnnotationHighlightStyle.None;
                            // The rectangle's left is x + blockX and its bottom y + lineY minus
                            // the line height, and it is as tall as the line.
                            linkAnnotation.VisualRectangle = new PdfVisualRectangle(x + blockX,
                                y + lineY - lines[i].Height,
                                blockWidth, lines[i].Height);
                            linkAnnotation.Contents = textBlock.Text;

                            // Tagging falls back from the block's element to the paragraph's and
                            // then to the content's; with none, the link is not tagged.
                            PdfStructureElement structureElement = textBlock.StructureElement;
                            if (structureElement == null) {
                                structureElement = lines[i].Paragraph.StructureElement;
                                if (structureElement == null) {
                                    structureElement = contentStructureElement;
                                }
                            }

                            if (structureElement != null) {
                                // The element receives an object reference to the annotation. The
                                // document's structure tree records the mapping when the page
                                // belongs to a document that has a tree.
                                PdfObjectReference objectReference = new PdfObjectReference();
                                objectReference.Page = page;
                                objectReference.Stream = linkAnnotation.CosDictionary as
                                                                PdfCosDictionaryContainer;
                                structureElement.AppendChild(objectReference);
                                if (page.Document != null) {
                                    if (page.Document.StructureTree != null) {
                                        page.Document.StructureTree.MapObjectReference(linkAnnotation,
                                            structureElement);
                                    }
                                }
                            }
                        }
                    }

                    blockX += blockWidth;
                    for (int j = 0; j < 2; j++) {
                        double scriptOffset = 0.0;
                        List<PdfFormattedTextBlock> scripts = null;
                        if (j == 0) {
                            scripts = textBlock.Superscript;
                            scriptOffset = textBlock.SuperscriptOffset;
                        } else {
                            scripts = textBlock.Subscript;
                            scriptOffset = textBlock.SubscriptOffset;
                        }

                        double scriptX = blockX;
                        for (int k = 0; k < scripts.Count; k++) {
                            PdfFormattedTextBlock scriptBlock = scripts[k];
                            double scriptWidth = scriptBlock.Width;

                            if (scriptBlock.Action != null) {
                                PdfPage scriptPage = this.graphicsContainer as PdfPage;

                                if (scriptPage != null) {
                                    PdfLinkAnnotation scriptLinkAnnotation =
                                        new PdfLinkAnnotation();
                                    scriptPage.Annotations.Add(scriptLinkAnnotation);
                                    scriptLinkAnnotation.Border = new PdfAnnotationBorder();
                                    scriptLinkAnnotation.Border.Width = 0.0;
                                    scriptLinkAnnotation.Border.Color = null;
                                    scriptLinkAnnotation.Action = scriptBlock.Action;
                                    scriptLinkAnnotation.HighlightStyle =
                                        PdfLinkAnnotationHighlightStyle.None;
                                    // Script rectangles are shifted by -scriptOffset and are as
                                    // tall as the script's HeightAboveBaseline.
                                    scriptLinkAnnotation.VisualRectangle = new PdfVisualRectangle(
                                        x + scriptX, -scriptOffset + y + lineY -
                                                                scriptBlock.HeightAboveBaseline, scriptWidth,
                                        scriptBlock.HeightAboveBaseline);
                                    scriptLinkAnnotation.Contents = scriptBlock.Text;

                                    // Script tagging tries the script, then its block, the
                                    // paragraph and the content, in that order.
                                    PdfStructureElement scriptStructureElement =
                                        scriptBlock.StructureElement;

                                    if (scriptStructureElement == null) {
                                        scriptStructureElement =
                                            textBlock.StructureElement;
                                        if (scriptStructureElement == null) {
                                            scriptStructureElement = lines[i].Paragraph.StructureElement;
                                            if (scriptStructureElement == null) {
                                                scriptStructureElement = contentStructureElement;
                                            }
                                        }
                                    }

                                    if (scriptStructureElement != null) {
                                        PdfObjectReference scriptObjectReference =
                                            new PdfObjectReference();
                                        scriptObjectReference.Page = scriptPage;
                                        scriptObjectReference.Stream =
                                            scriptLinkAnnotation.CosDictionary as
                                            PdfCosDictionaryContainer;
                                        scriptStructureElement.AppendChild(scriptObjectReference);
                                        if (scriptPage.Document != null) {
                                            if (scriptPage.Document.StructureTree != null) {
                                                scriptPage.Document.StructureTree.MapObjectReference(
                                                    scriptLinkAnnotation,
                                                    scriptStructureElement);
                                            }
                                        }
                                    }
                                }
                            }

                            scriptX += scriptWidth;
                        }
                    }

                    blockX += blockSpacing;
                    blockIndex++;
                }

                if (i < lines.Count - 1) {
                    if (lines[i].IsLastLine) {
                        lineY += lines[i].Paragraph.SpacingAfter;
                        lineY += lines[i + 1].Height;
                    } else {
                        switch (lines[i + 1].Paragraph.LineSpacingMode) {
                            case PdfFormattedParagraphLineSpacing.Single: {
                                lineY += lines[i + 1].Height;
                                break;
                            }
                            case PdfFormattedParagraphLineSpacing.Exact: {
                                lineY += lines[i + 1].Paragraph.LineSpacing;
                                break;
                            }
                            case PdfFormattedParagraphLineSpacing.Multiple: {
                                lineY += lines[i + 1].Height *
                                        lines[i + 1].Paragraph.LineSpacing;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints the shading over the current clipping area by resource name; pen, brush and the
        /// state stack play no part.
        /// </summary>
        public void DrawShading(PdfShading shading)
        {
            if (shading == null) {
                throw new ArgumentNullException("shading", "shading cannot be null.");
            }

            string shadingName = this.graphicsContainer.AddShadingResource(shading);
            ContentOperatorWriter.PaintShading(this.cosContentStream.InternalStream, shadingName);
        }

        public void SetClip(PdfPath path)
        {
            this.SetClip(path, PdfFillMode.NonZeroWinding);
        }

        /// <summary>
        /// Writes the path and ends it with a clip operator chosen by fill mode. The clip lasts
        /// until the graphics state is restored, so bracketing it with SaveGraphicsState and
        /// RestoreGraphicsState limits its reach.
        /// </summary>
        public void SetClip(PdfPath path, PdfFillMode fillMode)
        {
            if (path == null) {
                throw new ArgumentNullException("path", "path cannot be null.");
            }

            path.PathStream.WriteTo(this.cosContentStream.InternalStream);
            if (fillMode == PdfFillMode.NonZeroWinding) {
                ContentOperatorWriter.Clip(this.cosContentStream.InternalStream);
            } else {
                ContentOperatorWriter.ClipEvenOdd(this.cosContentStream.InternalStream);
            }
        }

        /// <summary>
        /// Pushes a copy of the current state and writes q; each call needs a matching
        /// RestoreGraphicsState.
        /// </summary>
        public void SaveGraphicsState()
        {
            PdfGraphicsState item =
                new PdfGraphicsState(this.CurrentState);
            this.graphicsState.Push(item);
            ContentOperatorWriter.SaveState(this.cosContentStream.InternalStream);
        }

        public void RestoreGraphicsState()
        {
            // The bottom state is never popped, so an unmatched restore throws instead of writing
            // a Q with no q.
            if (this.graphicsState.Count == 1) {
                throw new InvalidOperationException("Invalid graphics state restore.");
            }

            ContentOperatorWriter.RestoreState(this.cosContentStream.InternalStream);
            this.graphicsState.Pop();
        }

        /// <summary>
        /// Flate-compresses everything written so far, replaces the stream's data with the result
        /// and marks it /FlateDecode. Reset is how a new uncompressed stream is started afterwards.
        /// </summary>
        public virtual void CompressAndClose()
        {
            this.cosContentStream[PdfNames.Filter] = PdfNames.FlateDecode;
            this.cosContentStream.InternalStream = Filter.Compress(this.cosContentStream.InternalStream);
        }

        /// <summary>
        /// Registers the extended state as a resource and selects it with gs. The state stack is
        /// not touched, so the effect lasts until the enclosing restore.
        /// </summary>
        public void SetExtendedGraphicState(PdfExtendedGraphicState extendedGraphicState)
        {
            string s = this.graphicsContainer.AddGraphicsStateResource(extendedGraphicState);
            ContentOperatorWriter.SetGraphicsState(this.cosContentStream.InternalStream, s);
        }

        /// <summary>
        /// Concatenates a matrix with cm. Like the helpers below it leaves the state stack alone,
        /// so the change lasts until the enclosing RestoreGraphicsState.
        /// </summary>
        public void MultiplyTransform(double m11, double m12, double m21, double m22, double tx, double ty)
        {
            ContentOperatorWriter.ConcatMatrix(this.cosContentStream.InternalStream, m11, m12, m21, m22, tx, ty);
        }

        public void TranslateTransform(double tx, double ty)
        {
            this.MultiplyTransform(1.0, 0.0, 0.0, 1.0, tx, ty);
        }

        public void ScaleTransform(double sx, double sy)
        {
            this.MultiplyTransform(sx, 0.0, 0.0, sy, 0.0, 0.0);
        }

        /// <summary>
        /// Rotation by -rotate degrees in the standard [cos sin -sin cos] form, with sine and
        /// cosine narrowed to float. Example: rotate 90 gives sine -1 and cosine about 0, so
        /// roughly (0, -1, 1, 0, 0, 0).
        /// </summary>
        public void RotateTransform(double rotate)
        {
            float sine = (float)Math.Sin(-rotate * Math.PI / 180.0);
            float cosine = (float)Math.Cos(-rotate * Math.PI / 180.0);
            this.MultiplyTransform(cosine, sine, -sine, cosine, 0.0, 0.0);
        }

        /// <summary>
        /// Sets the barcode's position and Graphics, then lets it render itself through this
        /// object; the barcode keeps the reference afterwards.
        /// </summary>
        public void DrawBarcode(PdfBarcode barcode, double x, double y)
        {
            barcode.X = x;
            barcode.Y = y;
            barcode.Graphics = this;
            barcode.Render();
        }

        /// <summary>
        /// The form overloads default rotation to 0.0 and flip to NoFlip.
        /// </summary>
        public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height)
        {
            this.DrawFormXObject(formXObject, x, y, width, height, 0.0, PdfFlipDirection.NoFlip);
        }

        public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height,
            double rotation)
        {
            this.DrawFormXObject(formXObject, x, y, width, height, rotation, PdfFlipDirection.NoFlip);
        }

        public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height,
            PdfFlipDirection flipDirection)
        {
            this.DrawFormXObject(formXObject, x, y, width, height, 0.0, flipDirection);
        }

        /// <summary>
        /// Rejects zero sizes but not negative ones. Scale is the target size over the form's size:
        /// a 200 by 100 form drawn at 100 by 100 gets 0.5 and 1.
        /// </summary>
        public void DrawFormXObject(PdfFormXObject formXObject, double x, double y, double width, double height,
            double rotation, PdfFlipDirection flipDirection)
        {
            if (formXObject == null) {
                throw new ArgumentNullException("formXObject", "formXObject cannot be null");
            }

            if (width == 0.0) {
                throw new ArgumentOutOfRangeException("width", "Form XObject width cannot be zero");
            }

            if (height == 0.0) {
                throw new ArgumentOutOfRangeException("height", "Form XObject height cannot be zero");
            }

            PdfSvgDrawing pdfSvgDrawing = formXObject as PdfSvgDrawing;
            // SVG drawings are rendered into their form content the first time they are placed,
            // and only while IsRendered is false.
            if (pdfSvgDrawing != null && !pdfSvgDrawing.IsRendered) {
                pdfSvgDrawing.RenderSvgDrawing();
            }

            string formName =
                this.graphicsContainer.AddXObjectResource(formXObject.ContentStreamContainer);
            int verticalFlip = (flipDirection & PdfFlipDirection.VerticalFlip) == PdfFlipDirection.VerticalFlip ? -1 : 1;
            int horizontalFlip = (flipDirection & PdfFlipDirection.HorizontalFlip) == PdfFlipDirection.HorizontalFlip
                ? -1
                : 1;

            // The placement is tagged with the form's structure element only while that element's
            // Children is null; BeginStructureElement appends a child to it.
            bool markedContentReferenceOwner = false;
            if (formXObject.StructureElement != null) {
                if (formXObject.StructureElement.Children == null) {
                    this.BeginStructureElement(formXObject.StructureElement);
                    markedContentReferenceOwner = true;
                }
            }

            // The final argument is true only for PdfPageContent forms; image placements in
            // DrawImage pass false.
            ContentOperatorWriter.DrawXObject(this.cosContentStream.InternalStream, formName, x, y, width, height,
                rotation, width / formXObject.Width, height / formXObject.Height, verticalFlip, horizontalFlip,
                formXObject is PdfPageContent);

            if (markedContentReferenceOwner) {
                this.EndStructureElement();
            }
        }

        /// <summary>
        /// Writes BMC with the tag exactly as given, so the caller supplies the leading slash and
        /// closes it with EndMarkedContent.
        /// </summary>
        public void BeginMarkedContent(string tag)
        {
            ContentOperatorWriter.BeginMarkedContent(this.cosContentStream.InternalStream, tag);
        }

        /// <summary>
        /// Writes BDC with the tag and an inline property dictionary.
        /// </summary>
        public void BeginMarkedContent(string tag, PdfCosDictionary inlineDictionary)
        {
            ContentOperatorWriter.BeginMarkedContent(this.cosContentStream.InternalStream, tag, inlineDictionary);
        }

        /// <summary>
        /// Opens /Artifact with /Type /Layout. In this class it wraps backgrounds, leader fills and
        /// text decorations so they are kept apart from tagged content.
        /// </summary>
        public void BeginArtifactMarkedContent()
        {
            PdfCosDictionary pdfCosDictionary = new PdfCosDictionary();
            pdfCosDictionary[PdfNames.Type] = PdfNames.Layout;
            this.BeginMarkedContent("/Artifact", pdfCosDictionary);
        }

        /// <summary>
        /// Closes the innermost marked-content sequence with EMC; nesting is not checked.
        /// </summary>
        public void EndMarkedContent()
        {
            ContentOperatorWriter.EndMarkedContent(this.cosContentStream.InternalStream);
        }

        /// <summary>
        /// Opens marked content for a structure element and links it both ways: the element gains a
        /// child naming the new MCID, and the container maps that MCID to the element.
        /// </summary>
        public void BeginStructureElement(PdfStructureElement structureElement)
        {
            if (structureElement == null) {
                throw new ArgumentNullException("structureElement cannot be null.");
            }

            if (string.IsNullOrEmpty(structureElement.Type)) {
                throw new ArgumentException(
                    "PdfStructureElement.Type property must be set before calling this method.");
            }

            // An element with no page yet, or one that already belongs to this container, takes
            // this container as its page (null when the container is not a PdfPage) and gets a
            // plain MCID child. An element tied to a different page instead gets a marked-content
            // reference naming this page and MCID.
            if (structureElement.Page == null || (object)structureElement.Page == (object)this.graphicsContainer) {
                structureElement.Page = this.graphicsContainer as PdfPage;
                structureElement.AppendChild(new PdfMarkedContentSequenceIdentifier(this.mcidCount));
            } else {
                PdfMarkedContentReference pdfMarkedContentReference = new PdfMarkedContentReference();
                pdfMarkedContentReference.Page = this.graphicsContainer as PdfPage;
                pdfMarkedContentReference.Identifier = this.mcidCount;
                structureElement.AppendChild(pdfMarkedContentReference);
            }

            // The marked content opens as the element's Type with an MCID property. Example: on a
            // fresh object a /P element gets MCID 0 and the counter becomes 1.
            PdfCosDictionary pdfCosDictionary = new PdfCosDictionary();
            pdfCosDictionary[PdfNames.MCID] = new PdfCosNumber(this.mcidCount);
            this.BeginMarkedContent("/" + structureElement.Type, pdfCosDictionary);
            this.graphicsContainer.MapMarkedContentIdentifierToStructureElement(this.mcidCount, structureElement);

            this.mcidCount++;
        }

        /// <summary>
        /// Opens tagged content without touching any structure element or the container's MCID map;
        /// the caller links the returned identifier itself.
        /// </summary>
        public PdfMarkedContentSequenceIdentifier BeginStructureElement(string structureElementType,
            PdfCosDictionary properties)
        {
            if (string.IsNullOrEmpty(structureElementType)) {
                throw new ArgumentNullException("structureElementType cannot be null.");
            }

            if (properties == null) {
                properties = new PdfCosDictionary();
            }

            // An MCID already in properties is reused and the counter left alone; otherwise the
            // next counter value is taken and written into the caller's dictionary. Example:
            // properties holding MCID 7 keep 7, while none takes the current count, which is then
            // incremented.
            int mcid = properties.GetInt(PdfNames.MCID, -1);
            if (mcid == -1) {
                mcid = this.mcidCount++;
                properties[PdfNames.MCID] = new PdfCosNumber(mcid);
            }

            // A leading slash is added when missing, so "P" and "/P" both write /P.
            if (!structureElementType.StartsWith("/")) {
                structureElementType = "/" + structureElementType;
            }

            this.BeginMarkedContent(structureElementType, properties);
            return new PdfMarkedContentSequenceIdentifier(mcid);
        }

        /// <summary>
        /// Closes with EMC and pairs with either BeginStructureElement overload.
        /// </summary>
        public void EndStructureElement()
        {
            this.EndMarkedContent();
        }

        /// <summary>
        /// A class rather than a struct, so DrawCloud's neighbour pass can update list entries
        /// through previousPoint.
        /// </summary>
        private class CloudPoint
        {
            public double X;

            public double Y;

            /// <summary>
            /// Holds first the direction toward the previous crossing less extension, then the
            /// arc's sweep in degrees.
            /// </summary>
            public double Sweep;

            /// <summary>
            /// Direction in degrees from this centre to the crossing with the next circle.
            /// </summary>
            public double Angle;

            public CloudPoint(double x, double y)
            {
                this.X = x;
                this.Y = y;
            }
        }
    }
}
