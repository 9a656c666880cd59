// Stand-in for the GoogleAnalytics SDK: an analytics service, not rebuilt here. Trackers keep
// their settings and build their hits, and send nothing.
namespace GoogleAnalytics;

public class AnalyticsManager
{
    public static AnalyticsManager Current { get; } = new();

    public SimpleTracker? DefaultTracker { get; private set; }

    public bool ReportUncaughtExceptions { get; set; }

    public bool AutoTrackNetworkConnectivity { get; set; }

    public SimpleTracker CreateTracker(string propertyId) => DefaultTracker = new SimpleTracker();

    public void CloseTracker(SimpleTracker tracker)
    {
        if (ReferenceEquals(DefaultTracker, tracker)) DefaultTracker = null;
    }
}

public class SimpleTracker
{
    public string? ClientId { get; set; }

    /// <summary>Sends nothing: no analytics service is reached from here.</summary>
    public void Send(IDictionary<string, string> hit)
    {
    }
}

public class HitBuilder
{
    private readonly Dictionary<string, string> _fields;

    private HitBuilder(Dictionary<string, string> fields) => _fields = fields;

    public static HitBuilder CreateCustomEvent(string category, string action, string label) =>
        new(new Dictionary<string, string> { ["t"] = "event", ["ec"] = category, ["ea"] = action, ["el"] = label });

    public static HitBuilder CreateException(string description, bool isFatal) =>
        new(new Dictionary<string, string> { ["t"] = "exception", ["exd"] = description, ["exf"] = isFatal ? "1" : "0" });

    public IDictionary<string, string> Build() => new Dictionary<string, string>(_fields);
}
