/*
 * Randomizes every decoration cycle that the data manager lists and stores each new state under
 * its object's name. It asks for confirmation first, until the user confirms once.
 */
using UnityEngine;


public class RandomDecor : MonoBehaviour
{
	[SerializeField]
	protected Advent.Core.InteractiveObjectDataManager dataManager;

    [SerializeField]
    private Advent.Core.ConfirmModal confirmModal;
    [SerializeField]
    private bool skipModal;
    
    public void ConfirmShuffle() {
        if (!skipModal) {
            confirmModal.SetupModal(() =>
            {
                ApplyRandomDecorations();
                // Set only after a confirm, so later shuffles by this component skip the modal;
                // cancelling leaves it false.
                skipModal = true;
            },() =>
            {
                return;
            });
            confirmModal.showModal();
        } else {
            ApplyRandomDecorations();
        }
    }

    public void ApplyRandomDecorations()
    {
		foreach (GameObject ee in dataManager.Cycles) {
			// EasterEggCycle is checked first; an object with neither component is skipped and its
			// state is not updated.
			if (ee.GetComponent<EasterEggCycle>()) {
				dataManager.StateUpdate(ee.name, ee.GetComponent<EasterEggCycle>().applyRandom());
			} else if (ee.GetComponent<EasterEggCycleMultiple>()) {
				dataManager.StateUpdate(ee.name, ee.GetComponent<EasterEggCycleMultiple>().applyRandom());
			}
		}
    }
}
