using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Converters;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IOElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements;
using Dravevio.NextGenAP.Controls.Messages;
using Dravevio.NextGenAP.Controls.Models.Converters;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// Base class for IO elements representing inputs and outputs.
    /// Extends <see cref="LabeledElement"/> and implements <see cref="ISelectable"/>.
    /// </summary>
    public abstract class BaseIoElement : LabeledElement, ISelectable
    {
        #region Identifier fields

        /// <summary>
        /// These four values are written together as a unit by DeepCopy. PinInitValue is the
        /// exception and is not copied there.
        /// </summary>
        private uint _ioElementIdentifier;
        private uint _parameterAddressType;
        private uint _parameterAddress;
        private uint _pinInitValue;

        #endregion

        /// <summary>
        /// Viewbox hosting the parameter address text.
        /// </summary>
        protected Viewbox AddressViewBox;

        /// <summary>
        /// Text box used for editing the parameter address.
        /// </summary>
        protected TextBox AddressTextBox;

        /// <summary>
        /// Viewbox hosting the numeric value text.
        /// </summary>
        protected Viewbox ValueViewBox;

        /// <summary>
        /// Address text last recorded for undo. It starts out null, so the first recorded change
        /// stores null as the previous text.
        /// </summary>
        private string _previousState;

        /// <summary>
        /// Unique identifier for the IO element.
        /// </summary>
        public uint IoElementIdentifier
        {
            get => _ioElementIdentifier;
            set => _ioElementIdentifier = value;
        }

        /// <summary>
        /// Addressing type for this parameter.
        /// </summary>
        public uint ParameterAddressType
        {
            get => _parameterAddressType;
            set => _parameterAddressType = value;
        }

        /// <summary>
        /// Encoded parameter address (group/index/bit).
        /// </summary>
        public uint ParameterAddress
        {
            get => _parameterAddress;
            set => _parameterAddress = value;
        }

        /// <summary>
        /// Initial value when the I/O pin is created.
        /// </summary>
        public uint PinInitValue
        {
            get => _pinInitValue;
            set => _pinInitValue = value;
        }

        /// <summary>
        /// Type of the underlying value handled by this IO element.
        /// </summary>
        public abstract Type ValueType { get; }

        /// <summary>
        /// Initializes the value for this IO element.
        /// </summary>
        protected abstract void InitializeValue();

        /// <summary>
        /// Returns the current value as a boxed object.
        /// </summary>
        public abstract object GetValue();

        /// <summary>
        /// Sets the value from a boxed object.
        /// </summary>
        public abstract void SetValue(object newValue);

        /// <summary>
        /// Returns the current value formatted as a string using the current UI culture.
        /// </summary>
        public string GetStringValue()
        {
            StringBuilder stringValue = new StringBuilder();
            // A null value formats as an empty string. The UI culture is used here, whereas the
            // bindings below use CurrentCulture.
            stringValue.AppendFormat(CultureInfo.CurrentUICulture, "{0}", GetValue());
            return stringValue.ToString();
        }

        /// <summary>
        /// Optional value editor UI element.
        /// </summary>
        protected virtual UIElement GetValueEditor() => null;

        private UIElement _valueEditor;

        /// <summary>
        /// Created on first access and cached. If GetValueEditor returns null, nothing is cached
        /// and it is called again on every access.
        /// </summary>
        internal virtual UIElement ValueEditor => _valueEditor ??= GetValueEditor();

        /// <summary>
        /// Optional value viewer UI element.
        /// </summary>
        protected virtual UIElement GetValueViewer() => null;

        private UIElement _valueViewer;

        internal virtual UIElement ValueViewer => _valueViewer ??= GetValueViewer();

        /// <summary>
        /// When <c>true</c>, disables mouse selection handling.
        /// </summary>
        public bool DisableValidation { get; set; }

        /// <summary>
        /// Backs DisplayMode. GenerateTooltipContent only adds the value part when this is
        /// IoDisplayMode.Value.
        /// </summary>
        private IoDisplayMode _displayMode;

        /// <summary>
        /// Controls how the IO value and parameter address are rendered.
        /// </summary>
        public IoDisplayMode DisplayMode
        {
            get => _displayMode;
            set
            {
                // The setter always invalidates layout and rendering, even when the value is
                // unchanged.
                _displayMode = value;
                InvalidateMeasure();
                InvalidateArrange();
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Backing storage for <see cref="FormattedParameterAddress"/>.
        /// </summary>
        public static readonly DependencyProperty FormattedParameterAddressProperty =
            DependencyProperty.Register(
                nameof(FormattedParameterAddress),
                typeof(string),
                typeof(BaseBlockIoElement),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Human-readable representation of the parameter address (e.g. "M100/1/0").
        /// </summary>
        public string FormattedParameterAddress
        {
            get => (string)GetValue(FormattedParameterAddressProperty);
            set => SetValue(FormattedParameterAddressProperty, value);
        }

        #region Events

        /// <inheritdoc />
        protected override void OnLoaded()
        {
            // The subscription only lives while the element is loaded. An element outside the
            // visual tree never reacts to a selection reply.
            Messager.Instance.Subscribe<ParameterSelectedMessage>(OnParameterSelected);
            base.OnLoaded();
        }

        /// <inheritdoc />
        protected override void OnUnloaded()
        {
            Messager.Instance.Unsubscribe<ParameterSelectedMessage>(OnParameterSelected);
            base.OnUnloaded();
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseIoElement"/> class with the default settings.
        /// </summary>
        protected BaseIoElement()
        {
            Default();
        }

        /// <summary>
        /// Initializes default IO element settings.
        /// </summary>
        private void Default()
        {
            // This is set before InitializeElement, so derived initialisation that reads
            // DefaultSize sees 30 x 20.
            _defaultSize = new Size(30.0, 20.0);

            // This virtual call runs inside the base constructor. Overrides execute before the
            // derived constructor body, though derived field initialisers have already run.
            InitializeElement();
        }

        /// <summary>
        /// Allows derived elements to perform custom initialization.
        /// </summary>
        protected virtual void InitializeElement()
        {
        }

        /// <summary>
        /// Initializes the address viewer with a text block bound to the formatted parameter address.
        /// </summary>
        protected void InitializeAddressViewer()
        {
            // With a 30 x 20 DefaultSize the box is 28 x 15: width minus 2, and three quarters of
            // the height.
            AddressViewBox = new Viewbox
            {
                Width  = DefaultSize.Width  - 2.0,
                Height = 3.0 * DefaultSize.Height / 4.0,
                Stretch = Stretch.Uniform,
            };

            var addressTextBlock = new TextBlock { TextAlignment = TextAlignment.Right };

            // Source is this element rather than the DataContext, so the text tracks
            // FormattedParameterAddress whatever context the element sits in.
            var addressBinding = new Binding(nameof(FormattedParameterAddress))
            {
                Converter        = new StringTruncationConverter(5),
                ConverterCulture = CultureInfo.CurrentCulture,
                Source           = this,
            };

            addressTextBlock.SetBinding(TextBlock.TextProperty, addressBinding);
            AddressViewBox.Child = addressTextBlock;
            // Not hit-testable, so clicks on the text reach the element itself and its mouse
            // handler.
            AddressViewBox.IsHitTestVisible = false;

            ToolTipService.SetPlacement(this, PlacementMode.Mouse);
            // The tooltip follows the mouse, opens after 600 ms, stays up to 360000 ms (six
            // minutes), and also shows when the element is disabled.
            ToolTipService.SetShowDuration(this, 360000);
            ToolTipService.SetInitialShowDelay(this, 600);
            ToolTipService.SetShowOnDisabled(this, true);
        }

        /// <summary>
        /// Initializes the numeric value viewer with a text block bound to the formatted numeric value.
        /// </summary>
        protected void InitializeNumericValueViewer()
        {
            ValueViewBox = new Viewbox
            {
                Width  = DefaultSize.Width  - 2.0,
                Height = 3.0 * DefaultSize.Height / 4.0,
                Stretch = Stretch.Uniform,
            };

            var valueTextBlock = new TextBlock { TextAlignment = TextAlignment.Right };

            // Bound by name because Value is not declared in this class. A derived class without a
            // Value property leaves the text empty; WPF traces binding errors instead of throwing.
            var valueBinding = new Binding("Value")
            {
                Converter       = new DoubleToShortStringConverter(),
                ConverterCulture = CultureInfo.CurrentCulture,
                Source          = this,
            };

            valueTextBlock.SetBinding(TextBlock.TextProperty, valueBinding);
            ValueViewBox.Child = valueTextBlock;
            ValueViewBox.IsHitTestVisible = false;

            ToolTipService.SetPlacement(this, PlacementMode.Mouse);
            ToolTipService.SetShowDuration(this, 360000);
            ToolTipService.SetInitialShowDelay(this, 600);
            ToolTipService.SetShowOnDisabled(this, true);
        }

        /// <summary>
        /// Handles left mouse button down and publishes a parameter selection request for a selected element.
        /// </summary>
        protected void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Despite its name, DisableValidation only suppresses the selection request on click.
            if (DisableValidation)
                return;

            DiagramHost diagramHost = this.GetParent<DiagramHost>();

            // A request is only published for an element that is already selected and sits inside
            // a DiagramHost. Marking the event handled stops it bubbling further; in every other
            // case the click is left unhandled.
            if (IsSelected && diagramHost != null)
            {
                Messager.Instance.Publish(new ParameterSelectionRequestMessage(this, FormattedParameterAddress));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns the visibility of the bit list. By default it is hidden.
        /// </summary>
        public virtual Visibility GetBitListVisibility() => Visibility.Hidden;

        /// <inheritdoc />
        protected override Size MeasureOverride(Size constraint)
        {
            // The constraint is ignored. Children are measured against the default size and the
            // element always reports that size.
            base.MeasureOverride(new Size(_defaultSize.Width, _defaultSize.Height));
            return new Size(_defaultSize.Width, _defaultSize.Height);
        }

        /// <inheritdoc />
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);
            // The actual bounds are passed to the base arrange, but the reported size stays the
            // default size.
            return new Size(_defaultSize.Width, _defaultSize.Height);
        }

        /// <summary>
        /// Gets the brush of <paramref name="key"/> from the theme of the controls.
        /// </summary>
        public static Brush GetResource(string key)
        {
            // A key whose resource is not a Brush yields null.
            return ResourceDictionaries.ColorsAndBrushes[key] as Brush;
        }

        /// <summary>
        /// Optional fill brush for the IO element visual.
        /// </summary>
        public virtual Brush FillBrush  => null;

        /// <summary>
        /// Optional border brush for the IO element visual.
        /// </summary>
        public virtual Brush BorderBrush => null;

        /// <summary>
        /// Parses <see cref="FormattedParameterAddress"/> and updates the encoded <see cref="ParameterAddress"/>.
        /// </summary>
        /// <param name="isUnitTest">When <c>true</c>, the previous state is not saved for undo.</param>
        public virtual void UpdateParameterAddress(bool isUnitTest = false)
        {
            // Blank or whitespace text is normalised to empty. ParameterAddress is left as it was
            // and no undo entry is recorded.
            if (string.IsNullOrWhiteSpace(FormattedParameterAddress))
            {
                FormattedParameterAddress = string.Empty;
                return;
            }

            ParameterValidationHelper.ParseGroupAndIndex(
                FormattedParameterAddress,
                out int group,
                out int index);

            // The undo entry is taken after parsing and before ParameterAddress changes.
            if (!isUnitTest)
            {
                SavePreviousState();
            }

            // Only the low byte of each int is kept, so group and index wrap above 255; for
            // example, 300 becomes 44.
            var groupByte = BitConverter.GetBytes(group)[0];
            var indexByte = BitConverter.GetBytes(index)[0];
            var zeroByte = BitConverter.GetBytes(0)[0];
            // Layout after the reverse on little-endian Windows: byte 0 is the index, byte 1 the
            // group, and bytes 2 and 3 are zero. M100/1 gives 1 + 100 * 256 = 25601.
            byte[] addressBytes = { zeroByte, zeroByte, groupByte, indexByte };
            Array.Reverse(addressBytes);
            ParameterAddress = BitConverter.ToUInt32(addressBytes, 0);
        }

        /// <summary>
        /// Updates the text binding of the address viewer to the current formatted parameter address.
        /// </summary>
        public void UpdateAddressViewer()
        {
            if (AddressViewBox is null)
            {
                return;
            }

            if (AddressViewBox.Child is TextBlock addressTextBlock)
            {
                var binding = addressTextBlock.GetBindingExpression(TextBlock.TextProperty);
                if (binding != null)
                {
                    binding.UpdateTarget();
                }
            }
        }

        /// <summary>
        /// Saves the previous parameter address state for undo/redo operations.
        /// </summary>
        protected void SavePreviousState()
        {
            // The old text is put back only for the duration of SaveStateToUndoStack. The current
            // text is then restored and becomes the new baseline.
            string currentValue = FormattedParameterAddress;

            // Identical text records nothing, so repeating the same address adds no undo entry.
            if (currentValue != _previousState)
            {
                FormattedParameterAddress = _previousState;
                UndoRedo.Instance.SaveStateToUndoStack("ParameterAddress", -1, -1);
                FormattedParameterAddress = currentValue;
                _previousState = FormattedParameterAddress;
            }
        }

        /// <summary>
        /// Builds a formatted parameter address using group, index and bit values.
        /// </summary>
        public string GetFormattedParameterAddress(int group, int index, int bit)
        {
            // The bit argument is only used for ParameterBooleanIoElement and its subclasses;
            // other elements get the two-part M group/index form.
            string formattedParameterAddress = "M" + group + "/" + index;

            if (this is ParameterBooleanIoElement)
            {
                formattedParameterAddress = "M" + group + "/" + index + "/" + bit;
            }

            return formattedParameterAddress;
        }

        /// <summary>
        /// Builds a formatted parameter address using the current encoded <see cref="ParameterAddress"/>.
        /// </summary>
        public string GetFormattedParameterAddress()
        {
            byte[] addressAsBytes = BitConverter.GetBytes(ParameterAddress);

            if (addressAsBytes.Length != 4)
            {
                Logger.Instance.Error("Parameter address is less than 65535.");
                return string.Empty;
            }

            // Reads the same byte layout UpdateParameterAddress writes: byte 1 is the group and
            // byte 0 the index. Byte 2 is read as the bit for boolean elements.
            byte group = addressAsBytes[1];
            byte index = addressAsBytes[0];

            string formattedParameterAddress =
                "M" + group + "/" + index;

            if (this is ParameterBooleanIoElement)
            {
                byte bit = addressAsBytes[2];
                formattedParameterAddress =
                    "M" + group + "/" + index + "/" + bit;
            }

            return formattedParameterAddress;
        }

        /// <inheritdoc />
        public override BaseElement DeepCopy()
        {
            // Returns null when the base copy is not a BaseIoElement.
            if (!(base.DeepCopy() is BaseIoElement copy))
            {
                return null;
            }

            copy.IoElementIdentifier = IoElementIdentifier;
            copy.ParameterAddress = ParameterAddress;
            copy.ParameterAddressType = ParameterAddressType;
            // Assigning the text does not re-encode the address. ParameterAddress is copied
            // separately just above.
            copy.FormattedParameterAddress = FormattedParameterAddress;
            return copy;
        }

        /// <summary>
        /// Creates a tooltip for numeric IO elements based on the current template resources.
        /// </summary>
        public ToolTip CreateNumericToolTip()
        {
            var tooltipComponentsForAnalog = GenerateTooltipContent(true);
            // FindResource throws when the key is missing from the resource lookup. A resource of
            // the wrong type gives a null foreground or template.
            tooltipComponentsForAnalog.Foreground =
                FindResource("AnalogIONameAddressDescriptionForeground") as Brush;

            var tooltip = new ToolTip
            {
                Content  = tooltipComponentsForAnalog,
                Template = FindResource("AnalogToolTipTemplate") as ControlTemplate,
            };

            return tooltip;
        }

        /// <summary>
        /// Creates a tooltip for boolean IO elements based on the current template resources.
        /// </summary>
        public ToolTip CreateBooleanToolTip()
        {
            var tooltipComponentsForDigital = GenerateTooltipContent(false);
            tooltipComponentsForDigital.Foreground =
                FindResource("DigitalIONameAddressDescriptionForeground") as Brush;

            var tooltip = new ToolTip
            {
                Content = tooltipComponentsForDigital,
                Template = FindResource("DigitalToolTipTemplate") as ControlTemplate,
            };

            return tooltip;
        }

        /// <summary>
        /// Builds the inline content for the I/O tooltip.
        /// </summary>
        private TextBlock GenerateTooltipContent(bool showValueAsInitialValue)
        {
            TextBlock tooltipContent = new TextBlock();

            var tooltipValue = new Run();

            // The name part appears only when ShortName is non-empty. It binds DisplayName, so
            // later renames show up live.
            if (!string.IsNullOrEmpty(ShortName))
            {
                Binding tooltipValueBinding = new Binding(nameof(DisplayName))
                {
                    Source = this,
                };

                tooltipValue.SetBinding(Run.TextProperty, tooltipValueBinding);
                tooltipContent.Inlines.Add(tooltipValue);

                if (DisplayMode == IoDisplayMode.Value)
                {
                    tooltipContent.Inlines.Add(new Run(string.Empty));
                }
            }

            // Outside IoDisplayMode.Value the tooltip carries only the name, or nothing at all
            // when ShortName is empty.
            if (DisplayMode != IoDisplayMode.Value)
            {
                return tooltipContent;
            }

            Binding tooltipValueToPrefix = new Binding("Value")
            {
                Source = this,
            };

            // Numeric tooltips convert the value through NumberToDoubleConverter. Boolean tooltips
            // show the value's default text.
            if (showValueAsInitialValue)
            {
                tooltipValueToPrefix.Converter        = new NumberToDoubleConverter();
                tooltipValueToPrefix.ConverterCulture = CultureInfo.CurrentCulture;
            }

            var initialValue = new Run();
            initialValue.SetBinding(Run.TextProperty, tooltipValueToPrefix);
            tooltipContent.Inlines.Add(new Bold(initialValue));

            return tooltipContent;
        }

        #region Messenger subscribed methods

        /// <summary>
        /// Handles <see cref="ParameterSelectedMessage"/> updates for this element.
        /// </summary>
        private void OnParameterSelected(ParameterSelectedMessage message)
        {
            // Replies carry the element that sent the request, so only that element handles this
            // message.
            if (!Equals(message.Sender))
            {
                return;
            }

            // Group or index 0 is ignored entirely. The address stays unchanged and the element
            // stays selected.
            if (message.Group == 0 || message.Index == 0)
            {
                return;
            }

            FormattedParameterAddress =
                GetFormattedParameterAddress(message.Group, message.Index, 0);

            // This is an exact type check. A subclass of ParameterBooleanIoElement gets the
            // two-part form here but the three-part form from GetFormattedParameterAddress.
            if (GetType() == typeof(ParameterBooleanIoElement))
            {
                // When the message carries no bit, bit 0 is used.
                int bit = message.Bit.HasValue ? message.Bit.Value : 0;
                FormattedParameterAddress =
                    $@"M{message.Group}/{message.Index}/{bit}";
            }
            else
            {
                FormattedParameterAddress =
                    $@"M{message.Group}/{message.Index}";
            }

            // This must follow the text assignment, because it parses FormattedParameterAddress
            // and records the undo entry.
            UpdateParameterAddress(false);
            ParameterAddressType = (uint)message.Type;

            // Setting ShortName makes the name part of the tooltip appear from now on.
            ShortName = FormattedParameterAddress;
            DisplayName = message.Name;

            UpdateAddressViewer();
            // Deselecting ends the selection round trip started by the click.
            IsSelected = false;
        }
        #endregion

        /// <summary>
        /// Explicit implementation that forwards to the inherited IsSelected.
        /// </summary>
        bool ISelectable.IsSelected
        {
            get => IsSelected;
            set => IsSelected = value;
        }
    }
}
