using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Localization;

namespace Dravevio.NextGenAP.Core.Messaging
{
    /// <summary>
    /// Reports errors to the user's log by the key of their text.
    /// </summary>
    public class MessageHelper
    {
        /// <summary>
        /// Gets the application-wide helper.
        /// </summary>
        public static MessageHelper Instance { get; } = new MessageHelper();

        /// <summary>
        /// Writes the text of <paramref name="key"/> as an error.
        /// </summary>
        /// <param name="key">Key of the text in the <see cref="LocalizationManager"/></param>
        public void PublishError(string key)
        {
            Logger.Instance.Error(LocalizationManager.Instance[key]);
        }
    }
}
