using System.Linq;
using System.Reflection;
using Advent.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Advent.Tests.Homebase
{
    /// <summary>Base of the homebase and main scene tests: the part's statics start fresh, a sound player is in the scene.</summary>
    public abstract class HomebaseTest : EngineTest
    {
        protected static readonly BindingFlags Statics = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        protected HomebaseTest()
        {
            // Statics that outlive a scene in the app; each test is a fresh start.
            ScavengerHuntTracker.mostRecentFound = 0;
            typeof(ScavengerHuntTracker).GetField("foundAll", Statics).SetValue(null, false);
            typeof(ScavengerHuntUITracker).GetField("foundAll", Statics).SetValue(null, false);
            typeof(VideoScene).GetField("videoSceneSelection", Statics).SetValue(null, -1);
            GlobalPopupMessageQueue.messageQueue.Clear();
        }

        protected static int Today => DateModel.instance.CurrentCalendarDay;

        protected static AudioClip Clip(string name) => AudioClip.Create(name, 500, 1, 1000, false);

        /// <summary>The app's sound-effects player (it lives across scenes); it records what plays.</summary>
        protected static SFXPlayer Sfx()
        {
            var source = StandIn.Prefab("Interruptable", go => go.AddComponent<AudioSource>());
            return Make<SFXPlayer>("SFX Player", s =>
            {
                Set(s, "sfxSource", s.gameObject.AddComponent<AudioSource>());
                Set(s, "interruptableSFXPrefab", source);
            });
        }

        protected static SpriteRenderer Sprite(Transform parent, string name, bool active = true)
            => Child(parent, name, active).AddComponent<SpriteRenderer>();

        /// <summary>Leaves for the homebase again: the scene's objects go, PlayerPrefs stay.</summary>
        protected static void NextVisit()
        {
            SceneManager.LoadScene(SceneNavigator.homebaseScene.sceneName);
            StandIn.Step();
        }

        protected static GameObject[] Named(string name)
            => Object.FindObjectsByType<Transform>(FindObjectsInactive.Include, FindObjectsSortMode.None).Select(t => t.gameObject).Where(g => g.name == name).ToArray();
    }
}
