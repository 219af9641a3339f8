using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Homebase
{
    /// <summary>Ambient walkers: along their paths, in step with their sprite frames, one of a group at a time, each in its own costume.</summary>
    public class WalkerTests : HomebaseTest
    {
        static Walker Walker(string name, Action<Walker> setup = null) => Make<Walker>(name, w =>
        {
            w.gameObject.AddComponent<SpriteRenderer>();
            w.gameObject.AddComponent<Animator>();
            w.EndPosition = new Vector3(10, 0, 0);
            w.LockstepMode = false;
            w.loopPauseRange = new Vector2(0.5f, 0.5f);
            setup?.Invoke(w);
        });

        [Fact]
        public void WalkerWalksToItsEndPausesAndWalksBackFacingTheOtherWay()
        {
            var cycle = Make<DayNightCycle>("Day Night", d => d.manualTime = 0.5f);
            var walker = Walker("Skater", w => { w.HideAtNight = true; w.DayNightCycleRef = cycle; });
            var curve = Make<WalkerCurve>("Sledge", c =>
            {
                c.gameObject.AddComponent<SpriteRenderer>();
                c.gameObject.AddComponent<Animator>();
                c.Positions = new List<Vector4> { new Vector4(5, 0, 0, 0.5f), new Vector4(5, 5, 0, 0.5f) };
            });
            Assert.True(walker.gameObject.activeSelf); // noon

            StandIn.Seconds(0.5f);
            Assert.Equal(5f, walker.transform.localPosition.x, 1);
            Assert.Equal(5f, curve.transform.localPosition.x, 3);
            Assert.Equal(0f, curve.transform.localPosition.y, 3);
            cycle.UIControl(0.9f); // evening falls mid-walk
            StandIn.Seconds(0.4f);
            Assert.Equal(5f, curve.transform.localPosition.x, 3); // up the second leg of its path
            Assert.InRange(curve.transform.localPosition.y, 3.5f, 4.5f);
            StandIn.Seconds(0.15f);
            Assert.InRange(walker.transform.localPosition.x, 9.8f, 10f);
            Assert.False(walker.gameObject.activeSelf); // finishes its leg, then hides
            Assert.False(walker.IsPlaying());

            float atEnd = walker.transform.localPosition.x;
            StandIn.Seconds(0.3f);
            Assert.Equal(atEnd, walker.transform.localPosition.x); // pausing
            StandIn.Seconds(0.7f);
            Assert.True(walker.IsPlaying());
            Assert.True(walker.myRenderer.flipX);
            Assert.InRange(walker.transform.localPosition.x, 4f, 5.5f); // half-way back
        }

        [Fact]
        public void LockstepWalkerMovesOnlyWhenItsSpriteChanges()
        {
            var walker = Walker("Lamplighter", w => w.LockstepMode = true);
            StandIn.Seconds(1f);
            Assert.Equal(0f, walker.transform.localPosition.x);

            for (int frame = 0; frame < 6; frame++)
                walker.myRenderer.sprite = UnityEngine.Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero); // the animation's next frame
            Assert.Equal(5f, walker.transform.localPosition.x, 3); // six frames of 1/12 s over a 1 s walk
        }

        [Fact]
        public void SnowballWalkerStopsForItsThrowAndWalksOnWhenItsAnimatorSaysSo()
        {
            var thrower = Make<WalkerSnowball>("Thrower", w =>
            {
                w.gameObject.AddComponent<SpriteRenderer>();
                w.gameObject.AddComponent<Animator>();
                w.startPos = new Vector3(-5, 0, 0);
                w.endPos = new Vector3(5, 0, 0);
                w.numberOfWalkerStates = 1;
            });
            var renderer = thrower.GetComponent<SpriteRenderer>();
            void Frames(int n) { for (int i = 0; i < n; i++) renderer.sprite = UnityEngine.Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero); }
            Assert.Equal(-5f, thrower.transform.localPosition.x);

            Frames(13); // a second of frames: at the throwing spot
            Assert.Equal(0f, thrower.transform.localPosition.x, 3);
            Assert.Equal(new[] { "Transition" }, thrower.GetComponent<Animator>().History);
            Frames(6);
            Assert.Equal(0f, thrower.transform.localPosition.x, 3); // throwing

            new UnPauseMe().OnStateEnter(thrower.GetComponent<Animator>(), default, 0); // the walk-on state is entered
            Frames(9); // a short beat, then on towards its end
            Assert.InRange(thrower.transform.localPosition.x, 2.5f, 3.5f);
        }

        [Fact]
        public void SequencerSendsOutOneWalkerOfTheGroupAtATime()
        {
            UnityEngine.Random.InitState(3);
            WalkerSequencer sequencer = null;
            var riders = Enumerable.Range(0, 3).Select(i => Walker("Rider " + i, w =>
            {
                w.Sequencing = true;
                w.loopPauseRange = new Vector2(0.2f, 0.2f);
                w.numberOfWalkerStates = 3;
                w.AlwaysTheSame = true;
            })).ToList();
            sequencer = Make<WalkerSequencer>("Riders", s =>
            {
                s.WalkingPeople = riders;
                s.loopPauseRange = new Vector2(0.3f, 0.3f);
                s.TotalWalkerOptions = 3;
                s.AlwaysTheSame = true;
                s.SpecificScene = "SkiGame";
            });
            foreach (var r in riders) r.myWalkerSequencer = sequencer;
            Assert.All(riders, r => Assert.False(r.IsPlaying()));

            var sent = new HashSet<Walker>();
            for (int frame = 0; frame < 600; frame++)
            {
                StandIn.Step();
                var playing = riders.Where(r => r.IsPlaying()).ToList();
                Assert.True(playing.Count <= 1);
                sent.UnionWith(playing);
            }
            Assert.True(sent.Count > 1);
            Assert.All(sent, r => Assert.Equal(sequencer.CurrentPick, r.myAnimator.GetInteger("CurrentWalker")));
        }

        [Fact]
        public void SequencerResumesTheFirstWalkerWhereItWasWhenComingBackFromItsScene()
        {
            PlayerPrefs.SetString("LAST_SCENE_VISIT", "SkiGame");
            var rider = Walker("Rider", w => { w.Sequencing = true; w.SpecificStart = true; w.StartFrame = 0.3f; });
            var sequencer = Make<WalkerSequencer>("Riders", s => { s.WalkingPeople = new List<Walker> { rider }; s.SpecificScene = "SkiGame"; });
            StandIn.Step();
            Assert.True(rider.IsPlaying());
            Assert.InRange(rider.transform.localPosition.x, 3f, 3.5f); // from 0.3 s into its walk
            Assert.False(sequencer.SpecificStart); // only once
        }

        [Fact]
        public void ContinuityKeepsEveryWalkerInADifferentCostume()
        {
            var children = Enumerable.Range(0, 3).Select(i => Walker("Child " + i, w =>
            {
                w.numberOfWalkerStates = 4;
                w.Continuity = true;
                w.loopPauseRange = new Vector2(0.1f, 0.1f);
            })).ToList();
            var continuity = Make<WalkerContinuty>("Children", c => { c.WalkingPeople = children.Select(w => w.gameObject).ToList(); c.maxWalkerStates = 4; });
            foreach (var w in children) w.myContinutyScript = continuity;
            StandIn.Step();
            int[] States() => children.Select(w => w.myAnimator.GetInteger("CurrentWalker")).ToArray();
            Assert.Equal(3, States().Distinct().Count());

            var before = States();
            StandIn.Seconds(1.5f); // every child finished a leg and changed costume
            Assert.Equal(3, States().Distinct().Count());
            Assert.NotEqual(before, States());
            Assert.All(children, w => Assert.Equal(w.ContinuityState, w.myAnimator.GetInteger("CurrentWalker")));
        }
    }
}
