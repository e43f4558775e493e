namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// Records the undoable changes of the editor.
    /// </summary>
    public interface IUndoRedoManager
    {
        /// <summary>
        /// Saves the current state on the undo stack under a name.
        /// </summary>
        /// <param name="description">Name of the change that follows</param>
        /// <param name="channel">Channel of the changed program, -1 for the current one</param>
        /// <param name="driveNode">Drive node of the changed program, -1 for the current one</param>
        void SaveStateToUndoStack(string description, int channel, int driveNode);
    }
}
