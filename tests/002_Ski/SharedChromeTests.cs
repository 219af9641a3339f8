/*
 * Tests the shared chrome around a ski run: pausing, the exit modal, the back-to-level-select
 * button, the controls hint and options modal, the music toggle and onboarding flows. Each test
 * builds its parts with Make and Child, then drives frames with StandIn.Step, Seconds or Until and
 * checks the UI state after each action. The pause test carries its state through one sequence:
 * Escape pauses, the side menu resumes, the exit modal pauses, then cancels or confirms, and game
 * over shuts all of these off. Choices that must outlive a scene are checked in PlayerPrefs or
 * Storage.
 */
using System.Collections.Generic;
using Advent.Core;
using SkiGame;
using StorageInterface;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Ski
{
    public class SharedChromeTests : SkiTest
    {
        [Fact]
        public void PauseFreezesTheRun_EscapeAndTheSideMenuButtonsPauseAndResume_GameOverLocksIt()
        {
            // Runs as a desktop device for this test.
            Device("Desktop");
            var expand = Make<ExpandUI>();
            // The settings overlay is given so the test can check that pausing does not open it.
            var settings = Make<SettingsManager>("SettingsManager", m => { m.overlay = Child(m.transform, "overlay"); m.mobileSettingsMenu = m.desktopSettingsMenu = StandIn.Prefab("Menu"); });
            var indicator = new GameObject("Paused");
            Make<PauseUI>(setup: p => Set(p, "pauseIndicator", indicator));
            var pauseButton = Make<Button>("Menu button");
            pauseButton.gameObject.AddComponent<DisableButtonIfPausingNotAllowed>();
            var exit = Make<ConfirmModal>("Exit modal");
            var menu = Make<GameExpandUIController>(setup: g => g.exitModal = exit);
            // Hidden first so the exit modal's active state later reflects only ExitButtonPressed.
            exit.hideModal();
            Build<SkiGameController, Player>();
            StandIn.Step();
            Assert.False(indicator.activeSelf);

            // Escape is held for exactly one step and then released, so it counts as one press.
            Input.SetKey(KeyCode.Escape, true);
            StandIn.Step();
            Input.SetKey(KeyCode.Escape, false);
            Assert.True(Game.isPaused && indicator.activeSelf && expand.IsOpen);
            Assert.False(settings.overlay.activeSelf);
            // The first object set's t is the scroll progress, used to check that nothing moves
            // while paused.
            float t = Game.objectSets[0].t;
            // A tree collision during the pause must leave health at 3.
            Spawn<Obstacle>("TREE").OnCollisionStay2D(Bump());
            StandIn.Seconds(0.5f);
            Assert.Equal(t, Game.objectSets[0].t);    // nothing scrolls
            Assert.Equal(3, Skier.health);            // nor collides

            expand.forceExpandUI(false);              // the side menu's own button folds it
            // With the panel folded, the side menu's click resumes play and hides the pause
            // indicator.
            menu.ClickedExpandUI();
            Assert.False(Game.isPaused || indicator.activeSelf);
            StandIn.Step();
            // One frame after resuming, the set has scrolled past its paused position.
            Assert.True(Game.objectSets[0].t > t);

            // The exit button pauses and shows the modal, and cancel resumes the run.
            menu.ExitButtonPressed();
            Assert.True(Game.isPaused && exit.gameObject.activeSelf);
            exit.OnCancelButtonClicked();
            Assert.False(Game.isPaused);
            menu.ExitButtonPressed();
            // Confirming leaves the run; Until polls frames until the first game screen is showing
            // and the game is unpaused.
            exit.OnConfirmButtonClicked();
            Assert.True(StandIn.Until(() => Screens.gameScreens[0].gameObject.activeSelf && !Game.isPaused)); // back at the title

            // After game over, the pause button is not interactable, and both TogglePause and the
            // exit button leave the game unpaused with no modal.
            Game.EnterGameOverState();
            StandIn.Step();
            Assert.False(pauseButton.interactable);
            Game.TogglePause();
            menu.ExitButtonPressed();
            Assert.False(Game.isPaused || exit.gameObject.activeSelf);
        }

        [Fact]
        public void BackFromALevelAsksThenErasesTheBoard_BackFromTheLevelListGoesHome()
        {
            var levels = Make<Canvas>("Level select");
            var modal = Make<ConfirmModal>("Confirm");
            modal.hideModal();
            var board = Make<Advent.BoardManager>();
            Child(board.transform, "Piece");
            // One child piece and the generated flag give the erase something to visibly undo.
            board.board.boardGenerated = true;
            var back = Make<BackToLevelSelectButton>(setup: b => { Set(b, "confirmModal", modal); Set(b, "levelSelectCanvas", levels); });
            levels.gameObject.SetActive(false);    // a level is being played

            // With the level list hidden, going back first asks for confirmation, and cancel
            // leaves the board and the hidden list as they were.
            back.goBackToLevelSelect();
            Assert.True(modal.gameObject.activeSelf);
            modal.OnCancelButtonClicked();
            Assert.True(board.board.boardGenerated && !levels.gameObject.activeSelf);
            back.goBackToLevelSelect();
            modal.OnConfirmButtonClicked();
            StandIn.Step();
            // Confirming clears the flag, removes the board's children and shows the level list
            // again.
            Assert.False(board.board.boardGenerated);
            Assert.Equal(0, board.transform.childCount);
            Assert.True(levels.gameObject.activeSelf);

            // With the level list already showing, going back loads the home scene, polled by name
            // until it is active.
            back.goBackToLevelSelect();
            Assert.True(StandIn.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "HomeInterior_Art"));
        }

        [Fact]
        public void ControlsHintFadesAfterTheFirstMove_OptionsKeepMobileControlsShown()
        {
            Make<UnityEngine.EventSystems.EventSystem>();
            var hint = Make<ControlsHint>(setup: h =>
            {
                h.gameObject.AddComponent<CanvasGroup>();
                h.touchScreenControls = Child(h.transform, "Touch"); h.keyboardControls = Child(h.transform, "Keys");
                // Short wait and fade times keep the fade within a few simulated frames.
                h.waitTime = 0.2f; h.fadeTime = 0.2f;
            });
            var cg = hint.GetComponent<CanvasGroup>();
            // Before any input, the touch controls are shown and the keyboard controls hidden.
            Assert.True(hint.touchScreenControls.activeSelf && !hint.keyboardControls.activeSelf);
            var options = Make<SkiGameOptionsModal>("Options", o =>
            {
                o.desktopModal = Child(o.transform, "Desktop"); o.mobileModal = Child(o.transform, "Mobile"); o.mobilePartialModal = Child(o.transform, "Partial");
                o.mobileControlButtonsActive = new[] { Child(o.transform, "On") }; o.mobileControlButtonsInactive = new[] { Child(o.transform, "Off") };
            });
            options.hideModal();
            Build<SkiGameController, Player>();
            StandIn.Step();

            // A touch at 90% of the screen width lands on the right side and steers right, so
            // movementT rises above 0.5.
            Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(Screen.width * 0.9f, 10) });
            StandIn.Step();
            Input.SetTouches();
            Assert.True(Skier.movementT > 0.5f);
            // The first move starts the hint fading all the way out.
            Assert.True(StandIn.Until(() => cg.alpha == 0f));

            options.showModal();
            // On this device the options modal opens its mobile layout, showing the off button for
            // the mobile controls.
            Assert.True(options.mobileModal.activeSelf && !options.desktopModal.activeSelf);
            Assert.True(options.mobileControlButtonsInactive[0].activeSelf);
            // Toggling shows the on button, sets the hint to half alpha and stores the choice as
            // true in PlayerPrefs.
            options.ToggleControls_Click();
            Assert.True(options.mobileControlButtonsActive[0].activeSelf);
            Assert.Equal(0.5f, cg.alpha);
            Assert.True(Storage.GetBool(SkiGameOptionsModal.ALWAYS_DISPLAY_MOBILE_HINT_KEY, LocationEventData.PlayerPrefs, false));
            options.hideModal();

            // A reset brings the hint back to full alpha, and after the next move it fades only to
            // the stored 0.5.
            Game.ResetGame();
            Assert.Equal(1f, cg.alpha);
            Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(10, 10) });
            StandIn.Step();
            Input.SetTouches();
            Assert.True(StandIn.Until(() => cg.alpha == 0.5f));   // the saved choice keeps it half shown
        }

        [Fact]
        public void OwnMusicPlaysUnlessPaused_TheChoiceIsRemembered()
        {
            // Builds a player with a looping clip; it is called twice so the second instance
            // starts from the stored choice.
            PastimeMusicPlayer Player() => Make<PastimeMusicPlayer>(setup: m => { var s = m.GetComponent<AudioSource>(); s.clip = Clip("tune"); s.loop = true; });
            var music = Player();
            var button = Make<PastimeMusicButton>(setup: b =>
            {
                b.musicButtonIcon = b.gameObject.AddComponent<Image>();
                b.musicOnSprite = new Sprite { name = "on" }; b.musicOffSprite = new Sprite { name = "off" };
            });
            StandIn.Step();
            // Music plays by the first frame and the button shows the on sprite.
            Assert.True(music.musicSource.isPlaying);
            Assert.Equal("on", button.musicButtonIcon.sprite.name);

            // One click stops the music and swaps to the off sprite.
            button.onClick();
            Assert.False(music.musicSource.isPlaying);
            Assert.Equal("off", button.musicButtonIcon.sprite.name);
            Object.DestroyImmediate(music.gameObject);
            Assert.False(Player().musicSource.isPlaying);  // the next scene starts silent
            // The choice is kept as 0 under the play-on-awake key.
            Assert.Equal(0, PlayerPrefs.GetInt(PastimeMusicPlayer.PASTIME_MUSIC_PLAYER_PLAYONAWAKE));
        }

        [Fact]
        public void MultiflowOnboardingRunsANamedFlowStepByStep()
        {
            var canvas = new GameObject("Onboarding");
            // Both steps start inactive, so only the onboarding should switch them on.
            var steps = new List<OnboardingStep> { Child(canvas.transform, "Steer", false).AddComponent<OnboardingStep>(), Child(canvas.transform, "Jump", false).AddComponent<OnboardingStep>() };
            var log = new List<string>();
            UnityEvent Log(string s) { var e = new UnityEvent(); e.AddListener(() => log.Add(s)); return e; }
            var onboarding = Make<MultiflowOnboardingManager>(setup: m =>
            {
                Set(m, "OnboardingCanvas", canvas); Set(m, "OnboardingSteps", steps);
                // openOnFirstRun is false, so nothing opens on the first step; the key is read
                // back at the end.
                Set(m, "openOnFirstRun", false); Set(m, "onboardingPlayerPrefKey", "SkiOnboarding");
                m.onboardingFlows = new[] { new OnboardingFlow { name = "Intro", flowSteps = new List<OnboardingTransitionStep>
                {
                    new OnboardingTransitionStep { step = steps[0], enterStep = Log("enter 1"), exitStep = Log("exit 1") },
                    new OnboardingTransitionStep { step = steps[1], enterStep = Log("enter 2"), exitStep = Log("exit 2"), progressToNextStep = false },
                } } };
                m.OnCloseOnboarding.AddListener(() => log.Add("closed"));
            });
            StandIn.Step();
            Assert.False(onboarding.InProgress);

            // An unknown flow name opens nothing, while "intro" in lower case matches "Intro", so
            // flow names are matched without case.
            onboarding.OpenOnboarding("Outro");
            Assert.False(onboarding.InProgress);
            onboarding.OpenOnboarding("intro");
            Assert.True(onboarding.InProgress && steps[0].gameObject.activeSelf);
            onboarding.NextStep();
            Assert.True(steps[1].gameObject.activeSelf && !steps[0].gameObject.activeSelf);
            onboarding.NextStep();                 // the last step waits to be closed
            onboarding.CloseOnboarding();
            // Each step's enter and exit events fire once and in order, followed by the close
            // listener.
            Assert.Equal(new[] { "enter 1", "exit 1", "enter 2", "exit 2", "closed" }, log);
            Assert.False(onboarding.InProgress);
            // Closing writes 1 under the onboarding key.
            Assert.Equal(1, PlayerPrefs.GetInt("SkiOnboarding"));
        }
    }
}
