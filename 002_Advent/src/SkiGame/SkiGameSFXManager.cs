/*
 * Creates one AudioSource on this object for each assigned clip at Start, keyed by a fixed name,
 * with obstacle hits keyed by list index, and plays them on request by key. Unassigned clips get
 * no source, so requests for their keys play nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace SkiGame
{
	public class SkiGameSFXManager : MonoBehaviour
	{
		[System.Serializable]
		public class SoundEffectCollection
		{
			public AudioClip fishCollect;
			public AudioClip heartCollect;
			public AudioClip presentCollect;
			public AudioClip santaHatCollect;
			public List<AudioClip> obstacleHit;
			public AudioClip playerSantaHat;
		}
		
		public SoundEffectCollection sfxCollection;
		
		public AudioMixerGroup sfxMixerGroup;
		
		private Dictionary<string, AudioSource> audioSources;
		
		
		
		void Start()
		{
			audioSources = new Dictionary<string, AudioSource>();
			
			if(sfxCollection.fishCollect != null) AddAudioSourceToDictionary("FISH", sfxCollection.fishCollect);
			if(sfxCollection.heartCollect != null) AddAudioSourceToDictionary("HEART", sfxCollection.heartCollect);
			if(sfxCollection.presentCollect != null) AddAudioSourceToDictionary("PRESENT", sfxCollection.presentCollect);
			if(sfxCollection.santaHatCollect != null) AddAudioSourceToDictionary("SANTA", sfxCollection.santaHatCollect);
			
			for(int i = 0; i < sfxCollection.obstacleHit.Count; i++)
			{
				AudioClip c = sfxCollection.obstacleHit[i];
				if(c != null) AddAudioSourceToDictionary(string.Format("OBSTACLE_HIT_{0}", i), c);
			}
			
			if(sfxCollection.playerSantaHat != null) AddAudioSourceToDictionary("PLAYER_SANTA", sfxCollection.playerSantaHat);
		}
		
		/// <summary>
		/// The indexer assignment lets a repeated key replace the stored source; output goes to the
		/// mixer group only when one is set.
		/// </summary>
		AudioSource AddAudioSourceToDictionary(string key, AudioClip clip)
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.clip = clip;
			if(sfxMixerGroup) source.outputAudioMixerGroup = sfxMixerGroup;
			audioSources[key] = source;
			return source;
		}
		
		/// <summary>
		/// Stopping first means a new request cuts off the same sound if it is still playing. With
		/// reverse, pitch -1 plays it backwards from 0.05 seconds before the clip's end.
		/// </summary>
		void PlaySoundEffect(string key, bool reverse = false)
		{
			AudioSource source;
			if(!audioSources.TryGetValue(key, out source)) {
				return;
			}
			
			source.Stop();
			source.pitch = reverse ? -1 : 1;
			source.time = reverse ? source.clip.length - 0.05f : 0;
			source.Play();
		}
		
		// These methods are here for event triggers in the Unity Inspector.
		public void PlayHeartCollectSound() {
			PlaySoundEffect("HEART");
		}
		
		public void PlayPresentCollectSound()
		{
			PlaySoundEffect("PRESENT");
		}
		
		public void PlaySantaHatSound()
		{
			PlaySoundEffect("SANTA");
		}
		
		public void PlayPlayerSantaHatSound()
		{
			PlaySoundEffect("PLAYER_SANTA");
		}
		
		public void PlayHitSound()
		{
			// Random.Range with int arguments excludes the upper bound, so on a non-empty list the
			// index is a valid position; a null clip at that index plays nothing.
			int index = Random.Range(0, sfxCollection.obstacleHit.Count);
			PlaySoundEffect(string.Format("OBSTACLE_HIT_{0}", index));
		}
		
		public void PlaySound(string key)
		{
			PlaySoundEffect(key);
		}
	}
}
