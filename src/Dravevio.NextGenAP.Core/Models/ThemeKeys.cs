namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// Keys of the adorner brushes of the block positions in the theme of the controls.
    /// </summary>
    public static class ColorStyles
    {
        public const string PlaceholderDropLocationIndicatorBrushKey = "PlaceholderDropLocationIndicatorBrush";

        public const string PlaceholderSecondaryDropLocationIndicatorBrushKey = "PlaceholderSecondaryDropLocationIndicatorBrush";
    }

    /// <summary>
    /// Keys of the adorner brushes of the io element positions in the theme of the controls.
    /// </summary>
    public static class ColorsAndBrushes
    {
        public const string PositionsActiveAdornerBrushKey = "PositionsActiveAdornerBrush";

        public const string PositionsCorrectibleAdornerBrushKey = "PositionsCorrectibleAdornerBrush";
    }

    /// <summary>
    /// Keys of the adorner brushes of the diagram output positions in the theme of the controls.
    /// </summary>
    public static class AgnSchemeKeys
    {
        public const string ColorFillSemanticErrorFocus = "ColorFillSemanticErrorFocus";

        public const string ColorFillNeutral = "ColorFillNeutral";
    }

    /// <summary>
    /// Keys of the adorner brushes of the sequence state positions in the theme of the controls.
    /// </summary>
    public static class DiagramColorHelper
    {
        public const string DiagramAdornerRectFillKey = "DiagramAdornerRectFill";

        public const string DiagramAdornerRectBorderKey = "DiagramAdornerRectBorder";
    }
}
