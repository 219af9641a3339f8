/*
 * Detects double clicks on a tan or a group of tans. Each click is compared with the one recorded
 * before it: a double click means an equal set of tans clicked less than 0.5 seconds later. A
 * successful double click clears the record, so a third quick click starts a new pair instead of
 * counting again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams {
    public class TangramDoubleClickHelper {
        private List<Tan> lastClickedTans = new List<Tan>();
        private List<Tan> tempList = new List<Tan>();
        private float lastTimeStamp;

        public bool RegisterClick(Tan tan, float timeStamp)
        {
            // The shared temp list is safe to reuse because the other overload copies its contents
            // with AddRange instead of keeping the list.
            tempList.Clear();
            tempList.Add(tan);
            return RegisterClick(tempList, timeStamp);
        }

        public bool RegisterClick(IList<Tan> tans, float timeStamp) {
            // The timestamp is only updated by clicks that are not doubles, so the 0.5 second
            // window runs from the first click of a pair.
            if (lastClickedTans.Count > 0 && timeStamp - lastTimeStamp < 0.5f && ClickedTansAreEqual(tans)) {
                lastClickedTans.Clear();
                return true;
            }

            lastClickedTans.Clear();
            lastClickedTans.AddRange(tans);
            lastTimeStamp = timeStamp;

            return false;
        }

        /// <summary>
        /// Compares as a multiset, ignoring order: a previous [A, B] matches [B, A], while [A]
        /// leaves B counted and fails. Extra or unknown tans fail at once.
        /// </summary>
        private bool ClickedTansAreEqual(IList<Tan> tans) {
            var counts = new Dictionary<Tan, int>();

            foreach (Tan lastClickedTan in lastClickedTans) {
                if (!counts.ContainsKey(lastClickedTan)) {
                    counts[lastClickedTan] = 1;
                } else {
                    counts[lastClickedTan]++;
                }
            }

            foreach (Tan tan in tans) {
                if (!counts.ContainsKey(tan)) {
                    return false;
                }

                counts[tan]--;

                if (counts[tan] <= 0) {
                    counts.Remove(tan);
                }
            }

            return counts.Count == 0;
        }
    }
}
