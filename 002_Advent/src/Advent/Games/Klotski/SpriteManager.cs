/*
 * Maps a block's size, orientation and sprite index to a sprite from one of four lists assigned in
 * the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Games.Klotski
{
    public class SpriteManager : MonoBehaviour
    {
        public List<Sprite> LongVerticalBlockSprites;
        public List<Sprite> LongHorizontalBlockSprites;
        public List<Sprite> ShortVerticalBlockSprites;
        public List<Sprite> ShortHorizontalBlockSprites;
        public Sprite GoldBlockSprite;


        /// <summary>
        /// Size picks the short or long lists and orientation the horizontal or vertical one; index
        /// is used directly, so an index past the chosen list's count throws
        /// ArgumentOutOfRangeException, and a Size other than Short or Long reaches the throw at
        /// the end.
        /// </summary>
        public Sprite GetBlockSprite(Size size, Orientation orientation, int index)
        {
            switch (size)
            {
                case Size.Short:
                    if (orientation == Orientation.horizontal)
                    {
                        return ShortHorizontalBlockSprites[index];
                    }
                    else
                    {
                        return ShortVerticalBlockSprites[index];
                    }
                case Size.Long:
                    if (orientation == Orientation.horizontal)
                    {
                        return LongHorizontalBlockSprites[index];
                    }
                    else
                    {
                        return LongVerticalBlockSprites[index];
                    }
            }

            throw new ArgumentOutOfRangeException();
        }


    }
}
