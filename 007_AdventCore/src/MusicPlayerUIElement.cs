/*
 * Drives a music-player panel. At Start it finds a MusicPlayer and wires the play, previous, next,
 * loop and shuffle controls to it. Whenever the player reports loaded music, it rebuilds a
 * scrolling list of track buttons. Display titles come from a Resources text file that maps clip
 * file names to track names. After each track change, the button whose title matches the current
 * track gets the selected sprite. Tabs switch which selector and page are shown, and loop and
 * shuffle choices are saved to PlayerPrefs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core
{
    public class MusicPlayerUIElement : MonoBehaviour
    {
        /// <summary>
        /// Set only by ConnectToMusicPlayer; most other methods use it without a null check, so a
        /// player must be connected before they run.
        /// </summary>
        private MusicPlayer musicPlayer;

        public Button playButton, prevButton, nextButton;

        public Toggle loopToggle;
        public Toggle shuffleToggle;

        public RectTransform musicTrackListContent;

        /// <summary>
        /// Parallel to tabs: index i in both arrays belongs to the same tab, so tabs needs at least
        /// as many entries as selectors.
        /// </summary>
        public GameObject[] selectors;
        public GameObject[] tabs;

        public GameObject musicControls;

        public MusicPlayerUITrackButton trackButtonPrefab;

        public Sprite defaultSprite;
        public Sprite selectedSprite;
        public Sprite playButtonSprite;
        public Sprite pauseButtonSprite;

        private Image playButtonImage;

        /// <summary>
        /// Maps a clip file name to its display title and stays null until LoadMusicTrackNames
        /// finds the resource. Every name in musicClipNames must be a key here, or the track-list
        /// and highlight lookups throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, string> musicTrackNames;

        private bool startAlreadyCalled = false;

        public void Start()
        {
            // Start is public, so a manual early call followed by Unity's own call would otherwise
            // wire the listeners twice and hide the panel again.
            if (startAlreadyCalled)
            {
                return;
            }

            // Wiring happens only if a MusicPlayer already exists; otherwise the panel stays
            // unconnected until ConnectToMusicPlayer is called directly.
            MusicPlayer foundMusicPlayer = Object.FindFirstObjectByType<MusicPlayer>();

            if (foundMusicPlayer != null)
            {
                ConnectToMusicPlayer(foundMusicPlayer);
            }

            SelectTab(0);

            // disable by default
            gameObject.SetActive(false);

            startAlreadyCalled = true;
        }

        private void OnDestroy()
        {
            if (musicPlayer != null)
            {
                // Removes both handlers so later player events don't reach this destroyed panel.
                musicPlayer.OnMusicLoaded -= UpdateTrackListButtons;
                musicPlayer.OnMusicTrackChanged -= HighLightTrackButton;
            }
        }

        /// <summary>
        /// Listeners are added, never replaced, so a second call would make every button act twice.
        /// </summary>
        public void ConnectToMusicPlayer(MusicPlayer musicPlayer)
        {
            this.musicPlayer = musicPlayer;

            // go load the info for the current music track names.
            LoadMusicTrackNames();

            playButton.onClick.AddListener(TogglePlay);
            prevButton.onClick.AddListener(musicPlayer.Previous);
            nextButton.onClick.AddListener(musicPlayer.Next);

            loopToggle.onValueChanged.AddListener(OnLoopToggle);
            shuffleToggle.onValueChanged.AddListener(OnShuffleToggle);

            // These are set after the listeners are added, so if a value differs, the toggle fires
            // OnLoopToggle or OnShuffleToggle and writes the same value back to the player and
            // PlayerPrefs.
            loopToggle.isOn = musicPlayer.loop;
            shuffleToggle.isOn = musicPlayer.shuffle;

            musicPlayer.OnMusicLoaded += UpdateTrackListButtons;
            musicPlayer.OnMusicTrackChanged += HighLightTrackButton;

            playButtonImage = playButton.GetComponent<Image>();
        }

        /// <summary>
        /// The list is rebuilt before highlighting because the highlight only touches buttons that
        /// already exist.
        /// </summary>
        public void UpdateTrackListButtons ()
        {
            UpdateMusicTrackListButtons();
            HighLightTrackButton();
        }

        public void UpdateMusicTrackListButtons()
        {
            // Clears old buttons first so that a repeated load doesn't append a second copy of the
            // list.
            HelperChildren.DestroyAllChildren(musicTrackListContent);

            // build up the track list
            int index = 0;
            foreach (string musicFileName in musicPlayer.musicClipNames)        {
                // Copied per iteration because index is declared outside the loop; capturing index
                // itself would give every button the final count.
                int newTrackIndex = index;
                MusicPlayerUITrackButton newButton = Instantiate(trackButtonPrefab, musicTrackListContent);
                newButton.title.text = musicTrackNames[musicFileName];
                newButton.button.onClick.AddListener(() => { musicPlayer.LoadAndPlay(newTrackIndex); });

                index++;
            }
        }

        public void HighLightTrackButton()
        {
            // Converts the player's current index to its file name and then to its display title,
            // because buttons hold only titles.
            string selectedTrackName = musicPlayer.musicClipNames[musicPlayer.musicTrack];
            selectedTrackName = musicTrackNames[selectedTrackName];

            // Iterate through all children of the content in the scrollview and
            // set highlight for teh selected / currently played track
            foreach (Transform child in musicTrackListContent)
            {
                MusicPlayerUITrackButton c = child.GetComponent<MusicPlayerUITrackButton>();

                if (c != null)
                {
                    // Matching is by title text, so tracks that share a title are highlighted
                    // together.
                    c.background.sprite = (c.title.text == selectedTrackName) ? selectedSprite : defaultSprite;
                }
            }
        }

        public void TogglePlay()
        {
            musicPlayer.TogglePlay();
            TogglePlayButtonImage();
        }

        public void TogglePlayButtonImage()
        {
            // Read right after the player's TogglePlay, so the button shows pause while music
            // plays and play otherwise.
            if (musicPlayer.musicSource.isPlaying)
            {
                playButtonImage.sprite = pauseButtonSprite;
            }
            else
            {
                playButtonImage.sprite = playButtonSprite;
            }
        }

        // ********************************
        // Toggles
        // ********************************
        public void OnLoopToggle(bool isOn)
        {
            musicPlayer.loop = isOn;
            PlayerPrefs.SetInt("musicLoop", isOn ? 1 : 0);
        }

        public void OnShuffleToggle(bool isOn)
        {
            musicPlayer.shuffle = isOn;
            PlayerPrefs.SetInt("musicShuffle", isOn ? 1 : 0);
        }

        public void SelectTab(int tab)
        {
            // for every tab, set the appropriate State GameObject set active.
            // if set active, disable all others
            bool active;
            for (int i = 0; i < selectors.Length; i++)
            {
                // For example, SelectTab(0) activates selectors[0] and tabs[0] and turns off every
                // other pair; an out-of-range tab turns all of them off.
                active = i == tab;
                selectors[i].SetActive(active);
                tabs[i].SetActive(active);
            }

            // hide the controls if we're on the Playlist tab
            // show the controls for the Controls and Volume tabs
            if (tab == 1)
            {
                // Tab 1 hides musicControls; every other tab shows it.
                musicControls.SetActive(false);
            }
            else
            {
                musicControls.SetActive(true);
            }
        }

        // ********************************
        // Music Track List & Music Player
        // ********************************
        private void LoadMusicTrackNames()
        {
            // If no TextAsset named musicTrackNames is found in a Resources folder, the dictionary
            // stays null.
            TextAsset trackNames = Resources.Load<TextAsset>("musicTrackNames");

            if (trackNames != null)
            {
                // build up the track name list dictionary
                // which are stored in the format [filename] | [Track Name]
                string[] lines = trackNames.text.Split('\n');
                musicTrackNames = new Dictionary<string, string>();
                foreach (string line in lines)
                {
                    // Splits on the last pipe, so "a|b.ogg | Title" gives key "a|b.ogg"; lines
                    // with no pipe, such as blank ones, are skipped.
                    int splitIndex = line.LastIndexOf('|');

                    if (splitIndex < 0)
                    {
                        continue;
                    }

                    // Trim strips spaces and the carriage return left by splitting on '\n' only:
                    // "song.ogg | My Song\r" gives "song.ogg" and "My Song".
                    string musicFileName = line.Substring(0, splitIndex).Trim();
                    string trackName = line.Substring(splitIndex + 1).Trim();

                    // A repeated file name makes Add throw ArgumentException.
                    musicTrackNames.Add(musicFileName, trackName);
                }
            }
        }
    }
}
