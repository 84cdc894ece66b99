/*
 * Passes drawing operations recorded by RenderNodeRecorder on to a PdfTileRenderer as soon as each
 * one is recorded. Most overrides call the base method first, then give the renderer tail together
 * with the stored settings, then set tail back to head. The inherited tail and head pair is the
 * only state that links one call to the next. BeginSoftMask and EndSoftMask do nothing unless the
 * state carries a SoftMask, and BeginGroup and EndGroup hand over only when tail no longer refers
 * to the same object as head. Because each hand-off reads tail after the base call, whatever the
 * base call leaves at tail reaches the renderer within the same operation.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
  using System.ComponentModel;

  using Mivoza.Pdf.Graphics;
  using Mivoza.Pdf.Rendering;
  using Mivoza.Pdf.Rendering.Core;
  using Mivoza.Pdf.Rendering.RenderingSurfaces;

  /// <summary>
  /// Forwards each finished drawing operation to the tile renderer. Every override lets the base
  /// class record the operation first, then hands the current container set to the tile renderer
  /// and resets it to the output map, so the next operation starts from the output map.
  /// </summary>
  internal class TileForwardingTreeBuilder : RenderNodeRecorder
  {
    #region Private Fields

    /// <summary>
    /// Settings passed unchanged to every RenderCommands call; readonly, so one builder always
    /// renders with the settings it was built with.
    /// </summary>
    private readonly PdfRendererSettings targetFormat;
    /// <summary>
    /// The PdfTileRenderer that receives every hand-off from this builder; readonly and set only by
    /// the constructor.
    /// </summary>
    private readonly PdfTileRenderer viewportMetaData;

    #endregion Private Fields



    #region Internal Constructors

    /// <summary>
    /// Stores both arguments without checking them; a null renderer fails with a
    /// NullReferenceException at the first operation that reaches a hand-off, not here.
    /// </summary>
    internal TileForwardingTreeBuilder(PdfTileRenderer viewportMetaData, PdfRendererSettings targetFormat)
    {
      this.viewportMetaData = viewportMetaData;
      this.targetFormat = targetFormat;
    }

    #endregion Internal Constructors



    #region Internal Methods

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void SaveGraphicsState(PdfRenderingGraphicsState state, PdfMatrix renderingMatrix)
    {
      base.SaveGraphicsState(state, renderingMatrix);
      // Must follow the base call, which fills containerSet for this operation; handing it over
      // earlier would pass the previous, already flushed set.
      viewportMetaData.RenderCommands(tail, targetFormat);
      // Resetting here keeps the same container set from being handed over twice by a later
      // operation.
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void RestoreGraphicsState(PdfRenderingGraphicsState state, PdfMatrix batch)
    {
      // Restoring state is handed over as its own operation, in the same base, hand-off, reset
      // order as SaveGraphicsState.
      base.RestoreGraphicsState(state, batch);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void SetBlendMode(PdfRenderingGraphicsState state)
    {
      base.SetBlendMode(state);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void StrokePath(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, bool isCurrentCaptured)
    {
      // The path is never read here; only what the base call leaves at tail is handed to the
      // renderer, and isCurrentCaptured goes to the base call alone.
      base.StrokePath(path, graphicsState, renderingMatrix, isCurrentCaptured);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void FillPath(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, PdfFillMode fillMode, bool evenOdd)
    {
      // fillMode and evenOdd reach only the base call; the hand-off itself takes no fill
      // arguments.
      base.FillPath(path, graphicsState, renderingMatrix, fillMode, evenOdd);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void ClipPath(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, PdfFillMode fillMode, bool evenOdd)
    {
      // A clip is handed over in its own RenderCommands call, separate from any fill or stroke
      // that follows it.
      base.ClipPath(path, graphicsState, renderingMatrix, fillMode, evenOdd);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void ClipStrokePath(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
    {
      base.ClipStrokePath(path, graphicsState, renderingMatrix);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void EndClip()
    {
      // EndClip takes no arguments but still triggers a hand-off, so the end of a clip reaches the
      // renderer as a separate call.
      base.EndClip();
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void FillShading(GraphicShading shading, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, bool isCurrentCaptured, bool isAnnotState)
    {
      // isAnnotState, like isCurrentCaptured, is passed only to the base call.
      base.FillShading(shading, graphicsState, renderingMatrix, isCurrentCaptured, isAnnotState);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void FillImage(GraphicImage image, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
    {
      base.FillImage(image, graphicsState, renderingMatrix);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void ClipImageMask(GraphicImage image, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
    {
      base.ClipImageMask(image, graphicsState, renderingMatrix);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void FillImageWithMask(GraphicImage image, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
    {
      // Image fills, image masks and clip masks each get their own hand-off, one RenderCommands
      // call per base call.
      base.FillImageWithMask(image, graphicsState, renderingMatrix);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void FillImageMask(GraphicImage image, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
    {
      base.FillImageMask(image, graphicsState, renderingMatrix);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void BeginPatternTile(GraphicPattern pattern, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
    {
      // The start of a pattern tile is handed over at once, before any drawing inside the tile is
      // recorded.
      base.BeginPatternTile(pattern, graphicsState, renderingMatrix);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void EndPatternTile(GraphicPattern pattern)
    {
      // The end of the tile is handed over in a separate call, so the renderer sees the tile's
      // start and end as distinct hand-offs.
      base.EndPatternTile(pattern);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void RenderPattern(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, bool isCurrentCaptured)
    {
      base.RenderPattern(path, graphicsState, renderingMatrix, isCurrentCaptured);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void BeginSoftMask(double[] bbox, PdfRenderingGraphicsState graphicsState)
    {
      // With no SoftMask the base call is skipped entirely, so nothing is recorded and
      // nothing is handed to the tile renderer.
      if (graphicsState.SoftMask != null)
      {
        base.BeginSoftMask(bbox, graphicsState);
        viewportMetaData.RenderCommands(tail, targetFormat);
        tail = head;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void EndSoftMask(PdfRenderingGraphicsState state)
    {
      // Same guard as AttachMemory: without a SoftMask this call is a no-op.
      if (state.SoftMask != null)
      {
        // The check reads SoftMask on the state passed to this call, not the one seen by
        // BeginSoftMask, so a begin is matched by an end only if this state still carries a
        // SoftMask.
        base.EndSoftMask(state);
        viewportMetaData.RenderCommands(tail, targetFormat);
        tail = head;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void SetSoftMask(PdfRenderingGraphicsState state)
    {
      // Unlike BeginSoftMask and EndSoftMask this override has no SoftMask check, so it calls the
      // base and hands over even when SoftMask is null.
      base.SetSoftMask(state);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void BeginGroup(double[] bbox, PdfRenderingGraphicsState state)
    {
      // The base call runs unconditionally; only the hand-off and reset depend on the reference
      // check below.
      base.BeginGroup(bbox, state);
      // Unlike the other overrides, this one hands over only when the base call left containerSet
      // pointing somewhere other than the output map, so nothing is handed over when it already
      // equals the output map.
      if (!ReferenceEquals(tail, head))
      {
        // When tail already equals head the reset would change nothing, so skipping both leaves
        // the builder in the same state.
        viewportMetaData.RenderCommands(tail, targetFormat);
        tail = head;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void EndGroup(PdfRenderingGraphicsState state)
    {
      base.EndGroup(state);
      // Same reference check as QuoteOptions: an unchanged container set is not handed to the tile
      // renderer.
      if (!ReferenceEquals(tail, head))
      {
        viewportMetaData.RenderCommands(tail, targetFormat);
        tail = head;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void BeginTransparencyGroup(double[] bbox, double[] mask, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, PdfTransparencyGroup transparencyGroup)
    {
      // Unlike BeginGroup there is no reference check here, so RenderCommands is called even when
      // tail equals head after the base call.
      base.BeginTransparencyGroup(bbox, mask, state, renderingMatrix, transparencyGroup);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void EndTransparencyGroup(PdfRenderingGraphicsState graphicsState, PdfTransparencyGroup transparencyGroup)
    {
      // Hands over unconditionally as well, so each transparency group start and end produces
      // exactly one RenderCommands call.
      base.EndTransparencyGroup(graphicsState, transparencyGroup);
      viewportMetaData.RenderCommands(tail, targetFormat);
      tail = head;
    }

    #endregion Internal Methods
  }
}
