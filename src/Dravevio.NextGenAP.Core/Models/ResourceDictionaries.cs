using System;
using System.Windows;

namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// The resource dictionaries of the controls.
    /// </summary>
    public static class ResourceDictionaries
    {
        /// <summary>
        /// Gets the theme of the controls: every brush and template they look up by key.
        /// </summary>
        public static ResourceDictionary ColorsAndBrushes { get; } = new ResourceDictionary
        {
            Source = new Uri("pack://application:,,,/Dravevio.NextGenAP.Controls;component/Dravevio.NextGenAP.Controls/Themes/ColorsAndBrushes.xaml", UriKind.Absolute)
        };
    }
}
