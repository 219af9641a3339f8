/*
 * Sets a category button's label, or hides the label when buttons are not text based.
 */
using TMPro;

namespace Advent.Builder.Tree
{
    public class TreeBuilderTrayFiller : BuilderTrayFiller
    {
        public override void SetLabelText(BuilderCategoryButton obj, string value)
        {
            var textObj = obj.GetComponentInChildren<TMP_Text>();

            if (TextBasedButtons)
            {
                // Drops one trailing digit: "Lights2" shows "Lights" and "Baubles12" shows
                // "Baubles1". A null or empty value skips this check.
                if (!string.IsNullOrEmpty(value) && char.IsDigit(value[value.Length - 1]))
                {
                    value = value.Remove(value.Length - 1);
                }

                textObj.SetText(value);
                textObj.gameObject.SetActive(true);
            }
            else if (textObj)
            {
                textObj.gameObject.SetActive(false);
            }
        }
    }
}
