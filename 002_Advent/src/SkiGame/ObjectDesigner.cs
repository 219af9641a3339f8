/*
 * Mouse-driven editor for placing level objects. A left press picks the LevelEncoderObject under
 * the cursor, cloning it first when it is a palette source, and drags it until release. A right
 * press deletes placed copies, and space stamps a copy while dragging. The last picked object
 * drives the three frequency sliders and an indicator, and the sliders are locked while nothing is
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SkiGame
{
	public class ObjectDesigner : MonoBehaviour
	{
		public Transform bounds;
		private GameObject current;
		private LevelEncoderObject lastMoved;
        public Slider easyFrequencySlider;
        public Slider mediumFrequencySlider;
        public Slider hardFrequencySlider;
		private bool dragging;
		public GameObject lastMovedIndicator;

		// Update is called once per frame
		void Update()
		{
			//When pressing it finds the object you clicked on
			if (Input.GetMouseButtonDown(0))
			{
				current = FindObject();
				if(current == null)
				{
					// Returning here also skips the rest of this frame's input handling and
					// indicator update.
					return;
				}
				if (current.GetComponent<LevelEncoderObject>().parent == true)
				{
					// The palette source stays in place, and the drag continues with the fresh
					// copy that Duplicate stores in current.
					Duplicate();
				}
				lastMoved = current.GetComponent<LevelEncoderObject>();
				SetSliderFrequencies();
                dragging = true;
			}

			//If you Right click it destroys the object
			if (Input.GetMouseButtonDown(1))
			{
				current = FindObject();
				if (current == null)
				{
					return;
				}
				if(current.GetComponent<LevelEncoderObject>().parent == true)
				{
					return;
				}
				// Palette sources were excluded above; once lastMoved is destroyed it compares
				// equal to null, which parks the indicator and locks the sliders.
				Destroy(current);
			}

			//When you let go it drops the object
			if (Input.GetMouseButtonUp(0))
			{
				current = null;
				dragging = false;
			}

			if(dragging && current != null)
			{
				var pos = Input.mousePosition;
				// ScreenToWorldPoint needs a depth, here 10 units in front of the camera.
				pos.z = 10f;
				current.transform.position = Camera.main.ScreenToWorldPoint(pos);
				if (Input.GetKeyDown("space"))
				{
					// The copy takes over the drag, and the previous object stays where it was.
					Duplicate();
				}
			}

			if(lastMoved != null)
			{
				lastMovedIndicator.transform.position = lastMoved.transform.position;
				UnlockFrequencies();
			}
			else
			{
				// Parks the indicator at a distant point instead of disabling it.
				lastMovedIndicator.transform.position = new Vector3(1000, 100, 0);
				LockFrequencies();
			}
		}

		GameObject FindObject()
		{
			// Only colliders whose GameObject has a LevelEncoderObject count, and the first
			// overlap Physics2D returns is used.
			Collider2D col = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
			if (col != null)
			{
				Debug.Log(col.gameObject.name);
				if (col.gameObject.GetComponent<LevelEncoderObject>() != null)
				{
					return col.gameObject;
				}
			}
			return null;
		}

		void Duplicate()
		{
			GameObject newObject = Instantiate(current);
			newObject.transform.parent = bounds;
			newObject.transform.position = current.transform.position;
			newObject.transform.rotation = current.transform.rotation;
			newObject.GetComponent<LevelEncoderObject>().parent = false;
			current = newObject;
		}

        private void SetSliderFrequencies()
        {
            easyFrequencySlider.value = lastMoved.easyFreq;
            mediumFrequencySlider.value = lastMoved.mediumFreq;
            hardFrequencySlider.value = lastMoved.hardFreq;
        }

        public void SetEasyFrequency()
        {
			lastMoved.easyFreq = easyFrequencySlider.value;
        }

        public void SetMediumFrequency()
        {
            lastMoved.mediumFreq = mediumFrequencySlider.value;
        }

        public void SetHardFrequency()
        {
            lastMoved.hardFreq = hardFrequencySlider.value;
        }

		void LockFrequencies()
        {
			easyFrequencySlider.interactable = false;
            mediumFrequencySlider.interactable = false;
            hardFrequencySlider.interactable = false;
        }

		void UnlockFrequencies()
        {
			easyFrequencySlider.interactable = true;
            mediumFrequencySlider.interactable = true;
            hardFrequencySlider.interactable = true;
        }
	}
}
