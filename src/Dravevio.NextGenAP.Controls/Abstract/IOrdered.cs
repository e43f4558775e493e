namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// An element with a position in an order, such as a sequence state.
    /// </summary>
    public interface IOrdered
    {
        /// <summary>
        /// Gets or sets the position of the element in the order.
        /// </summary>
        int Order { get; set; }
    }
}
