/*
 * Drives a book UI shown one spread at a time. Start interleaves the BookPage components found
 * under the left and right anchors into one list, then opens or closes according to initialState
 * and may jump to a requested page. A spread is an even index on the left anchor plus the next
 * page on the right, and all other pages are hidden. Covers replace the page container while they
 * show, the prev and next buttons follow whether a further page or cover exists, and transitions
 * play clips from an optional BookSFXList.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core.Books {
    public class Book : MonoBehaviour {
        public enum BookInitialState {
            Open,
            Closed
        }

        #region Fields
        public BookUIElements bookUI;
        
        /// <summary>
        /// When true, PrevPage on the first spread shows the cover instead of staying put, and the
        /// previous button stays visible there; enableBackCover does the same for NextPage on the
        /// last spread.
        /// </summary>
        public bool enableFrontCover = true;
        public bool enableBackCover = false;

        public BookInitialState initialState = BookInitialState.Closed;
        
        public bool automaticallyScaleByAspectRatio = true;

        /// <summary>
        /// Set only by GoToPage, which keeps it even and between 0 and GetMaxPageNumber; showing a
        /// cover leaves it unchanged.
        /// </summary>
        [HideInInspector]
        public int currentPage;

        /// <summary>
        /// Shared by every Book: the first one to start with a value above 0 jumps there and resets
        /// it to -1, so the request is used once.
        /// </summary>
        public static int JumpToPageOnStart = -1;

        protected bool bookOpened = false;

        /// <summary>
        /// GatherPages fills this so that even indices come from the left anchor and odd ones from
        /// the right, as long as both anchors hold equal counts.
        /// </summary>
        protected List<BookPage> bookPages = new List<BookPage>();

        private BookSFXList bookSFXList;
        #endregion
        
        #region Staple functions
        /// <summary>
        /// Pages are gathered first because Open and Close both go through GoToPage, which indexes
        /// bookPages.
        /// </summary>
        protected virtual void Start() {
            GatherPages();

            if (initialState == BookInitialState.Open) {
                Open();
            }
            else {
                Close();
            }

            if (JumpToPageOnStart > 0) {
                GoToPage(JumpToPageOnStart);
                JumpToPageOnStart = -1;
            }

            // Fetched after the initial open or close, so those first transitions find no list and
            // play no sound.
            bookSFXList = GetComponent<BookSFXList>();
        }

        protected virtual void Update() {
            if (automaticallyScaleByAspectRatio) {
                ScaleBookByAspectRatio();
            }
        }
        #endregion
        
        #region Basic open/close
        /// <summary>
        /// GoToPage re-enables the page container through ExitCoverPage, so GoToCoverPage must run
        /// after it for the cover to end up visible.
        /// </summary>
        public void Close() {
            bookOpened = false;

            GoToPage(0);
            GoToCoverPage();
        }

        public void Open() {
            bookOpened = true;

            ExitCoverPage();
            GoToPage(0);
            
            PlaySound_OpenBook();
        }

        public void Toggle() {
            if (bookOpened) {
                Close();
            }
            else {
                Open();
            }
        }
        #endregion

        #region Cover & Back Cover
        
        public void GoToCoverPage() {
            bookUI.coverPage.gameObject.SetActive(true);
            bookUI.backCoverPage.gameObject.SetActive(false);
            bookUI.bookGameObject.SetActive(false);
            
            PlaySound_GoToCover();
        }

        public void GoToBackCoverPage() {
            bookUI.coverPage.gameObject.SetActive(false);
            bookUI.backCoverPage.gameObject.SetActive(true);
            bookUI.bookGameObject.SetActive(false);
            
            PlaySound_GoToBackCover();
        }

        public void ExitCoverPage() {
            bookUI.coverPage.gameObject.SetActive(false);
            bookUI.backCoverPage.gameObject.SetActive(false);
            bookUI.bookGameObject.SetActive(true);
        }
        #endregion
        
        #region SFX
        public void PlaySound_PageTurn()
        {
            if (bookSFXList != null)
            {
                PlaySound(bookSFXList.pageTurn, "PageTurn");
            }
        }
        
        private void PlaySound_OpenBook() {
            if (bookSFXList != null) {
                PlaySound(bookSFXList.openBook, "OpenBook");
            }
        }
        
        private void PlaySound_GoToCover() {
            if (bookSFXList != null) {
                PlaySound(bookSFXList.goToCover, "GoToCover");
            }
        }
        
        private void PlaySound_GoToBackCover() {
            if (bookSFXList != null) {
                PlaySound(bookSFXList.goToBackCover, "GoToBackCover");
            }
        }
        
        protected void PlaySound(AudioClip clip, string key = null) {
            if (clip == null) {
                return;
            }

            SFXPlayer.instance.PlaySFXInterruptable(clip, key);
        }
        #endregion
        
        #region Next & Prev
        public virtual void NextPage() {
            int maxPageNumber = GetMaxPageNumber();
            // On the last spread the back cover, if enabled, is shown instead of a turn; otherwise
            // the Min below keeps the book on that spread.
            if (maxPageNumber == currentPage && enableBackCover) {
                GoToBackCoverPage();
                return;
            }
            
            // Steps one spread. With 7 pages the max is 6, so from 4 the next is 6, and from 6 it
            // stays at 6.
            int nextPageNumber = Mathf.Min(currentPage + 2, maxPageNumber);
            GoToPage(nextPageNumber);
            
            PlaySound_PageTurn();
        }

        /// <summary>
        /// Mirrors NextPage: the first spread leads to the cover if enabled, and Max keeps the
        /// index from going below 0.
        /// </summary>
        public virtual void PrevPage() {
            if (currentPage == 0 && enableFrontCover) {
                GoToCoverPage();
                return;
            }

            int prevPageNumber = Mathf.Max(currentPage - 2, 0);
            GoToPage(prevPageNumber);
            
            PlaySound_PageTurn();
        }
        #endregion

        #region Page navigation
        /// <summary>
        /// Clamps, hides every page, rounds an odd index down to its spread's left page, then
        /// places that spread's two pages. With 6 pages, GoToPage(9) clamps to 4 and shows pages 4
        /// and 5, and GoToPage(3) shows 2 and 3.
        /// </summary>
        public virtual void GoToPage(int selectedPageNumber) {
            selectedPageNumber = Mathf.Clamp(selectedPageNumber, 0, GetMaxPageNumber());

            ExitCoverPage();

            foreach (BookPage page in bookPages) {
                page.gameObject.SetActive(false);
            }

            if (selectedPageNumber % 2 == 1) {
                selectedPageNumber = Mathf.Max(selectedPageNumber - 1, 0);
            }
            currentPage = selectedPageNumber;

            TogglePrevNextButtonsBasedOnPage();

            // With no pages, or an odd page count on the last spread, one or both anchors are left
            // empty.
            if (currentPage < bookPages.Count) {
                MovePageToPosition(bookPages[currentPage], bookUI.leftPagePosition);
            }

            if (currentPage + 1 < bookPages.Count) {
                MovePageToPosition(bookPages[currentPage+1], bookUI.rightPagePosition);
            }
        }

        /// <summary>
        /// An ID that matches no page falls back to the first spread instead of leaving the book
        /// where it was.
        /// </summary>
        public virtual void GoToPageID(string ID) {
            int pageIndex = PageIDToPageIndex(ID);
            if (pageIndex == -1) {
                ExitCoverPage();
                GoToPage(0);
            }
            else {
                ExitCoverPage();
                GoToPage(pageIndex);
            }
        }

        /// <summary>
        /// Each button's visibility follows its interactable flag, so a disabled button is also
        /// hidden; with a cover enabled on that side the button stays available because it leads to
        /// the cover.
        /// </summary>
        protected virtual void TogglePrevNextButtonsBasedOnPage() {
            if (!enableBackCover) {
                int maxPageNumber = GetMaxPageNumber();
                bookUI.nextButton.interactable = currentPage != maxPageNumber;
            }
            else {
                bookUI.nextButton.interactable = true;
            }
            bookUI.nextButton.gameObject.SetActive(bookUI.nextButton.interactable);


            if (enableFrontCover) {
                bookUI.prevButton.interactable = true;
            }
            else {
                bookUI.prevButton.interactable = currentPage != 0;
            }
            bookUI.prevButton.gameObject.SetActive(bookUI.prevButton.interactable);
        }
        #endregion
        
        #region Hook up pages
        /// <summary>
        /// Against the 1.75 threshold, a 16:9 screen (about 1.78) keeps full scale, while 16:10
        /// (1.6) or 4:3 (about 1.33) shrinks the book to 0.8.
        /// </summary>
        private void ScaleBookByAspectRatio() {
            float ratio = (float)Screen.width / (float)Screen.height;
            float targetRatio = 1.75f;
            if (ratio < targetRatio) {
                bookUI.bookGameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            }
            else {
                bookUI.bookGameObject.transform.localScale = Vector3.one;
            }
        }
        
        private void GatherPages() {
            List<BookPage> leftPages = new List<BookPage>();
            List<BookPage> rightPages = new List<BookPage>();

            // Passing true includes inactive objects, so pages disabled in the scene are still
            // gathered.
            BookPage[] leftPageChildren = bookUI.leftPagePosition.GetComponentsInChildren<BookPage>(true);
            BookPage[] rightPageChildren = bookUI.rightPagePosition.GetComponentsInChildren<BookPage>(true);

            foreach (var leftPageChild in leftPageChildren) {
                leftPages.Add(leftPageChild);
            }

            foreach (var rightPageChild in rightPageChildren) {
                rightPages.Add(rightPageChild);
            }

            // Alternates left and right until both lists are empty, giving L0, R0, L1, R1 and so
            // on. With 3 left pages and 1 right page the order is L0, R0, L1, L2, so L2 lands on
            // an odd index and shows on the right anchor.
            while (leftPages.Count > 0 || rightPages.Count > 0) {
                if (leftPages.Count > 0) {
                    bookPages.Add(leftPages[0]);
                    leftPages.RemoveAt(0);
                }
                if (rightPages.Count > 0) {
                    bookPages.Add(rightPages[0]);
                    rightPages.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Reparents the page under the anchor and zeroes its anchored position, so a page stays
        /// under whichever anchor last showed it.
        /// </summary>
        protected void MovePageToPosition(BookPage page, RectTransform pagePosition) {
            page.gameObject.SetActive(true);
            page.rectTransform.SetParent(pagePosition);
            page.rectTransform.anchoredPosition = new Vector2(0f, 0f);
        }
        
        #endregion

        #region Utils

        /// <summary>
        /// Compares IDs without regard to case through ToUpper and returns the first match, shifted
        /// to the left page of its spread, or -1 when nothing matches.
        /// </summary>
        public int PageIDToPageIndex(string ID) {
            for (int i = 0; i < bookPages.Count; i++) {
                if (bookPages[i].pageID.ToUpper() == ID.ToUpper()) {
                    if (i % 2 == 1) {
                        return i - 1; //always go to left page if right page is found
                    }
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gives the largest even index in the list: 6 pages give 5/2*2 = 4, 5 pages give 4, and 0
        /// or 1 page give 0.
        /// </summary>
        protected virtual int GetMaxPageNumber() {
            return Mathf.Max(bookPages.Count - 1, 0) / 2 * 2;
        }
        #endregion
    }
}
