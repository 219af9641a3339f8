/*
 * Turns the text of a solitaire game file into a configured SolGame. Lines strips comments and
 * blank lines, Setting recognises "key:" settings, and every other line is built into a stack by
 * ParseStack. ExtractGameInfo reads only the game type, so the game class can be chosen before
 * LoadGame fills it. LoadGame collects cover options while parsing and links them only after all
 * stacks are added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SolitaireEngine
{
    /// <summary>
    /// Reads a game file. One setting or stack per line; '#' starts a comment.
    /// Settings: "game: klondike", "size: width height", "deck: decks suits" (1, 2 or 4 suits),
    /// "combobonus: n", "pyramidclearscore: n", "pyramidclear: ids...".
    /// A stack: "Type x y options | build: words | move: words", with Type one of Talon, Waste,
    /// Foundation, Tableau; options down:n, up:n, rest, show:n, horizontal, hidden, noplaceholder,
    /// dealcount:n, redeal, cover:ids (the stacks lying over this one). The build and move words
    /// name the fields of BuildRule and MoveRule.
    /// </summary>
    public static class Interpreter
    {
        /// <summary>
        /// Takes the first "game:" line and stops there; with no such line info.type keeps its old
        /// value.
        /// </summary>
        public static void ExtractGameInfo(GameInfo info, string text)
        {
            foreach (string line in Lines(text))
            {
                string value;
                if (Setting(line, "game", out value))
                {
                    info.type = value;
                    return;
                }
            }
        }

        /// <summary>
        /// Fills the game's settings and stacks from the file; stack ids follow the file order.
        /// </summary>
        public static void LoadGame(SolGame game, string text)
        {
            // Clearing first means a stack's id, its index in game.stacks, counts from zero for
            // this file alone.
            game.stacks.Clear();
            List<KeyValuePair<SolStack, string>> covers = new List<KeyValuePair<SolStack, string>>();
            foreach (string line in Lines(text))
            {
                string value;
                if (Setting(line, "game", out value))
                {
                    // The type was already read by ExtractGameInfo, so this line must not fall
                    // through to ParseStack.
                    continue;
                }
                if (Setting(line, "size", out value))
                {
                    string[] size = Words(value);
                    // "size: 7 5" gives width 7 and height 5; a value with fewer than two words
                    // throws.
                    game.width = int.Parse(size[0]);
                    game.height = int.Parse(size[1]);
                }
                else if (Setting(line, "deck", out value))
                {
                    string[] deck = Words(value);
                    game.decks = int.Parse(deck[0]);
                    game.suits = int.Parse(deck[1]);
                }
                else if (Setting(line, "combobonus", out value))
                {
                    game.comboBonus = int.Parse(value);
                }
                else if (Setting(line, "pyramidclearscore", out value))
                {
                    // The colon after the key keeps "pyramidclearscore: 5" from matching the
                    // "pyramidclear" check, so either order of these branches works.
                    game.pyramidClearScore = int.Parse(value);
                }
                else if (Setting(line, "pyramidclear", out value))
                {
                    game.pyramidClearStacks.Clear();
                    foreach (string id in Words(value))
                    {
                        game.pyramidClearStacks.Add(int.Parse(id));
                    }
                }
                else
                {
                    // Any line that is not a known setting is read as a stack, so a misspelt
                    // setting throws FormatException here.
                    SolStack stack = ParseStack(line, covers);
                    stack.id = game.stacks.Count;
                    game.stacks.Add(stack);
                }
            }

            // Attachments are resolved once every stack exists.
            foreach (KeyValuePair<SolStack, string> cover in covers)
            {
                // A cover may name a stack that appears later in the file, which is why ids are
                // looked up only now; "cover:4,5" adds stacks 4 and 5, and an id past the last
                // stack throws.
                foreach (string id in cover.Value.Split(','))
                {
                    cover.Key.attachments.Add(game.stacks[int.Parse(id)]);
                }
            }
        }

        static SolStack ParseStack(string line, List<KeyValuePair<SolStack, string>> covers)
        {
            // Part 0 holds type, position and options; any later "build:" or "move:" parts hold
            // the rules.
            string[] parts = line.Split('|');
            string[] words = Words(parts[0]);
            SolStack stack;
            switch (words[0])
            {
                case "Talon": stack = new Talon(); break;
                case "Waste": stack = new Waste(); break;
                case "Foundation": stack = new Foundation(); break;
                case "Tableau": stack = new Tableau(); break;
                default: throw new FormatException("Unknown game file line: " + line);
            }
            // Invariant culture means "1.5" parses the same on every device locale.
            stack.x = float.Parse(words[1], CultureInfo.InvariantCulture);
            stack.y = float.Parse(words[2], CultureInfo.InvariantCulture);

            for (int i = 3; i < words.Length; i++)
            {
                // "show:3" gives name "show" and arg "3"; a flag such as "hidden" gets an empty
                // arg.
                string[] option = words[i].Split(':');
                string name = option[0];
                string arg = option.Length > 1 ? option[1] : "";
                switch (name)
                {
                    case "down": stack.dealClosed = int.Parse(arg); break;
                    case "up": stack.dealOpen = int.Parse(arg); break;
                    case "rest": stack.dealRest = true; break;
                    case "show": stack.showCards = int.Parse(arg); break;
                    case "horizontal": stack.orientation = Stack.Orientation.Horizontal; break;
                    case "hidden": stack.hidden = true; break;
                    case "noplaceholder": stack.noPlaceholder = true; break;
                    // The cast throws InvalidCastException if dealcount or redeal appears on a
                    // stack that is not a Talon.
                    case "dealcount": ((Talon)stack).dealCount = int.Parse(arg); break;
                    case "redeal": ((Talon)stack).redeal = true; break;
                    case "cover": covers.Add(new KeyValuePair<SolStack, string>(stack, arg)); break;
                    default: throw new FormatException("Unknown stack option " + name + " in: " + line);
                }
            }

            // A part that starts with neither "build:" nor "move:" is ignored.
            for (int i = 1; i < parts.Length; i++)
            {
                string value;
                if (Setting(parts[i], "build", out value))
                {
                    Utility.ReflectObject(stack.buildRule, " " + value + " ");
                }
                else if (Setting(parts[i], "move", out value))
                {
                    Utility.ReflectObject(stack.moveRule, " " + value + " ");
                }
            }
            return stack;
        }

        static IEnumerable<string> Lines(string text)
        {
            // Splitting on '\n' leaves '\r' from Windows line ends, and the Trim below removes it.
            foreach (string raw in text.Split('\n'))
            {
                string line = raw;
                int comment = line.IndexOf('#');
                if (comment >= 0)
                {
                    // "Tableau 1 2 down:3 # left pile" becomes "Tableau 1 2 down:3".
                    line = line.Substring(0, comment);
                }
                line = line.Trim();
                if (line.Length > 0)
                {
                    yield return line;
                }
            }
        }

        static bool Setting(string line, string key, out string value)
        {
            value = null;
            string trimmed = line.Trim();
            // The key is case-sensitive and must be followed directly by a colon, with no space
            // before it.
            if (!trimmed.StartsWith(key + ":", StringComparison.Ordinal))
            {
                return false;
            }
            // "deck: 1 4" yields "1 4", trimmed on both sides.
            value = trimmed.Substring(key.Length + 1).Trim();
            return true;
        }

        static string[] Words(string s)
        {
            // Runs of spaces or tabs collapse, so "1   2" gives two words.
            return s.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
