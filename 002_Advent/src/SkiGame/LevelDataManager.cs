/*
 * Reads and writes a line-based level text format. The format describes level sets, which are
 * named lists of objects placed at coordinates with easy, medium and hard frequencies, and stages,
 * which are lists of set names with an optional shuffle and their own frequencies. ParseFile walks
 * the text one line at a time as a small state machine. Outside any block it looks for a Set: or
 * Stage: header; inside a block it reads dash-prefixed attributes and bracketed object lines; a
 * blank line closes the block. The Serialize methods emit the same layout that ParseFile reads,
 * with frequencies held as 0–1 fractions in memory and written as whole percentages.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LazyHelpers;

namespace SkiGame
{
    public class LevelDataManager : MonoBehaviour
    {
        /// <summary>
        /// Size of the coordinate space for object positions in the file. LevelDesigner maps x from
        /// 0..XBounds and y from YBounds..0 onto 0..1, so a larger file y gives a smaller
        /// normalized value.
        /// </summary>
        public static float XBounds = 50.0f;
        public static float YBounds = 15.0f;

        /// <summary>
        /// Returns a LevelData holding every set and stage found, in file order. Malformed lines
        /// are skipped rather than failing the parse. A Set: or Stage: header with a blank name is
        /// ignored, and the lines after it are then read at the top level, where anything but a
        /// header is ignored too.
        /// </summary>
        public static LevelData ParseFile(string fileData)
        {
            LevelData ld = new LevelData();

            // Both replacements are needed, in this order. CRLF goes first, so converting lone CRs
            // afterwards cannot turn a CRLF into two newlines, which would invent blank lines that
            // close a block.
            fileData = fileData.Replace("\r\n", "\n"); //Convert to unix file
            fileData = fileData.Replace("\r", "\n"); //Convert to unix file

            // Number style with the invariant culture makes '.' the decimal separator whatever the
            // player's system locale, so "2.5" parses as 2.5 everywhere.
            System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Number;
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;

            // Case-insensitive prefix test, so "set:", "SET:" and "Set:" all open a set.
            bool HasPrefix(string prefix, string line)
            {
                return line.ToUpperInvariant().StartsWith(prefix.ToUpperInvariant());
            }

            // Parser state. Headers are only accepted while both currentSet and currentStage are
            // null, so at most one of them is set at a time. The two capture lists are non-null
            // only while consecutive lines are being collected as object lines or set names.
            LevelSet currentSet = null;
            Stage currentStage = null;
            List<LevelObjectNotation> currentCapturingLONList = null;
            List<string> currentCapturingSetList = null;

            string[] lines = fileData.Split('\n');
            foreach(string _line in lines)
            {
                // Trimming lets indented lines count as their unindented form, and whitespace-only
                // lines count as blank.
                string line = _line.Trim();

                //Ignore comments
                if(line.StartsWith('#'))
                {
                    continue;
                }

                //Inside both a level set and a stage
                if(currentSet != null && currentStage != null)
                {
                    return null;
                }

                //Outside of level set or stage
                if (currentSet == null && currentStage == null)
                {
                    //Begin level set
                    if(HasPrefix("Set:", line))
                    {
                        // Substring(4) drops the four characters of "Set:" whatever their case, so
                        // "Set: Forest" names the set "Forest".
                        string name = line.Substring(4).Trim();

                        if(!string.IsNullOrWhiteSpace(name))
                        {
                            ld.sets.Add(currentSet = new LevelSet());
                            currentSet.name = name;
                        }
                    }
                    else if(HasPrefix("Stage:", line))
                    {
                        string name = line.Substring(6).Trim();

                        if (!string.IsNullOrWhiteSpace(name))
                        {
                            // A named stage becomes the current block, and the lines that follow
                            // are read as stage attributes until a blank line.
                            ld.stages.Add(currentStage = new Stage());
                            currentStage.name = name;
                        }
                    }
                }
                //Inside LevelSet
                else if(currentSet != null && currentStage == null)
                {
                    //Capture LON's
                    if (currentCapturingLONList != null)
                    {
                        // An object line is [KEY|x, y] or [KEY|x, y|easy, medium, hard]. For
                        // example, [tree|10, 5|50, 100, 0] gives key TREE at (10, 5) with easy
                        // 0.5, medium 1 and hard 0.
                        if (line.StartsWith('[') && line.EndsWith(']'))
                        {
                            // Empty segments are dropped, so "[TREE||10,5]" still yields two
                            // parts; any count other than two or three skips the line.
                            string[] lonData = line.Substring(1, line.Length - 2).Split('|', StringSplitOptions.RemoveEmptyEntries);

                            if (lonData.Length != 2 && lonData.Length != 3)
                            {
                                continue;
                            }

                            LevelObjectNotation lon = new LevelObjectNotation();

                            // Keys are upper-cased here, which lets LevelDesigner compare them
                            // against its upper-case key constants regardless of how the file
                            // spells them.
                            lon.objectKey = lonData[0].Trim().ToUpperInvariant();

                            string[] xy = lonData[1].Trim().Split(',', StringSplitOptions.RemoveEmptyEntries);

                            if (xy.Length != 2)
                            {
                                continue;
                            }

                            if (float.TryParse(xy[0], style, culture, out float x) == false)
                            {
                                continue;
                            }

                            if (float.TryParse(xy[1], style, culture, out float y) == false)
                            {
                                continue;
                            }

                            lon.position = new Vector2(x, y);

                            // The object is added before its optional frequencies are read, and
                            // later writes go to this same instance. A missing or malformed third
                            // part therefore leaves it in the set with all frequencies at 1.
                            currentSet.levelObjectNotations.Add(lon);

                            if (lonData.Length != 3)
                            {
                                continue;
                            }

                            string[] lonFreq = lonData[2].Trim().Split(',', StringSplitOptions.RemoveEmptyEntries);

                            if (lonFreq.Length != 3)
                            {
                                continue;
                            }

                            // Each percentage is parsed on its own; one that fails to parse keeps
                            // its default of 1.
                            if (float.TryParse(lonFreq[0], style, culture, out float fE))
                            {
                                SetFromPercent(ref lon.frequencyEasy, fE);
                            }
                            if (float.TryParse(lonFreq[1], style, culture, out float fM))
                            {
                                SetFromPercent(ref lon.frequencyMedium, fM);
                            }
                            if (float.TryParse(lonFreq[2], style, culture, out float fH))
                            {
                                SetFromPercent(ref lon.frequencyHard, fH);
                            }
                        }
                        //Stop capturing LONS on any line not starting with '['
                        else
                        {
                            // Capture ends here, but the same line is not skipped. It falls
                            // through to the attribute checks below, so a -Freq: or -StageOnly
                            // line right after the object list is still applied, and a blank line
                            // still closes the set.
                            currentCapturingLONList = null;
                        }
                    }

                    //Listen for LevelSet attributes
                    if (HasPrefix("-Freq:", line))
                    {
                        // Substring(6) drops "-Freq:". Exactly three comma-separated percentages
                        // are required, otherwise the line is ignored.
                        string[] attributeData = line.Substring(6).Trim().Split(',', StringSplitOptions.RemoveEmptyEntries);

                        if (attributeData.Length == 3)
                        {
                            if (float.TryParse(attributeData[0], style, culture, out float fE))
                            {
                                SetFromPercent(ref currentSet.frequencyEasy, fE);
                            }
                            if (float.TryParse(attributeData[1], style, culture, out float fM))
                            {
                                SetFromPercent(ref currentSet.frequencyMedium, fM);
                            }
                            if (float.TryParse(attributeData[2], style, culture, out float fH))
                            {
                                SetFromPercent(ref currentSet.frequencyHard, fH);
                            }
                        }
                    }
                    //Begin capture of LON's
                    else if (HasPrefix("-LONs:", line))
                    {
                        // Points the capture at the set's own list, so the bracketed lines that
                        // follow are appended to it.
                        currentCapturingLONList = currentSet.levelObjectNotations;
                    }
                    //Set is only used within stages
                    else if (HasPrefix("-StageOnly", line))
                    {
                        currentSet.stageOnly = true;
                    }
                    //End level set on empty line
                    else if (string.IsNullOrWhiteSpace(line))
                    {
                        // A blank line closes the set; any active object capture was already
                        // cleared above, since a blank line does not start with '['.
                        currentSet = null;
                    }
                }
                //Inside Stage
                else if(currentSet == null && currentStage != null)
                {
                    //Capture set names
                    if (currentCapturingSetList != null)
                    {
                        // Set names are collected verbatim, one per line, until a blank or
                        // dash-prefixed line. That line then continues to the checks below, so it
                        // is handled as an attribute or closes the stage.
                        if (string.IsNullOrWhiteSpace(line) || line.StartsWith('-'))
                        {
                            currentCapturingSetList = null;
                        }
                        else
                        {
                            currentStage.sets.Add(line);
                            // Skips the attribute checks so a set name is never read as an
                            // attribute.
                            continue;
                        }
                    }
                    if (HasPrefix("-Freq:", line))
                    {
                        string[] attributeData = line.Substring(6).Trim().Split(',', StringSplitOptions.RemoveEmptyEntries);

                        if (attributeData.Length == 3)
                        {
                            if (float.TryParse(attributeData[0], style, culture, out float fE))
                            {
                                SetFromPercent(ref currentStage.frequencyEasy, fE);
                            }
                            if (float.TryParse(attributeData[1], style, culture, out float fM))
                            {
                                SetFromPercent(ref currentStage.frequencyMedium, fM);
                            }
                            if (float.TryParse(attributeData[2], style, culture, out float fH))
                            {
                                SetFromPercent(ref currentStage.frequencyHard, fH);
                            }
                        }
                    }

                    else if (HasPrefix("-Shuffle:", line))
                    {
                        // Needs at least two integers, and any entry that fails to parse clears
                        // the whole list. For example, "-Shuffle: 1, 3" stores [1, 3], which
                        // LevelDesigner uses as positions in the Sets list to permute among
                        // themselves.
                        string[] attributeData = line.Substring(9).Trim().Split(',', StringSplitOptions.RemoveEmptyEntries);

                        if (attributeData.Length >= 2)
                        {
                            foreach(string d in attributeData)
                            {
                                if(int.TryParse(d, style, culture, out int value))
                                {
                                    currentStage.shuffle.Add(value);
                                }
                                else
                                {
                                    currentStage.shuffle.Clear();
                                    break;
                                }
                            }
                        }
                    }
                    else if (HasPrefix("-Sets:", line))
                    {
                        currentCapturingSetList = currentStage.sets;
                    }
                    //End stage on empty line
                    else if (string.IsNullOrWhiteSpace(line))
                    {
                        // Closing the stage returns the parser to the top level, where the next
                        // Set: or Stage: header opens a new block.
                        currentStage = null;
                    }
                }
            }

            return ld;
        }

        [System.Serializable]
        public class LevelData
        {
            /// <summary>
            /// Sets and stages in file order. A stage refers to sets by name, and LevelDesigner
            /// resolves those names only within the same LevelData.
            /// </summary>
            public List<LevelSet> sets = new List<LevelSet>();
            public List<Stage> stages = new List<Stage>();

            public LevelSet GetSetByName(string name)
            {
                // Case-insensitive lookup that returns the first set whose name matches, or null
                // when none does.
                return sets.Find(x => x.name.ToUpperInvariant() == name.ToUpperInvariant());
            }

            /// <summary>
            /// Writes every set before every stage. Each block's text already ends with a newline,
            /// so AppendLine adds the blank line ParseFile needs to close the block.
            /// </summary>
            public string Serialize()
            {
                StringBuilder sb = new StringBuilder();

                foreach(LevelSet set in sets)
                {
                    sb.AppendLine(set.Serialize());
                }

                foreach (Stage stage in stages)
                {
                    sb.AppendLine(stage.Serialize());
                }

                return sb.ToString();
            }
        }

        [System.Serializable]
        public class LevelSet
        {
            public string name;

            public List<LevelObjectNotation> levelObjectNotations = new List<LevelObjectNotation>();

            [Range(0, 1)]
            public float frequencyEasy = 1.0f;
            [Range(0, 1)]
            public float frequencyMedium = 1.0f;
            [Range(0, 1)]
            public float frequencyHard = 1.0f;

            /// <summary>
            /// When true, the set is only used through a stage's Sets list and is never picked on
            /// its own.
            /// </summary>
            public bool stageOnly = false;

            public string Serialize()
            {
                StringBuilder sb = new StringBuilder();

                // The header and object list come first and attributes after. ParseFile ends
                // object capture at the first line not starting with '[', so the -Freq and
                // -StageOnly lines that follow are still read as attributes.
                sb.AppendLine("Set: " + name);
                sb.AppendLine("-LONS: ");

                foreach (LevelObjectNotation lon in levelObjectNotations)
                {
                    sb.AppendLine(lon.Serialize());
                }

                // Frequencies are written only when any of them differs from the default 1. The
                // cast truncates, so 0.333 is written as 33 and parses back as 0.33.
                if (frequencyEasy != 1 || frequencyMedium != 1 || frequencyHard != 1)
                {
                    sb.AppendLine(string.Format("-Freq: {0}, {1}, {2}", (int)Mathf.Lerp(0, 100, frequencyEasy), (int)Mathf.Lerp(0, 100, frequencyMedium), (int)Mathf.Lerp(0, 100, frequencyHard)));
                }

                if (stageOnly)
                {
                    sb.AppendLine("-StageOnly");
                }

                return sb.ToString();
            }
        }

        [System.Serializable]
        public class LevelObjectNotation
        {
            public string objectKey;
            /// <summary>
            /// Position in file coordinates, nominally 0..XBounds and 0..YBounds. LevelDesigner
            /// does not clamp values outside that range.
            /// </summary>
            public Vector2 position;

            [Range(0, 1)]
            public float frequencyEasy = 1.0f;
            [Range(0, 1)]
            public float frequencyMedium = 1.0f;
            [Range(0, 1)]
            public float frequencyHard = 1.0f;

            public string Serialize()
            {
                StringBuilder sb = new StringBuilder();

                // Positions use the invariant culture, as parsing does; "[KEY|x, y]" splits back
                // into two numbers on the comma.
                sb.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0}|{1}, {2}", objectKey, position.x, position.y));

                if (frequencyEasy != 1 || frequencyMedium != 1 || frequencyHard != 1)
                {
                    sb.Append(string.Format("|{0}, {1}, {2}", (int)Mathf.Lerp(0, 100, frequencyEasy), (int)Mathf.Lerp(0, 100, frequencyMedium), (int)Mathf.Lerp(0, 100, frequencyHard)));
                }

                sb.Append("]");

                return sb.ToString();
            }

            /// <summary>
            /// Copy with the same key, position and frequencies. LevelDesigner edits objectKey on
            /// such copies so the loaded data stays unchanged.
            /// </summary>
            public LevelObjectNotation Clone()
            {
                return new LevelObjectNotation()
                {
                    objectKey = objectKey,
                    position = position,
                    frequencyEasy = frequencyEasy,
                    frequencyMedium = frequencyMedium,
                    frequencyHard = frequencyHard
                };
            }
        }

        [System.Serializable]
        public class Stage
        {
            public string name;

            public List<string> sets = new List<string>();

            /// <summary>
            /// Zero-based indices into sets whose entries are shuffled among themselves when the
            /// stage is generated; an empty list keeps the fixed order.
            /// </summary>
            public List<int> shuffle = new List<int>();

            [Range(0, 1)]
            public float frequencyEasy = 1.0f;
            [Range(0, 1)]
            public float frequencyMedium = 1.0f;
            [Range(0, 1)]
            public float frequencyHard = 1.0f;

            public string Serialize()
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Stage: " + name);
                sb.AppendLine("-Sets:");

                foreach(string set in sets)
                {
                    sb.AppendLine(set);
                }

                // Each value gets a trailing comma, as in "-Shuffle: 1,3,", and ParseFile drops
                // the resulting empty entry.
                if (shuffle.Count > 0)
                {
                    sb.Append("-Shuffle: ");

                    foreach (int value in shuffle)
                    {
                        sb.Append(string.Format("{0},", value));
                    }

                    sb.AppendLine("");
                }

                if (frequencyEasy != 1 || frequencyMedium != 1 || frequencyHard != 1)
                {
                    sb.AppendLine(string.Format("-Freq: {0},{1},{2}", (int)Mathf.Lerp(0, 100, frequencyEasy), (int)Mathf.Lerp(0, 100, frequencyMedium), (int)Mathf.Lerp(0, 100, frequencyHard)));
                }

                return sb.ToString();
            }
        }

        internal static void SetFromPercent(ref float value, float number)
        {
            // Converts a whole-number percentage to a fraction, and anything outside 0..100
            // becomes 0. For example, 50 gives 0.5 and 150 gives 0, keeping the value inside the
            // [Range(0, 1)] shown in the inspector.
            value = number >= 0 && number <= 100.0f ? number / 100.0f : 0.0f;
        }

        public static string CreateLevelDataFile(LevelData data)
        {
            return data.Serialize();
        }
    }
}
