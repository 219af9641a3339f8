/*
 * Base for a stacked sprite dropdown. Awake instantiates one element per location sprite, stacked
 * at the closed spacing, then lets the subclass apply defaults. Opening spreads the elements apart
 * and enables their colliders while disabling the dropdown's own, and closing reverses this.
 * Choosing a value, by index or by location, stores it, asks the subclass to save, closes the
 * dropdown and raises the change event with the old and new values.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Builder
{
    public abstract class BuilderDropdown : MonoBehaviour
    {
        public delegate void DropdownValueChanged(BuilderDropdown spriteDropdown, int previousValue, int newValue);
        public delegate void DropdownOpenStateChanged(BuilderDropdown spriteDropdown, bool isOpen);

        public event DropdownValueChanged OnDropdownValueChanged;
        public event DropdownOpenStateChanged OnDropdownOpenStateChanged;

        /// <summary>
        /// Clickable area of the closed dropdown, disabled while it is open so clicks reach the
        /// element colliders instead.
        /// </summary>
        [SerializeField] private new Collider2D collider;
        [SerializeField] private BuilderDropdownElement dropdownElementPrefab;
        [Header("References")]
        [SerializeField] protected string fileName = "BuilderDataX";

        [SerializeField] private List<LocationSprite> locationSprites = new();
        [SerializeField] private float closedSpacing = 1f;
        [SerializeField] private float openSpacing = 5f;
        [SerializeField] private Vector3 openingDirection = Vector3.up;

        /// <summary>
        /// Index into locationSprites of the chosen option, also matched against child order in
        /// Rearrange.
        /// </summary>
        [SerializeField] protected int value;
        [SerializeField] protected bool isOpen;

        protected List<BuilderDropdownElement> dropdownElements = new();

        public int Value
        {
            get => value;
            // Assigning through Value always raises the change event when the value actually
            // changes.
            set => SetValue(value);
        }

        public bool IsOpen => isOpen;

        public int OptionsCount => locationSprites.Count;

        protected abstract void SetDefaultValues();

        protected abstract void SavePlayerPrefsValue();

        void Awake()
        {
            Setup();
        }

        private void Setup()
        {
            for (int i = 0; i < locationSprites.Count; i++)
            {
                var dropdownElement = Instantiate(dropdownElementPrefab, transform);
                dropdownElement.SetSprite(locationSprites[i].sprite);
                // Negative orders draw later elements behind earlier ones in the closed stack.
                dropdownElement.SetSortingOrder(-i);
                dropdownElement.DisableCollider();
                dropdownElement.Initialize(this, locationSprites[i].location);
                // Elements start stacked along openingDirection, e.g. with closedSpacing 1 element
                // 2 sits 2 units out.
                dropdownElement.transform.localPosition = closedSpacing * i * openingDirection;
                dropdownElement.gameObject.name = $"DropdownElement_{i}_{locationSprites[i].location}";
                dropdownElements.Add(dropdownElement);
            }

            SetDefaultValues();
        }

        private void Rearrange(float offset)
        {
            bool centerFound = false;

            // Uses child indices, so value lines up with an element only while the elements are
            // the transform's first children in creation order.
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);

                if (child.TryGetComponent(out BuilderDropdownElement dropdownElement))
                {
                    if (i == value)
                    {
                        child.localPosition = Vector3.zero;
                        dropdownElement.SetSortingOrder(1);
                        centerFound = true;
                    }
                    else
                    {
                        // Children before the selected one shift one slot further out to leave the
                        // origin free: with value 2 and offset 5, children 0 and 1 sit at 5 and
                        // 10, and child 3 at 15.
                        child.localPosition = offset * (i + (centerFound ? 0 : 1)) * openingDirection;
                        dropdownElement.SetSortingOrder(-i);
                    }
                }
            }
        }

        public void OpenDropdown()
        {
            Rearrange(openSpacing);
            dropdownElements.ForEach(de => de.EnableCollider());
            collider.enabled = false;
            isOpen = true;
            OnDropdownOpenStateChanged?.Invoke(this, isOpen);
        }

        public void CloseDropdown()
        {
            Rearrange(closedSpacing);
            dropdownElements.ForEach(de => de.DisableCollider());
            collider.enabled = true;
            isOpen = false;
            OnDropdownOpenStateChanged?.Invoke(this, isOpen);
        }

        public void SetValue(int newValue, bool throwEvent = true)
        {
            // Out-of-range or unchanged values only close the dropdown, with no save and no event.
            if (newValue < 0 || newValue >= locationSprites.Count || newValue == value)
            {
                CloseDropdown();
                return;
            }

            var previousValue = value;
            value = newValue;
            SavePlayerPrefsValue();
            CloseDropdown();

            // Passing false lets a caller change the value silently, without notifying listeners.
            if (throwEvent)
            {
                OnDropdownValueChanged?.Invoke(this, previousValue, value);
            }
        }

        /// <summary>
        /// An unknown location yields -1 and just closes. throwEvent is passed on to the index
        /// overload.
        /// </summary>
        public void SetValue(string location, bool throwEvent = true)
        {
            SetValue(dropdownElements.FindIndex(e => e.Location == location), throwEvent);
        }
    }

    /// <summary>
    /// Pairs an option's sprite with the location string that string-based selection matches on.
    /// </summary>
    [Serializable]
    public class LocationSprite
    {
        public Sprite sprite;
        public string location;
    }

}
