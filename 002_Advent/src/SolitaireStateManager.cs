/*
 * Saves and restores the solitaire board as text, one line per stack in the order of game.stacks.
 * Each line is "StackType: cards" with the cards separated by commas, or "StackType: EMPTY". Cards
 * are written as hash numbers by default. After a "###Notation readable" line they are notation
 * codes, with a '?' prefix for face-down cards. The file, string, TextAsset and debug entry points
 * all lead to LoadBoardStateFromTextLines or SaveBoardStateToText.
 */
using System.IO;
using System.Text;
using UnityEngine;
using SolitaireEngine;

public class SolitaireStateManager : MonoBehaviour
{
    public SolitaireComponent solitairegame;

    public void LoadBoardStateFromFile(string filePath)
    {
        string[] lines = File.ReadAllLines(filePath);
        LoadBoardStateFromTextLines(lines);
    }

    public void LoadBoardStateFromText(string text)
    {
        // A "\r\n" break produces an empty entry between its two characters, and the loader skips
        // empty lines, so both line-ending styles load.
        string[] lines = text.Split(new char[] { '\r', '\n' });
        LoadBoardStateFromTextLines(lines);
    }

    public void LoadBoardStateFromText(TextAsset textAsset)
    {
        string[] lines = textAsset.text.Split(new char[] { '\r', '\n' });
        LoadBoardStateFromTextLines(lines);
    }

    public void LoadBoardStateFromTextLines(string[] lines)
    {
        // i counts stack lines only, so comment and blank lines do not shift which stack a line
        // fills. Stacks after the last line keep their current cards.
        int i = 0;
        // Hashed is the default, which matches what SaveBoardStateToText writes when no header is
        // given.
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

            // A line needs exactly one ": " with text on both sides. Anything else gives a count
            // other than 2 and throws, and stacks already loaded stay changed.
            string[] splitLine = line.Split(new string[] { ": " }, System.StringSplitOptions.RemoveEmptyEntries);
            if (splitLine.Length != 2)
            {
                throw new System.Exception("Failed line split. Expected 2 entries, got " + splitLine.Length);
            }

            string stackName = splitLine[0];
            SolStack stack = solitairegame.game.stacks[i];
            // The name must match the runtime class of the stack at the same position, so the text
            // only loads onto a board whose stacks come in the same types and order.
            if (stack.GetType().Name != stackName)
            {
                throw new System.Exception("Type mismatch. Expected " + stack.GetType().Name + ", but got " + stackName);
            }

            if (splitLine[1] != "EMPTY"){
                string[] cards = splitLine[1].Split(',');

                // The stack is cleared only once a card list is present, then refilled in the
                // listed order.
                stack.Clear();
                for (var j = 0; j < cards.Length; j++)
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

                        // "?" followed by a two-character code gives a face-down card. A
                        // three-character code without '?' is passed to Card unchanged and stays
                        // face up.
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

        // Recalculate is called once, after every stack is filled, so it sees the complete board
        // rather than a partly loaded one.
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

        // Counts cards within the current stack so commas go only between cards: three cards give
        // "a,b,c". It is reset to 0 after each stack.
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

            if(s.Count == 0)
            {
                sb.Append("EMPTY");
            }

            sb.AppendLine();
            cardIndex = 0;
        }

        return sb.ToString();
    }

    public void SaveBoardStateToFileDebug(string fileName)
    {
        string path = System.IO.Path.Combine(Application.persistentDataPath, fileName);
        // Holding Left Shift saves in hashed notation; otherwise the debug file is readable.
        bool readableMode = !Input.GetKey(KeyCode.LeftShift);
        SaveBoardStateToFile(path, readableMode);
    }

    public void LoadBoardStateToFileDebug(string fileName)
    {
        string path = System.IO.Path.Combine(Application.persistentDataPath, fileName);
        LoadBoardStateFromFile(path);
    }

}
