/*
 * Records one move as a tile type and the two grid positions involved. The constructor only copies
 * its three arguments into public fields.
 */
using UnityEngine;

namespace Advent.Games.Mahjong
{
    public class MahjongMove
    {
        public MahjongTileType tileType;
        public Vector3Int firstLocation;
        public Vector3Int secondLocation;
        public MahjongMove(MahjongTileType _type, Vector3Int first, Vector3Int second)
        {
            tileType = _type;
            firstLocation = first;
            secondLocation = second;
        }
    }
}
