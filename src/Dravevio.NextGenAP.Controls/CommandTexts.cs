using Dravevio.Tools.Common.Localization;

namespace Dravevio.NextGenAP.Controls
{
    /// <summary>
    /// Texts of the commands; a member's name is its key in the <see cref="LocalizationManager"/>.
    /// </summary>
    public static class CommandTexts
    {
        public static string NoConnectionFoundForConnectionRemovalMessage => LocalizationManager.Instance[nameof(NoConnectionFoundForConnectionRemovalMessage)];
    }
}
