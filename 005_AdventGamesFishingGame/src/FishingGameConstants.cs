/*
 * Declares the enums for fish size, animation type and kind of caught object, and the event name
 * strings that the fishing game's components dispatch and listen for through the shared event
 * manager.
 */
namespace Advent.Games.FishingGame
{
    public enum FishSize
    {
        SMALL,
        MEDIUM,
        LARGE
    }

    public enum FishingAnimationType
    {
        EASY,
        MEDIUM,
        HARD,
        RUBBISH,
        FISH12
    }

    public enum FishableObjectType
    {
        /// <summary>
        /// Only FISH objects get a random length and weight when a catch is prepared; treasure and
        /// rubbish are recorded with zero for both.
        /// </summary>
        FISH,
        TREASURE,
        RUBBISH
    }

    public static class FishingGameEvents
    {
        /// <summary>
        /// The components in this game pass these same strings as literals, so a value changed here
        /// must be changed there too or those listeners stop firing.
        /// </summary>
        public const string START_CAST = "FishingGame_Cast";
        public const string START_REEL = "FishingGame_Reel";
        public const string START_SUPER_REEL = "FishingGame_Start_Super_Reel";
        public const string FAIL_SUPER_REEL = "FishingGame_Fail_Super_Reel";
        public const string END_SUPER_REEL = "FishingGame_End_Super_Reel";

        public const string CAST_COMPLETE = "FishingGame_Cast_Complete";
        public const string CATCH_COMPLETE = "FishingGame_Catch_Complete";

        public const string CATCH_SFX = "FishingGame_Catch_SFX";
        public const string REEL_SFX = "FishingGame_Reel_SFX";
        public const string SPLASH_SFX = "FishingGame_Splash_SFX";
        public const string FISH_BITE = "FishingGame_Fish_Bite";
        public const string FISH_BITE_SFX = "FishingGame_Fish_Bite_SFX";
        public const string SUPER_REEL_ATTEMPT = "FishingGame_Super_Reel_Attempt";
        public const string SUPER_REEL_HIT = "FishingGame_Super_Reel_Hit";
        public const string SUPER_REEL_MISS = "FishingGame_Super_Reel_Miss";

        public const string SUPER_REEL_REWARD_SELECTED = "FishingGame_Super_Reel_Reward_Selected";
        public const string DISPLAY_CATCH_NOTIFICATION = "FishingGame_Catch_Notification";
    }
}
