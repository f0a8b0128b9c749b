/*
 * Node of a doubly linked list of grid points: each holds a position, a step count from the start,
 * an optional unit and a flag, and starts unlinked with next and previous null.
 */
using classBattle = battle.classBattle;

namespace battle
{
    public class classFloodFillElement
    {
        public classFloodFillElement next;
        public classFloodFillElement previous;
        public int intStepsFromStart;
        public System.Drawing.Point pos;
        public classBattleUnit unit;
        public bool flag;

        public classFloodFillElement(int intStepsFromStart_local, System.Drawing.Point pos_local)
        {
            pos = pos_local;
            intStepsFromStart = intStepsFromStart_local;
            next = null;
            previous = null;
        }
    }
}
