/*
 * Keeps a group of dropdowns as a permutation. When one takes a value another holds, that other
 * silently takes the first one's previous value, and opening one closes any others that are open.
 * Start subscribes to both events only when each dropdown has exactly as many options as there are
 * dropdowns, and OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Advent.Builder
{
    public class BuilderDropdownSyncer : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private List<BuilderDropdown> builderDropdowns = new();

        protected virtual void Start()
        {
            //Check if every dropdown has one option per dropdown
            if (builderDropdowns.Any(sd => sd.OptionsCount != builderDropdowns.Count))
            {
                return;
            }

            foreach (var builderDropdown in builderDropdowns)
            {
                builderDropdown.OnDropdownValueChanged += BuilderDropdown_OnDropdownValueChanged;
                builderDropdown.OnDropdownOpenStateChanged += BuilderDropdown_OnDropdownOpenStateChanged;
            }
        }

        protected virtual void OnDestroy()
        {
            foreach (var builderDropdown in builderDropdowns)
            {
                builderDropdown.OnDropdownValueChanged -= BuilderDropdown_OnDropdownValueChanged;
                builderDropdown.OnDropdownOpenStateChanged -= BuilderDropdown_OnDropdownOpenStateChanged;
            }
        }

        protected virtual void BuilderDropdown_OnDropdownValueChanged(BuilderDropdown spriteDropdown, int previousValue, int newValue)
        {
            // Example: A goes from 0 to 2 while B holds 2, so B is set to 0 with throwEvent false
            // and no further swap chain starts.
            var otherDropdown = builderDropdowns.FirstOrDefault(sd => sd.Value == newValue && sd != spriteDropdown);

            otherDropdown?.SetValue(previousValue, false);
        }

        protected virtual void BuilderDropdown_OnDropdownOpenStateChanged(BuilderDropdown spriteDropdown, bool isOpen)
        {
            if (!isOpen)
            {
                return;
            }

            // Closing raises the event with isOpen false, which returns early, so this does not
            // recurse.
            var openDropdowns = builderDropdowns.Where(sd => sd != spriteDropdown && sd.IsOpen);

            foreach (var builderDropdown in openDropdowns)
            {
                builderDropdown.CloseDropdown();
            }
        }
    }
}
