namespace Core.Lib.Interface
{
    /// <summary>
    /// A logger the application can plug in.
    /// </summary>
    public interface ICustomLogger
    {
    }
}
