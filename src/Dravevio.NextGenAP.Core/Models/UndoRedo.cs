using System.Collections.Generic;

namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// The undo stack of the editor: keeps the named entries of the saved states, the newest on top.
    /// </summary>
    public class UndoRedo : IUndoRedoManager
    {
        private readonly Stack<(string Description, int Channel, int DriveNode)> _undoStack =
            new Stack<(string Description, int Channel, int DriveNode)>();

        /// <summary>
        /// Gets the application-wide undo stack.
        /// </summary>
        public static UndoRedo Instance { get; } = new UndoRedo();

        /// <inheritdoc />
        public void SaveStateToUndoStack(string description, int channel = -1, int driveNode = -1)
        {
            _undoStack.Push((description, channel, driveNode));
        }
    }
}
