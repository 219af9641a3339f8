namespace Advent.Core
{
    /// <summary>
    /// Event dispatched when a settings tab is changed in the SettingsMenu.
    /// Contains the index of the newly selected tab.
    /// </summary>
    public class SettingsTabChangedEvent
    {
        /// <summary>
        /// The index of the selected tab.
        /// </summary>
        public int index;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsTabChangedEvent"/> class.
        /// </summary>
        /// <param name="tabNumber">The index of the tab to be selected.</param>
        public SettingsTabChangedEvent(int tabNumber)
        {
            // Index into SettingsMenu's selectors and tabs.
            index = tabNumber;
        }
    }
}
