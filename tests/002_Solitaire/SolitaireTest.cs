using System;
using System.Linq;
using Advent.Core;
using SolitaireEngine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Advent.Tests.Solitaire
{
    /// <summary>Builds a solitaire scene as the game scenes hold it: a camera, the board under it with its card
    /// designs, popups, texts and modals; and drives cards through the handlers the pointer events call.</summary>
    public abstract class SolitaireTest : EngineTest
    {
        protected static T Board<T>(SolitaireGame kind, Action<T> setup = null) where T : SolitaireComponent
        {
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.AddComponent<Camera>();
            var board = Make<T>("Board", c =>
            {
                var design = c.gameObject.AddComponent<SolitaireCardDesignSelector>();
                design.cardSprites = Sprites();
                design.cardSpritesMobile = Sprites();
                design.cardBackArt = Sprites()[0];
                Set(c, "solitaireGame", kind);
                c.hintPulse = StandIn.Prefab("HintPulse", g => g.AddComponent<SpriteRenderer>());
                c.gameResultPopup = Popup("Win");
                c.loseGamePopup = Popup("Lose");
                c.scoreText = Make<TextMeshProUGUI>("Score");
                c.timeText = Make<TextMeshProUGUI>("Time");
                c.restartModal = Make<ConfirmModal>("Restart");
                c.forfeitModal = Make<ConfirmModal>("Forfeit");
                c.exitModal = Make<ConfirmModal>("Exit");
                c.forfeitButton = new GameObject("ForfeitButton");
                setup?.Invoke(c);
            }, cam.transform);
            StandIn.Frames(2);
            return board;
        }

        static UnityEngine.Sprite[] Sprites() => Enumerable.Range(0, 56)
            .Select(i => UnityEngine.Sprite.Create(new Texture2D(100, 150), new Rect(0, 0, 100, 150), new Vector2(0.5f, 0.5f))).ToArray();

        static GameObject Popup(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<CanvasGroup>();
            return go;
        }

        /// <summary>Loads a board in the readable save format: one "Type: cards" line per stack, "?" for face down.</summary>
        protected static SolitaireStateManager Load(SolitaireComponent board, params string[] lines)
        {
            var manager = board.GetComponent<SolitaireStateManager>() ?? board.gameObject.AddComponent<SolitaireStateManager>();
            manager.solitairegame = board;
            manager.LoadBoardStateFromTextLines(new[] { "###Notation readable" }.Concat(lines).ToArray());
            Settle();
            return manager;
        }

        /// <summary>A tap as the drag-drop component relays it: pointer down on the card, pointer up over it.</summary>
        protected static void Tap(SolitaireComponent board, SolStack stack, int index = -1)
        {
            var go = Sprite(stack, index);
            go.GetComponent<CardComponent>().OnPointerDown();
            board.GetComponent<DragDropCardsComponent>().OnPointerUp(new PointerEventData(EventSystem.current) { hovered = { go } });
            Settle();
        }

        /// <summary>A drag as the drag-drop component relays it: begin on the card, drop it over the target stack.</summary>
        protected static void Drag(SolitaireComponent board, SolStack from, int index, SolStack to)
        {
            var go = Sprite(from, index);
            Assert.True(go.GetComponent<CardComponent>().OnBeginDrag());
            DragDropCardsComponent.DraggedInstance = go;
            go.transform.position = Sprite(to).transform.position + new Vector3(0.05f, 0.05f, 0);
            board.GetComponent<DragDropCardsComponent>().OnEndDrag(new PointerEventData(EventSystem.current));
            Settle();
        }

        protected static GameObject Sprite(SolStack stack, int index = -1)
            => (GameObject)(stack.Count == 0 ? stack.gameObject : stack[index < 0 ? stack.Count - 1 : index].gameObject);

        /// <summary>Runs frames until the cards stop moving.</summary>
        protected static void Settle() => StandIn.Frames(90);

        protected static void NoErrors() => Assert.DoesNotContain(StandIn.Log, l => l.Contains("Exception"));

        protected static string Cards(Stack s) => string.Join(" ", s.cards.Select(c => (c.open ? "" : "?") + c.GetNotation()));
    }
}
