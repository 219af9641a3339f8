using System.IO;
using System.Linq;
using Advent.Core;
using Advent.Tangrams;
using TMPro;
using UnityEngine;
using Xunit;

namespace Advent.Tests.Tangrams
{
    public class PlayTests : TangramTest
    {
        [Fact]
        public void DiamondIsPlayedFromTheListDraggedRotatedAndSnappedIntoPlaceAndCompleted()
        {
            BuildGame();
            var thumbCam = new GameObject("Thumbnail Camera").AddComponent<Camera>();
            Make<TangramThumbnailCapture>("Thumbnails", t => { Set(t, "thumbnailCamera", thumbCam); Set(t, "tangramLayerName", "Default"); });
            object victory = null;
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", d => victory = d);

            Manager.LoadLevel(0);
            StandIn.Step();
            var (a, b) = (PlayPieces[0], PlayPieces[1]);
            Assert.Equal(new Vector3(1.5f, -3.5f, 0), b.transform.position);
            Assert.Equal(90f, b.transform.eulerAngles.z, 3);

            Drag(a, new Vector2(0.1f, 0.12f));
            StandIn.Frames(3);
            Assert.Equal(Vector3.zero, a.transform.position, new Tolerance());
            Assert.False(Puzzle.IsPuzzleSolved());

            Rotate(b, 90);
            Assert.Equal(180f, b.transform.eulerAngles.z, 3);
            Drag(b, new Vector2(-0.1f, 0.1f));
            StandIn.Frames(3);

            Assert.Equal(Vector3.zero, b.transform.position, new Tolerance());
            Assert.True(Puzzle.IsPuzzleSolved());
            Assert.True(Manager.IsCurrentLevelCompleted);
            Assert.Equal(1, PlayerPrefs.GetInt("Tangrams.LevelProgressIndex"));
            Assert.IsType<VictoryAnimationTriggeredEventData>(victory);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "TangramThumbnails", "level_0.png")));
        }
    }

    class Tolerance : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 x, Vector3 y) => (x - y).magnitude < 1e-3f;
        public int GetHashCode(Vector3 v) => 0;
    }
}
