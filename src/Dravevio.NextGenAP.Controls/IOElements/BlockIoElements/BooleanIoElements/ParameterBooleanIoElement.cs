using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Resources;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements
{
    /// <summary>
    /// Represents a parameter boolean IO element.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
    public class ParameterBooleanIoElement : BooleanIoElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterBooleanIoElement"/> class with its address viewer.
        /// </summary>
        public ParameterBooleanIoElement()
        {
            // The address viewer exists from construction, before GetValueViewer first reads
            // AddressViewBox.
            this.InitializeAddressViewer();
        }

        #region Methods

        /// <summary>
        /// Method BEFORE the <see cref="E:System.Windows.FrameworkElement.Loaded"/> event is raised 
        /// when this object is added to an element tree. Overrides <see cref="M:System.Windows.FrameworkElement.OnLoaded(System.Windows.RoutedEventArgs)"/>.
        /// </summary>
        protected override void OnLoaded()
        {
            // Added after the base load and removed in OnUnloaded, so each load and unload pair
            // leaves at most one handler.
            base.OnLoaded();

            // Ensures to get the mouse click events even on the canvas level.
            AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnMouseLeftButtonDown));
        }

        /// <summary>
        /// Method BEFORE the <see cref="E:System.Windows.FrameworkElement.Unloaded"/> event is raised 
        /// when this object is removed from an element tree. Overrides <see cref="M:System.Windows.FrameworkElement.OnUnloaded(System.Windows.RoutedEventArgs)"/>.
        /// </summary>
        protected override void OnUnloaded()
        {
            base.OnUnloaded();

            // Ensures to get the mouse click events even on the canvas level.
            this.RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(this.OnMouseLeftButtonDown));
        }

        /// <summary>
        /// Method to get <see cref="P:Dravevio.NextGenAP.Core.BaseClasses.BaseBlockParameterElement.DefaultDisplayName"/>.
        /// </summary>
        /// <returns>Returns the view type name.</returns>
        protected override string GetDefaultDisplayName()
        {
            return Labels.BooleanIoElement;
        }

        /// <summary>
        /// Method to get <see cref="P:Dravevio.NextGenAP.Core.BaseClasses.BaseBlockParameterElement.DefaultShortName"/>.
        /// </summary>
        /// <returns>Returns the view type short name.</returns>
        protected override string GetDefaultShortName()
        {
            return Labels.BooleanIoElement_ShortName;
        }

        /// <summary>
        /// Gets the visibility of the bit list in the popup.
        /// </summary>
        /// <returns>Visibility value.</returns>
        public override Visibility GetBitListVisibility()
        {
            // The bit list is always shown for this element type.
            return Visibility.Visible;
        }

        /// <summary>
        /// Gets the value viewer.
        /// </summary>
        internal override UIElement ValueViewer
        {
            get { return this.GetValueViewer(); }
        }

        /// <summary>
        /// Returns the control which renders the value.
        /// </summary>
        /// <returns>The value render control.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed.")]
        protected override UIElement GetValueViewer()
        {
            // Only Value mode shows the check box. Every other mode shows the address box with
            // grey text.
            if (this.DisplayMode == IoDisplayMode.Value)
            {
                return this.BooleanValueEditor;
            }

            // If the address box child is not a TextBlock, its colour is left as it is.
            var textBlock = this.AddressViewBox.Child as TextBlock;

            if (textBlock != null)
            {
                // [M9086870] AP UX comment: Unresolved / Invalid Addresses must be displayed as Grey
                textBlock.Foreground = this.FindResource("GreyFontBrush") as Brush;
            }

            return this.AddressViewBox;
        }

        /// <summary>
        /// Arrange the element in the box.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="arrangeBounds">The arrange bounds.</param>
        protected override void ArrangeViewer(UIElement element, Size arrangeBounds)
        {
            if (element == null)
            {
                return;
            }

            // Outside Value mode the viewer sits at the left edge and is centred vertically.
            if (this.DisplayMode != IoDisplayMode.Value)
            {
                element.Arrange(new Rect(0, this.DesiredSize.Height / 2 - element.DesiredSize.Height / 2, element.DesiredSize.Width, element.DesiredSize.Height));
            }
            else
            {
                base.ArrangeViewer(element, arrangeBounds);
            }
        }

        /// <summary>
        /// Updates the parameter address from formatted address
        /// </summary>
        /// <param name="isUnitTest">If set to true then the call is from NUnit , default false</param>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Resource communicated to user via interface.")]
        public override void UpdateParameterAddress(bool isUnitTest = false)
        {
            // Resetting the formatted parameter address.
            if (string.IsNullOrWhiteSpace(this.FormattedParameterAddress))
            {
                // Blank or whitespace-only text becomes empty. ParameterAddress keeps its old
                // value and no undo state is saved.
                this.FormattedParameterAddress = string.Empty;

                return;
            }

            // Parse the formatted parameter address.
            int groupIndex;
            int rank;
            int bit;

            ParameterValidationHelper.ParseGroupIndexAndBit(this.FormattedParameterAddress, out groupIndex, out rank, out bit);

            // On a little-endian machine index 0 is the low byte, so only the low 8 bits of group
            // index, rank and bit are kept.
            var groupIndexBytes = BitConverter.GetBytes(groupIndex);
            var rankBytes = BitConverter.GetBytes(rank);
            var bitBytes = BitConverter.GetBytes(bit);

            var parameterAddressByte1 = groupIndexBytes[0];
            var parameterAddressByte2 = rankBytes[0];
            var parameterAddressByte3 = bitBytes[0];
            var parameterAddressByte4 = (byte)0;

            // The reversed array is {rank, group, bit, 0}, read low byte first. For example, group
            // 2, rank 5 and bit 3 give 0x00030205 = 197125.
            var uiAddress = BitConverter.ToUInt32(
            new byte[] { parameterAddressByte4, parameterAddressByte3, parameterAddressByte1, parameterAddressByte2 }
                .Reverse().ToArray(),
            0);

            // The previous state is saved before ParameterAddress changes so it holds the old
            // address. Unit test calls skip this.
            if (!isUnitTest)
            {
                this.SavePreviousState();
            }

            this.ParameterAddress = uiAddress;
        }

        /// <summary>
        /// Provides the desired size for the string viewer.
        /// This size is constrained by the layout system and may not be the size at which the element will be rendered.
        /// </summary>
        /// <param name="constraint">The constraint.</param>
        /// <returns>
        /// Size that represents the string control or as close as possible given the constraints.
        /// </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            var value = base.MeasureOverride(constraint);

            // Reading ValueViewer runs GetValueViewer, which can recolour the address text. The
            // tooltip is set only while that viewer is a child, and it is copied to the check box
            // so hovering there shows it too.
            if (this.InternalChildren.Contains(this.ValueViewer))
            {
                this.ToolTip = this.CreateBooleanToolTip();
                if (this.BooleanValueEditor != null)
                {
                    this.BooleanValueEditor.BooleanValueCheckBox.ToolTip = this.ToolTip;
                }

                return value;
            }
            else
            {
                this.ToolTip = null;
            }

            return value;
        }

        #endregion
    }
}
