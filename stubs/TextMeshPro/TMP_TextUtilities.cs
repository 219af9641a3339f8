// Stand-in for TextMeshPro's TMP_TextUtilities, TMP_TextInfo and TMP_LinkInfo: the link tags of a text are read from
// its markup; nothing is laid out, so a point hits a link only when the text holds exactly one.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        internal string linkId;
        public string GetLinkID() => linkId;
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int linkCount => linkInfo.Length;

        internal static TMP_TextInfo Parse(string text)
            => new TMP_TextInfo
            {
                linkInfo = Regex.Matches(text ?? "", "<link=\"?([^\">]*)\"?>").Select(m => new TMP_LinkInfo { linkId = m.Groups[1].Value }).ToArray()
            };
    }

    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
            => text.textInfo.linkCount == 1 ? 0 : -1;
    }
}
