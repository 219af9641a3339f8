/*
 * Lets the user right-click a tan in the editor to remove it and shows the tan count. Every frame
 * it checks, in order, that the pointer is not over UI, that the input state machine is enabled
 * and neutral, that a world mouse position exists and that a tan lies under it. Only when all pass
 * is the delete tooltip shown and a right-click passed to the piece manager. The count text
 * refreshes on Start and whenever the piece manager raises its static count event.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

namespace Advent.Tangrams {
    public class PiecePanel : MonoBehaviour {
        public TangramEditorPieceManager editorPieceManager;
        public TangramPieceController pieceController;

        public TMP_Text tanCountText;

        [Header("Delete Piece Tooltip")]
        public Canvas canvas;
        public RectTransform deleteToolTip;
        public RectTransform deleteToolTipBox;

        private void Awake()
        {
            TangramEditorPieceManager.OnLevelPieceCountChanged += PrintTanCount;
        }

        private void OnDestroy()
        {
            TangramEditorPieceManager.OnLevelPieceCountChanged -= PrintTanCount;
        }

        private void Start()
        {
            PrintTanCount();
        }


        private void Update() {
            RemoveTanUnderMouse();
        }

        private void RemoveTanUnderMouse()
        {
            // Each early return hides the tooltip, so it never lingers after the pointer leaves a
            // tan or the input state changes.
            if (EventSystem.current.IsPointerOverGameObject())
            {
                HideToolTip();
                return;
            }

            if (!TangramInputController.instance.StateMachineEnabled || !TangramInputController.instance.AtNeutralState())
            {
                HideToolTip();
                return;
            }

            if (!TangramInputController.instance.GetMouseWorldPosition(out Vector3 mousePosition))
            {
                HideToolTip();
                return;
            }

            Tan tan = pieceController.GetTanAtPoint(mousePosition);

            if (!tan)
            {
                HideToolTip();
                return;
            }

            ShowToolTip();

            // Mouse button 1 is the right button; GetMouseButtonDown fires only on the frame it is
            // pressed, so one click removes one tan.
            if (Input.GetMouseButtonDown(1))
            {
                editorPieceManager.RemovePiece(tan);
            }
        }

        private void ShowToolTip()
        {
            // The tooltip is skipped entirely unless all three references are set.
            if (deleteToolTip && canvas && deleteToolTipBox)
            {
                Vector2 locPoint;
                // A null camera is what this utility expects for a screen-space overlay canvas;
                // the result places the tooltip at the mouse in canvas-local units.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, null, out locPoint);

                deleteToolTip.anchoredPosition = locPoint;

                float boxOffsetX = 0;
                // Offsetting by the box's negative height puts the box directly below the tooltip
                // anchor.
                float boxOffsetY = -deleteToolTipBox.sizeDelta.y;

                deleteToolTipBox.anchoredPosition = new Vector2(boxOffsetX, boxOffsetY);
                deleteToolTip.gameObject.SetActive(true);
            }
        }

        private void HideToolTip()
        {
            if (deleteToolTip)
            {
                deleteToolTip.gameObject.SetActive(false);
            }
        }

        private void PrintTanCount()
        {
            if (tanCountText) {
                tanCountText.text = $"Tans: {pieceController.tans.Count}";
            }
        }
    }
}
