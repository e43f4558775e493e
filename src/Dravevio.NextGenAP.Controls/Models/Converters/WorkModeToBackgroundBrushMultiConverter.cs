using System;
using System.Linq;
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
    public class WorkModeToBackgroundBrushMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Background for AP Online tab
        /// </summary>
        public Brush OnlineModeBrush { get; set; }

        /// <summary>
        /// Background for AP Edit tab ModeName
        /// </summary>
        public Brush EditModeModeBrush { get; set; }

        /// <summary>
        /// Background for AP Edit tab ModeName which is not able to run
        /// </summary>
        public Brush DisabledBrush { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values must be exactly the work mode followed by the host; any other count gives
            // null.
            if (values.Count() != 2)
            {
                return null;
            }

            var value = values[0];
            var host = values[1] as DiagramHost;

            // Only the online brush falls back to the host and then to white; the other two
            // brushes come from the properties alone.
            var back = OnlineModeBrush ?? (host != null ? host.OnlineModeBackgroundBrush : new SolidColorBrush(Colors.White));

            if (!WorkModeConverterHelper.EditTabCanBeUsed(value)) 
            { return back; }

            // Cycle and Step get the disabled brush, other usable modes the edit brush.
            if ((ApWorkMode)value == ApWorkMode.Cycle || (ApWorkMode)value == ApWorkMode.Step) 
            { return DisabledBrush; }

            return EditModeModeBrush;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { value };
        }

        public WorkModeToBackgroundBrushMultiConverter()
        {
            // Skipped without a running application; a missing resource key leaves the property
            // null.
            if (Application.Current != null)
            {
                OnlineModeBrush = (Brush)Application.Current.TryFindResource("OnlineModeBackgroundBrush");
                EditModeModeBrush = (Brush)Application.Current.TryFindResource("EditModeBackgroundBrush");
                DisabledBrush = (Brush)Application.Current.TryFindResource("DisabledBrush");
            }
        }
    }
}
