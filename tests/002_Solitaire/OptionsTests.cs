/*
 * Tests that solitaire option choices persist. The suit and card-count modals, the background
 * picker, the card-set picker and the state cache each save a choice to PlayerPrefs or static
 * state. The scene is then reloaded or left, and a freshly built board is checked for that choice.
 * A reload is detected by the old component comparing equal to null one step later.
 */
using System.Linq;
using Advent.Core;
using SolitaireEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Solitaire
{
    public class OptionsTests : SolitaireTest
    {
        [Fact]
        public void ChoosingThreeCardsOrFourSuitsIsSavedAndTheReloadedBoardPlaysIt()
        {
            // Klondike gets two radio images and Spider three, one per option. The choices are
            // saved as indexes: three cards as 1 and four suits as 2.
            var klondikeModal = Make<KlondikeSolitaireSuitSelectModal>("KlondikeModal", m => m.suitButtons = new[]
                { new KlondikeSolitaireSuitSelectModal.SuitButton { radioButton = Make<Image>() }, new KlondikeSolitaireSuitSelectModal.SuitButton { radioButton = Make<Image>() } });
            var spiderModal = Make<SpiderSolitaireSuitSelectModal>("SpiderModal", m => m.suitButtons = Enumerable.Range(0, 3)
                .Select(i => new SpiderSolitaireSuitSelectModal.SuitButton { radioButton = Make<Image>() }).ToArray());
            klondikeModal.OpenModalGameOptionMode();
            klondikeModal.Select3Cards();
            klondikeModal.Confirm();
            spiderModal.Select4Suit();
            spiderModal.Confirm();
            // Confirming also sets the static flag that plays the new-game sound.
            Assert.Equal((1, 2, true), (PlayerPrefs.GetInt("PreferredKlondikeCard"), PlayerPrefs.GetInt("PreferredSpiderSuit"), SolitaireComponent.PlayNewGameSound));
            StandIn.Step();                                   // the scene reloads
            Assert.True(klondikeModal == null);

            // Boards built after the reload read the saved choices: the talon deals three, and the
            // Spider deal holds four distinct suits.
            var k = KlondikeTests.Klondike(null);
            Assert.Equal(3, k.game.FindStack<Talon>().dealCount);
            var s = SpiderTests.Spider(null);
            Assert.Equal(4, s.game.stacks.SelectMany(x => x.cards).Select(c => c.suit).Distinct().Count());
        }

        [Fact]
        public void TheBackgroundChoiceIsSavedAndShownOnTheNextVisit()
        {
            var selector = Make<SolitaireBackgroundSelector>("Background", b => b.background = new GameObject("Bg").AddComponent<SpriteRenderer>());
            // Index 2 picks the sprite named "bg3". A new selector reads the saved index on
            // creation and shows the same sprite.
            selector.ChangeBackground(2);
            Assert.Equal((2, "bg3"), (PlayerPrefs.GetInt("solitaireBackground"), selector.background.sprite.name));

            var next = Make<SolitaireBackgroundSelector>("Background2", b => b.background = new GameObject("Bg2").AddComponent<SpriteRenderer>());
            Assert.Equal("bg3", next.background.sprite.name);
        }

        [Fact]
        public void ChangingTheCardSetKeepsTheGameInPlayAcrossTheReload()
        {
            var k = KlondikeTests.Klondike();
            var selector = Make<SolitaireCardsetSelector>("Cardset", c => c.solitairegame = k);
            Tap(k, k.game.FindStack<Talon>());
            var game = k.game;
            // The second set shows the spare sprite as the card back.
            StandIn.AddResource("Games/TriPeaks/cardsets/cardset2", new TextAsset(string.Join(" ", Enumerable.Range(0, 54)) + " 55 55"));
            // Changing the set saves index 1 and reloads the scene. The old board is destroyed,
            // but the game model survives and the next board picks it up.
            selector.ChangeCardSet(1);
            StandIn.Step();
            Assert.True(k == null);

            k = KlondikeTests.Klondike();
            Assert.Same(game, k.game);
            // The card turned by the earlier tap is still on the waste after the reload.
            Assert.Equal((1, 1), (k.game.FindStack<Waste>().Count, PlayerPrefs.GetInt("cardset")));
            var card = Sprite(k.game.FindStack<Waste>());
            Assert.NotSame(k.GetComponent<SolitaireCardDesignSelector>().cardBackArt, card.GetComponentsInChildren<SpriteRenderer>()[1].sprite);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ABoardLeftForTheHubIsCachedAndRestoredOnComingBack(bool windowsLineEnds)
        {
            Device("Desktop");
            // Each visit builds a fresh Klondike board with saving on, a state manager, and a
            // cache pointed at that manager.
            KlondikeSolitaireComponent Visit() => KlondikeTests.Klondike(0, k =>
            {
                k.ShouldSaveGameState = true;
                var manager = k.gameObject.AddComponent<SolitaireStateManager>();
                manager.solitairegame = k;
                k.gameObject.AddComponent<SolitaireStateCache>().stateManager = manager;
            });
            var board = Visit();
            Tap(board, board.game.FindStack<Talon>());
            // The board text after one talon tap is the reference the restored board must match.
            string saved = board.GetComponent<SolitaireStateManager>().SaveBoardStateToText(true);

            // Confirming exit loads MainScene and leaves exactly one entry in the static cache.
            board.ExitOnClickNeedConfirm();
            board.exitModal.OnConfirmButtonClicked();
            StandIn.Step();
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
            if (windowsLineEnds)
            {
                // The cached text as AppendLine writes it on Windows (CR LF line ends).
                var key = SolitaireStateCache.cache.Keys.Single();
                // Converting LF to CR LF checks that the restore reads either kind of line end.
                SolitaireStateCache.cache[key] = SolitaireStateCache.cache[key].Replace("\n", "\r\n");
            }

            board = Visit();
            // Coming back restores the same board and empties the cache, so a cached board is
            // restored only once.
            Assert.Equal(saved, board.GetComponent<SolitaireStateManager>().SaveBoardStateToText(true));
            Assert.Empty(SolitaireStateCache.cache);
        }
    }
}
