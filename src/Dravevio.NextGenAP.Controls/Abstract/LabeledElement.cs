/*
 * Gives diagram elements a label made of a header and a content text, shown above the element by
 * one of two child controls: a read-only display control or an edit form. MeasureOverride measures
 * both controls, then adds at most one as a child: none unless the element sits inside a
 * DiagramHost with HasLabel and IsLabelVisible both true, otherwise the edit form when IsEditMode
 * is set and the display control when it is not. ArrangeOverride then places that control just
 * above the element. Clicking the display control switches edit mode on, and pressing Return in
 * the form switches it off. When a block IO element's header or content changes, the new text is
 * copied to every analog or digital input in every sequence state that shares its
 * IoElementIdentifier.
 */
#region File Header

#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Behaviors;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IOElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs;
using Dravevio.NextGenAP.Controls.Models.Events;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;

#endregion

#endregion

namespace Dravevio.NextGenAP.Controls.Abstract
{
    public abstract class LabeledElement:BaseElement
    {
        #region Private and Protected Fields

        /// <summary>
        /// Size reported by MeasureOverride whatever the label holds, so the label is drawn outside
        /// the element's layout bounds. The constructor sets it to 30x16, and subclasses replace it
        /// through SetDefaultSize.
        /// </summary>
        protected Size _defaultSize;

        #endregion

        #region Control Elements

        /// <summary>
        /// Both label controls are created once per element and live for its lifetime.
        /// MeasureOverride only removes them from InternalChildren and adds them back, so their
        /// bindings and handlers survive while they are hidden.
        /// </summary>
        private Primitives.LabelDisplayControl _labelDisplayControl = new Primitives.LabelDisplayControl();
        private Primitives.LabelEditControl _labelEditControl = new Primitives.LabelEditControl();

        #endregion

        #region Public Properties

        /// <summary>
        /// The label is shown only when this and IsLabelVisible are both true and the element has a
        /// DiagramHost ancestor. A change invalidates layout so MeasureOverride can add or remove
        /// the label child.
        /// </summary>
        public static DependencyProperty HasLabelProperty = DependencyProperty.Register(
                                                                                        nameof(HasLabel),
                                                                                        typeof(bool),
                                                                                        typeof(LabeledElement),
                                                                                        new PropertyMetadata(
                                                                                                             false, HasLabelPropertyChanged));

        public bool HasLabel
        {
            get => (bool)GetValue(HasLabelProperty);
            set => SetValue(HasLabelProperty, value);
        }

        /// <summary>
        /// Set to the inverse of the print-mode flag in SetPrintMode, which hides labels while
        /// printing.
        /// </summary>
        public static DependencyProperty IsLabelVisibleProperty =
            DependencyProperty.Register(
                                        nameof(IsLabelVisible),
                                        typeof(bool),
                                        typeof(LabeledElement),
                                        new PropertyMetadata(
                                                             false, LabelVisibilityPropertyChanged));

        public bool IsLabelVisible
        {
            get => (bool)GetValue(IsLabelVisibleProperty);
            set => SetValue(IsLabelVisibleProperty, value);
        }

        /// <summary>
        /// Chooses which label control MeasureOverride adds: the edit form when true, the display
        /// control when false. A change raises IsEditModeChangedEvent and asks the parent
        /// DiagramHost to measure again.
        /// </summary>
        public static DependencyProperty IsEditModeProperty =
            DependencyProperty.Register(
                                        nameof(IsEditMode),
                                        typeof(bool),
                                        typeof(LabeledElement),
                                        new PropertyMetadata(
                                                             false, IsEditModePropertyChanged));

        public bool IsEditMode
        {
            get => (bool)GetValue(IsEditModeProperty);
            set => SetValue(IsEditModeProperty, value);
        }

        /// <summary>
        /// Direct routing, so only handlers attached to this element see the event. Its args carry
        /// the new IsEditMode value.
        /// </summary>
        public static RoutedEvent IsEditModeChangedEvent =
            EventManager.RegisterRoutedEvent(
                                             "IsEditModeChanged",
                                             RoutingStrategy.Direct,
                                             typeof(EventHandler<ValueChangedEventArgs<bool>>),
                                             typeof(LabeledElement));

        /// <summary>
        /// A change is pushed to linked analog and digital inputs by LabelHeaderChanged. It is
        /// filled from DisplayName by OnDisplayNameOrShortNameChanged when blank.
        /// </summary>
        public static DependencyProperty LabelHeaderProperty =
            DependencyProperty.Register(
                                        nameof(LabelHeader),
                                        typeof(string),
                                        typeof(LabeledElement),
                                        new PropertyMetadata(
                                                             string.Empty,
                                                             LabelHeaderChanged));

        public string LabelHeader
        {
            get => (string)GetValue(LabelHeaderProperty);
            set => SetValue(LabelHeaderProperty, value);
        }

        public System.Windows.Size DefaultSize => _defaultSize;

        /// <summary>
        /// Handled like LabelHeader: a change is copied to linked analog and digital inputs by
        /// LabelContentChanged.
        /// </summary>
        public static DependencyProperty LabelContentProperty = DependencyProperty.Register(
         nameof(LabelContent),
         typeof(string),
         typeof(LabeledElement),
         new PropertyMetadata(string.Empty, LabelContentChanged));

        public string LabelContent
        {
            get => (string)GetValue(LabelContentProperty);
            set => SetValue(LabelContentProperty, value);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The abstract brush getters are called here, before any derived constructor body has run.
        /// Overrides must therefore return brushes without relying on state that a derived
        /// constructor sets.
        /// </summary>
        protected LabeledElement()
        {
            _defaultSize = new Size(30, 16);

            _labelDisplayControl.DataContext = this;
            _labelEditControl.DataContext = this;

            _labelDisplayControl.Background = this.GetLabelBackgroundBrush();
            _labelEditControl.LabelBorder.Background = this.GetLabelBackgroundBrush();
            _labelEditControl.LabelHeaderBorder.Background = this.GetLabelTextBoxBackgroundBrush();
            _labelEditControl.LabelHeaderTextBox.Background = Brushes.Transparent;
            _labelEditControl.LabelNameTextBlock.Background = this.GetLabelBackgroundBrush();
            _labelEditControl.LabelNameTextBlock.Foreground = this.GetLabelForegroundBrush();
            _labelEditControl.LabelContentBorder.Background = this.GetLabelTextBoxBackgroundBrush();
            _labelEditControl.LabelContentTextBox.Background = Brushes.Transparent;

            // The display control only shows header and content, so its bindings keep the
            // binding's default mode, taken from the target property's metadata.
            Binding labelHeaderBinding = new Binding(nameof(LabelHeader)) { Source = this };
            _labelDisplayControl.SetBinding(Primitives.LabelControl.LabelHeaderProperty, labelHeaderBinding);

            Binding labelContentBinding = new Binding(nameof(LabelContent)) { Source = this };
            _labelDisplayControl.SetBinding(Primitives.LabelControl.LabelContentProperty, labelContentBinding);

            // The edit form binds two-way, so typed text writes back to LabelHeader and
            // LabelContent. That runs their change callbacks, which also spread the text to linked
            // inputs.
            labelHeaderBinding = new Binding(nameof(LabelHeader)) { Source = this };
            labelHeaderBinding.Mode = BindingMode.TwoWay;
            _labelEditControl.SetBinding(Primitives.LabelControl.LabelHeaderProperty, labelHeaderBinding);

            labelContentBinding = new Binding(nameof(LabelContent)) { Source = this };
            labelContentBinding.Mode = BindingMode.TwoWay;
            _labelEditControl.SetBinding(Primitives.LabelControl.LabelContentProperty, labelContentBinding);

            // DisplayName and ShortName are bound two-way as well, so the edit form can change the
            // element's names as well as its label text.
            Binding displayNameBinding = new Binding("DisplayName") {Source = this};
            displayNameBinding.Mode = BindingMode.TwoWay;
            _labelEditControl.SetBinding(Primitives.LabelControl.DisplayNameProperty, displayNameBinding);

            Binding shortNameBinding = new Binding(nameof(ShortName)) { Source = this };
            shortNameBinding.Mode = BindingMode.TwoWay;
            _labelEditControl.SetBinding(Primitives.LabelControl.ShortNameProperty, shortNameBinding);
        }

        #endregion

        #region Protected Methods
        protected abstract Brush GetLabelBackgroundBrush();
        protected abstract Brush GetLabelTextBoxBackgroundBrush();
        protected abstract Brush GetLabelForegroundBrush();

        /// <summary>
        /// Only stores the size. Callers that need it to take effect must cause a new measure pass.
        /// </summary>
        protected void SetDefaultSize(Size newSize)
        {
            _defaultSize = newSize;
        }

        protected override void InitializeBehaviors(BehaviorCollection behaviors)
        {
            behaviors.Add(new LabelCollapseAndExpandBehavior());
        }

        /// <summary>
        /// Handlers are attached here and removed in OnUnloaded, so an element that is loaded again
        /// gets them back. After that, the label is synchronised with a linked IO element and
        /// layout is invalidated so the label child is placed again.
        /// </summary>
        protected override void OnLoaded()
        {
            _labelDisplayControl.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(OnLabelMouseDown));
            _labelDisplayControl.AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnLabelDisplayMouseUp));

            _labelEditControl.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(OnLabelMouseDown));
            _labelEditControl.AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnLabelEditMouseUp));
            _labelEditControl.AddHandler(UIElement.KeyUpEvent, new KeyEventHandler(OnLabelEditKeyUp));

            _labelEditControl.LabelHeaderTextBox.AddHandler(UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(OnTextBoxGotKeyboardFocus));
            _labelEditControl.LabelHeaderTextBox.AddHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(SelectAllInTextbox));

            _labelEditControl.LabelContentTextBox.AddHandler(UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(OnTextBoxGotKeyboardFocus));
            _labelEditControl.LabelContentTextBox.AddHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(SelectAllInTextbox));

            SynchronizeLabelWithLinkedIoElement();

            this.InvalidateMeasure();
            this.InvalidateArrange();

            base.OnLoaded();
        }

        /// <summary>
        /// RemoveHandler works even though new delegate instances are passed here, because
        /// delegates compare equal when they share the same target and method.
        /// </summary>
        protected override void OnUnloaded()
        {
            _labelDisplayControl.RemoveHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(OnLabelMouseDown));
            _labelDisplayControl.RemoveHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnLabelDisplayMouseUp));

            _labelEditControl.RemoveHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(OnLabelMouseDown));
            _labelEditControl.RemoveHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnLabelEditMouseUp));
            _labelEditControl.RemoveHandler(UIElement.KeyUpEvent, new KeyEventHandler(OnLabelEditKeyUp));

            _labelEditControl.LabelHeaderTextBox.RemoveHandler(UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(OnTextBoxGotKeyboardFocus));
            _labelEditControl.LabelHeaderTextBox.RemoveHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(SelectAllInTextbox));

            _labelEditControl.LabelContentTextBox.RemoveHandler(UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(OnTextBoxGotKeyboardFocus));
            _labelEditControl.LabelContentTextBox.RemoveHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(SelectAllInTextbox));

            _labelDisplayControl.Triggers.Clear();
            _labelEditControl.Triggers.Clear();

            base.OnUnloaded();
        }


        /// <summary>
        /// Runs only for analog and digital IO elements. It copies header and content from the
        /// first other analog or digital input, in any sequence state, that has the same
        /// IoElementIdentifier but a different Id. The search stops at that first match, so if
        /// peers differ, the one that comes first in state and input order wins. When this element
        /// is also a block IO element, setting the values here starts LabelHeaderChanged and
        /// LabelContentChanged, which push them on to the remaining peers.
        /// </summary>
        private void SynchronizeLabelWithLinkedIoElement()
        {
            if (!(this is IOElements.BlockIoElements.DoubleIoElements.AnalogIoElement)
                && !(this is IOElements.BlockIoElements.BooleanIoElements.DigitalIoElement))
            {
                return;
            }

            BaseIoElement current = this as BaseIoElement;
            if (current == null) return;

            IEnumerable<SequenceStateElement> states =
                Hosts.SequenceHostHelper.Resolve().GetHost().Items.OfType<SequenceStateElement>();

            foreach (SequenceStateElement state in states)
            {
                foreach (BaseBlockIoElement input in state.DiagramHost.GetAllInputs())
                {
                    if (!(input is IOElements.BlockIoElements.DoubleIoElements.AnalogIoElement)
                        && !(input is IOElements.BlockIoElements.BooleanIoElements.DigitalIoElement))
                    {
                        continue;
                    }

                    if (input.IoElementIdentifier != current.IoElementIdentifier) continue;

                    // Skips the element itself, which is found among the inputs when it lives in
                    // one of the states.
                    if (input.Id == current.Id) continue;

                    current.LabelHeader = input.LabelHeader;
                    current.LabelContent = input.LabelContent;
                    return;
                }
            }
        }

        /// <summary>
        /// A blank header is always replaced by DisplayName. A header that is already set is
        /// rebuilt only for the four parameter types, compared by exact runtime type, so subclasses
        /// of those types are left alone. For example, ShortName "P1" and DisplayName "Speed" give
        /// "P1 Speed" when P1 differs from DefaultShortName, and just "Speed" when it equals it.
        /// </summary>
        protected override void OnDisplayNameOrShortNameChanged()
        {
            var thisType = this.GetType();
            if (string.IsNullOrWhiteSpace(LabelHeader))
            {
                LabelHeader = DisplayName;
                return;
            }
            if (thisType != typeof(IOElements.BlockIoElements.BooleanIoElements.ParameterBooleanIoElement)
                && thisType != typeof(IOElements.BlockIoElements.DoubleIoElements.ParameterNumericIoElement)
                && thisType != typeof(IOElements.DiagramOutputs.BooleanDiagramOutputs.ParameterBooleanDiagramOutput)
                && thisType != typeof(IOElements.DiagramOutputs.NumericDiagramOutputs.ParameterNumericDiagramOutput)
            )
                return;
            if (ShortName != DefaultShortName)
            {
                LabelHeader = ShortName + " " + DisplayName;
            }
            else
            {
                LabelHeader = DisplayName;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null when the base copy is not a LabeledElement. If the copy is a block IO
        /// element, assigning LabelHeader and LabelContent to it can also push them to inputs that
        /// share its IoElementIdentifier, through the change callbacks.
        /// </summary>
        public override BaseElement DeepCopy()
        {
            LabeledElement element = base.DeepCopy() as LabeledElement;
            if (element == null)
            {
                return null;
            }

            element.HasLabel = HasLabel;
            element.IsLabelVisible = IsLabelVisible;
            element.LabelHeader = this.LabelHeader;
            element.LabelContent = this.LabelContent;

            return element;
        }

        protected override void SetPrintMode(bool printModeValue)
        {
            IsLabelVisible = !printModeValue;
            base.SetPrintMode(printModeValue);
        }

        /// <summary>
        /// Returns the display control's DesiredSize from the last measure pass, which is zero
        /// before the first measure. It does not depend on edit mode.
        /// </summary>
        public Size GetDisplayLabelSize()
        {
            if (_labelDisplayControl == null)
            {
                return new Size();
            }

            return new Size(_labelDisplayControl.DesiredSize.Width, _labelDisplayControl.DesiredSize.Height);
        }
        /// <summary>
        /// Returns the size of the control that is shown in the current mode: the edit form while
        /// IsEditMode is true, otherwise the display control. Both are measured in every
        /// MeasureOverride, so either size is current.
        /// </summary>
        public Size GetLabelSize()
        {
            Size labelSize;
            if (IsEditMode && _labelEditControl != null)
            {
                labelSize = _labelEditControl.DesiredSize;
                return new Size(labelSize.Width, labelSize.Height);
            }

            if (_labelDisplayControl == null)
            {
                return new Size();
            }

            labelSize = _labelDisplayControl.DesiredSize;
            return new Size(labelSize.Width, labelSize.Height);
        }

        #region Arrange / Measure

        protected override Size MeasureOverride(Size constraint)
        {
            // Both controls are removed first so that at most one is a child after this pass.
            // Remove does nothing for a control that is not a child.
            InternalChildren.Remove(_labelDisplayControl);
            InternalChildren.Remove(_labelEditControl);

            // Both controls are measured with unbounded space so each reports its natural size,
            // even when hidden. ArrangeOverride uses the display height to place the edit form,
            // and GetLabelSize reads either size.
            _labelDisplayControl.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            _labelEditControl.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            if (this.GetParent<Hosts.DiagramHost>() != null && HasLabel && IsLabelVisible)
            {
                if (IsEditMode)
                {
                    InternalChildren.Add(_labelEditControl);
                }
                else
                {
                    InternalChildren.Add(_labelDisplayControl);
                }
            }

            return new Size(DefaultSize.Width, DefaultSize.Height);
        }


        /// <summary>
        /// Places the shown label above the element: its top is at minus the display control's
        /// height minus 1, so its bottom edge sits one unit above the element's origin. The
        /// horizontal offset depends on the element kind and mode. The element's own arrangeSize is
        /// returned unchanged in every case.
        /// </summary>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeSize)
        {

            // Check if the element is still in the visual tree. If not, return the same arrangeSize.
            if (this.GetParent<Hosts.DiagramHost>() == null)
            {
                return arrangeSize;
            }
            double xOffset = 0;

            BaseBlockIoElement blockIoElement = this as BaseBlockIoElement;
            BaseDiagramOutputElement diagramOutput = this as BaseDiagramOutputElement;

            // Nothing is arranged when the label is hidden. MeasureOverride has not added a child
            // in that case either.
            if (!HasLabel || !IsLabelVisible)
            {
                return arrangeSize;
            }

            if (IsEditMode)
            {
                // A block IO element on a placeholder gets its edit form shifted left by the
                // form's own width, so the form ends at the element's left edge. A diagram output
                // instead starts its form at the output's own measured width, plus 6 for numeric
                // outputs. For example, an output 40 wide gives x = 40, or 46 for a numeric one.
                if (blockIoElement != null && blockIoElement.Placeholder != null)
                {
                    xOffset = -_labelEditControl.DesiredSize.Width;
                }
                else if (diagramOutput != null)
                {
                    xOffset = diagramOutput.DesiredSize.Width;
                    if (diagramOutput is NumericDiagramOutput)
                    {
                        xOffset += 6;
                    }
                }

                // The vertical offset uses the display control's height, not the edit form's, so
                // the form's top lines up with where the display label would start.
                _labelEditControl.Arrange(new Rect(xOffset,
                                     -_labelDisplayControl.DesiredSize.Height - 1,
                                     _labelEditControl.DesiredSize.Width,
                                     _labelEditControl.DesiredSize.Height));

                return arrangeSize;
            }

            // In display mode, an input placeholder puts the label right-aligned left of the
            // element, also shifted back by the element's X. For example, a label 50 wide with X =
            // 10 gives x = -60. A placeholder of another type with no parent block gives -width +
            // 20, so -30 for the same label. Every other case keeps x at 0.
            if (blockIoElement != null && blockIoElement.Placeholder != null)
            {
                if (blockIoElement.Placeholder.Type == BlockIoPlaceholderType.Input)
                {
                    xOffset = -_labelDisplayControl.DesiredSize.Width - blockIoElement.X;
                }
                else if (blockIoElement.Placeholder.ParentBlock == null)
                {
                    xOffset = -_labelDisplayControl.DesiredSize.Width + 20;
                }
            }

            _labelDisplayControl.Arrange(new Rect(xOffset,
                                 -_labelDisplayControl.DesiredSize.Height - 1,
                                 _labelDisplayControl.DesiredSize.Width,
                                 _labelDisplayControl.DesiredSize.Height));

            return arrangeSize;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Marking mouse-down as handled keeps clicks on either label control from reaching
        /// handlers on the element and its ancestors.
        /// </summary>
        private void OnLabelMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// A click released on the display label toggles edit mode. That sets IsEditMode to true,
        /// because the display control is the child only while IsEditMode is false.
        /// </summary>
        private void OnLabelDisplayMouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            IsEditMode = !IsEditMode;
        }

        /// <summary>
        /// Handled only, so clicks inside the edit form do not bubble out of the label.
        /// </summary>
        private void OnLabelEditMouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Return ends editing. The two-way bindings have already written the text back, or write
        /// it back as the form loses focus, depending on each binding's update trigger.
        /// </summary>
        private void OnLabelEditKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) IsEditMode = false;
        }

        /// <summary>
        /// Selects all text whenever a label text box gains keyboard focus, by keyboard or through
        /// SelectAllInTextbox.
        /// </summary>
        private void OnTextBoxGotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            if (textbox == null) return;
            textbox.SelectAll();
        }

        /// <summary>
        /// The first click on an unfocused text box is marked handled and focuses the box instead.
        /// This keeps the box from placing a caret, so the select-all from the focus handler
        /// remains. Once the box has focus, clicks behave normally, except that a triple click
        /// selects everything.
        /// </summary>
        private void SelectAllInTextbox(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null) return;

            if (textBox.IsKeyboardFocusWithin == false)
            {
                e.Handled = true;
                Keyboard.Focus(textBox);
            }

            if (e.ClickCount == 3)
            {
                textBox.SelectAll();
            }
        }

        #endregion

        #endregion


        #region Private Methods
        #region Event Handlers

        private static void HasLabelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LabeledElement labeledElement = d as LabeledElement;
            if (labeledElement == null) return;
            labeledElement.InvalidateMeasure();
            labeledElement.InvalidateArrange();
        }

        private static void LabelVisibilityPropertyChanged(DependencyObject d,
                                                                 DependencyPropertyChangedEventArgs
                                                                     e)
        {
            LabeledElement labeledElement = d as LabeledElement;
            if (labeledElement == null) return;
            labeledElement.InvalidateMeasure();
            labeledElement.InvalidateArrange();
        }

        /// <summary>
        /// The routed event is raised before layout is invalidated. The parent DiagramHost is
        /// invalidated as well, because the label control being swapped can change the space the
        /// host needs.
        /// </summary>
        private static void IsEditModePropertyChanged(DependencyObject d,
                                                            DependencyPropertyChangedEventArgs e)
        {
            LabeledElement labeledElement = d as LabeledElement;
            if (labeledElement != null)
            {
                ValueChangedEventArgs<bool> newArgs =
                    new ValueChangedEventArgs<bool>((bool)e.NewValue, IsEditModeChangedEvent);
                labeledElement.RaiseEvent(newArgs);
                labeledElement.InvalidateMeasure();
                labeledElement.InvalidateArrange();

                Hosts.DiagramHost diagramHost = labeledElement.GetParent<Hosts.DiagramHost>();
                diagramHost?.InvalidateMeasure();
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Any block IO element can be the source here, but only analog and digital inputs receive
        /// the new header. Setting a peer's header runs this callback again for that peer, which
        /// copies the header back to this element. Because WPF skips the callback when the new
        /// value equals the old one, the chain stops after one round. Nothing is copied when the
        /// SequenceHost cannot be resolved.
        /// </summary>
        private static void LabelHeaderChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            LabeledElement labeledElement = sender as LabeledElement;
            if (labeledElement == null) return;
            labeledElement.InvalidateMeasure();
            labeledElement.InvalidateArrange();

            BaseBlockIoElement changedElement = labeledElement as BaseBlockIoElement;
            if (changedElement == null) return;

            Hosts.SequenceHost host = Hosts.SequenceHostHelper.Resolve().GetHost();
            if (host == null) return;

            foreach (SequenceStateElement state in host.Items.OfType<SequenceStateElement>())
            {
                foreach (BaseBlockIoElement input in state.DiagramHost.GetAllInputs())
                {
                    if (!(input is IOElements.BlockIoElements.DoubleIoElements.AnalogIoElement)
                        && !(input is IOElements.BlockIoElements.BooleanIoElements.DigitalIoElement))
                    {
                        continue;
                    }

                    if (input.IoElementIdentifier != changedElement.IoElementIdentifier) continue;

                    if (input.Id != changedElement.Id)
                    {
                        input.LabelHeader = changedElement.LabelHeader;
                    }
                }
            }
        }


        /// <summary>
        /// Mirrors LabelHeaderChanged for LabelContent, with the same filtering by
        /// IoElementIdentifier and Id and the same one-round end to the chain of callbacks.
        /// </summary>
        private static void LabelContentChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            LabeledElement labeledElement = sender as LabeledElement;
            if (labeledElement == null) return;
            labeledElement.InvalidateMeasure();
            labeledElement.InvalidateArrange();

            BaseBlockIoElement changedElement = labeledElement as BaseBlockIoElement;
            if (changedElement == null) return;

            Hosts.SequenceHost host = Hosts.SequenceHostHelper.Resolve().GetHost();
            if (host == null) return;

            foreach (SequenceStateElement state in host.Items.OfType<SequenceStateElement>())
            {
                foreach (BaseBlockIoElement input in state.DiagramHost.GetAllInputs())
                {
                    if (!(input is IOElements.BlockIoElements.DoubleIoElements.AnalogIoElement)
                        && !(input is IOElements.BlockIoElements.BooleanIoElements.DigitalIoElement))
                    {
                        continue;
                    }

                    if (input.IoElementIdentifier != changedElement.IoElementIdentifier) continue;

                    if (input.Id != changedElement.Id)
                    {
                        input.LabelContent = changedElement.LabelContent;
                    }
                }
            }
        }


    }
}
