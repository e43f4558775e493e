namespace Dravevio.NextGenAP.Controls.Resources
{
    /// <summary>
    /// Names of the undoable changes of diagram objects.
    /// </summary>
    public static class UndoStackMessage
    {
        public static string DiagramObjectValueChange => "Change value of diagram object";
    }
}
