/*
 * Draws one state of a sequence as a rounded pill on a canvas. The pill shows a label built from
 * ShortName and Order, plus a name field that switches between a read-only viewer and an editable
 * text box. Each state owns a DiagramHost, and the two property-changed callbacks bind that host's
 * WorkMode to the SequenceHost's WorkMode. A mouse-up on a selected state sets the editing flag;
 * MeasureOverride then swaps the viewer child for the editor, and ArrangeOverride positions it
 * against the label text that OnRender or GetNameViewer measured. Deleting a state removes its
 * transition outputs and the ones in other states that carry its order, shifts higher orders down
 * and republishes the state list.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Behaviors;
using Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Models.Converters;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.Messages.AppMessages;
using Dravevio.NextGenAP.Controls.Properties;
using Dravevio.NextGenAP.Controls.Resources;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;
using Core.Lib.BaseClass;
using Core.Lib.Extensions;
using Core.Lib.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.SequenceElements
{
    public class SequenceStateElement : BaseElement, IOrdered, ISelectable, IStateExtractable
    {
        /// <summary>
        /// Extra space drawn on every side of the white selection highlight in OnRender. With the
        /// 140x28 default size the highlight is 154x42, starting at (-7,-7).
        /// </summary>
        public static double SelectionRectMargins = 7;
        public const double SpaceBetweenStates = 56;

        private const string StateNameSuffix = "";

        //Size
        public Size DefaultSize = new Size(140, 28);
        /// <summary>
        /// Half the default height (14 for 28). It is the pill's corner radius, so the ends are
        /// semicircles, and it is also the left inset where the label text starts.
        /// </summary>
        private double _centerLineDistance;

        #region EditField
        /// <summary>
        /// Set by OnMouseUp and cleared by the Return key, CloseNameEditor or the next mouse-up.
        /// GetEditorField returns null while this is false, so MeasureOverride falls back to the
        /// viewer.
        /// </summary>
        private bool _isEditing = false;
        private UIElement _nameViewer;
        /// <summary>
        /// The measured label text (ShortName followed by Order). Its width decides where the
        /// viewer and editor start, so layout reads whichever instance was built last.
        /// </summary>
        private FormattedText _formattedText;
        private TextBox _textBox;
        private Viewbox _viewer;

        /// <summary>
        /// Blocks OnEditorUnloaded from running again while it briefly puts the old name back to
        /// take the undo snapshot.
        /// </summary>
        private bool _isSavingRename = false;
        /// <summary>
        /// Captured when the editor loads. OnEditorUnloaded compares it with ShortName to decide
        /// whether a rename happened.
        /// </summary>
        private string OldName;
        #endregion EditField

        #region DependencyProperty / Events
        public static DependencyProperty DiagramHostProperty =
            DependencyProperty.Register("DiagramHost", typeof(DiagramHost), typeof(SequenceStateElement),
                new PropertyMetadata(null, OnDiagramHostPropertyChanged));

        /// <summary>
        /// Links a newly assigned DiagramHost back to this state and binds its WorkMode to the
        /// current SequenceHost. During construction SequenceHost is still null, so the real source
        /// is set later by OnSequenceHostPropertyChanged.
        /// </summary>
        private static void OnDiagramHostPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Clearing the property does nothing here; the previous host is not unbound.
            if (e.NewValue == null) return;

            var diagramHost = e.NewValue as DiagramHost;

            if (diagramHost != null)
            {
                diagramHost.ParentSequenceState = (SequenceStateElement)d;

                var bind = new Binding("WorkMode") { Source = ((SequenceStateElement)d).SequenceHost };

                diagramHost.SetBinding(BaseHost.WorkModeProperty, bind);
            }
            else
            {
                Logger.Instance.Error($"DependencyProperty {nameof(DiagramHostProperty)} has no DiagramHost-Object, WTF!");
            }
        }

        public static DependencyProperty SequenceHostProperty =
            DependencyProperty.Register("SequenceHost", typeof(SequenceHost), typeof(SequenceStateElement),
                new PropertyMetadata(null, OnSequenceHostPropertyChanged));

        /// <summary>
        /// Rebinds the owned DiagramHost's WorkMode to the new SequenceHost, so the embedded
        /// diagram follows the sequence's mode. The constructor always assigns a DiagramHost, so
        /// the else branch runs only if DiagramHost was later set to null.
        /// </summary>
        private static void OnSequenceHostPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sequenceStateElement = d as SequenceStateElement;
            if (sequenceStateElement == null) return;

            var diagramHost = sequenceStateElement.DiagramHost;

            if (diagramHost != null)
            {
                diagramHost.ParentSequenceState = sequenceStateElement;

                if (diagramHost.ParentSequenceState == null) return;

                var bind = new Binding("WorkMode") { Source = e.NewValue };
                diagramHost.SetBinding(BaseHost.WorkModeProperty, bind);
            }
            else
            {
                Logger.Instance.Error($"DependencyProperty {nameof(DiagramHostProperty)} has no DiagramHost-Object, WTF!");
            }
        }

        public SequenceHost SequenceHost
        {
            get { return (SequenceHost)GetValue(SequenceHostProperty); }
            set { SetValue(SequenceHostProperty, value); }
        }

        public static DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(BaseElement),
                new PropertyMetadata(false, OnIsActivePropertyChanged));

        /// <summary>
        /// Raises IsActiveChanged and invalidates layout and rendering, so OnRender and
        /// GetFillBrush pick the active brushes on the next pass.
        /// </summary>
        private static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (BaseElement)d;
            var isActiveChangedRoutedEventArgs = new RoutedEventArgs(IsActiveChangedEvent);
            element.RaiseEvent(isActiveChangedRoutedEventArgs);

            element.InvalidateMeasure();
            element.InvalidateArrange();
            element.InvalidateVisual();
        }

        /// <summary>
        /// Direct routing means only handlers attached to the element itself receive this event.
        /// </summary>
        public static RoutedEvent IsActiveChangedEvent =
            EventManager.RegisterRoutedEvent("IsActiveChanged", RoutingStrategy.Direct,
                typeof(EventHandler), typeof(SequenceStateElement));

        public DiagramHost DiagramHost
        {
            get { return (DiagramHost)GetValue(DiagramHostProperty); }
            set { SetValue(DiagramHostProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
        #endregion DependencyProperty / Events

        /// <summary>
        /// The label reads ShortName then Order, so a new state's label starts with "State "
        /// followed by its order. Assigning DiagramHost here already runs
        /// OnDiagramHostPropertyChanged.
        /// </summary>
        public SequenceStateElement()
        {
            ShortName = "State ";
            DisplayName = string.Empty;
            _centerLineDistance = DefaultSize.Height / 2;

            DiagramHost = new DiagramHost();
        }

        /// <summary>
        /// The drag and snapping behaviors are added before the base behaviors.
        /// </summary>
        protected override void InitializeBehaviors(BehaviorCollection behaviors)
        {
            behaviors.Add(new SequenceStateElementDragBehavior());
            behaviors.Add(new SequenceStateSnappingBehavior());

            base.InitializeBehaviors(behaviors);
        }

        #region Events

        /// <summary>
        /// Removing first keeps each handler attached only once if Loaded fires again. A freshly
        /// created delegate removes the earlier one because delegates compare by target and method.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();

            RemoveHandler(OrderChangedEvent, new EventHandler(OnOrderChange));
            RemoveHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnMouseUp));

            AddHandler(OrderChangedEvent, new EventHandler(OnOrderChange));
            AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnMouseUp));
        }

        protected override void OnUnloaded()
        {
            base.OnUnloaded();

            RemoveHandler(OrderChangedEvent, new EventHandler(OnOrderChange));
            RemoveHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnMouseUp));
        }
        #endregion

        /// <summary>
        /// If the editor is open, a mouse-up closes it. Otherwise it opens it only on an already
        /// selected state whose host is in Diagram or Edit mode, so a click on an unselected state
        /// never starts editing.
        /// </summary>
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            var host = this.GetParent<SequenceHost>();

            if (_isEditing)
            {
                _isEditing = false;
            }
            else if (IsSelected && host != null &&
                     (host.WorkMode == ApWorkMode.Diagram || host.WorkMode == ApWorkMode.Edit))
            {
                _isEditing = true;
            }

            InvalidateMeasure();
            InvalidateArrange();
            InvalidateVisual();
        }

        /// <summary>
        /// Rebuilds the name child on every measure pass. It removes all TextBox and Viewbox
        /// children (exact type match only), then adds either the editor or the viewer. It always
        /// reports DefaultSize, whatever the constraint.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var host = this.GetParent<SequenceHost>();

            var itemsList = new List<UIElement>();

            foreach (var item in InternalChildren)
            {
                if (item.GetType() == typeof(TextBox) ||
                    item.GetType() == typeof(Viewbox))
                {
                    itemsList.Add(item as UIElement);
                }
            }

            foreach (var item in itemsList)
            {
                InternalChildren.Remove(item);
            }

            // FieldForNameEditor is non-null only while editing, so being selected alone still
            // shows the viewer.
            if (host != null && IsSelected && FieldForNameEditor != null)
            {
                FieldForNameEditor.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                InternalChildren.Add(FieldForNameEditor);
            }
            else if (NameViewer != null)
            {
                NameViewer.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                InternalChildren.Add(NameViewer);
            }

            base.MeasureOverride(DefaultSize);

            // The tooltip is attached only while the viewer is shown inside a SequenceHost; during
            // editing it is cleared.
            if (InternalChildren.Contains(NameViewer) && this.GetParent<SequenceHost>() != null)
            {
                ToolTip = MakeToolTipForSequenceState();
            }
            else
            {
                ToolTip = null;
            }

            return DefaultSize;
        }

        /// <summary>
        /// FindResource throws if either key is missing from the reachable resources.
        /// </summary>
        private ToolTip MakeToolTipForSequenceState()
        {
            var toolTipMessage = MakeTooltipMessage();
            toolTipMessage.Foreground = this.FindResource("TooltipForegroundBrush") as Brush;

            var toolTip = new ToolTip();
            toolTip.Content = toolTipMessage;
            toolTip.Template = this.FindResource("MessageControlTemplate") as ControlTemplate;

            return toolTip;
        }

        /// <summary>
        /// The Run follows ShortName live, but it is added only if DisplayName is non-empty at
        /// build time. The constructor sets DisplayName empty, so otherwise the tooltip text is
        /// blank.
        /// </summary>
        private TextBlock MakeTooltipMessage()
        {
            var run = new Run();
            var message = new TextBlock();
            if (!string.IsNullOrEmpty(DisplayName))
            {
                run.SetBinding(Run.TextProperty, new Binding("ShortName") { Source = this });
                message.Inlines.Add(run);
            }
            return message;
        }

        /// <summary>
        /// Places children through Canvas attached properties and keeps the full size it was given.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (NameViewer != null && InternalChildren.Contains(NameViewer))
            {
                ArrangeViewer(NameViewer, arrangeSize);
            }

            if (FieldForNameEditor != null && InternalChildren.Contains(FieldForNameEditor))
            {
                ArrangeEditor(FieldForNameEditor, arrangeSize);
            }

            base.ArrangeOverride(arrangeSize);

            return arrangeSize;
        }

        /// <summary>
        /// Not cached: each read calls GetEditorField, which returns null whenever editing is off.
        /// </summary>
        internal UIElement FieldForNameEditor
        {
            get
            {
                return GetEditorField();
            }
        }

        /// <summary>
        /// Created on first read and reused afterwards, so settings chosen at creation stay fixed.
        /// </summary>
        internal UIElement NameViewer
        {
            get
            {
                if (_nameViewer == null)
                {
                    _nameViewer = GetNameViewer();
                }
                return _nameViewer;
            }
        }

        /// <summary>
        /// Puts the text box right after the label and centres it vertically. With a label 50 wide
        /// and a box 20 high: left = 14 + 50 + 4 = 68, top = 14 - 10 = 4.
        /// </summary>
        protected void ArrangeEditor(UIElement element, Size arrangeBounds)
        {
            if (element == null) return;

            Canvas.SetLeft(_textBox, _centerLineDistance + _formattedText.Width + 4);
            Canvas.SetTop(_textBox, DefaultSize.Height / 2 - _textBox.DesiredSize.Height / 2);
        }

        /// <summary>
        /// Inside a SequenceHost the viewer sits after the label, and its TextBlock is left-aligned
        /// and widened to the viewer. Elsewhere it is centred in the 140-wide box; a viewer 60 wide
        /// gets left = 70 - 30 = 40.
        /// </summary>
        protected void ArrangeViewer(UIElement element, Size arrangeBounds)
        {
            if (element == null) return;

            Canvas.SetTop(_viewer, DefaultSize.Height / 2 - _viewer.DesiredSize.Height / 2);

            if (this.GetParent<SequenceHost>() != null)
            {
                Canvas.SetLeft(_viewer, _centerLineDistance + _formattedText.Width + 4);

                var textBlockHeader = _viewer.Child as TextBlock;
                if (textBlockHeader == null) return;

                textBlockHeader.HorizontalAlignment = HorizontalAlignment.Left;
                textBlockHeader.MinWidth = _viewer.DesiredSize.Width;
            }
            else
            {
                Canvas.SetLeft(_viewer, DefaultSize.Width / 2 - element.DesiredSize.Width / 2);

                var textBlockHeader = _viewer.Child as TextBlock;
                if (textBlockHeader == null) return;

                textBlockHeader.HorizontalAlignment = HorizontalAlignment.Center;
                textBlockHeader.MinWidth = 0;
            }
        }

        /// <summary>
        /// Text colour is ITCForeground by default. When the state is both selected and active it
        /// is ITCBackgroundSelected, and when only active it is ITCBackground, so the text
        /// contrasts with the fill OnRender picks.
        /// </summary>
        private Brush GetFillBrush()
        {
            Brush resource = FindResource("ITCForeground") as Brush;
            if (IsSelected)
            {
                resource = FindResource("ITCForeground") as Brush;
                if (IsActive)
                {
                    resource = FindResource("ITCBackgroundSelected") as Brush;
                }
            }
            else if (IsActive)
            {
                resource = FindResource("ITCBackground") as Brush;
            }
            return resource;
        }

        /// <summary>
        /// Fill is the playback brush when active (this wins over selection), ITCBackgroundSelected
        /// when selected, else FillBrush. The border is ITCBackgroundSelected when selected, else
        /// ITCBackground. The highlight is drawn first so the pill covers it.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            Brush fillBrush = FillBrush;
            if (IsActive)
            {
                fillBrush = FindResource("ITCBackgroundPlayback") as Brush;
            }
            else if (IsSelected)
            {
                fillBrush = FindResource("ITCBackgroundSelected") as Brush;
            }

            Brush borderBrush;
            if (IsSelected)
            {
                borderBrush = FindResource("ITCBackgroundSelected") as Brush;
            }
            else
            {
                borderBrush = FindResource("ITCBackground") as Brush;
            }
            var whiteBrush = new SolidColorBrush(Colors.White);

            // Updates the viewer's text colour before drawing, because selection or active state
            // may have changed since it was built.
            UpdateNameViewerForeground();
            NameViewer.InvalidateVisual();

            Brush textForgroundBrush = GetFillBrush();

            //Draw extended rectangle around the state name
            if (IsSelected && SequenceHost != null)
            {
                // Corner radius is 14 + 3.5 = 17.5, so the highlight stays concentric with the
                // pill.
                dc.DrawRoundedRectangle(whiteBrush, null, new Rect(-SelectionRectMargins,
                    -SelectionRectMargins, DefaultSize.Width + SelectionRectMargins * 2.0,
                    DefaultSize.Height + SelectionRectMargins * 2), _centerLineDistance + SelectionRectMargins / 2,
                    _centerLineDistance + SelectionRectMargins / 2);

                //Line
                var lineWidth = SequenceHost.ActualWidth - X - DefaultSize.Width + _centerLineDistance;
                // The white band runs from just inside the pill's right end to the host's right
                // edge. With host width 600 and X = 100, lineWidth = 600 - 100 - 140 + 14 = 374,
                // starting at local x 126 and ending at host x 600. It is skipped when the state
                // reaches past the edge.
                if (lineWidth > 0)
                {
                    dc.DrawRectangle(whiteBrush, null,
                        new Rect(DefaultSize.Width - _centerLineDistance, -SelectionRectMargins, lineWidth,
                            DefaultSize.Height + SelectionRectMargins * 2));
                }
            }

            dc.DrawRoundedRectangle(fillBrush,
                new Pen(borderBrush, 2.0),
                new Rect(0, 0, DefaultSize.Width, DefaultSize.Height),
                _centerLineDistance, _centerLineDistance);

            var typeface = ResourceConstants.DefaultTypeface;

            //StateName
            _formattedText = new FormattedText(ShortName + Order.ToString() + StateNameSuffix, CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, typeface, 13, textForgroundBrush, this.GetPixelsPerDip());

            // The label is always re-measured for layout, but it is drawn only inside a
            // SequenceHost; elsewhere only the pill and the centred viewer show.
            if (this.GetParent<SequenceHost>() != null)
            {
                dc.DrawText(_formattedText, new Point(_centerLineDistance,
                    DefaultSize.Height / 2 - _formattedText.Height / 2));
            }
        }

        /// <summary>
        /// Does nothing until GetNameViewer has created the viewer.
        /// </summary>
        private void UpdateNameViewerForeground()
        {
            if (_viewer == null) return;

            var textBlock = _viewer.Child as TextBlock;
            if (textBlock != null)
            {
                textBlock.Foreground = GetFillBrush();
            }
        }

        /// <summary>
        /// Looks the resource up again on every read.
        /// </summary>
        public Brush FillBrush => FindResource("ITCBackground") as Brush;

        /// <summary>
        /// Builds the text box once and reuses it. Its width is 140 - 28 - label width - 4; a label
        /// 50 wide gives 58. The width stays fixed even if the label later widens, for example when
        /// Order gains a digit. It needs _formattedText from an earlier render or GetNameViewer.
        /// </summary>
        private UIElement GetEditorField()
        {
            if (!_isEditing)
            {
                return null;
            }

            if (_textBox != null)
            {
                return _textBox;
            }

            var nameFieldWidth = DefaultSize.Width
                - _centerLineDistance * 2
                - _formattedText.Width
                - 4;

            _textBox = new TextBox { MinWidth = nameFieldWidth, MaxWidth = nameFieldWidth, FontSize = 13, VerticalAlignment = VerticalAlignment.Center, BorderThickness = new Thickness(0), BorderBrush = null, Background = new SolidColorBrush(Colors.White), Foreground = new SolidColorBrush(Colors.Black), MaxLength = 32 };

            // TwoWay with PropertyChanged writes ShortName on every keystroke, so the viewer and
            // tooltip follow typing. OldName is what undo compares against.
            var binding = new Binding("ShortName")
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            _textBox.SetBinding(TextBox.TextProperty, binding);

            // Unloaded fires when MeasureOverride removes the box after editing ends, which
            // triggers undo recording. Loaded fires when the box is added.
            _textBox.AddHandler(FrameworkElement.UnloadedEvent, new RoutedEventHandler(OnEditorUnloaded));
            _textBox.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(OnEditNameKeyDown), false);
            _textBox.Loaded += OnEditorLoaded;

            return _textBox;
        }


        /// <summary>
        /// Builds the viewer once: a non-stretching Viewbox around a one-way ShortName TextBlock,
        /// both fixed to the space left after the label. It also sets this element's tooltip to
        /// follow the mouse, appear after 600 ms and stay up to 360000 ms (six minutes).
        /// </summary>
        protected UIElement GetNameViewer()
        {
            if (_viewer != null) return _viewer;

            var typeface = ResourceConstants.DefaultTypeface;

            // Before any render, the label is measured with a plain black brush only to get its
            // width.
            if (_formattedText == null)
            {
                _formattedText = new FormattedText(ShortName + Order.ToString() + StateNameSuffix, CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, typeface, 13, Brushes.Black, this.GetPixelsPerDip());
            }

            var nameFieldWidth = DefaultSize.Width - _centerLineDistance * 2 - _formattedText.Width - 4;

            var tBlock = new TextBlock() { FontSize = 13, MinWidth = nameFieldWidth };
            _viewer = new Viewbox { MinWidth = nameFieldWidth, MaxWidth = nameFieldWidth, Stretch = Stretch.None, Child = tBlock };

            tBlock.FontFamily = typeface.FontFamily;
            tBlock.Foreground = GetFillBrush();

            var binding = new Binding("ShortName")
            {
                Source = this,
                Mode = BindingMode.OneWay,
            };

            // Trimming depends on being inside a SequenceHost on first access, because the viewer
            // is cached afterwards.
            if (this.GetParent<SequenceHost>() != null)
            {
                binding.Converter = new TextTrimmingConverter(nameFieldWidth, typeface, 13);
            }

            tBlock.SetBinding(TextBlock.TextProperty, binding);

            // Hit testing is off so clicks fall through to the state itself for selection,
            // dragging and the mouse-up toggle.
            tBlock.IsHitTestVisible = false;
            _viewer.IsHitTestVisible = false;

            ToolTipService.SetPlacement(this, PlacementMode.Mouse);
            ToolTipService.SetShowDuration(this, 360000);
            ToolTipService.SetInitialShowDelay(this, 600);
            ToolTipService.SetShowOnDisabled(this, true);

            return _viewer;
        }

        /// <summary>
        /// Return ends editing. The next measure removes the text box, whose Unloaded handler then
        /// records the rename; other keys pass through unchanged.
        /// </summary>
        private void OnEditNameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && sender is TextBox)
            {
                _isEditing = false;

                InvalidateMeasure();
                InvalidateArrange();
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Records an undo snapshot of the pre-edit name. It briefly restores OldName so the
        /// snapshot holds the old state, then reapplies the new name and makes it the new baseline.
        /// An unchanged name records nothing.
        /// </summary>
        private void OnEditorUnloaded(object sender, RoutedEventArgs e)
        {
            if (_isSavingRename) return;

            if (OldName == ShortName) return;

            _isEditing = false;
            _isSavingRename = true;

            var newName = ShortName;
            ShortName = OldName;

            UndoRedo.Instance.SaveStateToUndoStack(Resource.ChangedSequenceState, -1, -1);

            ShortName = newName;
            OldName = ShortName;
            _isSavingRename = false;
        }

        /// <summary>
        /// The pivot comes from a rect 40 below Y and 80 shorter than the bounds.
        /// </summary>
        public override Point GetPivotPoint()
        {
            return RectExtensions.GetTopCenter(new Rect(X, Y + 40, Bounds.Width, Bounds.Height - 80));
        }

        /// <summary>
        /// Passes print mode to the owned diagram before the base element applies it.
        /// </summary>
        protected override void SetPrintMode(bool printModeValue)
        {
            DiagramHost.IsPrintMode = printModeValue;
            base.SetPrintMode(printModeValue);
        }

        /// <summary>
        /// The undo snapshot comes first so the whole deletion is one undoable step. It first
        /// deletes this state's own transition outputs. Then, in every other state, it deletes
        /// outputs whose Order equals this state's Order, dropping their output placeholder unless
        /// it is the block's main OutputPlaceholder.
        /// </summary>
        public void DeleteElement()
        {
            if (SequenceHost == null)
            {
                return;
            }

            UndoRedo.Instance.SaveStateToUndoStack(Properties.Resource.DeletedSequenceState, -1, -1);

            var diagramOutputs = DiagramHost.GetAllDiagramOutputElements();

            foreach (var diagramOutputElement in diagramOutputs)
            {
                if (diagramOutputElement is StateTransitionDiagramOutput)
                {
                    ((StateTransitionDiagramOutput)diagramOutputElement).DeleteElement(false, false);
                }
            }

            // Listed before removal so the later loops still see every remaining state, excluding
            // this one.
            var states = SequenceHost.GetSequenceStates().Where(elm => !elm.Equals(this)).ToList();

            foreach (var stateElement in states)
            {
                var deletedOutputs = new List<BaseConnectionElement>();

                var outputs = stateElement.DiagramHost.GetAllDiagramOutputElements();
                foreach (var outputElement in outputs)
                {
                    var diagramOutput = outputElement as StateTransitionDiagramOutput;
                    if (diagramOutput == null || diagramOutput.Order != Order)
                    {
                        continue;
                    }

                    // Read before DeleteElement runs, so the placeholder can still be resolved
                    // afterwards.
                    var parentIoElement = diagramOutput.DiagramOutputPlaceholder.ParentIoElement as BaseBlockIoElement;

                    deletedOutputs.AddRange(diagramOutput.DeleteElement(false, false));

                    if (parentIoElement?.Placeholder?.ParentBlock == null)
                    {
                        continue;
                    }

                    if (parentIoElement.Placeholder.Equals(parentIoElement.Placeholder.ParentBlock.OutputPlaceholder))
                    {
                        continue;
                    }

                    diagramOutput.DiagramOutputPlaceholder.ParentBlock.RemoveOutputPlaceholder(parentIoElement.Placeholder);
                }

                // The connections returned by the deletions are queued on that state's DiagramHost
                // for refreshing.
                if (deletedOutputs.Any())
                    stateElement.DiagramHost.ConnectionsWaitingRefresh.AddRange(deletedOutputs);
            }

            SequenceHost.Items.Remove(this);

            // Compares against this state's unchanged Order. Deleting order 2 of 4 turns orders 3
            // and 4 into 2 and 3.
            var statesWithBiggerOrder = states.Where(elm => elm.Order > Order);

            foreach (var stateElement in statesWithBiggerOrder)
            {
                stateElement.Order--;
                stateElement.InvalidateVisual();
            }

            foreach (var stateElement in states)
            {
                // Every remaining state is reset to -1 before ValidatePositionsOfStates runs.
                stateElement.X = -1;
                stateElement.Y = -1;
            }

            SequenceHost.ValidatePositionsOfStates();

            var sequenceStates = SequenceHost.GetSequenceStates().ToList();

            Messager.Instance.Publish(new SequenceStatesChangedMessage(SequenceHost.Channel, SequenceHost.DriveNode, sequenceStates));

            SequenceHost.RefreshConnections(SequenceHost.Connections, null, false);

            Messager.Instance.Publish(new DiagramOutputListChangedMessage());
        }

        /// <summary>
        /// Any order change re-syncs the transition output numbers across all states.
        /// </summary>
        private void OnOrderChange(object sender, EventArgs e)
        {
            UpdateOrderNumbersOfStOutputs();
        }

        /// <summary>
        /// For every state in the host, sets each transition output's Order to its ParentState's
        /// Order, so the numbers follow renumbering; outputs without a ParentState are skipped.
        /// </summary>
        public void UpdateOrderNumbersOfStOutputs()
        {
            if (SequenceHost == null)
            {
                return;
            }

            var states = SequenceHost.GetSequenceStates();

            foreach (var sequenceState in states)
            {
                if (sequenceState.DiagramHost != null)
                {
                    var diagramOutputs = sequenceState.DiagramHost.GetAllStateTransitionOutputElements();

                    foreach (var stateTransitionDiagramOutput in diagramOutputs)
                    {
                        if (stateTransitionDiagramOutput.ParentState == null) continue;

                        stateTransitionDiagramOutput.Order = stateTransitionDiagramOutput.ParentState.Order;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only while the editor is open, since FieldForNameEditor is null otherwise.
        /// </summary>
        public void CloseNameEditor()
        {
            if (FieldForNameEditor == null)
            {
                return;
            }

            _isEditing = false;

            InvalidateMeasure();
            InvalidateArrange();
            InvalidateVisual();
        }

        int IOrdered.Order
        {
            get
            {
                return Order;
            }
            set
            {
                Order = value;
            }
        }

        bool ISelectable.IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                base.IsSelected = value;
            }
        }

        /// <summary>
        /// Stores the pre-edit name for the unload comparison, then focuses and selects all so
        /// typing replaces the name.
        /// </summary>
        private void OnEditorLoaded(object sender, RoutedEventArgs e)
        {
            OldName = ShortName;

            _textBox.Focus();
            _textBox.SelectAll();
        }
    }
}
