namespace Dravevio.NextGenAP.Controls
{
    /// <summary>
    /// Names of the undoable commands of the editor.
    /// </summary>
    public static class RobotApplicationResources
    {
        public static string UndoredoCommandName_AddHostBlock => "Add block";
    }
}
