/*
 * Shows, while a diagram output element is dragged over a DiagramHost, an outline at each block
 * output slot whose placeholder type the dragged element's type derives from, and fills the slot
 * closest to the mouse. The DragOver handler records the dragged element, and ArrangeOverride then
 * stores the matching block outputs in the shared list from DiagramHostHelper.Resolve().
 * NewDragOver picks the closest placeholder, turns drawing on and requests a redraw. OnRender
 * draws from that shared list, so it shows whatever ArrangeOverride last stored. The static
 * helpers attach at most one instance per host, look it up, or switch its drawing off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners.Abstract;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.Models.DropInfos;
using Dravevio.NextGenAP.Core.Models;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
  public partial class DiagramOutputPositionsAdorner : AccessableAdorner
  {
    private void DiagramHost_DragOver(object sender, DragEventArgs e)
    {
      // GetData asks for the BaseElementDropInfo format, and the "as" cast yields null unless the
      // payload is an IoElementDropInfo.
      var dropInfo = e.Data.GetData(typeof(BaseElementDropInfo)) as IoElementDropInfo;

      // Ohne Drop Info wird das gemerkte Element zurückgesetzt.
      if (dropInfo == null)
      {
        DraggedDiagramOutput = null;
        return;
      }

      BaseDiagramOutputElement diagramOutputElement = dropInfo?.Element as BaseDiagramOutputElement;

      // Falls das Element, das gezogen wird, kein IO Element ist.
      if (diagramOutputElement == null)
      {
        return;
      }

      // A drop info holding a non-output element returns above and leaves the previously recorded
      // element in place.
      DraggedDiagramOutput = diagramOutputElement;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
      if (this.DraggedDiagramOutput == null)
      {
        return base.ArrangeOverride(finalSize);
      }

      IEnumerable<BaseBlockIoElement> blockOutputs = ((DiagramHost)this.AdornedElement).GetBlockOutputs();

      foreach (BaseBlockIoElement blockOutput in blockOutputs)
      {
        // Each block output gets an unconstrained measure pass before its placeholder is read for
        // filtering.
        blockOutput.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
      }

      // IsSubclassOf is strict, so a placeholder whose type equals the dragged element's exact
      // type is not matched. The query is lazy and runs during the AddRange below.
      IEnumerable<BaseBlockIoElement> availableDiagramOutputPositions = blockOutputs
        .Where(b => this.DraggedDiagramOutput.GetType().IsSubclassOf(b.DiagramOutputPlaceholder.IoElementType));

      List<BaseBlockIoElement> lastAvailableDiagramOutputPositions = DiagramHostHelper.Resolve().LastAvailableDiagramOutputPositions;

      // Clearing and refilling the shared list keeps it limited to this arrange pass's matches,
      // which OnRender and other users of the helper read.
      lastAvailableDiagramOutputPositions.Clear();
      lastAvailableDiagramOutputPositions.AddRange(availableDiagramOutputPositions);
      
      return base.ArrangeOverride(finalSize);
    }

    private void DiagramHost_NewDragOver(object sender, DragEventArgs e)
    {
      var dropInfo = e.Data.GetData(typeof(BaseElementDropInfo)) as IoElementDropInfo;

      BaseDiagramOutputElement diagramOutputElement = dropInfo?.Element as BaseDiagramOutputElement;

      // Falls das Element, das gezogen wird, kein IO Element ist.
      if (diagramOutputElement == null)
      {
        return;
      }

      // The position is taken relative to the sender, the same space the host's
      // closest-placeholder search receives.
      Point mousePosition = e.GetPosition((UIElement)sender);

      FindClosestAvailablePlace(mousePosition, diagramOutputElement);
      this.isDragging = true;
      this.InvalidateVisual();
    }

    private void FindClosestAvailablePlace(Point mousePosition, BaseDiagramOutputElement ioElement)
    {
      BlockIoPlaceholder blockIoPlaceholder = ((DiagramHost)this.AdornedElement).FindClosestAvailableDiagramOutputPlaceholder(mousePosition, ioElement, ioElement.DiagramOutputPlaceholder);

      this.closestPlaceholder = blockIoPlaceholder;

      // The result is kept both locally, for highlighting in OnRender, and on the shared helper.
      DiagramHostHelper.Resolve().LastClosestAvailableDiagramOutputPosition = blockIoPlaceholder;
    }

    public void FindClosestAvailablePlace_ONLY_UNIT_TESTS(Point mousePosition, BaseDiagramOutputElement ioElement)
    {
      FindClosestAvailablePlace(mousePosition, ioElement);
    }

    private void DiagramHost_DragFinished(object sender, DragEventArgs e)
    {
      // Only switches drawing off; the shared list of positions is left as it is.
      this.ClearAdorner();
    }

    /// <summary>
    ///   Clears the Adorner removing the visual.
    /// </summary>
    public void ClearAdorner()
    {
      this.isDragging = false;
      this.InvalidateVisual();
    }
   
    protected override void OnRender(DrawingContext drawingContext)
    {
      if (!this.isDragging)
      {
        return;
      }

      Brush fillBrush = this.FindResource(AgnSchemeKeys.ColorFillSemanticErrorFocus) as Brush;
      Brush borderBrush = this.FindResource(AgnSchemeKeys.ColorFillNeutral) as Brush;

      // One figure is built from the first entry and reused for every position, with only the
      // translation changing.
      PathFigure pathFigure = null;

      foreach (BaseBlockIoElement blockOutput in DiagramHostHelper.Resolve().LastAvailableDiagramOutputPositions)
      {
        BlockIoPlaceholder blockIoPlaceholder = blockOutput.DiagramOutputPlaceholder;

        if (pathFigure == null)
        {
          // Exact type comparison: subclasses of StateTransitionDiagramOutput use the
          // placeholder's own drawing.
          if (this.DraggedDiagramOutput.GetType() == typeof(StateTransitionDiagramOutput))
          {
            ((StateTransitionDiagramOutput)this.DraggedDiagramOutput).DrawDiagramOutputElement(ref pathFigure);
          }
          else
          {
            blockIoPlaceholder.DrawDiagramOutputElement(ref pathFigure);
          }
        }

        // Placeholders on a BlockElement hold block-relative coordinates and are converted to host
        // space; otherwise X and Y are used directly.
        if (blockOutput.Placeholder.ParentBlock is BlockElement blockHost)
        {
          var point = DiagramHostHelper.Resolve().ConvertBlockPointToHostPoint(blockHost, new Point(blockIoPlaceholder.X, blockIoPlaceholder.Y));

          drawingContext.PushTransform(new TranslateTransform(point.X, point.Y));
        }
        else
        {
          drawingContext.PushTransform(new TranslateTransform(blockIoPlaceholder.X, blockIoPlaceholder.Y));
        }

        // Reference comparison: only the closest placeholder gets the fill, and a null brush draws
        // the outline with no fill.
        var brush = this.closestPlaceholder == blockIoPlaceholder ? fillBrush : null;

        drawingContext.DrawGeometry(brush, new Pen(borderBrush, .6), new PathGeometry(new List<PathFigure> { pathFigure }));

        // Pop removes this iteration's translation so the next one starts from the untransformed
        // context.
        drawingContext.Pop();
      }
    }

    public static void Initialize(DiagramHost associatedObject)
    {
      AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(associatedObject);
      // GetAdorners can return null when the element has no adorners, so the later check accepts
      // null.
      Adorner[] adorners = adornerLayer?.GetAdorners(associatedObject);

      // Etwas nicht in ordnung, daher abbruch.
      if (adornerLayer == null)
      {
        return;
      }

      // Falls schon ein Adorner vorhanden ist, abbruch.
      if (adorners != null && adorners.OfType<DiagramOutputPositionsAdorner>().Any())
      {
        return;
      }

      var controlAdorner = new DiagramOutputPositionsAdorner(associatedObject);
      adornerLayer.Add(controlAdorner);
    }

    /// <summary>
    /// Returns null when there is no adorner layer, no adorner list, or no instance of this type.
    /// </summary>
    public static DiagramOutputPositionsAdorner GetAdorner(DiagramHost associatedObject)
    {
      AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(associatedObject);
      
      // Abbruch falls kein Adorner Layer existiert
      if (adornerLayer == null) { return null; }
      
      Adorner[] adorners = adornerLayer.GetAdorners(associatedObject);

      // Abbruch falls die List nicht existiert
      if (adorners == null) { return null; }

      DiagramOutputPositionsAdorner adorner = adorners.OfType<DiagramOutputPositionsAdorner>().FirstOrDefault();

      // Abbruch falls noch kein Adorner existiert.
      if (adorner == null) { return null; }

      return adorner;
    }

    /// <summary>
    /// Switches off drawing on the host's instance, if there is one, through the instance
    /// ClearAdorner.
    /// </summary>
    public static void ClearAdorner(BaseConnectionHost associatedObject)
    {
      AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(associatedObject);

      // Abbruch falls kein Adorner Layer existiert
      if (adornerLayer == null) { return; }

      Adorner[] adorners = adornerLayer.GetAdorners(associatedObject);

      // Abbruch falls die List nicht existiert
      if (adorners == null) { return; }

      DiagramOutputPositionsAdorner adorner = adorners.OfType<DiagramOutputPositionsAdorner>().FirstOrDefault();

      // Abbruch falls noch kein Adorner existiert.
      if (adorner == null) { return; }

      adorner.ClearAdorner();
    }
  }
}
