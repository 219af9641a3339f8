/*
 * Charges a powerup icon by counting merges reported through GameManager.OnPieceCombination and
 * reports clicks through the ActivatePowerup and DeactivatePowerup delegates that GameManager
 * assigns. Once the counter reaches the cooldown, each click toggles between the selected and
 * enabled sprites. OnNewGame resets the charge, and subclasses can change the icon handling and
 * OnPowerupUsed.
 */
using UnityEngine;
using Advent.Core;
using UnityEngine.UI;

namespace Advent.Games.SantaDrop
{
    public class Powerup : MonoBehaviour
    {
        [SerializeField] private int cooldown = 10;
        [SerializeField] protected Image myImage;
        [SerializeField] protected Sprite enabledSprite;
        [SerializeField] protected Sprite selectedSprite;
        protected bool isActive = false;
        protected bool isUsable = false;
        protected int mergeCounter = 0;
        /// <summary>
        /// Working copy of the cooldown, taken in Awake.
        /// </summary>
        private int _cooldown = 10;

        public int MergeCounter
        {
            get
            {
                return mergeCounter;
            }
        }

        public delegate void PowerupStateChange();

        public PowerupStateChange ActivatePowerup;
        public PowerupStateChange DeactivatePowerup;

        protected GameManager gameManager;

        protected virtual void Awake()
        {
            // Static events are joined here and left in OnDestroy, so destroyed instances are not
            // called.
            GameManager.OnNewGame += OnNewGame;
            GameManager.OnPieceCombination += OnPieceCombination;
            _cooldown = cooldown;
        }

        public void Init(GameManager manager)
        {
            gameManager = manager;
        }

        private void OnNewGame()
        {
            DisablePowerupIcon();
            isActive = false;
            isUsable = false;
            mergeCounter = 0;
        }

        public virtual void OnClick()
        {
            // Clicks do nothing until the charge is full.
            if (!isUsable)
            {
                return;
            }

            // The sprite changes first, then the delegate runs; the flag flips last.
            if (isActive)
            {
                EnablePowerupIcon();
                DeactivatePowerup?.Invoke();
            }
            else
            {
                ActivatePowerupIcon();
                ActivatePowerup?.Invoke();
            }

            isActive = !isActive;
        }

        private void OnPieceCombination(int pieceType, int newType)
        {
            // Every merge counts once, whatever the types.
            mergeCounter += 1;
            UpdatePowerUpState();
        }

        public void SetCurrentMergeCount(int mergeCount)
        {
            // Used when loading; the fill and usable state update at once.
            mergeCounter = mergeCount;
            UpdatePowerUpState();
        }

        private void UpdatePowerUpState()
        {
            if (mergeCounter >= _cooldown)
            {
                isUsable = true;
                myImage.fillAmount = 1f;
                EnablePowerupIcon();
            }
            else
            {
                // The float cast avoids integer division: 4 merges of a cooldown of 10 gives a
                // fill of 0.4.
                myImage.fillAmount = (float)mergeCounter / _cooldown;
            }
        }

        protected virtual void OnPowerupUsed()
        {
            // Empties the charge and returns the icon to its faded, unusable look.
            mergeCounter = 0;
            isActive = false;
            isUsable = false;
            DisablePowerupIcon();
        }

        protected virtual void ActivatePowerupIcon()
        {

            myImage.sprite = selectedSprite;
            myImage.color = Color.white;
        }

        protected virtual void EnablePowerupIcon()
        {
            myImage.sprite = enabledSprite;
            myImage.color = Color.white;
        }

        protected virtual void DisablePowerupIcon()
        {
            myImage.sprite = enabledSprite;
            myImage.color = new Color(1, 1, 1, 0.5f);
            myImage.fillAmount = 0;
        }

        protected virtual void OnDestroy()
        {
            GameManager.OnNewGame -= OnNewGame;
            GameManager.OnPieceCombination -= OnPieceCombination;
        }

        public void ToggleDebugMode(bool active)
        {
        }
    }
}
