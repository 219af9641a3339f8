using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Homebase
{
    /// <summary>The global pop-up windows: queued messages open one window each over a shared background, kept across scenes.</summary>
    public class PopupTests : HomebaseTest
    {
        /// <summary>Opens the queued messages, as the update scene's operator does each frame.</summary>
        static void DrainQueue()
        {
            while (GlobalPopupMessageQueue.messageQueue.Count > 0)
                GlobalPopupMessageQueue.messageQueue.Dequeue()?.Invoke();
        }

        [Fact]
        public void QueuedMessagesOpenTheirWindowsAndTheBackgroundStaysUntilTheLastCloses()
        {
            StandIn.AddResource("Prefabs/Pop-Up Windows", PopUpWindowsPrefab());
            int oks = 0, lefts = 0, rights = 0;
            GlobalPopupMessageQueue.ModalPopUpMessage("The calendar was updated.", "Great", () => oks++);
            GlobalPopupMessageQueue.ModalTwoOptionPopUpMessage("Restart now?", "Later", "Restart", () => lefts++, () => rights++);
            Assert.Empty(Named("Pop-Up Windows")); // nothing opens until the queue is read

            DrainQueue(); // no windows in the scene: they come from Resources
            var windows = GlobalPopUpWindows.instance;
            Assert.Equal("Pop-Up Windows", windows.name);
            Assert.True(windows.background.gameObject.activeSelf);
            Assert.Equal(("The calendar was updated.", "Great"), (windows.modalPopup.message.text, windows.modalPopup.buttonText.text));
            Assert.Equal(("Later", "Restart"), (windows.modalTwoOptionPopup.leftButtonText.text, windows.modalTwoOptionPopup.rightButtonText.text));
            Assert.True(windows.modalPopup.window.gameObject.activeSelf && windows.modalTwoOptionPopup.window.gameObject.activeSelf);

            windows.modalPopup.button.onClick.Invoke();
            Assert.Equal(1, oks);
            Assert.False(windows.modalPopup.window.gameObject.activeSelf);
            Assert.True(windows.background.gameObject.activeSelf); // the other window is still open
            windows.modalTwoOptionPopup.rightButton.onClick.Invoke();
            Assert.Equal((0, 1), (lefts, rights));
            Assert.False(windows.background.gameObject.activeSelf);

            // The windows outlive the scene; a reused window forgets the last message's action.
            SceneManager.LoadScene("LoginScreen");
            StandIn.Step();
            Make<GlobalPopUpWindows>("Scene Pop-Up Windows");
            StandIn.Step();
            Assert.Empty(Named("Scene Pop-Up Windows"));
            GlobalPopupMessageQueue.ModalPopUpMessage("Signed out.", "Ok");
            DrainQueue();
            Assert.Same(windows, GlobalPopUpWindows.instance);
            Assert.Equal("Signed out.", windows.modalPopup.message.text);
            windows.modalPopup.button.onClick.Invoke();
            Assert.Equal(1, oks);
            Assert.False(windows.background.gameObject.activeSelf);
        }
    }
}
