/*
 * Plays sound effects for game moments by listening to the manager's static events: throws,
 * intercepted enemy snowballs, player hits and target hits. A target hit picks clips by the
 * target's runtime type, and any clip left unassigned is skipped without sound.
 */
using Advent.Core;
using UnityEngine;

namespace Advent.Games.SnowballFight
{
    public class SnowballFightAudioManager : MonoBehaviour
    {

        [Header("References")]
        [SerializeField] private AudioClip audioClipFriendScore;
        [SerializeField] private AudioClip audioClipElfScore;
        [SerializeField] private AudioClip audioClipFriendHit;
        [SerializeField] private AudioClip audioClipElfHit;
        [SerializeField] private AudioClip audioClipSnowballIntercepted;
        [SerializeField] private AudioClip audioClipSnowballThrown;
        [SerializeField] private AudioClip audioClipPlayerHit;
        [SerializeField] private AudioClip audioClipPresentHit;
        [SerializeField] private AudioClip audioClipSantaHatHit;
        [SerializeField] private AudioClip audioClipHeartHit;

        private void Awake()
        {
            // Subscribed in Awake and removed in OnDestroy; the events are static and would
            // otherwise keep this object's handlers after it is gone.
            SnowballFightManager.OnTargetHit += SnowballFightManager_OnTargetHit;
            SnowballFightManager.OnPlayerHit += SnowballFightManager_OnPlayerHit;
            SnowballFightManager.OnSnowballBlocked += SnowballFightManager_OnSnowballBlocked;
            SnowballFightManager.OnSnowballThrown += SnowballFightManager_OnSnowballThrown;
        }
        private void OnDestroy()
        {
            SnowballFightManager.OnTargetHit -= SnowballFightManager_OnTargetHit;
            SnowballFightManager.OnPlayerHit -= SnowballFightManager_OnPlayerHit;
            SnowballFightManager.OnSnowballBlocked -= SnowballFightManager_OnSnowballBlocked;
            SnowballFightManager.OnSnowballThrown -= SnowballFightManager_OnSnowballThrown;
        }

        private void SnowballFightManager_OnSnowballThrown(GameObject snowball)
        {
            PlaySfxOneShot(audioClipSnowballThrown);
        }

        private void SnowballFightManager_OnSnowballBlocked(SnowballEnemy snowballEnemy)
        {
            PlaySfxOneShot(audioClipSnowballIntercepted);
        }

        /// <summary>
        /// Sender and event args are not used; every player hit plays the same clip.
        /// </summary>
        private void SnowballFightManager_OnPlayerHit(object sender, System.EventArgs e)
        {
            PlaySfxOneShot(audioClipPlayerHit);
        }

        private void SnowballFightManager_OnTargetHit(Target target)
        {
            // The checks run in order and the first matching type wins; a target of none of these
            // types makes no sound.
            if (target is Target_ThrowingSnowball)
            {
                // Hit friend
                PlaySfxOneShot(audioClipFriendHit);
                // Hit and score clips are started in the same call and overlap.
                PlaySfxOneShot(audioClipFriendScore);
                return;
            } 

            if (target is Target_Elf)
            {
                // Hit Elf
                PlaySfxOneShot(audioClipElfHit);
                PlaySfxOneShot(audioClipElfScore);
                return;
            } 
            
            // Power-ups and presents get a single clip, with no score sound.
            if (target is Target_FlyingPowerUp_Heart)
            {
                // Hit + heart SFX
                PlaySfxOneShot(audioClipHeartHit);
                return;
            } 
            
            if (target is Target_FlyingPowerUp_SantaHat)
            {
                // Hit + hat SFX
                PlaySfxOneShot(audioClipSantaHatHit);
                return;
            } 
            
            if (target is Target_Present)
            {
                // Hit + present plopping down SFX
                PlaySfxOneShot(audioClipPresentHit);
                return;
            }

        }

        /// <summary>
        /// Null clips return early, so an empty Inspector slot mutes that moment instead of
        /// reaching SFXPlayer.
        /// </summary>
        private void PlaySfxOneShot(AudioClip clip)
        {
            if(clip == null)
                return;
            SFXPlayer.instance.PlayOneShotOverlap(clip, true);
        }
    }

}
