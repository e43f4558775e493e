namespace Core.Lib.UsageAnalytics
{
    /// <summary>
    /// Collects how the application is used, for a logger that reports it.
    /// </summary>
    public interface IUsageAnalyticsCollector
    {
    }
}
