/*
 * Provides an inline text editor for a numeric block element's Value, shown only when the element
 * is already selected inside a DiagramHost and then left-clicked. Each click sets or clears an
 * edit-mode flag, and GetValueEditor reads that flag to hand out a TextBox or null. The TextBox is
 * created once and bound two-way to Value through a converter and a decimal validation rule. When
 * the box loads it records the starting value. When it unloads, a changed value is briefly swapped
 * back so the undo stack stores the pre-edit state.
 */
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Converters;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Core.Models;
using System.Linq;

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements
{
    public class ConstantNumericIoElement : NumericIoElement
    {
        private TextBox _textBox;
        /// <summary>
        /// Set while textBox_Unloaded swaps Value back and forth, so a nested unload during that
        /// swap returns early.
        /// </summary>
        private bool _textChanged;
        /// <summary>
        /// Value at the moment the editor loaded, compared on unload to decide whether an undo
        /// entry is needed.
        /// </summary>
        private double _oldValue;
        private bool _isInEditMode;
        /// <summary>
        /// Stays null until DoValueBackup runs, so RestoreValueFromBackup does nothing before that.
        /// </summary>
        private double? _oldValueBackup;

        ///<inheritdoc />
        public void DoValueBackup() => _oldValueBackup = Value;

        ///<inheritdoc />
        public void RestoreValueFromBackup()
        {
            if (_oldValueBackup != null)
                Value = (double)_oldValueBackup;
        }

        #region Initialize Methods

        ///<inheritdoc />
        protected override void OnLoaded()
        {
            base.OnLoaded();
            this.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(DrawingBoardOnMouseLeftButtonDown));

        }

        ///<inheritdoc />
        protected override void OnUnloaded()
        {
            base.OnUnloaded();
            // A new delegate for the same instance method compares equal to the one added in
            // OnLoaded, so this removes it.
            this.RemoveHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(DrawingBoardOnMouseLeftButtonDown));
        }

        private void DrawingBoardOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DisableValidation)
                return;

            DiagramHost diagramHost = this.GetParent<DiagramHost>();
            // A click on an unselected element, or on one outside a DiagramHost, leaves edit mode
            // so no editor is offered.
            if (!IsSelected || diagramHost == null)
            {
                _isInEditMode = false;
                return;
            }

            _isInEditMode = true;
        }

        internal override UIElement ValueEditor => GetValueEditor();

        /// <inheritdoc />
        protected override UIElement GetValueEditor()
        {
            if (_isInEditMode)
                return GetTextBox();

            return null;
        }

        private UIElement GetTextBox()
        {
            // The single cached instance is reused for every edit, so its handlers and binding are
            // attached only once.
            if (_textBox != null)
                return _textBox;

            _textBox = new TextBox { Width = 75, TextAlignment = TextAlignment.Right };
            _textBox.AddHandler(KeyDownEvent, new KeyEventHandler(TextBoxOnKeyDown), false);
            _textBox.Loaded += textBox_Loaded;
            // PropertyChanged pushes each keystroke to Value, but only text that passes
            // DecimalValidationRule reaches the source.
            Binding b = new Binding("Value")
            {
                Source = this,
                Converter = new NumberToDoubleConverter(),
                ConverterCulture = CultureInfo.CurrentCulture,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            b.ValidationRules.Add(new DecimalValidationRule());
            _textBox.SetBinding(TextBox.TextProperty, b);
            _textBox.AddHandler(UnloadedEvent, new RoutedEventHandler(textBox_Unloaded));

            _textBox.BorderThickness = new Thickness(0);
            _textBox.BorderBrush = null;
            _textBox.Background = FindResource("DiagramEditableTextboxBackground") as Brush;
            _textBox.Foreground = FindResource("DiagramEditableTextboxForeground") as Brush;
            return _textBox;
        }

        private void textBox_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_textChanged)
                return;

            _isInEditMode = false;
            if (_oldValue == Value)
                return;

            // Assigning Value below could trigger this handler again, and this flag makes such a
            // call return at once.
            _textChanged = true;
            double newValue = Value;
            // Restoring the old value before saving makes the undo snapshot hold the pre-edit
            // number. For example, an edit from 1.5 to 2.25 sets Value to 1.5, saves, sets it back
            // to 2.25 and then records 2.25 as the new baseline.
            Value = _oldValue;
            UndoRedo.Instance.SaveStateToUndoStack(Controls.Resources.UndoStackMessage.DiagramObjectValueChange, -1, -1);
            Value = newValue;
            _oldValue = Value;
            _textChanged = false;
        }

        private void TextBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox && e.Key == Key.Enter)
                IsSelected = false;
        }

        #endregion Initialize Methods

        #region Event Handling
        private void textBox_Loaded(object sender, RoutedEventArgs e)
        {
            _oldValue = Value;
            _textBox.Focus();
            _textBox.SelectAll();
        }

        #endregion Event Handling

        #region Arrange

        ///<inheritdoc />
        protected override void ArrangeEditor(UIElement element, Size arrangeBounds)
        {
            // Refreshes the box text from Value before layout, so changes made to Value elsewhere
            // appear in the editor.
            BindingExpressionBase target = BindingOperations.GetBindingExpressionBase(_textBox, TextBox.TextProperty);
            if (target != null)
                target.UpdateTarget();

            // Aligns the editor's right edge with this element's right edge and centres it
            // vertically. With a desired width of 60 and an editor width of 75, x is -15.
            element.Arrange(new Rect(-element.DesiredSize.Width + DesiredSize.Width,
                DesiredSize.Height / 2 - element.DesiredSize.Height / 2, element.DesiredSize.Width,
                element.DesiredSize.Height));
        }

        #endregion

        public class DecimalValidationRule : ValidationRule
        {
            /// <inheritdoc />
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                //first convert value to a string and if it is null -> convert to empty string
                var valueAsString = (value ?? string.Empty).ToString();

                //use the decimal separator of the current culture
                string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                // Either separator is rewritten to the culture's separator, so "1.5" and "1,5" are
                // treated alike.
                if (decimalSeparator == ",")
                    valueAsString = valueAsString.Replace(".", ",");
                else if (decimalSeparator == ".")
                    valueAsString = valueAsString.Replace(",", ".");

                //check for empty string
                if (valueAsString.Equals(string.Empty))
                    return new ValidationResult(false, "Variable value must be numeric");

                // Input that starts with the separator and has nothing or only zeros after it,
                // such as "." or ".00", is rejected here.
                if (valueAsString.StartsWith(decimalSeparator))
                {
                    string numberAfterDecimalSeparator = valueAsString.Replace(decimalSeparator, string.Empty);
                    if (string.IsNullOrWhiteSpace(numberAfterDecimalSeparator))
                        return new ValidationResult(false, "Invalid decimal format");

                    if (numberAfterDecimalSeparator.All(c => c == '0'))
                        return new ValidationResult(false, "Invalid decimal format 1");
                }
                else if (valueAsString.StartsWith("-" + decimalSeparator))
                {
                    string numberAfterDecimalSeparator = valueAsString.Replace("-" + decimalSeparator, string.Empty);
                    if (string.IsNullOrWhiteSpace(numberAfterDecimalSeparator))
                        return new ValidationResult(false, "Invalid decimal format");

                    if (numberAfterDecimalSeparator.All(c => c == '0'))
                        return new ValidationResult(false, "Invalid decimal format 1");
                }

                char[] separators = decimalSeparator.ToCharArray();
                if (separators.Length == 0)
                    return null;

                string[] temp = valueAsString.Split(separators);
                // Removes the minus sign, so only the magnitude of the integer part is checked
                // below.
                string integerPart = temp[0].Trim('-');

                string sNum = (temp.Length > 1) ? temp[1] : string.Empty;
                // Allows at most three fractional digits. "1.234" passes and "1.2345" fails.
                if (sNum.Length >3)
                {
                    return new ValidationResult(false, "Invalid decimal format 2");
                }

                // An empty integer part also fails here, because int.TryParse rejects an empty
                // string.
                if (!int.TryParse(integerPart, NumberStyles.Float, CultureInfo.CurrentCulture, out int number))
                    return new ValidationResult(false, "No alphanumeric values allowed");

                // A zero integer part needs no bit check, for example "0.125".
                if (number == 0)
                    return new ValidationResult(true, null);

                //the integer part must fit into the allowed number of bits
                var bits = new BitArray(new[] { number });
                int bitLength = bits.Length - 1;
                // Scans from the top bit down to find the highest set bit, and bitLength becomes
                // its index plus one.
                for (int i = bits.Length - 1; i >= 0; i--)
                {
                    if (bits[i])
                    {
                        bitLength = i + 1;
                        break;
                    }
                }

                // The integer part must fit in 21 bits, so it must be below 2097152. 1000000 has
                // its highest bit at index 19, giving a bitLength of 20, and passes. 2097152 gives
                // a bitLength of 22 and fails.
                if (bitLength > 21)
                    return new ValidationResult(false, "Invalid decimal format");

                return new ValidationResult(true, null);
            }
        }
    }
}
