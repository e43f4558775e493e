namespace Dravevio.NextGenAP.Controls.Resources
{
    /// <summary>
    /// Labels of the io elements.
    /// </summary>
    public static class Labels
    {
        public static string BooleanIoElement => "Boolean parameter";

        public static string BooleanIoElement_ShortName => "iP";

        public static string UndoStatus => "Change value";
    }
}
