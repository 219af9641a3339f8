using System;
using System.Collections.Generic;
using System.Linq;

namespace FourInARow
{
    /// <summary>
    /// A node of the Monte-Carlo search tree. Children map to the column played to reach them.
    /// wins counts, out of plays, the playouts won by the side that made the move into this node
    /// (a draw counts half).
    /// </summary>
    public class Node
    {
        private const double Exploration = 1.41421356;

        public Dictionary<Node, int> children = new Dictionary<Node, int>();
        public double wins;
        public int plays;

        private readonly bool isPlayersTurn;
        private readonly Node parent;

        /// <param name="isPlayersTurn">Whether the player (not the opponent) moves from this node.</param>
        public Node(bool isPlayersTurn, Node parent)
        {
            this.isPlayersTurn = isPlayersTurn;
            this.parent = parent;
        }

        /// <summary>
        /// The column explored most; -1 when nothing was explored.
        /// </summary>
        public int MostSelectedMove()
        {
            if (children.Count == 0)
            {
                return -1;
            }
            return children.OrderByDescending(c => c.Key.plays).First().Value;
        }

        /// <summary>
        /// Walks down by UCB1 while every move of a node has been tried, playing each chosen move
        /// into field; stops at a node with untried moves or at the end of a game.
        /// </summary>
        public Node SelectNodeToExpand(int parentPlays, Field field)
        {
            if (field.IsOver || children.Count < field.GetPossibleMoves().Count)
            {
                return this;
            }

            double logPlays = Math.Log(Math.Max(parentPlays, 1));
            KeyValuePair<Node, int> best = children.First();
            double bestValue = double.MinValue;
            foreach (KeyValuePair<Node, int> child in children)
            {
                double value = child.Key.wins / child.Key.plays + Exploration * Math.Sqrt(logPlays / child.Key.plays);
                if (value > bestValue)
                {
                    bestValue = value;
                    best = child;
                }
            }

            field.Play(best.Value);
            return best.Key.SelectNodeToExpand(best.Key.plays, field);
        }

        /// <summary>
        /// Adds a child for one random untried move and plays it into field; a finished game
        /// returns this node.
        /// </summary>
        public Node Expand(Field field, Random random)
        {
            if (field.IsOver)
            {
                return this;
            }

            List<int> untried = field.GetPossibleMoves().Where(m => !children.ContainsValue(m)).ToList();
            if (untried.Count == 0)
            {
                return this;
            }

            int move = untried[random.Next(untried.Count)];
            field.Play(move);
            Node child = new Node(!isPlayersTurn, this);
            children.Add(child, move);
            return child;
        }

        /// <summary>
        /// Plays random moves to the end; returns the winner (1 player, 2 opponent, 0 draw).
        /// </summary>
        public int Simulate(Field field, Random random)
        {
            while (!field.IsOver)
            {
                field.Play(field.GetRandomMove(random));
            }
            return field.Winner;
        }

        public void BackPropagate(int winner)
        {
            for (Node node = this; node != null; node = node.parent)
            {
                node.plays++;
                // The move into a node was made by the side not to move from it.
                int mover = node.isPlayersTurn ? 2 : 1;
                if (winner == mover)
                {
                    node.wins += 1;
                }
                else if (winner == 0)
                {
                    node.wins += 0.5;
                }
            }
        }
    }
}
