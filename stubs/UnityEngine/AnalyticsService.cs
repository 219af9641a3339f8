// Stand-in for Unity Gaming Services analytics (Unity.Services.Analytics): the service; nothing is sent.
namespace Unity.Services.Analytics
{
    public class AnalyticsService { }
}
