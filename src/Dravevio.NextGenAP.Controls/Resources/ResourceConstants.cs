/*
 * Provides one shared Typeface, built once from a default FontFamily with normal style, weight and
 * stretch.
 */
using System.Windows;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.Resources
{
    public static class ResourceConstants
    {
    public static Typeface DefaultTypeface { get; } = new Typeface(new FontFamily(),
            FontStyles.Normal,
            FontWeights.Normal,
            FontStretches.Normal);
    }
}
