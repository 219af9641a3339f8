using System.Linq;
using Advent.Core;
using TMPro;
using UnityEngine;

namespace Advent.Tests.Games
{
    /// <summary>Helpers the 002 mini-game scenes share: the SFX player and plain UI objects.</summary>
    public abstract class GamesTest : EngineTest
    {
        protected static SFXPlayer Sfx() => Make<SFXPlayer>(setup: p =>
        {
            Set(p, "sfxSource", p.gameObject.AddComponent<AudioSource>());
            Set(p, "interruptableSFXPrefab", StandIn.Prefab("Source", g => g.AddComponent<AudioSource>()));
        });

        protected static GameObject UIObject(string name, Transform parent = null, params System.Type[] types)
        {
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(types).ToArray());
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        protected static TextMeshProUGUI Text(string name, Transform parent = null)
            => UIObject(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

        /// <summary>An exception the frame loop caught (in Update, a coroutine, a tween) fails the test.</summary>
        public override void Dispose()
        {
            string[] errors;
            // The log is copied under its lock, and the assertion comes after base.Dispose, so a
            // failing test still has its base cleanup done.
            lock (StandIn.Log) errors = StandIn.Log.Where(l => l.StartsWith("Exception:")).ToArray();
            base.Dispose();
            Xunit.Assert.Empty(errors);
        }

        protected static AudioClip Clip(string name) => new AudioClip { name = name };
    }
}
