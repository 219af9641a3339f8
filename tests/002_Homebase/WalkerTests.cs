/*
 * Checks Walker, WalkerCurve and WalkerSequencer against StandIn time. A walker goes from its
 * start to EndPosition and back, pausing between legs, and hides at the end of a leg once the
 * DayNightCycle reads as evening. A curve walker follows its Positions legs either by time or, in
 * lockstep, by its sprite changes. A sequencer lets at most one walker of its group play at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Homebase
{
    /// <summary>Ambient walkers: along their paths, hidden by night, one of a group at a time.</summary>
    public class WalkerTests : HomebaseTest
    {
        /// <summary>
        /// Defaults shared by every test walker: a path to x 10, a fixed 0.5 s pause between legs,
        /// and time-driven movement. setup runs last, so a test can override any of them.
        /// </summary>
        static Walker Walker(string name, Action<Walker> setup) => Make<Walker>(name, w =>
        {
            w.gameObject.AddComponent<SpriteRenderer>();
            w.gameObject.AddComponent<Animator>();
            w.EndPosition = new Vector3(10, 0, 0);
            w.LockstepMode = false;
            w.loopPauseRange = new Vector2(0.5f, 0.5f);
            setup(w);
        });

        [Fact]
        public void WalkersFollowTheirPathsPauseAndWalkBackAndHideAtNight()
        {
            // A manual time of 0.5 is noon, so a walker hidden at night starts visible.
            var cycle = Make<DayNightCycle>("Day Night", d => d.manualTime = 0.5f);
            var walker = Walker("Skater", w => { w.HideAtNight = true; w.DayNightCycleRef = cycle; });
            var curve = Make<WalkerCurve>("Sledge", c =>
            {
                c.gameObject.AddComponent<SpriteRenderer>();
                c.gameObject.AddComponent<Animator>();
                // Each Vector4 is a leg target in x, y, z with its duration in w: to (5, 0) in 0.5
                // s, then to (5, 5) in 0.5 s.
                c.Positions = new List<Vector4> { new Vector4(5, 0, 0, 0.5f), new Vector4(5, 5, 0, 0.5f) };
            });
            Assert.True(walker.gameObject.activeSelf); // noon

            // After 0.5 s the walker is half way to x 10, and the curve has just finished its
            // first leg.
            StandIn.Seconds(0.5f);
            Assert.Equal(5f, walker.transform.localPosition.x, 1);
            Assert.Equal(5f, curve.transform.localPosition.x, 3);
            cycle.UIControl(0.9f); // evening falls mid-walk
            // Here 0.4 s into the 0.5 s second leg is 80 percent of the way from y 0 to y 5, about
            // y 4.
            StandIn.Seconds(0.4f);
            Assert.InRange(curve.transform.localPosition.y, 3.5f, 4.5f); // up the second leg
            StandIn.Seconds(0.15f);
            Assert.InRange(walker.transform.localPosition.x, 9.8f, 10f);
            Assert.False(walker.gameObject.activeSelf || walker.IsPlaying()); // leg done: it pauses and hides

            float atEnd = walker.transform.localPosition.x;
            // The walker reached its end near 1.05 s, and 0.3 s later it is still inside its 0.5 s
            // pause.
            StandIn.Seconds(0.3f);
            Assert.Equal(atEnd, walker.transform.localPosition.x);
            // About 1.0 s after arriving, the pause is over and it has walked roughly half a
            // second back, flipped, to near x 5.
            StandIn.Seconds(0.7f);
            Assert.True(walker.IsPlaying() && walker.myRenderer.flipX); // back the other way
            Assert.InRange(walker.transform.localPosition.x, 4f, 5.5f);
        }

        [Fact]
        public void LockstepCurveWithoutOverrideRendererStepsWithItsOwnSpriteChanges()
        {
            SpriteRenderer renderer = null;
            var curve = Make<WalkerCurve>("Sledge", c =>
            {
                renderer = c.gameObject.AddComponent<SpriteRenderer>();
                c.gameObject.AddComponent<Animator>();
                c.LockstepMode = true; // OverrideLockstepSpriteRenderer left null: its own renderer drives it
                // One leg to x 6 lasting 1 s; in lockstep mode elapsed time alone does not move
                // it.
                c.Positions = new List<Vector4> { new Vector4(6, 0, 0, 1f) };
            });
            StandIn.Seconds(0.5f);
            Assert.Equal(0f, curve.transform.localPosition.x); // no frames drawn, no step

            // Six sprite changes, each counted as one twelfth of a second, make 0.5 s. That is
            // half of the one-second leg, so x 3.
            for (int frame = 0; frame < 6; frame++) { renderer.sprite = new Sprite { name = "frame" + frame }; StandIn.Step(); }
            Assert.Equal(3f, curve.transform.localPosition.x, 2); // six frames at 1/12 s each
            Assert.DoesNotContain(StandIn.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void SequencerSendsOutOneWalkerOfTheGroupAtATime()
        {
            // Seeding Unity's random generator makes the sequencer's picks repeat on every run.
            UnityEngine.Random.InitState(3);
            var riders = Enumerable.Range(0, 3).Select(i => Walker("Rider " + i, w =>
            {
                w.Sequencing = true;
                w.loopPauseRange = new Vector2(0.2f, 0.2f);
                w.numberOfWalkerStates = 3;
                w.AlwaysTheSame = true;
            })).ToList();
            var sequencer = Make<WalkerSequencer>("Riders", s =>
            {
                s.WalkingPeople = riders;
                s.loopPauseRange = new Vector2(0.3f, 0.3f);
                s.TotalWalkerOptions = 3;
                s.AlwaysTheSame = true;
                s.SpecificScene = "SkiGame";
            });
            riders.ForEach(r => r.myWalkerSequencer = sequencer);
            Assert.All(riders, r => Assert.False(r.IsPlaying()));

            var sent = new HashSet<Walker>();
            // Over 600 steps no more than one rider plays at a time, yet more than one rider gets
            // a turn.
            for (int frame = 0; frame < 600; frame++)
            {
                StandIn.Step();
                var playing = riders.Where(r => r.IsPlaying()).ToList();
                Assert.True(playing.Count <= 1);
                sent.UnionWith(playing);
            }
            Assert.True(sent.Count > 1);
            // Each rider that walked shows the sequencer's current pick in its CurrentWalker
            // animator parameter.
            Assert.All(sent, r => Assert.Equal(sequencer.CurrentPick, r.myAnimator.GetInteger("CurrentWalker")));
        }
    }
}
