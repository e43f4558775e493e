namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// Marks the elements whose state the application extracts to save a program.
    /// </summary>
    public interface IStateExtractable
    {
    }
}
