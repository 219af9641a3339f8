using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using SolitaireEngine;

/// <summary>
/// Routes pointer and drag events to the card under the pointer; only one card is dragged at a
/// time, shared through the static DraggedInstance.
/// </summary>
public class DragDropCardsComponent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, UnityEngine.EventSystems.IEndDragHandler
{
    Vector3 _startPosition;
    Vector3 _offsetToMouse;
    float _zDistanceToCamera;

    public static GameObject DraggedInstance;
    GameObject pointerObject;

	void Start ()
	{
    }

	void Update()
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		//unity recommends using IPointerDown and IPointerUp over OnMouseUp/Down
		//reason is this method called even if not directly over the object
		//have to perform a raycast to confirm

		List<RaycastResult> raycastList = new List<RaycastResult>();

		//fill list of cards being pointed to
		EventSystem.current.RaycastAll(eventData, raycastList);

		pointerObject = null;

		for (int i = 0; i < raycastList.Count; ++i)
		{
			CardComponent card = (raycastList[i].gameObject.GetComponent<CardComponent>());
			if (card != null)
			{
				// An ace outside the talon is skipped unless a card is already selected, so the
				// raycast falls through to the next card under it.
				if (card.stack is Talon || card.card.rank != Rank.Ace || CardComponent.SelectedInstance != null)
				{
					pointerObject = raycastList[i].gameObject;
					card.OnPointerDown();

					break;
				}

			}
		}
		

		if (pointerObject == null) //If we didnt hit a card, return
			return;

		//we only care about mouse positions of the z axis for the current index of the objects in question
		//calc distance from the objects to our camera
		_startPosition = pointerObject.transform.position;
		// Depth from the camera is kept so ScreenToWorldPoint keeps the dragged card in the same
		// plane while it moves.
		_zDistanceToCamera = Mathf.Abs(_startPosition.z - Camera.main.transform.position.z);

		//assign the offset - help avoid some of the odd behavior related to mouse
		//when dragging card around (otherwise card snaps to pointer position)
		//this is an issue especially if the drag time was short (moving the mouse fast -> card lagging behind)
		_offsetToMouse = _startPosition - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _zDistanceToCamera));
	}

	public void OnPointerUp(PointerEventData eventData)
	{
        //similar to previous method
        pointerObject = null;

		// Uses the hovered list rather than a fresh raycast, with the same ace rule as pointer
		// down.
		foreach (GameObject gameObj in eventData.hovered)
        {
			CardComponent card = (gameObj.GetComponent<CardComponent>());

			if (card != null)
			{
				if (card.stack is Talon || card.card.rank != Rank.Ace || CardComponent.SelectedInstance != null)
                {
					pointerObject = gameObj;
					card.OnPointerUp();

					break;
				}
			}
        }
    }

    //Drag
	public void OnBeginDrag(PointerEventData eventData)
	{
        // pointerObject is set in OnPointerDown and cleared in OnPointerUp, so a drag only starts
        // after a card was hit.
        if (pointerObject != null)
        {
            CardComponent card = pointerObject.GetComponent<CardComponent>();
            if (card != null)
            {
                if (card.OnBeginDrag())
                {
                   DraggedInstance = pointerObject;
                }
                else
                {
                    // When the pressed card refuses the drag, the first card in its stack that
                    // accepts becomes the dragged object instead.
                    foreach (SolitaireEngine.Card c in card.stack.cards){
                        if (((GameObject)c.gameObject).GetComponent<CardComponent>().OnBeginDrag())
                        {
                            DraggedInstance = (GameObject)c.gameObject;
                            break;
                        }
                    }
                }
            }
        }
	}

	public void OnDrag(PointerEventData eventData)
	{
        // Multi-touch input is ignored so a second finger does not move the card.
        if (Input.touchCount > 1 || !DraggedInstance)
            return;

        DraggedInstance.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _zDistanceToCamera)) + _offsetToMouse;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
        if (!DraggedInstance)
            return;

        var card = DraggedInstance.GetComponent<CardComponent>();

        if (card)
        {
            card.OnEndDrag();
        }

        DraggedInstance = null;
        // The offset is cleared so a later drag never reuses a stale grab point.
        _offsetToMouse = Vector3.zero;
    }
}
