using classBattle = battle.classBattle;

namespace battle
{
    /// <summary>
    /// A node in a doubly linked priority queue of cells, ordered by the distance from the
    /// search's start cell. It also holds the direction it was entered from.
    /// </summary>
    public class classRangeMapElement
    {
        public classRangeMapElement next;
        public classRangeMapElement previous;
        public int intDistanceFromStart;
        public System.Drawing.Point pos;
        public classBattle.enuDirections direction;

        /// <summary>
        /// Links start null; the queue wrappers set them.
        /// </summary>
        public classRangeMapElement(int intDistanceFromStart_local, System.Drawing.Point pos_local, classBattle.enuDirections direction_local)
        {
            pos = pos_local;
            intDistanceFromStart = intDistanceFromStart_local;
            direction = direction_local;
            next = null;
            previous = null;
        }
    }
}
