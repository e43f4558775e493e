namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// How an io element shows its value and its parameter address.
    /// </summary>
    public enum IoDisplayMode
    {
        Normal,
        Value,
        Icon,
        Narrow,
        ParameterName,
        Detailed,
        Hidden
    }
}
