/*
 * Fills, in a static constructor that runs once on first use of the class, per-square tables for
 * move generation: how far each square is from the board edge along eight directions, and which
 * squares a knight or king reaches from it. numSquaresToEdge[s][d] gives the number of steps a
 * slider on s can take along directionOffsets[d], because both use the same direction order. Every
 * table is built from file and rank coordinates supplied by BoardHelper.
 */
using System;
using System.Collections.Generic;

namespace Chess.Core
{
    /// <summary>
    /// Tables computed once: sliding directions, squares to each edge, knight and king targets.
    /// </summary>
    public static class PrecomputedMoveData
    {
        // N, S, W, E, NW, SE, NE, SW. The first four are orthogonal, the last four diagonal.
        public static readonly int[] directionOffsets = { 8, -8, -1, 1, 7, -7, 9, -9 };
        public static readonly int[][] numSquaresToEdge = new int[64][];
        public static readonly int[][] knightMoves = new int[64][];
        public static readonly int[][] kingMoves = new int[64][];

        static PrecomputedMoveData ()
        {
            int[] knightJumpsX = { 1, 2, 2, 1, -1, -2, -2, -1 };
            int[] knightJumpsY = { 2, 1, -1, -2, -2, -1, 1, 2 };

            for (int square = 0; square < 64; square++) {
                int x = BoardHelper.FileIndex (square);
                int y = BoardHelper.RankIndex (square);
                // Diagonal distances are the smaller of the two edges they head for. For example,
                // file 0 rank 0 gives north 7, south 0, west 0, east 7, NW min(7,0)=0 and NE
                // min(7,7)=7.
                int north = 7 - y, south = y, west = x, east = 7 - x;
                numSquaresToEdge[square] = new[] {
                    north, south, west, east,
                    Math.Min (north, west), Math.Min (south, east), Math.Min (north, east), Math.Min (south, west)
                };

                List<int> knightTargets = new List<int> ();
                for (int i = 0; i < 8; i++) {
                    int tx = x + knightJumpsX[i], ty = y + knightJumpsY[i];
                    // Checking coordinates instead of square indices keeps jumps from wrapping
                    // onto the opposite edge, so a corner square ends up with only 2 knight
                    // targets.
                    if (tx >= 0 && tx < 8 && ty >= 0 && ty < 8) {
                        knightTargets.Add (BoardHelper.IndexFromCoord (tx, ty));
                    }
                }
                knightMoves[square] = knightTargets.ToArray ();

                List<int> kingTargets = new List<int> ();
                for (int dx = -1; dx <= 1; dx++) {
                    for (int dy = -1; dy <= 1; dy++) {
                        int tx = x + dx, ty = y + dy;
                        // Skips the (0,0) step, the king's own square, so a corner square gets 3
                        // targets and a central one gets 8.
                        if ((dx != 0 || dy != 0) && tx >= 0 && tx < 8 && ty >= 0 && ty < 8) {
                            kingTargets.Add (BoardHelper.IndexFromCoord (tx, ty));
                        }
                    }
                }
                kingMoves[square] = kingTargets.ToArray ();
            }
        }
    }
}
