/*
 * Static helpers: linear interpolation for floats and ints, console logging, and reflection that
 * sets an object's public fields from a rule string or gathers them into text.
 */
using System;
using System.Reflection;

namespace SolitaireEngine {
    public class Utility {
        public static float Lerp (float from, float to, float percent)
        {
            float diff = to - from;
            return from + (diff * percent);
        }

        /// <summary>
        /// The cast truncates toward zero, so Lerp(0, 10, 0.55f) gives 5 and Lerp(0, -10, 0.55f)
        /// gives -5.
        /// </summary>
        public static int Lerp (int from, int to, float percent)
        {
            float diff = to - from;
            return (int)((float)from + ((float)diff * percent));
        }

        public static void Log (string s)
        {
            Console.WriteLine (s);
        }


        /// <summary>
        /// A field matches when its lowercased name occurs anywhere in rules as a substring. Bool
        /// fields become true, and int fields take the number after the colon, so " count:3" sets
        /// count to 3. Other field types are ignored.
        /// </summary>
        public static void ReflectObject (object obj, string rules)
        {
            if (rules == null) {
                return;
            }

            FieldInfo[] fis = obj.GetType ().GetFields ();
            foreach (FieldInfo fi in fis) {
                var s = (fi.Name).ToLower ();
                object val = fi.GetValue (obj);

                if (rules.IndexOf (s) != -1) {
                    if (val is bool) {
                        fi.SetValue (obj, true);
                    } else {
                        int newVal; 
                        if (val is int) {
                            // Substring starts just past " name", Split(' ')[0] takes ":3", and
                            // Split(':')[1] takes "3".
                            if(int.TryParse(rules.Substring(rules.IndexOf(" " + s) + s.Length + 1).Split(' ')[0].Split(':')[1], out newVal))
                            {
                                fi.SetValue (obj, newVal);
                            }

                        }
                    }

                }

            }
        }

        /// <summary>
        /// Collects a line "name" for each true bool field and "name=value" for each int field
        /// other than -1.
        /// </summary>
        public static void PrintObject (object obj)
        {
            string rules = "";
            FieldInfo[] fis = obj.GetType ().GetFields ();
            foreach (FieldInfo rule in fis) {
                var s = (rule.Name).ToLower ();
                object val = rule.GetValue (obj);
                if (val is bool) {
                    if ((bool)val == true) {
                        rules += s;
                        rules += "\n";
                    }
                }
                if (val is int) {
                    if ((int)val != -1) {
                        rules += s;
                        rules += "=" + val;
                        rules += "\n";
                    }
                }

            }

        }
    }
}
