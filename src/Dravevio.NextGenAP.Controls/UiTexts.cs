namespace Dravevio.NextGenAP.Controls
{
    /// <summary>
    /// Texts of the user interface.
    /// </summary>
    public static class UiTexts
    {
        public static string UndoMoving => "Move sequence state";
    }
}
