/*
 * Puzzle board that spreads loose pieces over a rotating set of areas, chooses which slot a
 * dragged piece moves toward, and fades the hint image. Initialize reads two PlayerPrefs flags,
 * one for snapping to non-puzzle slots and one for whether the hint starts shown. Every hint
 * change stops the running _hintCoroutine first, so one fade replaces another. At rest the hint
 * shows at alpha 0.3; a flash brightens it briefly and the game end fades it to full opacity.
 */
using Advent.Core;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using Templates.Games.Puzzle;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace WhimsicalPuzzle
{
    public class BoardManager : Templates.Games.Puzzle.BoardManager
    {
        /// <summary>
        /// When false, GetClosestBoardSlot considers only PuzzleSlotController slots.
        /// </summary>
        bool Snappable = true;
        string _snappablePrefsKey = "WHIMSICAL_PUZZLE_SNAPPABLE";

        string _HintVisabelPrefsKey = "WHIMSICAL_PUZZLE_HINT";
        Coroutine _hintCoroutine;

        bool previouslyVisible = true;
        Color visable = new Color(1,1,1,0.3f);

        public bool HintVisable;

        /// <summary>
        /// Index of the next spread area, cycled by GetRandomPosition.
        /// </summary>
        int _currentSpreadArea;

        [SerializeField]
        List<RectTransform> _randomPiecesSpreadAreas;

        /// <summary>
        /// Only stores the containers and hint image the base class works on; it registers no
        /// events and builds nothing.
        /// </summary>
        public void Initialize(Transform puzzlesContainer, Transform slotsContainer, GameObject hintImg)
        {
            _puzzlePiecesContainer = puzzlesContainer;
            _boardSlotsContainer = slotsContainer;

            _hintImage = hintImg;
        }

        /// <summary>
        /// As the last sibling, the hint's parent draws over the other UI under the same parent;
        /// the hint then fades to alpha 1 over about a second.
        /// </summary>
        void OnGameEnded(object e)
        {

            _hintImage.transform.parent.SetAsLastSibling();
           UpdateHintImageVisibilityOverTime(true, 1);
        }

        /// <summary>
        /// Uses the areas in turn, so with three areas the calls read 0, 1, 2, 0. A point inside
        /// the chosen area's local corners is scaled by its localScale and offset by its
        /// localPosition into the parent's space. The list needs at least one area.
        /// </summary>
        protected override Vector3 GetRandomPosition()
        {
            Vector3[] boundaries = new Vector3[4];

            RectTransform area = _randomPiecesSpreadAreas[_currentSpreadArea];

            _currentSpreadArea++;

            if(_currentSpreadArea >= _randomPiecesSpreadAreas.Count)
            {
                _currentSpreadArea = 0;
            }

            area.GetLocalCorners(boundaries);

            float randomX = UnityEngine.Random.Range(boundaries[1].x, boundaries[2].x) * area.localScale.x + area.localPosition.x;
            float randomY = UnityEngine.Random.Range(boundaries[1].y, boundaries[3].y) * area.localScale.y + area.localPosition.y;

            return new Vector3(randomX, randomY, 0);
        }

        /// <summary>
        /// A piece counts as placed on its final position or once no puzzle slot is left in its
        /// pairs; an empty piece list gives true.
        /// </summary>
        public override bool AreAllPuzzlePiecesPlaced()
        {
            foreach (PuzzlePieceController puzzlePiece in _puzzlePieces)
            {
                if (!puzzlePiece.IsOnFinalPosition && !puzzlePiece.ConnectedToAllPieces)
                {
                    return false;
                }
            }

            return true;
        }

        public override void Initialize(BoardManagerDTO dto)
        {
            _dto = dto;

            _dto.EventManager.AddEventListener(TemplatePuzzleEvents.ShowHintImage, OnShowHintImage);
            _dto.EventManager.AddEventListener(TemplatePuzzleEvents.FlashHintImage, OnFlashHintImage);
            _dto.EventManager.AddEventListener(TemplatePuzzleEvents.PlayStateEnded, OnGameEnded);

            SetupBoardSlots();
            SetupPuzzlePieces();
            SeekSnappable();
        }

        /// <summary>
        /// A stored 1 means on and any other stored value off; a missing key leaves Snappable
        /// unchanged and the hint hidden.
        /// </summary>
        void SeekSnappable()
        {
            HintVisable = false;

            if (PlayerPrefs.HasKey(_snappablePrefsKey))
            {
                Snappable = PlayerPrefs.GetInt(_snappablePrefsKey) == 1;
            }

            if (PlayerPrefs.HasKey(_HintVisabelPrefsKey))
            {
                HintVisable = PlayerPrefs.GetInt(_HintVisabelPrefsKey) == 1;
            }

            UpdateHintImageVisibility(HintVisable); 
        }

        /// <summary>
        /// A hidden hint flashes from nothing and back; a visible one brightens from 0.3 and
        /// returns.
        /// </summary>
        protected void OnFlashHintImage(object e)
        {
            if (_hintCoroutine != null)
            {
                StopCoroutine(_hintCoroutine);
            }

            if (!HintVisable)
            {
                _hintCoroutine = StartCoroutine(FlashRoutineHidden(_hintImage.GetComponent<Image>()));
            }
            else
            {
                _hintCoroutine = StartCoroutine(FlashRoutineVisible(_hintImage.GetComponent<Image>()));
            }
        }

        IEnumerator DisableHint()
        {
            yield return new WaitForSeconds(2);
            UpdateHintImageVisibility(HintVisable);

            _hintImage.GetComponent<Image>().color = new Color() { r = 1, g = 1, b = 1, a = 0.3f };
        }

        /// <summary>
        /// Phases count fixed 0.01 steps instead of measuring time: about 50 steps to fade in, 100
        /// to hold and 50 to fade out. WaitForSeconds resumes on a frame, so below 100 frames per
        /// second the flash lasts longer than two seconds.
        /// </summary>
        IEnumerator FlashRoutineHidden(Image img)
        {
            float FadeInTime = 0;
            float holdTime = 0;
            float FadeOutTime = 0;

            float FadeDuration = 0.5f;

            float interval = 0.01f;

            img.color = new Color() { r = 1, g = 1, b = 1, a = 0 };

            // Activated so the fade shows; it is hidden again at the end and left at 0.3 alpha for
            // its next showing.
            UpdateHintImageVisibility(true);
            while (FadeInTime < FadeDuration)
            {
                img.color = new Color() { r = 1, g = 1, b = 1, a = FadeInTime / FadeDuration };
                FadeInTime += interval;

                yield return new WaitForSeconds(interval);
            }

            while (holdTime < 1)
            {
                holdTime += interval;
                yield return new WaitForSeconds(interval);
            }

            while (FadeOutTime < FadeDuration)
            {
                FadeOutTime += interval;
                img.color = new Color() { r = 1, g = 1, b = 1, a = 1 - FadeOutTime / FadeDuration };
                yield return new WaitForSeconds(interval);
            }
            UpdateHintImageVisibility(false);
            img.color = new Color() { r = 1, g = 1, b = 1, a = 0.3f };
        }

        /// <summary>
        /// Same timing, but alpha moves between 0.3 and 0.9: halfway through the fade-in it is 0.3
        /// + 0.5 × 0.6 = 0.6.
        /// </summary>
        IEnumerator FlashRoutineVisible(Image img)
        {
            float FadeInTime = 0;
            float holdTime = 0;
            float FadeOutTime = 0;

            float FadeDuration = 0.5f;

            float interval = 0.01f;

            img.color = new Color() { r = 1, g = 1, b = 1, a = 0.3f };

            while (FadeInTime < FadeDuration)
            {
                img.color = new Color() { r = 1, g = 1, b = 1, a = 0.3f + FadeInTime / FadeDuration * 0.6f };
                FadeInTime += interval;

                yield return new WaitForSeconds(interval);
            }

            while (holdTime < 1)
            {
                holdTime += interval;
                yield return new WaitForSeconds(interval);
            }

            while (FadeOutTime < FadeDuration)
            {
                FadeOutTime += interval;
                img.color = new Color() { r = 1, g = 1, b = 1, a = 0.3f + (1 - FadeOutTime / FadeDuration) * 0.6f };
                yield return new WaitForSeconds(interval);
            }

            img.color = new Color() { r = 1, g = 1, b = 1, a = 0.3f };
        }

        /// <summary>
        /// Visibility changes here always come back to the resting 0.3 alpha, whatever a fade left.
        /// </summary>
        protected override void UpdateHintImageVisibility(bool isVisible)
        {
            _hintImage.GetComponent<UnityEngine.UI.Image>().color = visable;
            _hintImage.SetActive(isVisible);
        }

        /// <summary>
        /// The image is active even when fading out so the fade can be seen; the routine hides it
        /// at the end when isVisible is false.
        /// </summary>
        protected void UpdateHintImageVisibilityOverTime(bool isVisible, float targetAlpha = 0.3f)
        {
            if (_hintCoroutine != null)
            {
                StopCoroutine(_hintCoroutine);
            }

            _hintImage.SetActive(true);
            _hintImage.GetComponent<UnityEngine.UI.Image>().color = isVisible ? Color.clear : visable;
            _hintCoroutine = StartCoroutine(UpdateOverTimeRoutine(_hintImage.GetComponent<UnityEngine.UI.Image>(), isVisible, targetAlpha));
        }

        protected override void OnShowHintImage(object e)
        {
            HintVisable = !HintVisable;
            UpdateHintImageVisibilityOverTime(HintVisable);
        }

        /// <summary>
        /// a runs from 0 to 1, or from 1 to 0, over about 100 steps and is multiplied by
        /// targetAlpha. Fading in to 1, as at game end, gives 0.5 halfway. The final visibility
        /// call resets alpha to 0.3, so the last line restores targetAlpha.
        /// </summary>
        IEnumerator UpdateOverTimeRoutine(UnityEngine.UI.Image img, bool isVis, float targetAlpha = 0.3f)
        {
            float FadeTime = 0;
            float FadeDuration = 1;
           
            float interval = 0.01f;

            float a = isVis ? 0 : 1;

            while (FadeTime < FadeDuration)
            {
                a = isVis ? FadeTime / FadeDuration : 1 - FadeTime / FadeDuration;
                img.color = new Color() { r = 1, g = 1, b = 1, a = a * targetAlpha };

                FadeTime += interval;

                yield return new WaitForSeconds(interval);
            }
            UpdateHintImageVisibility(isVis);
            img.color = new Color() { r = 1, g = 1, b = 1, a = targetAlpha };
        }

        /// <summary>
        /// Returns the nearest qualifying slot, or null with minDistance left at positive infinity.
        /// Nulls are skipped, and so is the slot the piece is already attached to. The piece must
        /// be a WhimsicalPuzzle.PuzzlePieceController, or the cast throws.
        /// </summary>
        public override BoardSlotController GetClosestBoardSlot(Templates.Games.Puzzle.PuzzlePieceController puzzlePiece, out float minDistance)
        {
            BoardSlotController closestBoardSlot = null;
            minDistance = float.PositiveInfinity;

            var puzzlePieceWhim = (WhimsicalPuzzle.PuzzlePieceController)puzzlePiece;

            foreach (var boardSlotPairs in puzzlePiece.BoardSlotPairs)
            {
                if (boardSlotPairs == null)
                {
                    continue;
                }

                if (!Snappable && boardSlotPairs as PuzzleSlotController == null)
                {
                    continue;
                }

                float distance = Vector3.Distance(puzzlePiece.transform.position, boardSlotPairs.transform.position);

                if (distance >= minDistance)
                {
                    continue;
                }

                if (puzzlePieceWhim.AttachedPuzzleSlot != null)
                {
                    if(puzzlePieceWhim.AttachedPuzzleSlot == boardSlotPairs)
                    {
                        continue;
                    }
                }

                minDistance = distance;
                closestBoardSlot = boardSlotPairs;
            }

            return closestBoardSlot;
        }

        /// <summary>
        /// Base cleanup runs first; the flash and game-end listeners from Initialize go next.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            _dto.EventManager.RemoveEventListener(TemplatePuzzleEvents.FlashHintImage, OnFlashHintImage);
            _dto.EventManager.RemoveEventListener(TemplatePuzzleEvents.PlayStateEnded, OnGameEnded);
        }
    }
}
