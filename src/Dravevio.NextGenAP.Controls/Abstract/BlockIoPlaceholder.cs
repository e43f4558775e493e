#nullable enable

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IoGroups;
using Dravevio.NextGenAP.Controls.Messages;
using Dravevio.NextGenAP.Controls.Models.Events;
using Dravevio.NextGenAP.Controls.Resources;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Localization.Localization;
using Dravevio.Tools.Common.Messaging;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.Abstract;

/// <summary>
/// Slot on a block that may hold an io element. For each io element type, one shared shadow
/// instance supplies size and drawing when the slot is empty.
/// </summary>
public abstract class BlockIoPlaceholder: BaseElement
  {
    /// <summary>
    /// Both events bubble. Before raising either one, their Source is set to ParentIoElement.
    /// </summary>
    public static readonly RoutedEvent DiagramOutputClearedEvent = EventManager.RegisterRoutedEvent(
      "DiagramOutputCleared",
      RoutingStrategy.Bubble,
      typeof(EventHandler<ValueChangedEventArgs<BaseDiagramOutputElement>>),
      typeof(BlockIoPlaceholder));

    public static readonly RoutedEvent DiagramOutputSetEvent = EventManager.RegisterRoutedEvent(
      "DiagramOutputSet",
      RoutingStrategy.Bubble,
      typeof(EventHandler<ValueChangedEventArgs<BaseDiagramOutputElement>>),
      typeof(BlockIoPlaceholder));

    protected Type _ioElementType;
    /// <summary>
    /// Static and shared by all placeholders, keyed by io element type. Each type's entry is
    /// created once by InitializeShadowInstanceElement.
    /// </summary>
    protected static Dictionary<Type, BaseIoElement>? _shadowInstanceIoElements;

    private BaseIoElement? _ioElement;

    private BlockElement? _parentBlock;

    private BaseIoElement? _parentIoElement;

    private BlockIoPlaceholderType _ioType;

    private BaseIoGroup? _ioGroup;

    /// <summary>
    /// Initializes the <see cref="BlockIoPlaceholder"/> class.
    /// </summary>
    static BlockIoPlaceholder()
    {
      if (_shadowInstanceIoElements is null)
      {
        _shadowInstanceIoElements = new Dictionary<Type, BaseIoElement>();
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BlockIoPlaceholder"/> class.
    /// </summary>
    protected BlockIoPlaceholder()
    {
      // Every placeholder listens for removals but acts only on messages that name itself.
      DetachBehaviors();
      Messager.Instance.Subscribe<ConnectionHolderRemovedMessage>(ConnectionHolderRemoved);
    }

    /// <summary>
    /// Gets the type of the block input or output placeholder.
    /// </summary>
    /// <value>
    /// The type.
    /// </value>
    public BlockIoPlaceholderType Type
    {
      get => this._ioType;
      internal set { this._ioType = value; }
    }

    /// <summary>
    /// Gets or sets the parent block.
    /// </summary>
    /// <value>The parent block.</value>
    public BlockElement? ParentBlock
    {
      get => this._parentBlock;
      set
      {
        this._parentBlock = value;
        this.OnParentBlockSet(value);
      }
    }

    protected virtual void OnParentBlockSet(BlockElement? parentBlock)
    {
    }

    /// <summary>
    /// Gets or sets the parent io element.
    /// </summary>
    /// <value>The parent io element.</value>
    public BaseIoElement? ParentIoElement
    {
      get => this._parentIoElement;
      set
      {
        this._parentIoElement = value;
        this.OnParentIoElementSet(value);
      }
    }

    protected virtual void OnParentIoElementSet(BaseIoElement? parentIoElement)
    {
    }


    /// <summary>
    /// Gets or sets the io element.
    /// </summary>
    /// <value>
    /// The io element.
    /// </value>
    public BaseIoElement? IoElement
    {
      get => this._ioElement;

      protected set
      {
        // An element placed in the slot takes the placeholder's X and Y. Reassigning the same
        // element keeps its own position. OnIoElementSet runs on every assignment, including null.
        if (!object.Equals(this._ioElement, value) && value is not null)
        {
          value.X = this.X;
          value.Y = this.Y;
        }

        this._ioElement = value;
        this.OnIoElementSet(value);
      }
    }

    /// <summary>
    /// Gets or sets a size the placeholder takes instead of the size of its io element; the block then draws no
    /// arrow for it.
    /// </summary>
    public Size? CustomSize { get; set; }

    /// <summary>
    /// Gets the color of the IoElements fill brush.
    /// </summary>
    public Brush? FillBrush => this._ioElement?.FillBrush;


    /// <summary>
    /// Gets the color of the IoElements border brush.
    /// </summary>
    public Brush? BorderBrush => this._ioElement?.BorderBrush;

    protected virtual void OnIoElementSet(BaseIoElement? ioElement)
    {
    }

    /// <summary>
    /// Sets the specified element.
    /// </summary>
    /// <param name="element">The element.</param>
    public void SetIoElement(BaseIoElement? element)
    {
      // Clearing the slot always raises DiagramOutputClearedEvent, whichever kind of element was
      // held before.
      if (element is null)
      {
        if (this.IoElement is not null)
        {
          this.InternalChildren.Remove(this.IoElement);
        }

        this.IoElement = null;

        ValueChangedEventArgs<BaseDiagramOutputElement> clearedEventArgs = new(null, DiagramOutputClearedEvent);
        clearedEventArgs.Source = this.ParentIoElement;

        this.RaiseEvent(clearedEventArgs);

        if(this.ParentIoElement != null)
        {
          this.ParentIoElement.InvalidateMeasure();
          this.ParentIoElement.InvalidateArrange();
        }

        return;
      }

      // Precondition: IoElementType must be set, because IsSubclassOf throws on null. Block io
      // elements raise no event; a type mismatch is logged and the current element is kept.
      if (element.GetType().IsSubclassOf(typeof(BaseBlockIoElement)))
      {
        if (this.IoElementType == element.GetType()
            || element.GetType().IsSubclassOf(this.IoElementType))
        {
          this.IoElement = element as BaseBlockIoElement;
          this.InvalidateMeasure();
          this.InvalidateArrange();
          return;
        }

        Logger.Instance.Error("New Ioelement and current element type are not equal");
        return;
      }

      if (!element.GetType().IsSubclassOf(typeof(BaseDiagramOutputElement)))
      {
        Logger.Instance.Error("New Ioelement type is not supported");
        return;
      }

      // A diagram output is accepted only if it is the slot's type or a subclass of it. It then
      // raises DiagramOutputSetEvent and re-lays out the parent io element.
      if (this.IoElementType == element.GetType()
          || element.GetType().IsSubclassOf(this.IoElementType))
      {
        BaseDiagramOutputElement diagramOutput = (BaseDiagramOutputElement)element;

        this.IoElement = diagramOutput;

        ValueChangedEventArgs<BaseDiagramOutputElement> setEventArgs = new(diagramOutput, DiagramOutputSetEvent);
        setEventArgs.Source = this.ParentIoElement;

        this.RaiseEvent(setEventArgs);

        if(this.ParentIoElement != null)
        {
          this.ParentIoElement.InvalidateMeasure();
          this.ParentIoElement.InvalidateArrange();
        }

        return;
      }

      Logger.Instance.Error("New Ioelement and current element type are not equal");
    }

    /// <summary>
    /// Gets the type of the io element this placeholder is built for.
    /// </summary>
    /// <value>
    /// The type of the io element.
    /// </value>
    public Type IoElementType => this._ioElementType;

    /// <summary>
    /// Gets or sets the io group.
    /// </summary>
    /// <value>The io group.</value>
    public BaseIoGroup? IoGroup
    {
      get => this._ioGroup;
      set => this._ioGroup = value;
    }

    /// <summary>
    /// Gets the bounds of the BlockIoPlaceholders <see cref="IoElement"/>.
    /// </summary>
    /// <value>The block io element bounds.</value>
    public Rect BlockIoElementBounds
    {
      get
      {
        // Falls back to the shadow instance of the slot's type. The indexer throws
        // KeyNotFoundException if that type was never registered.
        BaseIoElement? shadowInstance = this.IoElement;

        if(this.IoElement is null)
        {
          shadowInstance = _shadowInstanceIoElements?[this._ioElementType];
        }

        if (shadowInstance is not null)
        {
          // Measured on every access, so DesiredSize reflects the element's current content.
          shadowInstance.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        }

        return shadowInstance is not null
          ? new Rect(this.X, this.Y, shadowInstance.DesiredSize.Width, shadowInstance.DesiredSize.Height)
          : new Rect();
      }
    }

    /// <summary>
    /// Gets the size required to draw all block io placeholders.
    /// </summary>
    public Size BlockIoElementSize => _shadowInstanceIoElements is not null
      ? ((LabeledElement)_shadowInstanceIoElements[this._ioElementType]).DefaultSize
      : new Size();


    /// <summary>
    /// Draws the block input placeholder.
    /// </summary>
    /// <param name="drawing">The drawing.</param>
    /// <param name="pivotPoint">The pivot point.</param>
    internal void DrawBlockInputPlaceholder(PathFigure drawing, Point pivotPoint)
    {
      // The shadow instance for this type must be registered. It must also implement
      // IBlockInputPlaceholderDrawing, otherwise nothing is drawn.
      if (_shadowInstanceIoElements![this._ioElementType] is not IBlockInputPlaceholderDrawing placeholderDrawing)
      {
        Logger.Instance.Error(AbpControls.BlockIoPlaceholder_NoDrawingImplementationFound);
        return;
      }

      placeholderDrawing.DrawInputPlaceholder(drawing, pivotPoint);
    }


    internal PlaceholderDrawingData? GetInputPlaceholderDrawingData(Point pivotPoint)
    {
      if (_shadowInstanceIoElements![this._ioElementType] is not IBlockInputPlaceholderDrawing placeholderDrawing)
      {
        Logger.Instance.Error(AbpControls.BlockIoPlaceholder_NoDrawingImplementationFound);
        return null;
      }

      return placeholderDrawing.GetInputPlaceholderDrawingData(pivotPoint);
    }


    /// <summary>
    ///   <para>Draws the io placeholder.</para>
    ///   <para>Ioplaceholder miss defined spaces vertically or horizontally</para>
    /// </summary>
    /// <param name="drawing">The drawing.</param>
    internal void DrawBlockIoElement(ref PathFigure drawing)
    {
      if (_shadowInstanceIoElements![this._ioElementType] is not IBlockInputPlaceholderDrawing placeholderDrawing)
      {
        Logger.Instance.Error(AbpControls.BlockIoPlaceholder_NoDrawingImplementationFound);
        return;
      }

      placeholderDrawing.DrawBlockIoElement(ref drawing);
    }


    /// <summary>
    /// Initializes the shadow instance element.
    /// </summary>
    /// <param name="ioElementType">Type of the io element.</param>
    protected void InitializeShadowInstanceElement(Type ioElementType)
    {
      // At most one shadow instance per type. Later calls for the same type keep the first
      // instance.
      if (_shadowInstanceIoElements!.ContainsKey(ioElementType))
      {
        return;
      }

      // Requires a public parameterless constructor, or Activator throws. A type that is not a
      // BaseIoElement is not stored, so later lookups for it throw.
      BaseIoElement? element = Activator.CreateInstance(ioElementType) as BaseIoElement;
      if (element is not null)
      {
        // Behaviors are detached because the shadow instance is only measured and drawn, never
        // interacted with.
        element.DetachBehaviors();
        element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        _shadowInstanceIoElements.Add(ioElementType, element);
      }
    }


    /// <summary>
    ///   <para>Draws the io placeholder.</para>
    ///   <para>Ioplaceholder miss defined spaces vertically or horizontally</para>
    /// </summary>
    /// <param name="drawing">The drawing.</param>
    internal void DrawDiagramOutputElement(ref PathFigure drawing)
    {
      if (_shadowInstanceIoElements![this._ioElementType] is not IDiagramOutputElementDrawing placeholderDrawing)
      {
        Logger.Instance.Error(AbpControls.BlockIoPlaceholder_NoDrawingImplementationFound);
        return;
      }

      if (placeholderDrawing is BaseElement)
      {
        ((BaseElement)placeholderDrawing).DetachBehaviors();
      }

      placeholderDrawing.DrawDiagramOutputElement(ref drawing);
    }


    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    public override BaseElement? DeepCopy()
    {
      BlockIoPlaceholder? copy = base.DeepCopy() as BlockIoPlaceholder;
      if (copy is null)
      {
        return null;
      }

      if (this.IoGroup is not null)
      {
        copy.IoGroup = this.IoGroup.DeepCopy() as BaseIoGroup;
      }

      if (this.IoElement is not null)
      {
        // In print mode only block io elements survive the copy; any other element is copied as
        // null. The protected setter is used, so no events are raised.
        if (IsPrintMode)
        {
          copy.IoElement = this.IoElement.DeepCopy() as BaseBlockIoElement;
        }
        else
        {
          copy.IoElement = this.IoElement.DeepCopy() as BaseIoElement;
        }
      }

      copy.Type = this.Type;

      return copy;
    }

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    public override BaseElement? ShallowCopy()
    {
      // This goes through the parameterless constructor, so the copy also subscribes to removal
      // messages. Only the group is carried over; the io element is not.
      BlockIoPlaceholder? copy =
         Activator.CreateInstance(this.GetType()) as BlockIoPlaceholder;

      copy?.DetachBehaviors();

      if (copy is not null)
      {
        copy.IoGroup = (BaseIoGroup?)IoGroup?.ShallowCopy();
      }

      return copy;
    }

    /// <summary>
    /// Gets the bounds of this instance.
    /// </summary>
    /// <returns><c>Rect</c> containing this instance's <see cref="M:Dravevio.NextGenAP.Controls.BaseElement.X" /> and
    /// <see cref="M:Dravevio.NextGenAP.Controls.BaseElement.Y" />, <see cref="M:Dravevio.NextGenAP.Controls.BaseElement.Width" /> and
    /// <see cref="M:Dravevio.NextGenAP.Controls.BaseElement.Height" /> values.</returns>
    public Rect GetBounds()
    {
      // Absolute position is the placeholder offset plus the parent block's position. Without a
      // parent block, the offset is used as it is.
      return new Rect(
        this.X + (this.ParentBlock?.X ?? 0),
        this.Y + (this.ParentBlock?.Y ?? 0),
        this.BlockIoElementBounds.Width,
        this.BlockIoElementBounds.Height);
    }

    /// <summary>
    /// Measures the io element and returns its default size.
    /// </summary>
    /// <param name="constraint">The size available to the child elements.</param>
    /// <returns>The default size of the io element.</returns>
    protected override Size MeasureOverride(Size constraint)
    {
      if (this.IoElement is not null)
      {
        this.IoElement.Measure(constraint);
        // Reports the element's default size, not the size it just measured. An empty slot takes
        // no space.
        return ((LabeledElement)this.IoElement).DefaultSize;
      }
      return new Size();
    }


    /// <summary>
    /// Gets the pivot point of this instance.
    /// </summary>
    /// <returns>The <see cref="T:System.Windows.Point" /> representing the pivot point.</returns>
    public override Point GetPivotPoint()
    {

      // Block io elements define their own pivot. Otherwise inputs pivot at the left centre and
      // outputs at the right centre.
      if (this.IoElement is BaseBlockIoElement blockIo)
      {
        return blockIo.GetPivotPoint();
      }

      Rect bounds = this.GetBounds();
      return this.Type == BlockIoPlaceholderType.Input
        ? bounds.GetLeftCenter()
        : bounds.GetRightCenter();
    }


    private void ConnectionHolderRemoved(ConnectionHolderRemovedMessage msg)
    {
      if(msg.Element is not BlockIoPlaceholder element)
      {
        return;
      }

      if (element.Equals(this))
      {
        DiagramHost? host = element.GetParent<DiagramHost>();
        if (host is null)
        {
          Logger.Instance.Error("Message null");
          return;
        }

        // The connections are collected before removal so RefreshConnections receives exactly the
        // ones that were removed.
        var removed = host.GetConnections(element);
        host.RemoveConnections(element);
        host.RefreshConnections(null, removed);
      }
    }

    /// <summary>
    /// Sets the PrintMode.
    /// </summary>
    /// <param name="printModeValue"></param>
    protected override void SetPrintMode(bool printModeValue)
    {
      // Print mode is pushed down to the held element, to a diagram output attached to a block io
      // element, and to the group, before the base handles this placeholder.
      if (this.IoElement is not null)
      {
        this.IoElement.IsPrintMode = printModeValue;
      }

      if (this.IoElement is BaseBlockIoElement blockIo
          && blockIo.DiagramOutputPlaceholder?.IoElement is not null)
      {
        blockIo.DiagramOutputPlaceholder.IoElement.IsPrintMode = printModeValue;
      }

      if (this.IoGroup is not null)
      {
        this.IoGroup.IsPrintMode = printModeValue;
      }

      base.SetPrintMode(printModeValue);
    }

    /// <summary>
    /// Removes the parameter of <paramref name="element"/>: the io a diagram output is attached to writes no parameter.
    /// </summary>
    /// <param name="element">The io element.</param>
    public void RemoveParameter(BaseIoElement element)
    {
      // Clears all three address parts without recording an undo entry.
      element.FormattedParameterAddress = string.Empty;
      element.ParameterAddress = 0;
      element.ParameterAddressType = 0;
    }

    /// <summary>
    /// Determines whether [has diagram output].
    /// </summary>
    /// <returns></returns>
    public bool HasDiagramOutput()
    {
      // True only for an output slot holding a block io element whose diagram output slot is
      // filled.
      if (this.Type != BlockIoPlaceholderType.Output)
      {
        return false;
      }

      if (this.IoElement is not BaseBlockIoElement blockIo)
      {
        return false;
      }

      if (blockIo.DiagramOutputPlaceholder?.IoElement != null)
      {
        return true;
      }
      return false;
    }
  }
