// Stand-in for the maker's Dravevio.Tools.Common (which can't be had): the messages of the controls.
namespace Dravevio.Tools.Common.Localization.Localization
{
    /// <summary>
    /// Messages of the controls.
    /// </summary>
    public static class AbpControls
    {
        public static string BlockIoPlaceholder_NoDrawingImplementationFound => "The io element type of the placeholder does not draw itself.";
    }
}
