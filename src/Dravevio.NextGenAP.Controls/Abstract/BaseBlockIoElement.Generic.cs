/*
 * Adds a typed value to a block I/O element and stores it in a WPF dependency property, so it can
 * take part in binding. The untyped GetValue/SetValue overrides let callers that only know the
 * base class read and write that value. DeepCopy extends the base copy with the value and a
 * re-parented copy of the output placeholder.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Controls.Abstract
{
    public abstract class BaseBlockIoElement<T> : BaseBlockIoElement, IBlockIoElement
    {
        public static DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(T), typeof(BaseBlockIoElement<T>), new PropertyMetadata(default(T)));

        public T Value
        {
            get { return (T) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public override object GetValue()
        {
            return Value;
        }

        public override void SetValue(object newValue)
        {
            // The value is converted using the current UI culture, so a string such as "1,5" can
            // parse differently from machine to machine. Input that cannot be converted throws. So
            // does null when T is a value type.
            Value = (T)Convert.ChangeType(newValue, typeof(T), CultureInfo.CurrentUICulture);
        }

        public override Type ValueType
        {
            get { return typeof(T); }
        }

        protected override void InitializeValue()
        {
            Value = default(T);
        }

        public override BaseElement DeepCopy()
        {
            // If the base copy is not of this generic type, the cast yields null and the copy is
            // abandoned.
            BaseBlockIoElement<T> copy = base.DeepCopy() as BaseBlockIoElement<T>;

            if (copy == null)
            {
                return null;
            }

            // When T is a reference type, the copy shares the same value object.
            copy.Value = Value;

            if (DiagramOutputPlaceholder != null)
            {
                copy.DiagramOutputPlaceholder = DiagramOutputPlaceholder.DeepCopy() as BlockIoPlaceholder;
                if (copy.DiagramOutputPlaceholder != null)
                {
                    // The placeholder copy is pointed back at the new element, not the original
                    // one.
                    copy.DiagramOutputPlaceholder.ParentIoElement = copy;
                }
            }

            return copy;
        }
    }
}
