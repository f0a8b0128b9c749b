using System.Linq;
using System.Drawing;

namespace battle
{
    /// <summary>
    /// One step in the open-field defence search: the command that produced it, the resulting unit
    /// states, and links up and down the tree.
    /// </summary>
    public class classOpenFieldDefenseSearchTreeNode
    {
        public classBattleField.enuOpenFieldDefenseSearchTree_Command command;
        public bool bolAllOptionsAreExhausted = false;
        public classOpenFieldDefenseSearchTreeNode[] childNodes;
        public classOpenFieldDefenseSearchTreeNode parentNode;

        // this is the info that will change for each of the different steps
        public classBattleField.classOpenFieldDefenseInfo OFDInfo;
        public classOpenFieldDefenseSearch_UnitInfo[] unitInfo;  // unit state info, changes minimally from turn state to turn state

        /// <summary>
        /// Separates steps when the path from the root is written as a single string.
        /// </summary>
        public const string strSolutionFieldDelimiter = ".";
        public Point udrVPP_TargetLoc;
        public string strStepFromParent;
        public bool bolValidSolution = false;

        public classOpenFieldDefenseSearchTreeNode(classOpenFieldDefenseSearchTreeNode _Parentnode,
            classBattleField.enuOpenFieldDefenseSearchTree_Command _command,
            string _strStepFromParent,
            classBattleField.classOpenFieldDefenseInfo _OFDInfo,
            classOpenFieldDefenseSearch_UnitInfo[] _UnitInfo)
        {
            parentNode = _Parentnode;
            command = _command;
            strStepFromParent = _strStepFromParent;
            OFDInfo = _OFDInfo;
            unitInfo = _UnitInfo;
            // Starts with an empty array rather than null so callers can iterate children of a
            // leaf.
            childNodes = new classOpenFieldDefenseSearchTreeNode[0];
        }
    }

    public class classOpenFieldDefenseSearch_UnitInfo
    {
        public string strUnitID;
        public int intUnitID;
        public Point pt; // a location
        public int intMovementPointsLeft;  // movement points leftover
        /// <summary>
        /// Only attack, undo fullstop, single forward or end turn are allowed once set.
        /// </summary>
        public bool fullstop;  // a guy that has done a fullstop can only attack, undo fullstop, single forward, or end turn
        public classBattleUnit unit;  // the actual object
    }
}
