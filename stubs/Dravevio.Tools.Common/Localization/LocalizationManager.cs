// Stand-in for the maker's Dravevio.Tools.Common (which can't be had): the texts of the user interface.
using System.Collections.Generic;

namespace Dravevio.Tools.Common.Localization
{
    /// <summary>
    /// The texts of the user interface, by key.
    /// </summary>
    public class LocalizationManager
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>
        {
            ["DocumentNotFoundText"] = "No documentation is available for this block.",
            ["IO_ParameterNumericDiagramOutput_Std"] = "Set value",
            ["IO_ParameterNumericDiagramOutput_Short"] = "oV",
            ["NoConnectionFoundForConnectionRemovalMessage"] = "No connection was found to remove."
        };

        /// <summary>
        /// Gets the texts of the application.
        /// </summary>
        public static LocalizationManager Instance { get; } = new LocalizationManager();

        /// <summary>
        /// Gets the text of <paramref name="key"/>, or the key itself when there is none.
        /// </summary>
        public string this[string key] => _texts.TryGetValue(key, out var text) ? text : key;
    }
}
