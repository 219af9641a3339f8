/*
 * Mirrors the player's remaining chances on a row of toggles. A new game turns every toggle on,
 * and each update switches toggles off from the end or on from the start until the stored count
 * matches the new one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.SnowballFight.Ui
{
    public class Panel_Chances : MonoBehaviour
    {
        [Header("References")] [SerializeField]
        private Transform chancesContent;
        
        [Header("Properties")]
        [SerializeField] private List<Toggle> uiChances= new List<Toggle>();
        [SerializeField] private int previousChancesLeft = -1;

        private void Awake()
        {
            if (chancesContent)
            {
                // Toggles are taken in hierarchy order, which decides which end loses chances
                // first.
                uiChances = chancesContent.GetComponentsInChildren<Toggle>().ToList();
            }
            else
            {
                uiChances = GetComponentsInChildren<Toggle>().ToList();
            }

            SnowballFightManager.OnChancesLeftUpdate += SnowballFightManager_OnChancesLeftUpdate;
            SnowballFightManager.OnNewGame += SnowballFightManager_OnNewGame;
        }

        private void OnDestroy()
        {
            SnowballFightManager.OnChancesLeftUpdate -= SnowballFightManager_OnChancesLeftUpdate;
            SnowballFightManager.OnNewGame -= SnowballFightManager_OnNewGame;
        }

        private void SnowballFightManager_OnNewGame(int startingLives)
        {
            uiChances.ForEach(c => c.isOn = true);
            // The stored count takes the manager's value, not the toggle count, so the two can
            // differ.
            previousChancesLeft = startingLives;
        }

        private void SnowballFightManager_OnChancesLeftUpdate(int livesLeft)
        {
            // Case: lives descreased
            if (previousChancesLeft > livesLeft)
            {
                while (previousChancesLeft != livesLeft)
                {
                    // Example: a stored count of 3 and livesLeft of 1 turn off the last two lit
                    // toggles.
                    var uiChance = uiChances.LastOrDefault(c => c.isOn);

                    if (!uiChance)
                    {
                        // With no lit toggle left, the loop stops and the stored count stays above
                        // livesLeft.
                        break;
                    }
                    
                    uiChance.isOn = false;
                    previousChancesLeft -= 1;
                }
            }
            // Case: lives increased
            else if (previousChancesLeft < livesLeft)
            {
                while (previousChancesLeft != livesLeft)
                {
                    // Toggles are lit again from the first unlit one, so gaps fill from the start.
                    var uiChance = uiChances.FirstOrDefault(c => !c.isOn);

                    if (!uiChance)
                    {
                        break;
                    }
                    
                    uiChance.isOn = true;
                    previousChancesLeft += 1;
                }
            }
        }
    }
}
