// Stand-in for the maker's Core.Lib (which can't be had): the logger interface.
namespace Core.Lib.Interface
{
    /// <summary>
    /// A logger the application can plug in.
    /// </summary>
    public interface ICustomLogger
    {
    }
}
