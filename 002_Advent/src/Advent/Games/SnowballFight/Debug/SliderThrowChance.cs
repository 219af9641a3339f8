/*
 * A debug control that sets the throw chance of every snowball-throwing target from one UI slider.
 * Awake collects the targets, starts the slider at the first target's value, and then writes each
 * slider change to all of them, showing it as a whole percentage.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.SnowballFight.Debug
{
    public class SliderThrowChance : MonoBehaviour
    {
        [SerializeField] private Slider slider = null;
        [SerializeField] private TextMeshProUGUI labelValue = null;

        private List<Target_ThrowingSnowball> targets = new();

        private void Awake()
        {
            // The targets are found only once here, so targets created later are not affected by
            // the slider.
            targets = FindObjectsByType<Target_ThrowingSnowball>(FindObjectsSortMode.None).ToList();
            if(targets.Count > 0)
            {
                slider.value = targets[0].ChanceToThrow;
                labelValue.text = $"{slider.value * 100:0}%";
            }
            // The listener is added after the initial value is set, so that first assignment is
            // not pushed back to the targets.
            slider.onValueChanged.AddListener(OnSliderValueChanged);
        }

        private void OnSliderValueChanged(float value)
        {
            targets.ForEach(t => t.ChanceToThrow = value);
            // The value is shown as a rounded whole percentage, so 0.256 reads "26%".
            labelValue.text = $"{value * 100:0}%";
        }
    }
}
