/*
 * Device hooks whose bodies do nothing: both setters are empty, and isPhone always returns false.
 */
namespace Advent.Core
{
    public static class iOSUtils
    {
        #region EMPTY STUFF
        public static void setFireBaseDebug(bool isEnabled)
        {
        }
        
        public static bool isPhone()
        {
            return false;
        }
        
        public static void setAudioSessionPlayback()
        {
        }
        #endregion
    }
}
