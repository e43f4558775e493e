namespace Dravevio.NextGenAP.Controls.Resources
{
    /// <summary>
    /// Error texts of the controls.
    /// </summary>
    public static class Strings
    {
        public static string Error_CheckLogs => "An error occurred in the sequence chart. See the log for details.";

        /// <summary>
        /// Error texts of the behaviors.
        /// </summary>
        public static class Resources
        {
            public static string ERROR_OWNER_DIAGRAM_HOST_IS_NULL => "The io element is not on a diagram.";
        }
    }
}
