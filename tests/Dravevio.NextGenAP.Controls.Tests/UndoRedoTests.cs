using System.Linq;
using Dravevio.NextGenAP.Core.Models;
using Xunit;

namespace Dravevio.NextGenAP.Controls.Tests
{
    public class UndoRedoTests
    {
        [Fact]
        public void SavedStatesStackUpNewestFirst()
        {
            var undoRedo = new UndoRedo();

            undoRedo.SaveStateToUndoStack("Add block");
            ((IUndoRedoManager)undoRedo).SaveStateToUndoStack("Delete block", 2, 5);

            Assert.Equal(new[] { ("Delete block", 2, 5), ("Add block", -1, -1) }, undoRedo.UndoStack.ToArray());
        }
    }
}
