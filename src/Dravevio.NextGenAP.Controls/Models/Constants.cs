namespace Dravevio.NextGenAP.Controls.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Constant class
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// File names inside a zip package
        /// </summary>
        public static readonly string BlockFileNameInZip = "Block";

        /// <summary>
        /// Module procedure file names inside a zip package
        /// </summary>
        public static readonly string ProgramFileNameInZip = "Program";

        /// <summary>
        /// Metadata file names inside a zip package
        /// </summary>
        public static readonly string MetadataFileNameInZip = "Metadata";

        /// <summary>
        /// Holds supported AP engine version list
        /// </summary>
        public static List<uint> SupportedApEngineVersions = new List<uint> { 0x01000000, 0x02000000, 0x02010000 };
    }
}
