/*
 * Checks the level editor window that edits easy, medium and hard frequencies. SetValueToUpdate
 * gives the window either a LevelSet or a placed LevelObjectNotation, and ShowWindow loads that
 * target's values into the three sliders and their percentage texts. Moving a slider then writes
 * back to the current target and marks the data manager dirty. Before any target is set, moving a
 * slider changes nothing, and switching targets leaves the earlier one as it was.
 */
using System.IO;
using SkiGame;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Games
{
    /// <summary>The level editor's probability window: three sliders over a level set or a placed object.</summary>
    public class ProbabilityWindowTests : GamesTest
    {
        [Fact]
        public void TheSlidersShowAndSetTheFrequenciesOfTheChosenSetOrObjectAndMarkTheFileDirty()
        {
            // The levels folder is created so the data manager's pathToLevels points at an
            // existing directory.
            Directory.CreateDirectory(DataDir);
            var data = Make<HelicopterEditorDataManager>(setup: d => d.pathToLevels = DataDir);
            Slider NewSlider(string name) => UIObject(name, null, typeof(Slider)).GetComponent<Slider>();
            var window = Make<ProbabilityWindow>(setup: w =>
            {
                w.window = (UnityEngine.RectTransform)UIObject("Window").transform;
                w.dataManager = data;
                w.easySlider = NewSlider("Easy"); w.medSlider = NewSlider("Medium"); w.hardSlider = NewSlider("Hard");
                w.easyText = Text("EasyText"); w.medText = Text("MediumText"); w.hardText = Text("HardText");
                w.closeButton = UIObject("Close", null, typeof(Button)).GetComponent<Button>();
            });
            UnityEngine.StandIn.Step();

            window.easySlider.value = 0.3f;          // no target yet: nothing is written or marked
            Assert.False(data.IsDirty);

            // frequencyHard is left unset here and shows as 1 in the assertions below.
            var set = new LevelDataManager.LevelSet { frequencyEasy = 0.5f, frequencyMedium = 0.25f };
            window.SetValueToUpdate(set);
            window.ShowWindow();
            Assert.True(window.window.gameObject.activeSelf);
            Assert.Equal((0.5f, 0.25f, 1f), (window.easySlider.value, window.medSlider.value, window.hardSlider.value));
            Assert.Equal(("50%", "25%", "100%"), (window.easyText.text, window.medText.text, window.hardText.text));
            // Loading a target's values into the sliders does not count as an edit.
            Assert.False(data.IsDirty);

            window.hardSlider.value = 0.555f;
            Assert.Equal(0.555f, set.frequencyHard);
            // 0.555 is 55.5 percent, which the text rounds to "56%".
            Assert.Equal("56%", window.hardText.text);
            Assert.True(data.IsDirty);

            var placed = new LevelDataManager.LevelObjectNotation { objectKey = "Tree" };
            window.SetValueToUpdate(placed);
            window.ShowWindow();
            window.easySlider.value = 0.1f;
            // A new placed object starts with every frequency at 1, and only the easy value
            // changes.
            Assert.Equal((0.1f, 1f, 1f), (placed.frequencyEasy, placed.frequencyMedium, placed.frequencyHard));
            Assert.Equal(0.5f, set.frequencyEasy);   // the set is no longer edited

            window.closeButton.onClick.Invoke();
            Assert.False(window.window.gameObject.activeSelf);
        }
    }
}
