using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace SubtitltesTool
{
    /// <summary>
    /// Shows the subtitles of an SRT file in step with playback: the clock runs with the frame
    /// loop while playing, and a seek sets CurrentTime. Between cues the text is empty.
    /// </summary>
    public class SRTSubtitlePlayer : MonoBehaviour
    {
        public struct Subtitle
        {
            public float start;
            public float end;
            public string text;
        }

        [SerializeField]
        private TextAsset srtFile;
        [SerializeField]
        private Text subtitleText;
        [SerializeField]
        private bool playing = true;

        private List<Subtitle> subtitles = new List<Subtitle>();

        public float CurrentTime { get; set; }

        /// <summary>
        /// Accepts a comma or a dot before the milliseconds, with any number of digits.
        /// </summary>
        private static readonly Regex TimeLine = new Regex(@"(\d+):(\d+):(\d+)[,.](\d+)\s*-->\s*(\d+):(\d+):(\d+)[,.](\d+)");

        private void Awake()
        {
            if (srtFile != null)
            {
                subtitles = Parse(srtFile.text);
            }
        }

        private void Update()
        {
            if (playing)
            {
                // Time.deltaTime is scaled, so a time scale of 0 also holds the subtitles.
                CurrentTime += Time.deltaTime;
            }
            if (subtitleText != null)
            {
                subtitleText.text = TextAt(CurrentTime);
            }
        }

        private string TextAt(float time)
        {
            // A linear scan where the first matching cue wins when cues overlap. End times are
            // exclusive.
            foreach (Subtitle s in subtitles)
            {
                if (time >= s.start && time < s.end)
                {
                    return s.text;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads SRT cues: a number, a "00:00:01,000 --> 00:00:04,000" line and the text lines,
        /// cues separated by a blank line.
        /// </summary>
        public static List<Subtitle> Parse(string srt)
        {
            var result = new List<Subtitle>();
            // Removes a byte-order mark and turns CRLF and lone CR into '\n', so the blank-line
            // test below works for any line ending.
            string[] lines = srt.TrimStart('\uFEFF').Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                // Cue numbers and other lines without a time range are skipped.
                Match m = TimeLine.Match(lines[i]);
                if (!m.Success)
                {
                    continue;
                }
                var text = new List<string>();
                // Text runs to the first blank line. A cue with no text lines gets empty text.
                while (i + 1 < lines.Length && lines[i + 1].Trim().Length > 0)
                {
                    text.Add(lines[++i].Trim());
                }
                result.Add(new Subtitle { start = Seconds(m, 1), end = Seconds(m, 5), text = string.Join("\n", text) });
            }
            return result;
        }

        private static float Seconds(Match m, int first)
        {
            int Part(int i) => int.Parse(m.Groups[first + i].Value, CultureInfo.InvariantCulture);
            string ms = m.Groups[first + 3].Value;
            // The fraction is scaled by its digit count: "5" and "500" both give 0.5, and "050"
            // gives 0.05. So 00:01:02,500 gives 62.5.
            return Part(0) * 3600 + Part(1) * 60 + Part(2) + int.Parse(ms, CultureInfo.InvariantCulture) / Mathf.Pow(10, ms.Length);
        }
    }
}
