// Stand-in for the maker's Core.Lib (which can't be had): the usage analytics collector interface.
namespace Core.Lib.UsageAnalytics
{
    /// <summary>
    /// Collects how the application is used, for a logger that reports it.
    /// </summary>
    public interface IUsageAnalyticsCollector
    {
    }
}
