/*
 * Checks the startup path. The assembly's runtime initializers run on either side of creating a
 * BootstrapManager; together they restore the saved desktop window size, set the freemium limits,
 * and load the named scene one step later. The splash screen then moves to its platform's update
 * scene once just over two seconds have passed.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Advent.Tests.Core
{
    public class StartTests : EngineTest
    {
        [Fact]
        public void BootHooksRestoreWindowSizeAndLoadTheNamedSceneAfterAFrame()
        {
            Device("Desktop");
            PlayerPrefs.SetInt("Windowed_size_width", 1280);
            PlayerPrefs.SetInt("Windowed_size_height", 720);
            var assembly = typeof(BootstrapManager).Assembly;

            // BeforeSceneLoad hooks run before the BootstrapManager exists and AfterSceneLoad
            // hooks run after it, in the order the engine uses at startup.
            StandIn.RunRuntimeInitializers(assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
            Make<BootstrapManager>(setup: b => b.goToScene = "Splash");
            StandIn.RunRuntimeInitializers(assembly, RuntimeInitializeLoadType.AfterSceneLoad);

            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal(3, AccessControl.FinalFreemiumDay);
            Assert.Contains("MainScene", AccessControl.FreemiumAccessableScenes);
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);
            StandIn.Step();
            Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void SplashGoesToThePlatformsUpdateSceneAfterItsDisplayTime()
        {
            Make<SplashScreenManager>();
            // 1.9 s is just under the display time and 2.1 s in total is just over it, so the
            // switch falls between the two.
            StandIn.Seconds(1.9f);
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);
            StandIn.Seconds(0.2f);
            Assert.Equal("Update_Mobile", SceneManager.GetActiveScene().name);

            Device("Desktop");
            Make<SplashScreenManager>();
            StandIn.Seconds(2.1f);
            Assert.Equal("UpdateScene", SceneManager.GetActiveScene().name);
        }
    }
}
