/*
 * Event name strings shared by the analytics sender and by code raising these events; the two
 * scene-exit names match the standard Google Analytics 4 page_view and screen_view events.
 */
namespace Advent.Analytics 
{
    public class AnalyticsEvents
    {
        public const string SceneExitDesktop = "page_view";
        public const string SceneExitMobile = "screen_view";
        public const string AdventLaunched = "AdventLaunched";
        public const string PurchaseFailed = "PurchaseFailed";
        public const string GameOver = "level_end";
        public const string BuilderShared = "BuilderShared";
    }
}
