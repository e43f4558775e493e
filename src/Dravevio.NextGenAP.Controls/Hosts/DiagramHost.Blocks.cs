using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.BaseClasses.Dummy;
using Dravevio.NextGenAP.Core.Messages.UserInterface;

namespace Dravevio.NextGenAP.Controls.Hosts
{
  /// <summary>
  ///   Interaction logic for DiagramHost.xaml
  /// </summary>
  public partial class DiagramHost : BaseConnectionHost
  {
    public static DependencyProperty IsPrintModeProperty;

    private SequenceStateElement _dragStateElement;
    private double _dragStateLeftOffset;
    public List<BaseConnectionElement> ConnectionsWaitingRefresh = new List<BaseConnectionElement>();
    /// <summary>
    /// Set by HandleAutoScroll and cleared by the next view-mode measure, so one auto-scroll
    /// message widens the extent for a single measure pass only.
    /// </summary>
    private bool _isDragging;
    /// <summary>
    /// Only Right and Down add extra extent in ViewModeDesired; any other direction leaves the size
    /// at the viewport or current size.
    /// </summary>
    private AutoScrollMessage.ScrollingDirection _lastScrollingDirection = AutoScrollMessage.ScrollingDirection.None;
    private bool _mouseLeftPoint;

    /// <summary>
    ///   Gets the block elements (only the elements and not the surrounding containers).
    /// </summary>
    /// <returns>The <see cref="BlockElement" />s.</returns>
    public IEnumerable<BlockElement> GetBlockElements()
    {
      // Returns a snapshot list, so callers can add or remove Items while iterating the result.
      return Items.OfType<BlockElement>().ToList();
    }

    /// <summary>
    ///   Gets the block element.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>The <see cref="BlockElement" /> or null.</returns>
    public BlockElement GetBlockElement(Guid id)
    {
      return GetBlockElements().FirstOrDefault(blockElement => blockElement.Id == id);
    }

    /// <summary>
    ///   Gets the blocks and stand alone elements.
    /// </summary>
    /// <returns>The <see cref="IEnumerable{BaseElement}" />.</returns>
    public IEnumerable<BaseElement> GetBlocksAndStandAloneElements()
    {
      var elements = new List<BaseElement>();
      // Blocks come first, then stand-alone io elements, so a caller taking the first match gets a
      // block whenever one qualifies.
      elements.AddRange(Items.OfType<BlockElement>().ToList());
      elements.AddRange(Items.OfType<BaseBlockIoElement>().ToList());
      return elements;
    }

    /// <summary>
    ///   Gets the block outputs and the stand alone io elements.
    /// </summary>
    /// <returns>The <see cref="List{BaseBlockIoElement}" />.</returns>
    public IEnumerable<BaseBlockIoElement> GetBlockOutputsAndStandAloneIoElements()
    {
      var elements = new List<BaseBlockIoElement>();
      elements.AddRange(GetBlockOutputs());
      elements.AddRange(GetStandAloneIoElements());
      return elements;
    }

    /// <summary>
    ///   Gets the block areas.
    ///   The rectangles' points and size refer to the Diagram.
    /// </summary>
    /// <returns>The <see cref="Rect" />s.</returns>
    public IEnumerable<Rect> GetBlockAreas()
    {
      return GetBlockElements().Select(block => block.Bounds).ToList();
    }

    /// <summary>
    ///   Gets the block areas with margins.
    /// </summary>
    /// <param name="margin">The margin.</param>
    /// <returns>The <see cref="Rect" />s.</returns>
    public IEnumerable<Rect> GetBlockAreasWithMargins(Thickness margin)
    {
      // Each rectangle grows outward by the margin on every side: bounds (100, 50, 80, 40) with
      // margin Left 5, Top 5, Right 10, Bottom 10 give (95, 45, 95, 55).
      return GetBlockElements().Select(block => block.Bounds).ToList().Select(blockArea =>
        new Rect(blockArea.X - margin.Left, blockArea.Y - margin.Top, blockArea.Width + margin.Left + margin.Right,
          blockArea.Height + margin.Top + margin.Bottom)).ToList();
    }

    /// <summary>
    ///   Gets the diagram output list areas with margins.
    /// </summary>
    /// <param name="margin">The margin.</param>
    /// <returns>The <see cref="Rect" />s.</returns>
    public IEnumerable<Rect> GetDiagramOutputListAreasWithMargins(Thickness margin)
    {
      // Only diagram output lists are included. The height is the larger of
      // DiagramOutputsMinHeight and ActualHeight, so a list not yet laid out (ActualHeight 0)
      // still reserves its minimum height; position and width stay those of Bounds.
      return GetBlockElements().Where(block => block is DiagramOutputListElement).Select(block =>
      {
        var diagramOutputList = (DiagramOutputListElement)block;
        var blockArea = block.Bounds;
        var diagramOutputsHeight = diagramOutputList.DiagramOutputsMinHeight;
        if (diagramOutputList.ActualHeight >= diagramOutputsHeight)
          diagramOutputsHeight = diagramOutputList.ActualHeight;

        return new Rect(blockArea.X, blockArea.Y, blockArea.Width, diagramOutputsHeight);
      }).ToList().Select(blockArea =>
        new Rect(blockArea.X - margin.Left, blockArea.Y - margin.Top, blockArea.Width + margin.Left + margin.Right,
          blockArea.Height + margin.Top + margin.Bottom)).ToList();
    }

    /// <summary>
    ///   Gets the combined area for blocks without diagram outputs including the diagram output areas.
    /// </summary>
    /// <returns>The area.</returns>
    public IEnumerable<Rect> GetBlockAreasWithDiagramOutputs()
    {
      var blocks = GetBlockElements();
      var areas = new List<Rect>();
      foreach (var block in blocks)
      {
        var area = GetBlockAreaWithDiagramOutputs(block);
        areas.Add(new Rect(area.X, area.Y, area.Width, area.Height));
      }

      return areas;
    }

    /// <summary>
    ///   Combine block area and diagram output area if block has diagram outputs.
    /// </summary>
    /// <param name="block">The block.</param>
    /// <returns>The area.</returns>
    public Rect GetBlockAreaWithDiagramOutputs(BlockElement block)
    {
      // For an output list the area runs from the block's top-left to the right edge of its
      // outputs area and is at least as tall as the block. Example: bounds (100, 50, 80, 40) and
      // outputs area (200, 60, 50, 60) give width 200 - 100 + 50 = 150 and height max(60 - 50 +
      // 60, 40) = 70.
      if (block is DiagramOutputListElement)
      {
        var blockArea = block.Bounds;
        var area = ((DiagramOutputListElement)block).GetDiagramOutputsArea();
        var height = area.Y - blockArea.Y + area.Height;
        if (blockArea.Height > height) height = blockArea.Height;
        return new Rect(blockArea.X, blockArea.Y, area.X - blockArea.X + area.Width, height);
      }

      // Any other block gets a fixed 120 units extra on the right; its height is unchanged.
      var bounds = block.Bounds;
      return new Rect(bounds.X, bounds.Y, bounds.Width + 120, bounds.Height);
    }

    /// <summary>
    ///   Gets the stand alone io elements.
    /// </summary>
    /// <returns>The <see cref="IEnumerable{BaseBlockIoElement}" />.</returns>
    public IEnumerable<BaseBlockIoElement> GetStandAloneIoElements()
    {
      return Items.OfType<BaseBlockIoElement>().ToList();
    }

    /// <summary>
    ///   Gets the stand alone io element areas.
    ///   The rectangles' points and size refer to the Diagram.
    /// </summary>
    /// <returns>The <see cref="Rect" />s.</returns>
    public IEnumerable<Rect> GetStandAloneIoElementAreas()
    {
      return Items.OfType<BaseBlockIoElement>().Select(element => element.Bounds).ToList();
    }

    /// <summary>
    ///   Gets the stand alone io element total areas (label and io element).
    ///   The rectangles' points and size refer to the Diagram.
    /// </summary>
    /// <returns>The <see cref="Rect" />s.</returns>
    public IEnumerable<Rect> GetStandAloneIoElementTotalAreas()
    {
      var standAloneIoElementAreas =
        Items.OfType<BaseBlockIoElement>().Select(element => element.GetTotalBounds()).ToList();
      var areas = new List<Rect>();
      foreach (var area in standAloneIoElementAreas)
        areas.Add(new Rect(area.X, area.Y, area.Width, area.Height));

      return areas;
    }

    /// <summary>
    ///   Gets the stand alone io element areas with margins.
    /// </summary>
    /// <param name="margin">The margin.</param>
    /// <returns>The <see cref="Rect" />s.</returns>
    public IEnumerable<Rect> GetStandAloneIoElementAreasWithMargins(Thickness margin)
    {
      return Items.OfType<BaseBlockIoElement>().Select(element => element.Bounds).ToList().Select(blockArea =>
        new Rect(blockArea.X - margin.Left, blockArea.Y - margin.Top, blockArea.Width + margin.Left + margin.Right,
          blockArea.Height + margin.Top + margin.Bottom)).ToList();
    }

    /// <summary>
    ///   Gets the block element, which includes the with the diagram screen point given diagram (relative) point.
    /// </summary>
    /// <param name="screenMousePoint">The screen point.</param>
    /// <param name="searchAreaMargin">The search area margin.</param>
    /// <returns>The <see cref="BlockElement" /> or null if no block element was found that contains the given point.</returns>
    public BlockElement GetBlockElement(Point screenMousePoint, double searchAreaMargin)
    {
      return GetBlockElements().FirstOrDefault(blockElement =>
      {
        // The margin shifts the tested point right and down by the same amount; it does not
        // enlarge the block areas. The first block in item order whose Bounds contain the shifted
        // point wins.
        var hostPoint = new Point(screenMousePoint.X + searchAreaMargin,
          screenMousePoint.Y + searchAreaMargin);
        var blockArea = blockElement.Bounds;
        return blockArea.Contains(hostPoint);
      });
    }

    /// <summary>
    ///   Gets the block output or stand alone io element, which contains the given mouse point.
    /// </summary>
    /// <param name="screenMousePoint">The screen mouse point.</param>
    /// <param name="searchAreaMargin">The search area margin.</param>
    /// <returns>The <see cref="BaseBlockIoElement" /> or null if no element is found at the given point.</returns>
    public BaseBlockIoElement GetBlockOutputOrStandAloneIoElement(Point screenMousePoint, double searchAreaMargin)
    {
      var blockElement = GetBlockElement(screenMousePoint, searchAreaMargin);
      // A hit on a block always returns that block's output io element, even when a stand-alone
      // element also lies under the point; the cast throws if that io element is of another type.
      if (blockElement != null)
        return (BaseBlockIoElement)blockElement.OutputPlaceholder.IoElement;

      return GetStandAloneIoElements().FirstOrDefault(standAloneIoElement =>
      {
        var point = new Point(screenMousePoint.X + searchAreaMargin,
          screenMousePoint.Y + searchAreaMargin);
        return standAloneIoElement.Bounds.Contains(point);
      });
    }

    /// <summary>
    ///   Gets the input placeholders.
    /// </summary>
    /// <returns>The <see cref="IEnumerable{BlockIoPlaceholder}" />.</returns>
    public IEnumerable<BlockIoPlaceholder> GetInputPlaceholders()
    {
      return GetBlockElements().SelectMany(blockElement => blockElement.InputPlaceholders);
    }

    /// <summary>
    ///   Gets the available input placeholders.
    /// </summary>
    /// <returns>The <see cref="IEnumerable{BlockIoPlaceholder}" />.</returns>
    public IEnumerable<BlockIoPlaceholder> GetAvailableInputPlaceholders()
    {
      // Only visible input placeholders count as available; GetInputPlaceholders returns all of
      // them.
      return GetBlockElements().SelectMany(blockElement => blockElement.VisibleInputPlaceholders);
    }

    /// <summary>
    ///   Gets the input placeholder.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <returns>The <see cref="BlockIoPlaceholder" /> or null.</returns>
    public BlockIoPlaceholder GetInputPlaceholder(Point point)
    {
      foreach (var inputPlaceholder in GetBlockElements().SelectMany(blockElement =>
        blockElement.InputPlaceholders))
      {
        Point hostPoint;
        // Placeholders inside a block are converted from block coordinates; any other placeholder
        // is located by transforming its own origin into this host.
        if (inputPlaceholder.ParentBlock != null)
        {
          hostPoint = ConvertBlockPointToHostPoint(inputPlaceholder.ParentBlock,
            new Point(inputPlaceholder.X, inputPlaceholder.Y));
        }
        else
        {
          hostPoint = inputPlaceholder.TransformToVisual(this).Transform(new Point());
        }

        // The hit area takes the size of the io element bounds, not the placeholder's own size,
        // and the first match in block order is returned.
        var inputPlaceholderArea = new Rect(hostPoint.X, hostPoint.Y, inputPlaceholder.BlockIoElementBounds.Width,
          inputPlaceholder.BlockIoElementBounds.Height);
        if (inputPlaceholderArea.Contains(point)) return inputPlaceholder;
      }

      return null;
    }

    /// <summary>
    ///   Gets all diagram output elements.
    /// </summary>
    /// <returns>The <see cref="IEnumerable{BaseIoElement}" />.</returns>
    public IEnumerable<BaseIoElement> GetAllDiagramOutputElements()
    {
      return GetBlockOutputsAndStandAloneIoElements().Where(ioElement =>
      {
        // Dummy io elements never contribute, and elements without a diagram output placeholder or
        // without an io element in it are skipped. The filter runs again on each enumeration of
        // the result.
        if (ioElement is DummyBlockIoElement) return false;

        return ioElement.DiagramOutputPlaceholder?.IoElement != null;
      }).Select(ioElement => ioElement.DiagramOutputPlaceholder.IoElement);
    }

    /// <summary>
    ///   Gets all state transition output elements.
    /// </summary>
    /// <returns>The <see cref="IEnumerable{StateTransitionDiagramOutput}" />.</returns>
    public IEnumerable<StateTransitionDiagramOutput> GetAllStateTransitionOutputElements()
    {
      return GetAllDiagramOutputElements().OfType<StateTransitionDiagramOutput>();
    }

    /// <summary>
    ///   Gets the diagram output placeholder.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <returns>The <see cref="BlockIoPlaceholder" /> or null.</returns>
    public BlockIoPlaceholder GetDiagramOutputPlaceholder(Point point)
    {
      // Block outputs are checked first, with their positions converted to host coordinates;
      // stand-alone placeholders are only tried when no block output contains the point.
      foreach (var outputPlaceholder in GetBlockOutputs().Select(output => output.DiagramOutputPlaceholder).ToList())
      {
        var hostPoint = ConvertBlockPointToHostPoint(
          outputPlaceholder.ParentBlock,
          new Point(outputPlaceholder.X, outputPlaceholder.Y));

        var outputPlaceholderArea = new Rect(hostPoint.X, hostPoint.Y, outputPlaceholder.BlockIoElementBounds.Width,
          outputPlaceholder.BlockIoElementBounds.Height);
        if (outputPlaceholderArea.Contains(point)) return outputPlaceholder;
      }

      foreach (var standAloneOutputPlaceholder in GetStandAloneIoElements().Where(element => element.DiagramOutputPlaceholder != null)
        .Select(element => element.DiagramOutputPlaceholder)
        .ToList())
      {
        // Stand-alone placeholders use X and Y directly as host coordinates together with their
        // actual size, without any conversion.
        var standAloneOutputPlaceholderArea = new Rect(standAloneOutputPlaceholder.X,
          standAloneOutputPlaceholder.Y, standAloneOutputPlaceholder.ActualWidth,
          standAloneOutputPlaceholder.ActualHeight);
        if (standAloneOutputPlaceholderArea.Contains(point)) return standAloneOutputPlaceholder;
      }

      return null;
    }

    /// <summary>
    ///   Gets the block output placeholders.
    /// </summary>
    /// <returns>The <see cref="IEnumerable{BlockIoPlaceholder}" />.</returns>
    public IEnumerable<BlockIoPlaceholder> GetBlockOutputPlaceholders()
    {
      // One entry per block in block order; a block whose OutputPlaceholder is null yields null
      // here.
      return GetBlockElements().Select(blockElement => blockElement.OutputPlaceholder);
    }
  }
}
