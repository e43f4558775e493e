/*
 * Shows where a sequence state being dragged onto a host could be placed. Initialize puts at most
 * one instance on the host's adorner layer, and the constructor listens to the host's drag events.
 * DragEnter stores the dragged state and turns drawing on. ArrangeOverride then refills the shared
 * position list from the host's next free spot, and OnRender draws a rounded rectangle of the
 * state's default size at each entry. DragLeave or ClearAdorner turns drawing off again.
 */
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners.Abstract;
using Dravevio.NextGenAP.Controls.Models.DropInfos;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.Models;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
  /// <summary>
  /// Adroner that will represent the possible <see cref="SequenceStateElement"/>-positions inside a <see cref="SequenceHost"/>.
  /// </summary>
  public partial class SequenceStatePositionsAdorner : AccessableAdorner
  {
    #region FIELDS

    /// <summary>
    /// Read by OnRender; set true only by DragEnter for a state not yet inside a host, false by
    /// ClearAdorner.
    /// </summary>
    private bool m_showPositions;

    /// <summary>
    /// The dragged state; its DefaultSize sizes the drawn rectangles, and while it is null
    /// ArrangeOverride skips the position search.
    /// </summary>
    private SequenceStateElement m_sequenceStateElement;

    #endregion FIELDS

    #region METHODS

    /// <summary>
    /// Initializes the adorner.
    /// </summary>
    /// <param name="associatedObject">Associated object to get the adorner from the adorner-layer.</param>
    public static void Initialize(Dravevio.NextGenAP.Controls.Abstract.BaseConnectionHost associatedObject)
    {
      var adornerLayer = AdornerLayer.GetAdornerLayer(associatedObject);
      var adorners = adornerLayer?.GetAdorners(associatedObject);
      // Compared with true because the null-conditional chain yields a nullable bool; returning
      // here keeps a second adorner from registering duplicate drag handlers.
      if (adorners?.OfType<SequenceStatePositionsAdorner>().Any() == true)
        return;

      // Nothing is added when the host has no adorner layer.
      adornerLayer?.Add(new SequenceStatePositionsAdorner(associatedObject));

    }

    /// <inheritdoc/>
    protected override void OnRender(DrawingContext drawingContext)
    {
      if (!this.m_showPositions)
        return;

      var fillBrush = this.FindResource(DiagramColorHelper.DiagramAdornerRectFillKey) as Brush;
      var borderBrush = this.FindResource(DiagramColorHelper.DiagramAdornerRectBorderKey) as Brush;
      var hostHelper = SequenceHostHelper.Resolve();

      foreach (var item in hostHelper.LastAvailableSequenceStatePositions)
      {
        // Corner radius of half the height rounds the ends fully, e.g. a height of 40 gives radius
        // 20.
        double delta = this.m_sequenceStateElement.DefaultSize.Height / 2;
        // Each rectangle is drawn at the origin under its own translation, and Pop removes it so
        // offsets do not add up.
        drawingContext.PushTransform(new TranslateTransform(item.X, item.Y));
        drawingContext.DrawRoundedRectangle(fillBrush, new Pen(borderBrush, 1), new Rect(0, 0, this.m_sequenceStateElement.DefaultSize.Width, this.m_sequenceStateElement.DefaultSize.Height), delta, delta);
        drawingContext.Pop();
      }
    }

    /// <summary>
    /// Clears the adorner.
    /// </summary>
    public static void ClearAdorner(Dravevio.NextGenAP.Controls.Abstract.BaseConnectionHost associatedObject)
    {
      var adornerLayer = AdornerLayer.GetAdornerLayer(associatedObject);
      var adorners = adornerLayer?.GetAdorners(associatedObject);

      var adorner = adorners?.OfType<SequenceStatePositionsAdorner>().FirstOrDefault();
      // Does nothing when no such adorner is attached.
      adorner?.ClearAdorner();
    }

    /// <summary>
    /// Hides the positions and redraws the adorner.
    /// </summary>
    public void ClearAdorner()
    {
      m_showPositions = false;

      this.InvalidateVisual();
    }

    /// <inheritdoc/>
    protected override Size ArrangeOverride(Size finalSize)
    {
      if (this.m_sequenceStateElement == null)
        return base.ArrangeOverride(finalSize);

      var host = this.AdornedElement as SequenceHost;

      // A non-SequenceHost adorned element gets a zero size and no positions.
      if (host == null)
        return new Size();

      var list = SequenceHostHelper.Resolve().LastAvailableSequenceStatePositions;
      // The list lives in the shared helper and is cleared so only the current candidate remains.
      list.Clear();

      var point = host.GetNextAvailablePosition(this.m_sequenceStateElement);

      // A point with X or Y at zero or below counts as no free position, leaving the list empty.
      if (point.X > 0 && point.Y > 0)
        list.Add(point);

      return base.ArrangeOverride(finalSize);
    }
    #endregion METHODS

    #region EVENT-HANDLING

    private void SequenceStatePositionsAdorner_DragEnter(object sender, DragEventArgs e)
    {
      // The data is fetched under the base drop-info type and then narrowed, so other drop infos
      // give null.
      var dropInfo = e.Data.GetData(typeof(BaseElementDropInfo)) as SequenceStateElementDropInfo;

      if (dropInfo == null)
        return;

      var sequenceStateElement = dropInfo.Element as SequenceStateElement;

      if (sequenceStateElement == null)
        return;

      // if its an existing element - dont show the positions
      if (sequenceStateElement.GetParent<SequenceHost>() != null)
        return;

      // The next arrange, which InvalidateVisual asks for, gathers the positions for this state before it is dropped.
      this.m_sequenceStateElement = sequenceStateElement;
      m_showPositions = true;
      this.InvalidateVisual();
    }

    private void SequenceStatePositionsAdorner_DragLeave(object sender, DragEventArgs e)
    {
      this.ClearAdorner();
    }

    private void SequenceStatePositionsAdorner_Drop(object sender, DragEventArgs e)
    {
      var dropInfo = e.Data.GetData(typeof(BaseElementDropInfo)) as SequenceStateElementDropInfo;

      if (dropInfo == null)
      {
        // Resetting the element makes later arranges skip the position search; the show flag is
        // left unchanged here.
        this.m_sequenceStateElement = null;
        return;
      }

      if (!(dropInfo.Element is SequenceStateElement))
        return;

      this.m_sequenceStateElement = dropInfo.Element as SequenceStateElement;
    }
    #endregion EVENT-HANDLING
  }
}
