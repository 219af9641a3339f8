/*
 * Saves and restores a TriPeaks board as text in the same line format as SolitaireStateManager.
 * There is one "StackType: cards" or "StackType: EMPTY" line per stack, in game.stacks order.
 * Cards are hashed by default, or readable codes after a "###Notation readable" line. File and
 * string loading both lead to LoadBoardStateFromTextLines, which rebuilds each listed stack and
 * then calls Recalculate; saving writes the same text.
 */
using System.IO;
using System.Text;
using UnityEngine;
using SolitaireEngine;

public class TriPeaksStateManager : MonoBehaviour
{
    public SolitaireComponent solitairegame;

    void Update()
    {
    }

    public void LoadBoardStateFromFile(string filePath)
    {
        string[] lines = File.ReadAllLines(filePath);
        LoadBoardStateFromTextLines(lines);
    }

    public void LoadBoardStateFromText(string text)
    {
        // Dropping every '\r' first makes "\r\n" text split the same way as "\n" text.
        string[] lines = text.Replace("\r", "").Split('\n');
        LoadBoardStateFromTextLines(lines);
    }

    public void LoadBoardStateFromTextLines(string[] lines)
    {
        // This is the position in game.stacks. It advances only on stack lines, so comment and
        // blank lines can appear anywhere.
        int i = 0;
        bool hashedMode = true;
        foreach(string line in lines)
        {
            if(string.IsNullOrEmpty(line))
                continue;

            if (line.StartsWith("#"))
            {
                if(!line.StartsWith("###Notation"))
                {
                    continue;
                }

                switch(line.Substring("###Notation".Length).Trim())
                {
                    default:
                        break;
                    case "hashed":
                        hashedMode = true;
                        break;
                    case "readable":
                        hashedMode = false;
                        break;
                }

                continue;
            }

            // There must be exactly one ": " with text on both sides. Otherwise the count is not 2
            // and loading stops with an exception, leaving earlier stacks already changed.
            string[] splitLine = line.Split(new string[] { ": " }, System.StringSplitOptions.RemoveEmptyEntries);
            if (splitLine.Length != 2)
            {
                throw new System.Exception("Failed line split. Expected 2 entries, got " + splitLine.Length);
            }

            string stackName = splitLine[0];
            SolStack stack = solitairegame.game.stacks[i];
            // If the order or types of stacks in the text differ from the current board, this
            // throws before the stack is touched.
            if (stack.GetType().Name != stackName)
            {
                throw new System.Exception("Type mismatch. Expected " + stack.GetType().Name + ", but got " + stackName);
            }

            if (splitLine[1] != "EMPTY"){
                string[] cards = splitLine[1].Split(',');

                stack.Clear();
                for (int j = 0; j < cards.Length; j++)
                {
                    if (hashedMode)
                    {
                        Card card = new Card(int.Parse(cards[j]));

                        stack.AddCard(card);
                    }
                    else
                    {
                        string code = cards[j];
                        if(code.Length != 2 && code.Length != 3)
                        {
                            throw new System.Exception(string.Format("Notation format incorrect. Expected 2 or 3 chars, but got {0} chars.", code.Length));
                        }

                        bool open = true;

                        // A leading '?' marks a face-down card and is stripped before the code
                        // reaches Card; every other readable card is set face up.
                        if(code.Length == 3 && code[0] == '?')
                        {
                            code = code.Substring(1);
                            open = false;
                        }

                        Card card = new Card(code);
                        card.open = open;
                        stack.AddCard(card);
                    }
                    
                }
            }
            else
            {
                stack.Clear();
            }

            i++;
        }

        // This runs once after all lines are applied, not once per stack.
        solitairegame.Recalculate();
    }

    public void SaveBoardStateToFile(string filePath, bool readableMode = false){
        string text = SaveBoardStateToText(readableMode);

        File.WriteAllText(filePath, text);
    }
    public string SaveBoardStateToText(bool readableMode = false){
        StringBuilder sb = new StringBuilder();

        if(readableMode)
        {
            sb.AppendLine("###Notation readable");
        }

        // Position within the current stack, used to put commas only between cards, such as
        // "x,y,z" for three cards. It is reset after each stack line.
        int cardIndex = 0;
        foreach (SolStack s in solitairegame.game.stacks){

            sb.Append(s.GetType().Name + ": ");
            foreach (Card card in s.cards)
            {
                if (!readableMode)
                {
                    sb.Append(card.GetHash());
                }
                else
                {
                    if(!card.open)
                    {
                        sb.Append('?');
                    }
                    sb.Append(card.GetNotation());
                }

                cardIndex++;
                if (cardIndex < s.Count)
                {
                    sb.Append(",");
                }
            }

            // An empty stack writes "EMPTY" so that its line still splits into two parts on load.
            if(s.Count == 0)
            {
                sb.Append("EMPTY");
            }

            sb.AppendLine();
            cardIndex = 0;
        }

        return sb.ToString();
    }
}
