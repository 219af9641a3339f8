using System.Collections.Generic;

namespace SolitaireEngine
{
    /// <summary>
    /// The game's stacks grouped by role, handed to the solver steps. tableaus are the targets of
    /// predicted moves and tableaus2 those of real waste moves; both hold every tableau.
    /// </summary>
    public class IntermediateSolverStacks
    {
        public List<Foundation> foundations = new List<Foundation>();
        public List<Tableau> tableaus = new List<Tableau>();
        public List<Tableau> tableaus2 = new List<Tableau>();
        public List<Waste> wastes = new List<Waste>();
        public List<Talon> talons = new List<Talon>();
    }
}
