/*
 * Adds Klondike-specific moves to the base Solver's move list after each step. It adds the open
 * top card of each waste onto tableaus or foundations, and predicted moves for cards that dealing
 * from the talon would expose. It then drops tableau-to-tableau moves that gain nothing and
 * collapses equal moves to one. Each predicted move wraps a single card in a
 * SolverPredictionSolStack that refers back to its waste or talon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolitaireEngine
{
  public class KlondikeSolver : Solver
  {
    public KlondikeSolver(SolGame g) : base(g)
    {
      SolverStepAfter += KlondikeSolverStep;
    }

    public void KlondikeSolverStep(IntermediateSolverStacks intermediateSolverStacks)
    {
      List<Foundation> foundations = intermediateSolverStacks.foundations;
      List<Tableau> tableaus = intermediateSolverStacks.tableaus;
      List<Tableau> tableaus2 = intermediateSolverStacks.tableaus2;
      List<Waste> wastes = intermediateSolverStacks.wastes;
      List<Talon> talons = intermediateSolverStacks.talons;

      // Pruning and duplicate removal run after all additions so they also see the predicted
      // moves.
      AddMovesFromWaste(foundations, tableaus2, wastes);

      AddPredictedMovesFromTalonAndWaste(foundations, tableaus, wastes, talons);
      RemoveUnproductiveKlondikeMoves();

      RemoveDuplicateMoves();
    }

    void AddMovesFromWaste(List<Foundation> foundations, List<Tableau> tableaus2, List<Waste> wastes)
    {
      foreach (Waste wt in wastes)
      {
        if (wt.Count == 0)
        {
          continue;
        }

        // Waste moves test tableaus2, while predicted moves test tableaus. Only the last waste
        // card is tried, and only when it is face up.
        Tableau augmentTableResult = CanBuildAt<Tableau>(wt, wt.Count - 1, tableaus2);
        if (augmentTableResult != null && wt[wt.Count - 1].open)
        {
          AddMoveToList(wt, wt.Count - 1, augmentTableResult);
        }

        Foundation augmentResult = CanBuildAt<Foundation>(wt, wt.Count - 1, foundations);
        if (augmentResult != null && wt[wt.Count - 1].open)
        {
          AddMoveToList(wt, wt.Count - 1, augmentResult);
        }
      }
    }

    void RemoveUnproductiveKlondikeMoves()
    {
      int i = 0;
      while (i < moves.Count)
      {
        Move move = moves[i];
        if (move.fromStack is Tableau && move.toStack is Tableau)
        {
          // c1 is the card the moved run sits on and c2 is the target's top card. Moving a whole
          // column onto an empty tableau, or onto a card of the same rank as the open card it
          // already lies on, changes nothing and is removed. After a removal i is not advanced,
          // since the next move shifts into that slot.
          Card c1 = move.cardIndex > 0 ? move.fromStack[move.cardIndex - 1] : null;
          Card c2 = move.toStack.Count > 0 ? move.toStack.TopCard() : null;
          if (c1 == null && c2 == null)
          {
            moves.RemoveAt(i);
            continue;
          } else if (c1 != null && c2 != null && c1.rank == c2.rank && c1.open)
          {
            moves.RemoveAt(i);
            continue;
          }
        }
        i++;
      }
    }

    void AddPredictedMovesFromTalonAndWaste(List<Foundation> foundations, List<Tableau> tableaus, List<Waste> wastes, List<Talon> talons)
    {
      if (wastes.Count == 0 && talons.Count == 0)
      {
        return;
      }
      var waste = wastes[0];
      var talon = talons[0];
      int dealCount = talon.dealCount;

      // Visits waste positions dealCount-1, then every dealCount further, clamped once to the last
      // index. With dealCount 3 and 8 waste cards, j runs 2, 5, 7.
      int j = dealCount - 1;
      while (j < waste.Count)
      {
        AddPredictedMove(waste, j, tableaus, foundations);
        j = wasteIterator(j, dealCount, waste.Count - 1);
      }

      // Walks talon positions down by dealCount, clamped once to 0. With 7 talon cards and
      // dealCount 3, i runs 4, 1, 0; fewer talon cards than dealCount skips the loop.
      int i = talon.Count - dealCount;
      while (i >= 0)
      {
        AddPredictedMove(talon, i, tableaus, foundations);
        i = talonIterator(i, dealCount);
      }

      if (talon.Count > 0)
      {
        // The combined stack is the waste followed by the talon from last index to first,
        // referenced to the talon, and it is scanned the same way as the waste.
        SolStack combined = CreateCombinedWasteAndTalon(waste, talon);
        int j2 = dealCount - 1;
        while (j2 < combined.Count)
        {
          AddPredictedMove(combined, j2, tableaus, foundations, talon);
          j2 = wasteIterator(j2, dealCount, combined.Count - 1);
        }
      }
    }

    private static SolStack CreateCombinedWasteAndTalon(Waste waste, Talon talon)
    {
      SolStack combined = new SolverPredictionSolStack(talon);
      for (int i = 0; i < waste.Count; i++)
      {
        combined.AddCard(waste[i]);
      }

      for (int i = talon.Count - 1; i >= 0; i--)
      {
        combined.AddCard(talon[i]);
      }

      return combined;
    }

    void AddPredictedMove(SolStack cardStack, int i, List<Tableau> tableaus, List<Foundation> foundations, SolStack referencedStack = null)
    {
      if(referencedStack == null)
      {
        referencedStack = cardStack;
      }

      // The single-card prediction stack is checked against both tableaus and foundations, so one
      // card can yield two moves.
      SolStack newStack = new SolverPredictionSolStack(referencedStack);
      Card card1 = cardStack[i];
      newStack.AddCard(card1);

      Tableau augmentResult = CanBuildAt<Tableau>(newStack, 0, tableaus);
      if (augmentResult != null)
      {
        AddMoveToList(newStack, 0, augmentResult);
      }

      Foundation augmentResult2 = CanBuildAt<Foundation>(newStack, 0, foundations);
      if (augmentResult2 != null)
      {
        AddMoveToList(newStack, 0, augmentResult2);
      }
    }

    void RemoveDuplicateMoves()
    {
      int i = 0;
      while (i < moves.Count)
      {
        Move move1 = moves[i];
        bool hasDuplicate = false;
        // A move is dropped while another distinct move equal to it remains. For a pair of equal
        // moves the earlier one is removed, and the later one stays because it no longer has a
        // partner.
        foreach (Move move2 in moves)
        {
          //if references are not equal and moves are actually duplicates, mark bool and break
          if (move1 != move2 && move2.Equals(move1)) 
          {
            hasDuplicate = true;
            break;
          }
        }
        if (hasDuplicate)
        {
          moves.RemoveAt(i);
          continue;
        }
        i++;
      }
    }
    private int wasteIterator(int i, int dealCount, int maxValue)
    {
      // Landing exactly on the last index pushes i past it so the caller's loop ends.
      if (i == maxValue || (i + dealCount <= maxValue))
      {
        i = i + dealCount;
      }
      else if (i + dealCount > maxValue)
      {
        i = maxValue;
      }

      return i;
    }

    private int talonIterator(int i, int dealCount)
    {
      if (i == 0 || i - dealCount >= 0)
      {
        i = i - dealCount;
      }
      else if (i - dealCount < 0)
      {
        i = 0;
      }

      return i;
    }
  }
}
