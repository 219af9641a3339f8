/*
 * Holds a bar's resizable RectTransform and its percentage label for CodebreakerResults.
 */
using TMPro;
using UnityEngine;

namespace Advent.Games.Codebreaker
{
    public class CodebreakerResultsBar : MonoBehaviour
    {
        public RectTransform rect;
        public TextMeshProUGUI percentText;
    }
}
