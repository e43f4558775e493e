namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// An element that a click does not select, such as a button.
    /// </summary>
    public interface INonSelectable
    {
    }
}
