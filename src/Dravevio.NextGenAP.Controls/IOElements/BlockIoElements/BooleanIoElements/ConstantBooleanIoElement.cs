using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Dravevio.NextGenAP.Controls.Resources;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements
{
    /// <summary>
    /// Represents a constant boolean IO element.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
    public class ConstantBooleanIoElement : BooleanIoElement
    {
        #region Fields

        /// <summary>
        /// Handle checked and unchecked events of the check box.
        /// </summary>
        private bool isHandlingCheckChange;

        /// <summary>
        /// Backup object to store backup value.
        /// This value is used in validation detection
        /// </summary>
        private bool? valueBackup = null;

        #endregion

        #region Public method
        /// <summary>
        /// Serialize the source value and store it within value backup
        /// </summary>
        public void DoValueBackup()
        {
            // Overwrites any earlier backup, so RestoreValueFromBackup returns to the value held
            // at the latest call.
            this.valueBackup = this.Value;
        }

        /// <summary>
        /// Restore the serialized value within value backup to the orginal element value
        /// </summary>
        public void RestoreValueFromBackup()
        {
            // The backup stays null until DoValueBackup has run, so a restore before that leaves
            // Value unchanged.
            if (valueBackup != null)
            {
                this.Value = (bool)valueBackup;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Method BEFORE the <see cref="E:System.Windows.FrameworkElement.Loaded"/> event is raised 
        /// when this object is added to an element tree. Overrides <see cref="M:System.Windows.FrameworkElement.OnLoaded(System.Windows.RoutedEventArgs)"/>.
        /// </summary>
        protected override void OnLoaded()
        {
            // Checked and Unchecked share one handler, which reads the new state from whichever
            // routed event arrived.
            this.BooleanValueEditor.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(this.OnCheckChanged));
            this.BooleanValueEditor.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(this.OnCheckChanged));
            base.OnLoaded();
        }

        /// <summary>
        /// Method BEFORE the <see cref="E:System.Windows.FrameworkElement.Unloaded"/> event is raised 
        /// when this object is removed from an element tree. Overrides <see cref="M:System.Windows.FrameworkElement.OnUnloaded(System.Windows.RoutedEventArgs)"/>.
        /// </summary>
        protected override void OnUnloaded()
        {
            // A new delegate to the same method on the same instance compares equal, so this
            // removes the handler added in OnLoaded.
            this.BooleanValueEditor.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(this.OnCheckChanged));
            this.BooleanValueEditor.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(this.OnCheckChanged));
            base.OnUnloaded();
        }

        /// <summary>
        /// Returns the control which renders the value.
        /// </summary>
        /// <returns>The value editor.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
        protected override UIElement GetValueEditor()
        {
            return this.BooleanValueEditor;
        }

        /// <summary>
        /// Handles the CheckBox Checked event of the control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
        private void OnCheckChanged(object sender, RoutedEventArgs e)
        {
            // Setting Value below can raise Checked or Unchecked again. While the flag is set,
            // those nested calls return at once.
            if (this.isHandlingCheckChange)
            {
                return;
            }

            this.isHandlingCheckChange = true;

            // The clicked value comes from the event, whether or not the box's binding has carried it to Value yet.
            var isCheckedNow = e.RoutedEvent == ToggleButton.CheckedEvent;

            // Value is first put back to the state before the click so the undo snapshot records
            // it. It is then set to the clicked state.
            this.Value = !isCheckedNow;

            // [M18365567] Use an other constant for undo button title
            UndoRedo.Instance.SaveStateToUndoStack(Labels.UndoStatus, -1, -1);

            this.Value = isCheckedNow;

            this.isHandlingCheckChange = false;
        }

        /// <summary>
        /// Arrange the element in the box.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="arrangeBounds">The arrange bounds.</param>
        protected override void ArrangeEditor(UIElement element, Size arrangeBounds)
        {
            if (element == null)
            {
                return;
            }

            // Measured without limits so DesiredSize is the editor's natural size rather than one
            // cut to the arrange bounds.
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double inverterWidth = 0;

            if (this.ValueInverter != null)
            {
                // The extra 3.0 keeps a gap after the inverter. Without an inverter, the full
                // width is used.
                inverterWidth = this.ValueInverter.DesiredSize.Width + 3.0;
            }

            // Centres the editor on one third of the width less the inverter, plus 1, and centres
            // it vertically. With width 90, inverter 17 and a 16x14 editor in height 30: x = (90 -
            // 20) / 3 - 8 + 1 ≈ 16.3 and y = 15 - 7 = 8.
            element.Arrange(new Rect(((this.DesiredSize.Width - inverterWidth) / 3.0) - element.DesiredSize.Width / 2.0 + 1, this.DesiredSize.Height / 2 - element.DesiredSize.Height / 2, element.DesiredSize.Width, element.DesiredSize.Height));
        }
        #endregion
    }
}
