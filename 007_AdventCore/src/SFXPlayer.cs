/*
 * Plays sound effects through a persistent singleton reached via instance, which finds or spawns
 * the player and keeps it across scene loads. One-shot sounds share a single AudioSource, and each
 * clip name is tracked for the clip's length so a caller can refuse to stack the same sound.
 * Interruptable sounds each get a pooled AudioSource keyed by clip or by a caller key, so
 * replaying a key restarts its source instead of layering. Update returns finished sources to the
 * pool. Clip lists can be sampled at random, in order or shuffled, with each list's position held
 * in a selector that expires after ten seconds without use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Advent.Core
{
    public class SFXPlayer : MonoBehaviour
    {
        [SerializeField]
        private AudioSource sfxSource;

        [Header("Interruptable SFX Settings")]
        [SerializeField]
        private GameObject interruptableSFXPrefab;

        [SerializeField]
        private int interruptableSFXPoolSize = 5;

        /// <summary>
        /// Idle interruptable sources. Sources move from here into
        /// activeInterruptableSFXAudioSources when played and back when finished, so each source
        /// sits in exactly one of the two.
        /// </summary>
        private List<AudioSource> interruptableSFXAudioSourcesPool;
        private Dictionary<object, AudioSource> activeInterruptableSFXAudioSources;

        // helper list for disposign of audiosources
        private List<object> inactiveSources = new List<object>();

        public static SFXPlayer instance
        {
            get
            {
                if (sfxPlayer == null)
                {
                    // Lookup order is the cached field, then any SFXPlayer in the loaded scenes,
                    // then a fresh copy of the "Prefabs/SFX Player" prefab from Resources.
                    sfxPlayer = FindFirstObjectByType(typeof(SFXPlayer)) as SFXPlayer;
                    if (!sfxPlayer)
                    {
                        GameObject obj = Instantiate(Resources.Load("Prefabs/SFX Player")) as GameObject;
                        obj.name = "SFX Player";
                        sfxPlayer = obj.GetComponent<SFXPlayer>();
                        // Called directly so the pool exists before the new instance is returned;
                        // if Unity already ran Awake during Instantiate, awakeAlreadyCalled makes
                        // this a no-op.
                        sfxPlayer.Awake();                     
                    }
                }
                return sfxPlayer;
            }
        }

        private static SFXPlayer sfxPlayer;

        private bool awakeAlreadyCalled = false;

        private void Awake()
        {
            if (awakeAlreadyCalled)
            {
                return;
            }

            // if another of these exists, destroy it.
            // preventing duplicates
            if (FindObjectsByType<SFXPlayer>(FindObjectsSortMode.None).Length != 1)
            {             
                Destroy(gameObject);
            }
            else
            {                
                DontDestroyOnLoad(gameObject);
                sfxPlayer = this;

                // create the pool of interruptable SFX audio sources
                interruptableSFXAudioSourcesPool = new List<AudioSource>();
                activeInterruptableSFXAudioSources = new Dictionary<object, AudioSource>();

                // Prefills interruptableSFXPoolSize sources, 5 by default; more are created on
                // demand when the pool runs dry.
                for (int i = 0; i < interruptableSFXPoolSize; i++)
                {
                    AudioSource a = Instantiate(interruptableSFXPrefab, gameObject.transform).GetComponent<AudioSource>();

                    interruptableSFXAudioSourcesPool.Add(a);
                }
            }

            awakeAlreadyCalled = true;
        }

        private void Update()
        {
            // watch if any of our currently active interruptable SFX sources are finished playing.
            foreach (object key in activeInterruptableSFXAudioSources.Keys)
            {
                if (!activeInterruptableSFXAudioSources[key].isPlaying)
                {
                    inactiveSources.Add(key);
                }
            }

            // then put them back in the pool.
            foreach (object key in inactiveSources)
            {
                AudioSource a = activeInterruptableSFXAudioSources[key];
                activeInterruptableSFXAudioSources.Remove(key);
                interruptableSFXAudioSourcesPool.Add(a);
            }

            AutoCleanExpiredClipSelectors();

            // clear up this helper list
            inactiveSources.Clear();
        }

        /// <summary>
        /// Play a sound.
        /// Invokes a coroutine to ensure that another sound cannot overlap it.
        /// </summary>
        /// <param name="clip">Sound Effect to play.</param>
        public void PlayOneShot(AudioClip clip)
        {
            if(sfxSource == null)
            {
                return;
            }

            // A name is added on each play and removed once per play after clip.length seconds.
            // Two overlapping plays of one clip leave its name listed until the second play's
            // timer ends.
            currentlyPlayingSFX.Add(clip.name);
            sfxSource.PlayOneShot(clip);
            StartCoroutine(RemoveSound(clip));
        }


        /// <summary>
        /// Plays an interruptable sound.
        /// </summary>
        /// <param name="clip">The Audio Clip to play.</param>
        /// <param name="key">An optional key to identify the sound effect as unique.</param>
        public void PlaySFXInterruptable(AudioClip clip, object key = null)
        {
            if (clip == null)
            {
                return;
            }

            // default to the clip being the unique key.
            if (key == null)
            {
                // With no key, the clip itself is the key, so replaying the same clip restarts its
                // source rather than starting a second one.
                key = clip;
            }

            // if this key is already active, then replay the current audio source
            if (activeInterruptableSFXAudioSources.ContainsKey(key))
            {
                // A reused key may carry a different clip; the same source stops and plays the new
                // clip, so at most one sound per key is heard.
                AudioSource currentlyPlaying = activeInterruptableSFXAudioSources[key];
                currentlyPlaying.Stop();
                currentlyPlaying.clip = clip;
                currentlyPlaying.Play();
                
                return;
            }

            // otherwise grab a new audio source

            AudioSource a;

            if (interruptableSFXAudioSourcesPool.Count > 0)
            {
                // Takes the last pooled entry.
                a = interruptableSFXAudioSourcesPool[interruptableSFXAudioSourcesPool.Count - 1];
                interruptableSFXAudioSourcesPool.Remove(a);
            }
            else
            {
                // When the pool is empty, a new source is made; it joins the pool after finishing,
                // so the pool can grow past its initial size.
                a = Instantiate(interruptableSFXPrefab, gameObject.transform).GetComponent<AudioSource>();
            }
            
            a.clip = clip;
            a.Play();
            activeInterruptableSFXAudioSources.Add(key, a);
        }

        private List<string> currentlyPlayingSFX = new List<string>();

        public void PlayOneShotOverlap(AudioClip clip, bool overlap)
        {
            // stops the same sound from being played over itself
            // this resolves the intermittent crackling while a sound clip is played over it's self multiple times over mutliple frames
            if (!overlap)
            {
                // With overlap false, a clip is skipped while any clip with the same name is still
                // within its play time.
                if (!currentlyPlayingSFX.Contains(clip.name))
                {
                    PlayOneShot(clip);
                }
            }
            else
            {
                PlayOneShot(clip);
            }
        }
        IEnumerator RemoveSound(AudioClip clip)
        {
            yield return new WaitForSeconds(clip.length);
            currentlyPlayingSFX.Remove(clip.name);
        }

        public void PlayAddressableSFX(AsyncOperationHandle<AudioClip> obj)
        {
            if (obj.Result != null)
            {
                PlayOneShot(obj.Result);
            }
        }

        public void LoadAndPlaySFX(AssetReference sfx)
        {
            // PlayAddressableSFX runs when the asynchronous load completes and plays the result
            // only if it is non-null.
            Addressables.LoadAssetAsync<AudioClip>(sfx).Completed += PlayAddressableSFX;
        }

        public enum SelectMode
        {
            Random,
            InOrder,
            Shuffle
        }

        /// <summary>
        /// Selection state is kept per list instance, so passing the same list object each time is
        /// what makes InOrder and Shuffle advance.
        /// </summary>
        public void PlayOneShot(IList<AudioClip> clips, SelectMode selectMode = SelectMode.Random)
        {
            AudioClip selectedClip = SelectClipFromList(clips, selectMode);

            PlayOneShot(selectedClip);
        }


        public void PlaySFXInterruptable(IList<AudioClip> clips, object key = null, SelectMode selectMode = SelectMode.Random)
        {
            AudioClip selectedClip = SelectClipFromList(clips, selectMode);

            PlaySFXInterruptable(selectedClip, key);
        }

        [System.Serializable]
        class ClipSelector
        {
            public IList<AudioClip> clips;

            public const float LIFETIME = 10f; // seconds

            public float expireTimer; // seconds

            public ClipSelector(IList<AudioClip> clips)
            {
                this.clips = clips;
                expireTimer = LIFETIME;
                // Starts at -1 so the first increment yields index 0.
                inOrderIndex = -1;
                GenerateShuffleList(clips.Count);
            }

            public void ResetExpireTimer()
            {
                expireTimer = LIFETIME;
            }

            // in order list variables.
            public int inOrderIndex;

            // shuffle list variables
            public List<int> shuffleList = new List<int>();

            private void GenerateShuffleList(int size)
            {
                if (shuffleList == null)
                {
                    shuffleList = new List<int>();
                }
                
                shuffleList.Clear();

                for (int i = 0; i < size; i++)
                {
                    shuffleList.Add(i);
                }

                shuffleList.Shuffle();
            }

            public int GetInOrderIndex()
            {
                // The pre-increment comes before the modulo: with 3 clips, calls return 0, 1, 2,
                // 0. An empty list makes the modulo throw DivideByZeroException.
                inOrderIndex = ++inOrderIndex % clips.Count;
                return inOrderIndex;
            }

            public int GetShuffleIndex()
            {
                // Rebuilds the order if the list changed size since the last call.
                if (shuffleList.Count!= clips.Count)
                {
                    GenerateShuffleList(clips.Count);
                }

                // On the first call, -1 becomes 0, so the order from the constructor is used as
                // is. Once the index passes the end, the list is reordered and play restarts at 0.
                if (++inOrderIndex >= clips.Count || inOrderIndex < 0)
                {
                    int lastIndex = shuffleList[shuffleList.Count - 1];

                    shuffleList.Shuffle();

                    // this check forces avoids repeating the same sound if we hit the end of the list.
                    if (lastIndex == shuffleList[0])
                    {
                        shuffleList.SwapItems(0, shuffleList.Count - 1);
                    }

                    inOrderIndex = 0;
                }
                
                return shuffleList[inOrderIndex];
            }

            public AudioClip SelectClipFromList(SelectMode selectMode)
            {
                if (selectMode == SelectMode.InOrder)
                {
                    return clips[GetInOrderIndex()];
                }
                else if (selectMode == SelectMode.Shuffle)
                {
                    return clips[GetShuffleIndex()];
                }
                else
                {
                    // The integer overload excludes the upper bound, so this picks 0 through
                    // Count-1.
                    return clips[UnityEngine.Random.Range(0, clips.Count)];
                }
            }
        }

        /// <summary>
        /// The key is the list reference, so two distinct lists with equal contents get separate
        /// selectors.
        /// </summary>
        private Dictionary<IList<AudioClip>, ClipSelector> clipSelectorDictionary = new Dictionary<IList<AudioClip>, ClipSelector>();

        private AudioClip SelectClipFromList(IList<AudioClip> clips, SelectMode selectMode)
        {
            ClipSelector clipSelector = GetClipSelector(clips);

            return clipSelector.SelectClipFromList(selectMode);
        }

        private List<IList<AudioClip>> expiredClipSelectors = new List<IList<AudioClip>>();

        private void AutoCleanExpiredClipSelectors()
        {
            foreach (ClipSelector clipSelector in clipSelectorDictionary.Values)
            {
                // Counts down in unscaled time, so a selector still expires while Time.timeScale
                // is 0.
                clipSelector.expireTimer -= Time.unscaledDeltaTime;

                // A selector unused for LIFETIME seconds is dropped; the next use of that list
                // starts fresh at index 0 with a new shuffle.
                if(clipSelector.expireTimer <= 0)
                {
                    expiredClipSelectors.Add(clipSelector.clips);
                }
            }

            // Removal happens after the loop because the dictionary can't be modified while its
            // Values are enumerated.
            while(expiredClipSelectors.Count > 0)
            {
                clipSelectorDictionary.Remove(expiredClipSelectors[0]);
                expiredClipSelectors.RemoveAt(0);
            }
        }

        private ClipSelector GetClipSelector(IList<AudioClip> clips)
        {
            if (clipSelectorDictionary.TryGetValue(clips, out ClipSelector clipSelector))
            {
                // Each use restarts the ten-second lifetime, so a list used at least every ten
                // seconds keeps its position.
                clipSelector.ResetExpireTimer();
                return clipSelector;
            }

            ClipSelector newClipSelector = new ClipSelector(clips);
            clipSelectorDictionary.Add(clips, newClipSelector);
            return newClipSelector;
        }
    }
}
