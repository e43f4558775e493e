using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// A diagram output whose value is of type <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">Type of the value</typeparam>
    public abstract class BaseDiagramOutputElement<T> : BaseDiagramOutputElement, IDiagramOutputElementDrawing
    {
        public static DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(T), typeof(BaseDiagramOutputElement<T>), new PropertyMetadata(default(T)));

        protected BaseDiagramOutputElement()
        {
            InitializeValue();
        }

        /// <summary>
        /// Gets or sets the value the diagram output writes.
        /// </summary>
        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <inheritdoc />
        public override Type ValueType => typeof(T);

        /// <inheritdoc />
        public override object GetValue()
        {
            return Value;
        }

        /// <inheritdoc />
        public override void SetValue(object newValue)
        {
            Value = (T)Convert.ChangeType(newValue, typeof(T), CultureInfo.CurrentUICulture);
        }

        /// <inheritdoc />
        protected override void InitializeValue()
        {
            Value = default(T);
        }

        /// <summary>
        /// Draws the outline of the diagram output into <paramref name="figure"/>.
        /// </summary>
        public abstract void DrawDiagramOutputElement(ref PathFigure figure);

        /// <inheritdoc />
        public override BaseElement DeepCopy()
        {
            if (!(base.DeepCopy() is BaseDiagramOutputElement<T> copy))
            {
                return null;
            }

            copy.Value = Value;
            return copy;
        }
    }
}
