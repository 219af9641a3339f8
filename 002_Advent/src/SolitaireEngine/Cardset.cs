using UnityEngine;

namespace SolitaireEngine
{
    /// <summary>
    /// Maps the 56 sprite slots (52 faces in Card.GetIndex order, 52 face-down, 53 placeholder,
    /// 54 back design, 55 spare) to indices in the board's sprite array. A set named in
    /// Resources "Games/TriPeaks/cardsets/&lt;name&gt;" lists 56 indices; without one a slot maps to
    /// itself.
    /// </summary>
    public class Cardset
    {
        public const int SlotCount = 56;

        int[] indices = new int[SlotCount];

        public Cardset()
        {
            for (int i = 0; i < SlotCount; i++)
            {
                indices[i] = i;
            }
        }

        public void LoadIndices(string name)
        {
            TextAsset set = Resources.Load<TextAsset>("Games/TriPeaks/cardsets/" + name);
            if (set == null)
            {
                return;
            }
            string[] words = set.text.Split(new[] { ' ', '\n', '\r', '\t', ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < SlotCount && i < words.Length; i++)
            {
                indices[i] = int.Parse(words[i]);
            }
        }

        public int this[int slot]
        {
            get { return indices[slot]; }
        }
    }
}
