using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;

namespace Dravevio.NextGenAP.Controls.Models.Converters
{
    /// <summary>
    /// Convert used in DiagramTabs for set background property
    /// depend on workmode or styles
    /// </summary>
    public class WorkModeToBackgroundBrushConverter : IValueConverter
    {
        /// <summary>
        /// Background for AP Online tab
        /// </summary>
        public Brush OnlineModeBrush { get; set; }

        /// <summary>
        /// Background for AP Edit tab ModeName
        /// </summary>
        public Brush EditModeBrush { get; set; }

        /// <summary>
        /// Background for AP Edit tab ModeName which is not able to run
        /// </summary>
        public Brush DisabledBrush { get; set; }

        /// <summary>
        /// Method invoked during initial execution of data binding
        /// </summary>
        /// <param name="value">Current state of the data source</param>
        /// <param name="targetType">Target type to convert to</param>
        /// <param name="parameter">A parameter to use in the converter logic</param>
        /// <param name="culture">The culture information to use in the converter</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Brush brush;

            // The parameter may carry a DiagramHost; anything else gives null here, leaving only
            // the converter's own brushes.
            var host = parameter as DiagramHost;

            // A brush set on the converter, from XAML or application resources, wins; the host's
            // brush is used only when the property is null.
            var onlineBrush = OnlineModeBrush ?? (host != null ? host.OnlineModeBackgroundBrush : null);
            var editBrush = EditModeBrush ?? (host != null ? host.EditModeBackgroundBrush : null);
            var disabledBrush = DisabledBrush ?? (host != null ? host.DisabledBrush : null);

            // When the edit tab cannot be used, the online background is shown.
            if (!WorkModeConverterHelper.EditTabCanBeUsed(value))
            { brush = onlineBrush; }
            else
            {
                // Cycle and Step get the disabled brush; every other usable mode gets the edit
                // brush.
                if ((ApWorkMode)value == ApWorkMode.Cycle || (ApWorkMode)value == ApWorkMode.Step)
                { brush = disabledBrush; }
                else
                { brush = editBrush; }
            }

            // White is the last fallback when neither converter nor host supplies a brush for the
            // chosen state.
            return brush != null ? brush : Brushes.White;
        }

        /// <summary>
        /// Method invoked during changed data source
        /// </summary>
        /// <param name="value">Current state of the data source</param>
        /// <param name="targetType">Target type to convert to</param>
        /// <param name="parameter">A parameter to use in the converter logic</param>
        /// <param name="culture">The culture information to use in the converter</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkModeToBackgroundBrushConverter" /> class
        /// </summary>
        public WorkModeToBackgroundBrushConverter()
        {
            // Without a running application, as in a designer, nothing is looked up; a missing
            // resource key also leaves the property null, so the host fallback applies.
            if (Application.Current != null)
            {
                OnlineModeBrush = (Brush)Application.Current.TryFindResource("OnlineModeBackgroundBrush");
                EditModeBrush = (Brush)Application.Current.TryFindResource("EditModeBackgroundBrush");
                DisabledBrush = (Brush)Application.Current.TryFindResource("DisabledBrush");
            }
        }
    }
}
