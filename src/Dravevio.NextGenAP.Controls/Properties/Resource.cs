namespace Dravevio.NextGenAP.Controls.Properties
{
    /// <summary>
    /// Names of the undoable changes of sequence states.
    /// </summary>
    public static class Resource
    {
        public static string ChangedSequenceState => "Rename sequence state";

        public static string DeletedSequenceState => "Delete sequence state";
    }
}
