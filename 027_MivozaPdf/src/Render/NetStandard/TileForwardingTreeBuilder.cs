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
  internal class TileForwardingTreeBuilder : NodeSite
  {
    #region Private Fields

    private readonly PdfRendererSettings targetFormat;
    private readonly PdfTileRenderer viewportMetaData;

    #endregion Private Fields



    #region Internal Constructors

    internal TileForwardingTreeBuilder(PdfTileRenderer viewportMetaData, PdfRendererSettings targetFormat)
    {
      this.viewportMetaData = viewportMetaData;
      this.targetFormat = targetFormat;
    }

    #endregion Internal Constructors



    #region Internal Methods

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void CloneBuilder(PdfRenderingGraphicsState state, PdfMatrix renderingMatrix)
    {
      base.CloneBuilder(state, renderingMatrix);
      // Must follow the base call, which fills containerSet for this operation; handing it over
      // earlier would pass the previous, already flushed set.
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      // Resetting here keeps the same container set from being handed over twice by a later
      // operation.
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void BatchBuildClient(PdfRenderingGraphicsState state, PdfMatrix batch)
    {
      base.BatchBuildClient(state, batch);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void OpenEditor(PdfRenderingGraphicsState state)
    {
      base.OpenEditor(state);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void CloseAspect(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, bool isCurrentCaptured)
    {
      base.CloseAspect(path, graphicsState, renderingMatrix, isCurrentCaptured);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void ExitActivity(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, PdfFillMode fillMode, bool evenOdd)
    {
      base.ExitActivity(path, graphicsState, renderingMatrix, fillMode, evenOdd);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void UpdateAction(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, PdfFillMode fillMode, bool evenOdd)
    {
      base.UpdateAction(path, graphicsState, renderingMatrix, fillMode, evenOdd);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void SelectActivity(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
    {
      base.SelectActivity(path, graphicsState, renderingMatrix);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void OrderStream()
    {
      base.OrderStream();
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void FreeSelection(GraphicShading shading, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, bool isCurrentCaptured, bool isAnnotState)
    {
      base.FreeSelection(shading, graphicsState, renderingMatrix, isCurrentCaptured, isAnnotState);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void EditProcess(GraphicImage image, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
    {
      base.EditProcess(image, graphicsState, renderingMatrix);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void ProcessSymbol(GraphicImage image, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
    {
      base.ProcessSymbol(image, graphicsState, renderingMatrix);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void BuildNetwork(GraphicImage image, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
    {
      base.BuildNetwork(image, graphicsState, renderingMatrix);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void SortQueue(GraphicImage image, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
    {
      base.SortQueue(image, graphicsState, renderingMatrix);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void JoinEmulator(GraphicPattern pattern, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix)
    {
      base.JoinEmulator(pattern, graphicsState, renderingMatrix);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void ExitServer(GraphicPattern pattern)
    {
      base.ExitServer(pattern);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void RebuildTextFile(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfMatrix renderingMatrix, bool isCurrentCaptured)
    {
      base.RebuildTextFile(path, graphicsState, renderingMatrix, isCurrentCaptured);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void AttachMemory(double[] bbox, PdfRenderingGraphicsState graphicsState)
    {
      // With no RemoveContext the base call is skipped entirely, so nothing is recorded and
      // nothing is handed to the tile renderer.
      if (graphicsState.RemoveContext != null)
      {
        base.AttachMemory(bbox, graphicsState);
        viewportMetaData.CloseAspect(containerSet, targetFormat);
        containerSet = outputMap;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void RebuildPath(PdfRenderingGraphicsState state)
    {
      // Same guard as AttachMemory: without a RemoveContext this call is a no-op.
      if (state.RemoveContext != null)
      {
        base.RebuildPath(state);
        viewportMetaData.CloseAspect(containerSet, targetFormat);
        containerSet = outputMap;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void GeneratePartition(PdfRenderingGraphicsState state)
    {
      base.GeneratePartition(state);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void QuoteOptions(double[] bbox, PdfRenderingGraphicsState state)
    {
      base.QuoteOptions(bbox, state);
      // Unlike the other overrides, this one hands over only when the base call left containerSet
      // pointing somewhere other than the output map, so nothing is handed over when it already
      // equals the output map.
      if (!ReferenceEquals(containerSet, outputMap))
      {
        viewportMetaData.CloseAspect(containerSet, targetFormat);
        containerSet = outputMap;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void UncheckStore(PdfRenderingGraphicsState state)
    {
      base.UncheckStore(state);
      // Same reference check as QuoteOptions: an unchanged container set is not handed to the tile
      // renderer.
      if (!ReferenceEquals(containerSet, outputMap))
      {
        viewportMetaData.CloseAspect(containerSet, targetFormat);
        containerSet = outputMap;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void AllocateDockingPane(double[] bbox, double[] mask, PdfRenderingGraphicsState state, PdfMatrix renderingMatrix, PdfTransparencyGroup transparencyGroup)
    {
      base.AllocateDockingPane(bbox, mask, state, renderingMatrix, transparencyGroup);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal override void AttachProject(PdfRenderingGraphicsState graphicsState, PdfTransparencyGroup transparencyGroup)
    {
      base.AttachProject(graphicsState, transparencyGroup);
      viewportMetaData.CloseAspect(containerSet, targetFormat);
      containerSet = outputMap;
    }

    #endregion Internal Methods
  }
}
