using System;
using System.Linq;
using System.Windows;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.Abstract.Primitives
{
    /// <summary>
    /// The element that inverts a value.
    /// </summary>
    public class ValueInverter : BaseElement
    {
        /// <summary>
        /// Defines the <see cref="ValueInverterType"/> type.
        /// </summary>
        public enum ValueInverterType
        {
            /// <summary>
            /// Defines the Normal.
            /// </summary>
            Normal,

            /// <summary>
            /// Defines the Inverted.
            /// </summary>
            Inverted
        }

        #region InverterItemSize
        /// <summary>
        /// Defines the inverter item size.
        /// </summary>
        internal static Size InverterItemSize = new Size(13, 20);
        #endregion

        #region InverterItems
        /// <summary>
        /// Defines the collection of inverter items.
        /// </summary>
        public ObservableCollection<ValueInverterItem> InverterItems;
        #endregion

        #region IsListOpen
        /// <summary>
        /// Defines the <see cref="IsListOpenProperty"/>
        /// </summary>
        public static DependencyProperty IsListOpenProperty = DependencyProperty.Register(nameof(IsListOpen), typeof(bool),
          typeof(ValueInverter), new PropertyMetadata(false, IsListOpenChanged));

        /// <summary>
        /// The falg triggered when the property IsListOpen is changed.
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject"/>.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/>.</param>
        private static void IsListOpenChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Opening or closing changes which children MeasureOverride adds, so measure, arrange
            // and render must all run again.
            ValueInverter valueInverter = (ValueInverter)d;
            valueInverter.InvalidateMeasure();
            valueInverter.InvalidateArrange();
            valueInverter.InvalidateVisual();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the boolean value indicating 
        /// a value inverter list section is Open or Closed
        /// </summary>
        public bool IsListOpen
        {
            get { return (bool)GetValue(IsListOpenProperty); }
            set { SetValue(IsListOpenProperty, value); }
        }
        #endregion

        #region SelectedItem
        /// <summary>
        /// Defines the <see cref="SelectedItemProperty"/>
        /// </summary>
        public static DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(ValueInverterItem),
                typeof(ValueInverter), new PropertyMetadata(null, SelectedItemChanged));

        /// <summary>
        /// The method is used to know when a property value is changed.
        /// </summary>
        /// <param name="d">The sender View object.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var valueInverter = (ValueInverter)d;
            // Choosing a non-null item closes the list; setting null leaves it as it is.
            if (e.NewValue != null)
                valueInverter.IsListOpen = false;
            valueInverter.InvalidateMeasure();
            valueInverter.InvalidateVisual();
        }

        /// <summary>
        /// Gets or sets the currently selected type of value inverter.
        /// </summary>
        public ValueInverterItem SelectedItem
        {
            get { return (ValueInverterItem)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueInverter" /> class.
        /// </summary>
        public ValueInverter()
        {
            InverterItems = new ObservableCollection<ValueInverterItem>();
            ValueInverterItem valueInverterItem = new ValueInverterItem(0, ValueInverterType.Normal, this);
            InverterItems.Add(valueInverterItem);
            InverterItems.Add(new ValueInverterItem(1, ValueInverterType.Inverted, this));
            // Normal at index 0 is the default selection; the indexes 0 and 1 are what DeepCopy
            // matches on.
            SelectedItem = valueInverterItem;
        }

        #region Public Methods

        /// <summary>
        /// Performs the OnLoaded event.
        /// </summary>
        protected override void OnLoaded()
        {
            AddHandler(MouseDownEvent, new MouseButtonEventHandler(OnValueInverterMouseDown));
            AddHandler(MouseUpEvent, new MouseButtonEventHandler(ClickedOnValueInverter));
            base.OnLoaded();
        }

        /// <summary>
        /// The OnUnloaded event.
        /// </summary>
        protected override void OnUnloaded()
        {
            // A new delegate removes the earlier one because delegates compare equal when both
            // target and method match.
            RemoveHandler(MouseDownEvent, new MouseButtonEventHandler(OnValueInverterMouseDown));
            RemoveHandler(MouseUpEvent, new MouseButtonEventHandler(ClickedOnValueInverter));
            base.OnUnloaded();
        }

        /// <summary>
        /// The flag to indicate a mouse down is performed on the Value inverter.
        /// </summary>
        /// <param name="sender">The <see cref="object"/>.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/>.</param>
        private void OnValueInverterMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking mouse down handled stops it reaching further handlers along the route that
            // do not ask for handled events.
            e.Handled = true;
        }

        /// <summary>
        /// The flag to indicate a click event is performed on the Value inverter.
        /// </summary>
        /// <param name="sender">The <see cref="object"/>.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/>.</param>
        private void ClickedOnValueInverter(object sender, MouseButtonEventArgs e)
        {
            DiagramHost parent = this.GetParent<DiagramHost>();
            if (parent == null)
            {
                return;
            }

            // Closes the list of every other inverter in the same host, so at most this one can
            // stay open; this inverter's own IsListOpen is left unchanged here.
            foreach (ValueInverter valueInverter in parent.GetAllValueInverters())
            {
                if (valueInverter.Equals(this))
                {
                    continue;
                }
                valueInverter.IsListOpen = false;
            }

            // Only a click whose original source is not one of the items toggles the value. The
            // undo state is saved before SelectedItem changes so that undo can restore the
            // previous value.
            if (!(e.OriginalSource is ValueInverterItem))
            {
                UndoRedo.Instance.SaveStateToUndoStack("Toggle value inverter", -1, -1);
                // With the two items built in the constructor this picks the other one; if
                // SelectedItem is null it picks the first. First throws if every item equals
                // SelectedItem.
                SelectedItem = InverterItems.First(p => p != SelectedItem);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The OnMesaure event is used to define the child size.
        /// </summary>
        /// <param name="constraint">The<see cref="Size"/>.</param>
        /// <returns>The <see cref="Size"/>.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // Children are rebuilt on every measure, and only the non-selected items are added
            // while the list is open. The selected item is measured but never added as a child;
            // this element draws it itself in OnRender.
            InternalChildren.Clear();
            if (SelectedItem != null)
            {
                SelectedItem.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            if (IsListOpen)
            {
                foreach (ValueInverterItem current in InverterItems)
                {
                    if (current == SelectedItem)
                    {
                        continue;
                    }
                    InternalChildren.Add(current);
                    current.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                }
            }
            // The reported size is always the fixed 13 x 20 whatever the constraint, so the open
            // list lies outside these bounds at negative y.
            return InverterItemSize;
        }

        /// <summary>
        /// The OnArrange event is used to Arrange the layout canvas.
        /// </summary>
        /// <param name="arrangeBounds">The <see cref="Size"/>.</param>
        /// <returns>The <see cref="Size"/>.</returns>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Starts at 1 so the first listed item sits one slot above the inverter instead of
            // over it.
            int listPosition = 1;
            if (IsListOpen)
            {
                foreach (ValueInverterItem current in InverterItems)
                {
                    if (current == SelectedItem)
                    {
                        continue;
                    }
                    // Each non-selected item stacks upward above the inverter, one 20-unit slot
                    // plus a 2-unit gap per position: the first at y = -22, the second at y = -44,
                    // each 13 wide and 20 high.
                    current.Arrange(new Rect(0.0, -(InverterItemSize.Height + 2.0) * listPosition, InverterItemSize.Width, InverterItemSize.Height));
                    listPosition++;
                }
            }
            return InverterItemSize;
        }

        /// <summary>
        /// The OnRender event.
        /// </summary>
        /// <param name="drawingContext">The drawingContext.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush brush = FindResource("BBlack") as Brush;
            Brush background = FindResource("HighlightTransparent") as Brush;
            Pen pen = new Pen(brush, 1.0);
            // A selected inverter is drawn with a 2-unit selection pen and fill instead of the
            // 1-unit black pen.
            if (IsSelected)
            {
                Brush selectionBrush = FindResource("SelectionBluePrintColor") as Brush;
                background = FindResource("SelectionBluePrintFillNoOpacity") as Brush;
                pen = new Pen(selectionBrush, 2.0);
            }

            if (SelectedItem.ValueType == ValueInverterType.Normal)
            {
                SelectedItem.DrawAsStraightLine(drawingContext, pen, background);
            }
            else if (SelectedItem.ValueType == ValueInverterType.Inverted)
            {
                SelectedItem.DrawAsCircle(drawingContext, pen, background);
            }
        }

        /// <summary>
        /// Gets a copy of the ValueInverter.
        /// </summary>
        /// <returns>The <see cref="ValueInverter"/>.</returns>
        public override BaseElement DeepCopy()
        {
            ValueInverter valueInverter = base.DeepCopy() as ValueInverter;
            if (valueInverter == null)
            {
                return null;
            }
            // The selection is matched by Index so that the copy refers to an item in its own
            // InverterItems, not this instance's; if no index matches, it is left null.
            valueInverter.SelectedItem = valueInverter.InverterItems.FirstOrDefault(p => p.Index == SelectedItem.Index);
            return valueInverter;
        }
        #endregion
    }
}
