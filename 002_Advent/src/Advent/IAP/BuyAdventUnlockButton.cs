/*
 * Fills a purchase button's label with the local price of the advent unlock product and starts
 * that purchase on click, both through the IAP singleton. Start reads the product id and sets the
 * label once, then registers the click listener.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace Advent.IAP
{
    public class BuyAdventUnlockButton : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text buttonLabel;

        /// <summary>
        /// Filled from IAPStore.adventProductId during setup, and read both when building the label
        /// and in BuyAdventUnlock.
        /// </summary>
        private string currentProductId;

        private void Start()
        {
            SetupButton();
        }

        private void SetupButton()
        {
            UpdateButtonLabelBasedOnPrice();
            Button button = GetComponent<Button>();

            button.onClick.AddListener(() =>
            {
                BuyAdventUnlock();
            });
        }

        private void UpdateButtonLabelBasedOnPrice()
        {
            if (IAP.Instance == null) { return; }
            SetCurrentProductId();
            buttonLabel.SetText("Buy now for " + IAP.Instance.GetLocalPriceOfIAP(currentProductId));
        }


        private void SetCurrentProductId()
        {
            if (IAP.Instance == null) { return; }
            currentProductId = IAPStore.adventProductId;
        }


        public void BuyAdventUnlock()
        {
            IAP.Instance.Purchase(currentProductId);
        }

    }

}
