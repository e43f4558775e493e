namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// An element the user can select.
    /// </summary>
    public interface ISelectable
    {
        /// <summary>
        /// Gets or sets whether the element is selected.
        /// </summary>
        bool IsSelected { get; set; }
    }
}
