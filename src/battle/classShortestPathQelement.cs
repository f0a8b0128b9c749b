using classBattle = battle.classBattle;

namespace battle
{
    /// <summary>
    /// A node in a doubly linked priority queue of cells, ordered by the movement cost from the
    /// search's start cell. It also holds the direction it was entered from.
    /// </summary>
    public class classShortestPathQelement
    {
        public classShortestPathQelement next;
        public classShortestPathQelement previous;
        public int intMovementCost;
        public System.Drawing.Point pos;
        public classBattle.enuDirections direction;

        /// <summary>
        /// Links start null; the queue wrappers set them.
        /// </summary>
        public classShortestPathQelement(int intMovementCost_local, System.Drawing.Point pos_local, classBattle.enuDirections direction_local)
        {
            pos = pos_local;
            intMovementCost = intMovementCost_local;
            direction = direction_local;
            next = null;
            previous = null;
        }
    }
}
