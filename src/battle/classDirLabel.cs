using classBattle = battle.classBattle;

using System.Windows.Forms;

namespace battle
{
    public class classDirLabel : Label
    {
        //This class is used for the red invasion direction labels
        public classBattle.enuInitialUnitLocDirIndices myDir;

        /// <summary>
        /// AutoSize is on from construction, so the size is already measured for centring on the
        /// dial.
        /// </summary>
        public classDirLabel() : base()
        {
            base.AutoSize = true;
        }
    }
}
