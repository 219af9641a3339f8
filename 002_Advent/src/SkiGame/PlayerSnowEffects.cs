/*
 * Runs the player's particle effects. The continuous spray and trail are stopped and resumed
 * around jumps and resets. Landing and explosion bursts emit 50 particles at once. Pause freezes
 * the spray and trail by zeroing their simulation speed. Two presets switch the spray between its
 * normal and hat-mode settings. Each method null-checks the systems it uses.
 */
using UnityEngine;

#pragma warning disable 0649
namespace SkiGame
{
    public class PlayerSnowEffects : MonoBehaviour
    {
        // trail line renderer effects
        public LineRenderer trail;

        [Header("Spray")]
        public ParticleSystem sprayParticles;

        [Header("Landing Burst")]
        public ParticleSystem landingBurstParticles;

        [Header("Snow Explode")]
        public ParticleSystem snowExplosionParticles;

        [Header("Trail")]
        public ParticleSystem trailParticles;

        private void OnEnable()
        {
            // Handlers are added on enable and removed on disable, so a disabled object never
            // receives pause events.
            SkiGameController.OnPaused += Pause;
            SkiGameController.OnUnpaused += Unpause;
        }

        /// <summary>
        /// Unsubscribed on disable and subscribed again on enable, so a re-enabled object still
        /// reacts to pause.
        /// </summary>
        private void OnDisable()
        {
            SkiGameController.OnPaused -= Pause;
            SkiGameController.OnUnpaused -= Unpause;
        }


        /// <summary>
        /// Used at takeoff and paired with ResumeGroundEffects at landing and reset. Either system
        /// may be left unassigned.
        /// </summary>
        public void StopGroundEffects()
        {
            if (sprayParticles)
            {
                sprayParticles.Stop();
            }
            if (trailParticles)
            {
                trailParticles.Stop();
            }
        }

        public void ResumeGroundEffects()
        {
            if (sprayParticles)
            {
                sprayParticles.Play();
            }
            if (trailParticles)
            {
                trailParticles.Play();
            }
        }

        public void JumpLandingBurst()
        {
            if (landingBurstParticles)
            {
                // Emit adds the particles at once, so the burst does not depend on the system's
                // own emission settings or play state.
                landingBurstParticles.Emit(50);
            }
        }

        public void SnowExplosionBurst()
        {
            if (snowExplosionParticles)
            {
                snowExplosionParticles.Emit(50);
            }
        }

        public void Pause()
        {
            // Both systems must be assigned. If either one is missing, neither is frozen. The
            // burst systems are not frozen by pause.
            if (!sprayParticles || !trailParticles)
            {
                return;
            }

            // Module structs write through to their particle system, so changes made to these
            // local copies take effect.
            var sprayMain = sprayParticles.main;
            var trailMain = trailParticles.main;

            sprayMain.simulationSpeed = 0;
            trailMain.simulationSpeed = 0;
        }

        public void Unpause()
        {
            if (!sprayParticles || !trailParticles)
            {
                return;
            }

            var sprayMain = sprayParticles.main;
            var trailMain = trailParticles.main;

            sprayMain.simulationSpeed = 1;
            trailMain.simulationSpeed = 1;
        }

        public void SetToNormalSprayParticles()
        {
            if (!sprayParticles)
            {
                return;
            }


            var main = sprayParticles.main;

            var emission = sprayParticles.emission;
            // The normal preset. SetToSantaModeSprayParticles doubles the rate to 400 with larger,
            // faster, shorter-lived and heavier particles. The player switches back to this preset
            // when the mercy phase begins.
            emission.rateOverTime = 200;

            main.startSize = 1;
            main.startSpeed = 14;
            main.startLifetime = 1f;
            main.gravityModifierMultiplier = 1;
        }

        public void SetToSantaModeSprayParticles()
        {
            if (!sprayParticles)
            {
                return;
            }

            var main = sprayParticles.main;

            var emission = sprayParticles.emission;
            emission.rateOverTime = 400;

            main.startSize = 1.5f;
            main.startSpeed = 40;
            main.startLifetime = 0.5f;
            main.gravityModifierMultiplier = 4;
        }
    }
}
