using System;
using System.Drawing;
using System.Windows.Forms;
using static battle.classBattle;

namespace battle
{
    /// <summary>
    /// Keeps the whole battle state in public fields, so unit objects and other callers read and
    /// change the terrain, the unit lists and the turn state directly. The constructor needs a
    /// classBattle whose mainForm is already set, because initPanel reads that form's BackColor
    /// while building the controls.
    /// </summary>
    public class classBattleField : Panel
    {
        private Form callingForm;
        /// <summary>
        /// Shared helper that supplies grid positions (getPos), terrain images, left and right
        /// turns of a direction, arcTan, and the main form that owns the modal dialogs.
        /// </summary>
        public classBattle cLibBattle;

        /// <summary>
        /// Holds the whole map bitmap. Scrolling moves this box to negative Left and Top inside the
        /// panel instead of redrawing the map, so map pixels and picMap coordinates stay the same
        /// whatever the scroll position.
        /// </summary>
        public PictureBox picMap;
        /// <summary>
        /// Copy of picMap.Image taken at the end of displayMap, after terrain and units are drawn.
        /// It is disposed and replaced on each full redraw.
        /// </summary>
        public Bitmap bm_Map_Original;
        /// <summary>
        /// Centred banner for turn and game-over messages. showFeedback shows it and tmrFeedback
        /// hides it again five seconds later.
        /// </summary>
        public Label lblFeedback = new Label();
        /// <summary>
        /// Added to the panel but parked at Left -1000, which is outside the visible area.
        /// </summary>
        public Label lblNumbers;
        private VScrollBar VSB;
        private HScrollBar HSB;
        /// <summary>
        /// Pixels kept clear below the horizontal scroll bar when setScrollBarLocations places both
        /// bars.
        /// </summary>
        private const int intVerticalOffset = 35;
        /// <summary>
        /// Debounce timer for resizing. Resize restarts it at 100 ms, and its tick repositions the
        /// scroll bars once only, after the size has stopped changing.
        /// </summary>
        Timer tmrSizechange = new Timer();
        /// <summary>
        /// Moves a unit one step per tick. Each tick disables the timer and re-enables it only when
        /// more work follows, so the timer acts as a chain of one-shot callbacks rather than a
        /// steady clock.
        /// </summary>
        public Timer tmrAnimateUnit = new Timer();
        /// <summary>
        /// Hides lblFeedback after 5000 ms. Because showFeedback restarts it, each new message gets
        /// its own full five seconds.
        /// </summary>
        Timer tmrFeedback = new Timer();
        /// <summary>
        /// Plays an attack one tick at a time, in the same one-shot style as tmrAnimateUnit. It is
        /// armed through launchAnimateAttackTimer, which refuses once killBattle has run.
        /// </summary>
        Timer tmrAnimateAttack = new Timer();
        public Button btnEndTurn;
        /// <summary>
        /// Debug labels placed on picMap to mark POCs or deployment positions. They are grown on
        /// demand and hidden rather than removed, so later calls reuse them.
        /// </summary>
        private Label[] lblDebug;
        public Button btnDebug;
        /// <summary>
        /// Docked on the right. It shows the hovered square's description and the current side's
        /// strategy, and a click toggles it between single-line and multi-line.
        /// </summary>
        private TextBox txtDebug;


        /// <summary>
        /// Indexed [x, y], with x the column. Each cell holds its terrain type and the unit
        /// standing there. loadTerrain sizes it to szMapSize.
        /// </summary>
        public classBattle.classTerrain[,] terrain;
        /// <summary>
        /// Milliseconds between animation ticks. tmrAnimateUnit switches to this value after its
        /// first 250 ms tick, and tmrAnimateAttack uses it from the start.
        /// </summary>
        public static int intInterval = 10;
        /// <summary>
        /// Movement points needed to attack. A player unit with fewer points cannot open the attack
        /// dialog, and PlyrMove_ShowAllowedMoves does not show its targets.
        /// </summary>
        public static int intCostAttack = 25;
        /// <summary>
        /// Points the red AI keeps back for each counter attack. AI_AttackUnit reserves three of
        /// them, so red needs 25 + 3 * 5 = 40 points before it attacks.
        /// </summary>
        public static int intCostCounterAttack = 5;
        public static int intCostCharge = 80;
        /// <summary>
        /// Recreated in displayMap for each new map bitmap, and the old one is disposed at the same
        /// time.
        /// </summary>
        private Graphics gr;//so that we can change pictures on the picmap's surface.
        /// <summary>
        /// The two colors are the values 0 and 1. They index ColorControl, Unit_Q, udrArmyStats and
        /// udrPOC, and (TurnColor + 1) % 2 gives the other side.
        /// </summary>
        public classBattle.enuUnitColors TurnColor;//determines whose turn it is.
        /// <summary>
        /// Set by DetermineStrategy at the start of each red computer turn. AI_ControlThisUnit
        /// dispatches red units on it.
        /// </summary>
        public enuAIStrategies strategyRed;
        /// <summary>
        /// loadTerrain sets it to initDefense. Each blue computer turn then replaces it through
        /// DetermineStrategy before any unit moves.
        /// </summary>
        public enuAIStrategies strategyBlue;
        /// <summary>
        /// picMap_MouseMove updates this only during a player's turn and only for squares on the
        /// map. picMap_MouseClick acts on this square, not on the click's own coordinates.
        /// </summary>
        private Point udrMouseHoverLoc = new Point();//where mouse currently hovering over
        public classBattleUnit AIControlledUnit;//Only useful when Control[TurnColor]==enuColorControlledBy.Computer
        public classBattleUnit PlyerSelectedUnit;//Only useful when Control[TurnColor]==enuColorControlledBy.player
        /// <summary>
        /// Attacker whose attack tmrAnimateAttack_Tick is playing. It must be set before
        /// launchAnimateAttackTimer is called.
        /// </summary>
        public classBattleUnit unit_Animated;//
        /// <summary>
        /// Set when the pointer enters a unit picture and cleared when it leaves.
        /// </summary>
        public classBattleUnit hoverOverUnit;//
        /// <summary>
        /// Square picked by the first click on an allowed move. A second click on the same square
        /// makes the move.
        /// </summary>
        public Point udrPlyrSelectedMoveMapSquare;//
        /// <summary>
        /// Squares the selected unit may attack, taken from getAttackMapFromLoc. unitPic_MouseClick
        /// checks it before opening the attack dialog.
        /// </summary>
        public bool[,] bolPlyrControlledTargetMap;//
        public Int16[,] shoPOCMap;
        /// <summary>
        /// Last castle cell that loadTerrain finds, scanning row by row. It stays at (0, 0) when
        /// the map has no castle. Both the POC search and the castle deployment start from it.
        /// </summary>
        public Point udrCastleLoc = new Point();


        /// <summary>
        /// Values for strategyRed and strategyBlue. DetermineStrategy only returns harass,
        /// hold_POCs or defend_castle. AI_ControlThisUnit handles harass and retreat for red, and
        /// those two plus hold_POCs and defend_castle for blue.
        /// </summary>
        public enum enuAIStrategies
        {
            retreat,
            harass,//head to nearest enemy unit, swarm. only when the AI is "stronger"
            defend_castle,//when the AI is not stronger,
            hold_POCs,//when AI is not stronger, but there are points of convergence that have high enough number, head to hold the points of convergence.
            initDefense,//kind of a meta-strategy. it is not set as an individual strategy to be evaluated
            _numRedAIStrategies
        }

        /// <summary>
        /// Head of each color's doubly linked unit list, indexed by color. A null head means that
        /// side has no units, which startTurn reports as game over.
        /// </summary>
        public classBattleUnit[] Unit_Q = new classBattleUnit[2];
        /// <summary>
        /// Initial count 0, maximum 1, so queue changes block until initPanel releases it once.
        /// WaitOne is not reentrant here: calling one queue method from inside another would wait
        /// forever on the UI thread.
        /// </summary>
        private System.Threading.Semaphore unitQ_Semaphore = new System.Threading.Semaphore(0, 1);

        /// <summary>
        /// loadBattleField and loadTerrain replace it. A zero dimension makes displayMap return
        /// without drawing.
        /// </summary>
        public Size szMapSize = new Size(10, 10);//determine grid map x6 how many left to right
        /// <summary>
        /// Pixel size of one hex cell. Every conversion between grid squares and pixels multiplies
        /// by it.
        /// </summary>
        public int intMapGridSize = 55;//width of a map grid
        public Random rnd = new Random();
        /// <summary>
        /// Who moves each color, indexed like Unit_Q. Control_Blue and Control_Red read and write
        /// the two slots.
        /// </summary>
        public classBattle.enuColorControlledBy[] ColorControl = new classBattle.enuColorControlledBy[2];

        /// <summary>
        /// Scroll positions are mapped onto 0..1000, and HSB_PlaceMap and VSB_PlaceMap scale them
        /// back to pixel offsets.
        /// </summary>
        private const int intScrollBarMax = 1000;//not 65535, because large change was less than 1

        #region "IntroScreen"
        private bool bolIntroShown = false;

        #endregion
        /// <summary>
        /// Offense and defense totals per color. evaluateArmyStats rebuilds them at the start of
        /// each computer turn, and WeAreStronger compares them.
        /// </summary>
        public classArmyStats[] udrArmyStats = new classArmyStats[2];
        /// <summary>
        /// Choke-point search result per color. Only the blue slot is filled, by initDefense, and
        /// DetermineStrategy reads that slot when blue is moving.
        /// </summary>
        public classPOCSearchInfo[] udrPOC = new classPOCSearchInfo[2];
        /// <summary>
        /// State shared by the move and attack timers: the animated unit, the attack phase and the
        /// tick counter.
        /// </summary>
        public classAnimation udrAnimation = new classAnimation();
        /// <summary>
        /// Set by killBattle. Once set, Resize, launchAnimateAttackTimer and the attack ticks no
        /// longer re-arm their timers.
        /// </summary>
        public bool bolKillBattle = false;
        /// <summary>
        /// Deployment plan for the defend_castle strategy. OFD_setMap fills its positions,
        /// OFD_setBestOpeningMoves fills strMoveSequence, and AI_DefendCastle uses up that sequence
        /// one command at a time.
        /// </summary>
        public classOpenFieldDefenseInfo udrCDInfo = new classOpenFieldDefenseInfo();
        //
        private Point[] udrBlueLaunchLocs = new Point[10];
        /// <summary>
        /// Eight directions of ten start points each, read from the battlefield file.
        /// addUnitsToBattleGround uses one direction's ten points for a red army.
        /// </summary>
        private classBattle.classRedLaunchLocations udrRedLaunchLocs = new classBattle.classRedLaunchLocations();
        /// <summary>
        /// The barrage branch of tmrAnimateAttack_Tick moves from init to animateDefender. The
        /// other attack types only count ticks and ignore the phase.
        /// </summary>
        public enum enuAttackAnimationPhase
        {
            init,
            showAttacker,
            animateBarrage,
            animateDefender,//
            animateAttacker,//for melee, jump defender back.
            animateBelligerents,//for melee, animate both jumping towards location of impact.
            _numAttackAnimatinoPhases
        }
        #region "initialization subroutines"
        /// <summary>
        /// Stores the battle helper and the form and adds the feedback label; initPanel then
        /// creates and wires every other control.
        /// </summary>
        public classBattleField(classBattle _cLibBattle, Form _callingForm)
        {
            cLibBattle = _cLibBattle;
            callingForm = _callingForm;
            this.Controls.Add(lblFeedback);
            lblFeedback.AutoSize = true;
            initPanel();
        }
        /// <summary>
        /// Builds the child controls, wires every handler and timer, sizes the panel and makes both
        /// sides computer-controlled by default. classBattleField_Disposed calls it again, so it
        /// can run more than once on the same object.
        /// </summary>
        private void initPanel()
        {
            // Raises the semaphore from 0 to its maximum of 1 so the queue methods can enter. On a
            // repeat run the count is already 1, Release throws SemaphoreFullException, and the
            // catch ignores it.
            try
            {
                unitQ_Semaphore.Release();
            }
            catch (System.Exception thiserr)
            {
                
            }

            this.BackColor = Color.Green;
            this.SizeChanged += new System.EventHandler(this.classBattleFieldMapSizeChanged);
            picMap = new PictureBox();
            VSB = new VScrollBar();
            HSB = new HScrollBar();
            btnEndTurn = new Button();
            btnDebug = new Button();
            txtDebug = new TextBox();
            lblNumbers = new Label();
            this.Controls.Add(lblNumbers);
            lblNumbers.Visible = true;
            lblNumbers.Left = -1000;
            this.Controls.Add(btnEndTurn);
            btnEndTurn.AutoSize = true;
            btnEndTurn.Text = "&End Turn";
            btnEndTurn.Click += new System.EventHandler(this.btnEndTurn_Click);
            // Fills the primary screen's working area. The SizeChanged handler wired above reacts
            // to this by starting the scroll-bar debounce.
            this.Width = Screen.PrimaryScreen.WorkingArea.Width;
            this.Height = Screen.PrimaryScreen.WorkingArea.Height;
            //
            tmrSizechange.Tick += new System.EventHandler(this.tmrSizechange_Tick);
            //
            Control_Blue = classBattle.enuColorControlledBy.computer;
            // Both colors start under computer control. Callers switch a side to the player
            // through Control_Blue or Control_Red before launchBattle.
            Control_Red = classBattle.enuColorControlledBy.computer;
            // The first unit step waits 250 ms. tmrAnimateUnit_Tick then sets the interval to
            // intInterval for every later tick.
            tmrAnimateUnit.Interval = 250;
            tmrAnimateUnit.Tick += new System.EventHandler(this.tmrAnimateUnit_Tick);
            this.Controls.Add(txtDebug);
            txtDebug.Dock = DockStyle.Right;
            txtDebug.Width = 200;
            txtDebug.Click += new EventHandler(txtDebug_Click);
            this.Controls.Add(VSB);
            this.Controls.Add(HSB);
            this.Controls.Add(picMap);
            picMap.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picMap_MouseMove);
            picMap.MouseClick += new System.Windows.Forms.MouseEventHandler(this.picMap_MouseClick);

            tmrAnimateAttack.Tick += new System.EventHandler(this.tmrAnimateAttack_Tick);
            tmrAnimateAttack.Interval = intInterval;
            //
            HSB.Minimum = VSB.Minimum = 0;
            // Both bars share the 0..1000 range. resetScrollBars later lowers Maximum by the thumb
            // size.
            HSB.Maximum = VSB.Maximum = intScrollBarMax;
            VSB.ValueChanged += new System.EventHandler(this.VSB_ValueChanged);
            HSB.ValueChanged += new System.EventHandler(this.HSB_ValueChanged);
            // terrain is still null on a first run, so the map is only drawn here when initPanel
            // runs again after the panel was disposed.
            if (terrain != null) displayMap();
            picMap.BackColor = cLibBattle.mainForm.BackColor;
            picMap.Visible = true;
            VSB.Visible = true;
            VSB.BringToFront();
            HSB.Visible = true;
            HSB.BringToFront();
            this.Visible = true;
            this.Disposed += new System.EventHandler(this.classBattleField_Disposed);

            // On a rerun, units already in the lists need their pictures rebuilt. On a first run
            // both heads are null and the loop does nothing.
            for (int i = (int)enuUnitColors.red; i <= (int)enuUnitColors.blue; i++)
                if (Unit_Q[i] != null)
                    initDisposedUnitsOntoField(ref Unit_Q[i]);
            tmrFeedback.Interval = 5000;
            tmrFeedback.Tick += new System.EventHandler(this.tmrFeedback_Tick);
            this.Visible = true;
        }
        #region "debugging subroutines"
        /// <summary>
        /// Hides the first ten debug labels without disposing them, so they can be reused later.
        /// </summary>
        private void clearOldDebugLabels()
        {
            if (lblDebug != null)
            {
                for (int i = 0; i < 10; i++)
                    if (lblDebug[i] != null)
                        lblDebug[i].Visible = false;
            }
        }
        /// <summary>
        /// Marks up to ten POCs with labels: red when the POC's flag is set, yellow otherwise.
        /// Labels past the POC count are hidden, so marks from an earlier turn do not linger.
        /// </summary>
        private void highlightPOC(classPOCSearchInfo udrPOC)
        {
            if (lblDebug == null)
                lblDebug = new Label[10];

            for (int i = 0; i < 10; i++)
            {
                if (udrPOC.POCLocs != null && i < udrPOC.POCLocs.Length)
                {
                    if (lblDebug[i] == null)
                    {
                        Label lblNew = new Label();
                        lblNew.AutoSize = true;
                        picMap.Controls.Add(lblNew);
                        lblDebug[i] = lblNew;
                    }
                    lblDebug[i].Text = "POC";
                    // Labels use the same hex offsets as the map, so a POC in an even column sits
                    // half a cell lower than its neighbours.
                    lblDebug[i].Top = getGridMapObjectTop(udrPOC.POCLocs[i].pt);
                    lblDebug[i].Left = getGridMapObjectLeft(udrPOC.POCLocs[i].pt);
                    lblDebug[i].BackColor = udrPOC.POCLocs[i].flag ? Color.Red : Color.Yellow;
                    lblDebug[i].Visible = true;
                }
                else//clear remaining ones.
                {
                    if (lblDebug[i] != null)
                        lblDebug[i].Visible = false;
                }
            }
        }
        /// <summary>
        /// Shows one label per deployment position. The label text is the reserved unit type's
        /// first letter, and its color gives the status: yellow empty, red occupied, green safe.
        /// The label array grows to the position count when needed, and leftover labels are hidden.
        /// </summary>
        private void highlightOpenFieldDefenseDeploymentMap(
            classOpenFieldDefenseInfo udrOFDInfo)
        {
            if (lblDebug == null)
                lblDebug = new Label[10];
            if (lblDebug.Length < udrOFDInfo.Pos.Length)
                Array.Resize(ref lblDebug, udrOFDInfo.Pos.Length);
            int i = 0;
            for (int pp = 0; pp < udrOFDInfo.Pos.Length; pp++)
            {
                if (lblDebug[i] == null)
                {
                    Label lblNew = new Label();
                    lblNew.AutoSize = true;
                    picMap.Controls.Add(lblNew);
                    lblDebug[i] = lblNew;
                }
                // Upper-cases the enum name and keeps its first character, so each unit type shows
                // as a single letter.
                lblDebug[i].Text =udrOFDInfo.Pos[pp].typeUnit.ToString().ToUpper().Substring(0,1);
                
                
                lblDebug[i].Top = getGridMapObjectTop(udrOFDInfo.Pos[pp].udrLoc);
                lblDebug[i].Left = getGridMapObjectLeft(udrOFDInfo.Pos[pp].udrLoc);
                switch (udrOFDInfo.Pos[pp].status)
                {
                    case enuOpenFieldDefensePosition_Status.empty:
                        lblDebug[i].BackColor = Color.Yellow;
                        break;
                    case enuOpenFieldDefensePosition_Status.occupied:
                        lblDebug[i].BackColor = Color.Red;
                        break;
                    case enuOpenFieldDefensePosition_Status.safe:
                        lblDebug[i].BackColor = Color.Green;
                        break;
                }
                lblDebug[i].Visible = true;
                i++;
            }
            for (int ll = i; ll < lblDebug.Length; ll++)
            {
                if (lblDebug[ll] != null)
                    lblDebug[ll].Visible = false;
            }
        }

#endregion

        /// <summary>
        /// launchBattle gives blue the first turn. addUnitsToBattleGround ends with newDay, which
        /// leaves TurnColor at red, so TurnColor is overwritten before startTurn.
        /// </summary>
        public void launchBattle()///moved placemap, battle could be launched before the battleground is shown. Necessary when playing another game after the game is over.
        {
            PlaceMap();
            TurnColor = classBattle.enuUnitColors.blue;
            startTurn();
        }
        /// <summary>
        /// Stops the three animation timers and sets the flag that keeps Resize and the attack path
        /// from starting them again.
        /// </summary>
        public void killBattle()
        {
            bolKillBattle = true;
            tmrSizechange.Enabled = tmrAnimateUnit.Enabled = tmrAnimateAttack.Enabled = false;
        }

        /// <summary>
        /// Walks one color's list and rebuilds each unit's pictures. The ref parameter is only
        /// read.
        /// </summary>
        private void initDisposedUnitsOntoField(ref classBattleUnit thisQ)
        {
            for (classBattleUnit scout = thisQ; scout != null; scout = scout.next)
            {
                scout.initPics();
            }
        }

        #endregion

        #region "debugging subroutines"

        #endregion
        #region "start of main starting loop"

        /// <summary>
        /// Each click switches between single-line and multi-line, so the several lines of hover
        /// text can be read in full.
        /// </summary>
        private void txtDebug_Click(System.Object sender, System.EventArgs e)
        {
            txtDebug.Multiline = !txtDebug.Multiline;
        }

        /// <summary>
        /// Handles a player's click on the square last recorded by MouseMove. An own unit is
        /// selected. An enemy square, while the selection shows its allowed moves, leads to an
        /// attack attempt. An allowed square is previewed on the first click and moved to on a
        /// second click.
        /// </summary>
        private void picMap_MouseClick(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            lblFeedback.Visible = false;
            if (ColorControl[(int)TurnColor] == classBattle.enuColorControlledBy.player)
            {
                //determine if mouse is on mapsquare, with unit in squareloc that is ours or being manipulated by us
                if (terrain[udrMouseHoverLoc.X,udrMouseHoverLoc.Y].unit != null)
                {
                    // Any own unit goes through selection, even while another unit is selected, so
                    // clicking one switches the selection.
                    if (terrain[udrMouseHoverLoc.X,udrMouseHoverLoc.Y].unit.myClr == TurnColor)
                    {
                        unitPic_MouseClick(sender, e);
                        return;
                    }
                    // An enemy square is only passed on while the selected unit is still in the
                    // showAllowedMoves stage. After a path preview, a click on an enemy does
                    // nothing here.
                    if (PlyerSelectedUnit != null && PlyerSelectedUnit.myStage == classBattleUnit.enuUnitStage.showAllowedMoves)
                    {
                        unitPic_MouseClick(sender, e);
                        return;
                    }
                }
                if (PlyerSelectedUnit != null)
                {
                    // A click outside the allowed-move map does nothing, and any current preview
                    // stays as it is.
                    bool[,] bolAllowedMovesInMap = PlyerSelectedUnit.getAllowedMovesMap();
                    if (bolAllowedMovesInMap[udrMouseHoverLoc.X,udrMouseHoverLoc.Y])
                    {
                        if (PlyerSelectedUnit.myStage == classBattleUnit.enuUnitStage.showAllowedMoves)
                        {
                            PlyrMove_ShowShortestPath(udrMouseHoverLoc);//from showallowedmoves to shwoshortestpath
                        }
                        else if (PlyerSelectedUnit.myStage == classBattleUnit.enuUnitStage.showSelectedPath)
                        {//move, if
                            // Moving needs two clicks on the same square. A click on a different
                            // allowed square only redraws the preview for that square.
                            if ((udrPlyrSelectedMoveMapSquare.X == udrMouseHoverLoc.X) && (udrPlyrSelectedMoveMapSquare.Y == udrMouseHoverLoc.Y))
                            {
                                moveToTarget(ref PlyerSelectedUnit,udrMouseHoverLoc);
                                unshadeMap();
                            }
                            else
                                PlyrMove_ShowShortestPath(udrMouseHoverLoc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the pointer to a grid square and writes its description into txtDebug. Pixels
        /// past the last column or row come back as Width or Height, fail ptOnMap and are ignored.
        /// </summary>
        private void picMap_MouseMove(object sender, MouseEventArgs e)
        {
            Point udrLoc = determineMapGridLocByObjectLoc(e.X, e.Y);
            if (ptOnMap(udrLoc))
            {
                // The text lists the current side's strategy, the square's coordinates and
                // terrain, and then, for a unit, its type, size, rank, range for artillery, and
                // the unit stacked under it through terrain_next.
                txtDebug.Text = ((TurnColor==enuUnitColors.blue)? this.strategyBlue.ToString():this.strategyRed.ToString()) 
                    + "\r\n"
                    + "(" + udrLoc.X.ToString().ToString() + ", " + udrLoc.Y.ToString() + ")\r\n"+terrain[udrLoc.X, udrLoc.Y].type.ToString()
                    +((terrain[udrLoc.X, udrLoc.Y].unit != null)? ("\r\n"+terrain[udrLoc.X, udrLoc.Y].unit.myType.ToString()
                        + "("+terrain[udrLoc.X, udrLoc.Y].unit.intSize.ToString() + "), "
                        + terrain[udrLoc.X, udrLoc.Y].unit.myRank.ToString()
                        + ((terrain[udrLoc.X, udrLoc.Y].unit.myType == enuUnitTypes.artillery) ? (", range : " +terrain[udrLoc.X, udrLoc.Y].unit.intRange.ToString()):"")
                        +((terrain[udrLoc.X, udrLoc.Y].unit.terrain_next!=null)? "\r\non top of : "+terrain[udrLoc.X, udrLoc.Y].unit.terrain_next.myType.ToString()+", "
                            +terrain[udrLoc.X, udrLoc.Y].unit.terrain_next.myRank.ToString()+", "+ terrain[udrLoc.X, udrLoc.Y].unit.terrain_next.intSize.ToString():"")//terrain_next information
                        )
                    :(""))//end of second ?: statement for unit information
                    ;//end of string statement.
                // Only a player's turn updates the hover square that picMap_MouseClick acts on.
                if (ColorControl[(int)TurnColor] == classBattle.enuColorControlledBy.player)
                {
                    if (udrLoc.X != udrMouseHoverLoc.X || udrLoc.Y != udrMouseHoverLoc.Y)
                    {
                        udrMouseHoverLoc = udrLoc;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the panel's controls and handlers when the panel is disposed, by running
        /// initPanel again.
        /// </summary>
        private void classBattleField_Disposed(object sender, EventArgs e)
        {
            initPanel();
        }
        /// <summary>
        /// Disables itself before repositioning, so each burst of size changes leads to one
        /// repositioning.
        /// </summary>
        private void tmrSizechange_Tick(object sender, EventArgs e)
        {
            tmrSizechange.Enabled = false;
            setScrollBarLocations();
        }
        /// <summary>
        /// Puts the vertical bar 15 px in from the right edge and the horizontal bar
        /// intVerticalOffset above the bottom, stretching it across to the vertical bar, then
        /// recomputes the scroll ranges.
        /// </summary>
        public void setScrollBarLocations()
        {
            VSB.Top = 0;
            VSB.Left = this.Width - VSB.Width - 15;
            VSB.Height = this.Height - VSB.Top - HSB.Height - intVerticalOffset;
            VSB.Visible = true;
            VSB.BringToFront();
            HSB.Top = this.Height - HSB.Height - intVerticalOffset;
            HSB.Left = 5;
            HSB.Width = (VSB.Left - HSB.Left);
            HSB.Visible = true;
            HSB.BringToFront();
            //
            resetScrollBars();
        }

        /// <summary>
        /// Clears the hovered unit when the pointer leaves a unit picture.
        /// </summary>
        private void pic_MouseLeave(object sender, EventArgs e)
        {
            hoverOverUnit = null;
            clearHoverOverUnitInfo();
        }

        /// <summary>
        /// Finds the unit under a unit picture by converting the picture's top-left corner as
        /// picMap coordinates.
        /// </summary>
        private void pic_MouseEnter(object sender, EventArgs e)
        {
            PictureBox picSender = (PictureBox)sender;
            Point udrLoc = determineMapGridLocByObjectLoc(picSender.Left, picSender.Top);
            hoverOverUnit = terrain[udrLoc.X, udrLoc.Y].unit;
            showHoverOverUnitInfo();
        }
        /// <summary>
        /// Sizes each bar's thumb to half the visible fraction of the map, and keeps each bar's
        /// value at the grid cell now shown at the top-left. Example: a panel 800 wide over a map
        /// 1600 wide gives LargeChange (800 / 1600) * 1000 / 2 = 250 and Maximum 750. A map that
        /// fits the panel hides its bar.
        /// </summary>
        private void resetScrollBars()
        {
            // Scrolling uses negative picMap offsets, so negating them gives the map pixel shown
            // at the panel's top-left corner.
            Point udrTopLeftHiddenLoc = new Point();
            udrTopLeftHiddenLoc.X = -picMap.Left;
            udrTopLeftHiddenLoc.Y = -picMap.Top;
            Point udrTopLeftHiddenGridLoc = determineMapGridLocByObjectLoc(udrTopLeftHiddenLoc);
            if (this.Width > picMap.Width)
                HSB.Visible = false;
            else
            {
                HSB.LargeChange = (int)(((double)this.Width / picMap.Width) * intScrollBarMax / 2);
                HSB.Maximum = intScrollBarMax - HSB.LargeChange;
            }
            if (this.Height > picMap.Height)
                VSB.Visible = false;
            else
            {
                VSB.LargeChange = (int)(((double)this.Height / picMap.Height) * intScrollBarMax / 2);
                VSB.Maximum = intScrollBarMax - VSB.LargeChange;
            }
            try
            {
                // Sets the value to the hidden cell's fraction of the map times Maximum. The catch
                // absorbs the ArgumentOutOfRangeException a scroll bar throws when the value falls
                // outside its range.
                HSB.Value = (int)(((double)udrTopLeftHiddenGridLoc.X / szMapSize.Width) * HSB.Maximum);
                VSB.Value = (int)(((double)udrTopLeftHiddenGridLoc.Y / szMapSize.Height) * VSB.Maximum);
            }
            catch (Exception errmsg)
            {
                ;
            }
        }

        #region "scrollbars"
        /// <summary>
        /// Positions the map from the current bar values. launchBattle calls it before the first
        /// turn.
        /// </summary>
        public void PlaceMap()
        {
            HSB_PlaceMap();
            VSB_PlaceMap();
        }
        private void HSB_ValueChanged(System.Object sender, System.EventArgs e)
        {
            HSB_PlaceMap();
        }
        /// <summary>
        /// Maps the bar value to a left offset between 0 and -(picMap.Width - VSB.Left), so the
        /// map's right edge can be scrolled up to the vertical bar.
        /// </summary>
        public void HSB_PlaceMap()
        {
            //now we move the picture box into position.
            int diff = picMap.Width - VSB.Left;
            // With Maximum 750 and LargeChange 250 the divisor is 500, so a value of 250 moves the
            // map half of its travel.
            double dblPercent = (double)HSB.Value / (HSB.Maximum - HSB.LargeChange);
            //ensure picturebox percolats RIGHT way with left property.
            picMap.Left = -(int)(diff * dblPercent);
        }
        private void VSB_ValueChanged(System.Object sender, System.EventArgs e)
        {
            VSB_PlaceMap();
        }
        public void VSB_PlaceMap()
        {
            //now we move the picture box into position.
            int diff = picMap.Height - HSB.Top;
            // Same mapping as the horizontal bar, with the horizontal bar's top as the visible
            // bottom edge.
            double dblPercent = (double)VSB.Value / (VSB.Maximum - VSB.LargeChange);
            //ensure picturebox percolats RIGHT way with top property.
            picMap.Top = -(int)(diff * dblPercent);
        }
        #endregion

        /// <summary>
        /// Ends a player's turn. The button is only visible while a player moves.
        /// </summary>
        private void btnEndTurn_Click(object sender, EventArgs e)
        {
            endTurn();
        }
        /// <summary>
        /// Who controls blue; reads and writes its slot in ColorControl.
        /// </summary>
        public classBattle.enuColorControlledBy Control_Blue
        {
            get
            {
                return (this.ColorControl[(int)enuUnitColors.blue]);
            }
            set
            {
                ColorControl[(int)enuUnitColors.blue] = value;
            }
        }
        /// <summary>
        /// Who controls red; reads and writes its slot in ColorControl.
        /// </summary>
        public classBattle.enuColorControlledBy Control_Red
        {
            get
            {
                return (this.ColorControl[(int)enuUnitColors.red]);
            }
            set
            {
                ColorControl[(int)enuUnitColors.red] = value;
            }
        }
        private void btnDebug_Click(object sender, EventArgs e)
        {
            endTurn();
        }
        #region "battleField resize subroutines"
        /// <summary>
        /// Forwards every size change to the Resize method below.
        /// </summary>
        private void classBattleFieldMapSizeChanged(object sender, EventArgs e)
        {
            Resize();
        }
        /// <summary>
        /// Restarts the 100 ms debounce, since switching Enabled off and on resets the timer's
        /// countdown, and re-centres the feedback label at once. After killBattle the timer stays
        /// off.
        /// </summary>
        public void Resize()
        {
            tmrSizechange.Enabled = false;
            tmrSizechange.Interval = 100;
            if (bolKillBattle == false)
                tmrSizechange.Enabled = true;
            placeFeedback();
        }
        #endregion
        #endregion
        #region "User or Computer control unit squence"

        /// <summary>
        /// Reads the square from the click's own coordinates. On a computer turn it only clears
        /// shading. An own unit is selected and its moves are shown. On an enemy square the attack
        /// dialog opens when the selection has at least intCostAttack points and the square is in
        /// the target map, and in every case the selection is then cleared.
        /// </summary>
        private void unitPic_MouseClick(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Point udrMapSquare = determineMapGridLocByObjectLoc(e.X, e.Y);

            if (ColorControl[(int)TurnColor] == classBattle.enuColorControlledBy.computer)
                unshadeMap();
            else if (terrain[udrMapSquare.X,udrMapSquare.Y].unit != null)
                if (terrain[udrMapSquare.X,udrMapSquare.Y].unit.myClr == TurnColor)
                {//terrain is occupied with the color unit player controlled is using.
                    PlyerSelectedUnit = terrain[udrMapSquare.X,udrMapSquare.Y].unit;
                    PlyrMove_ShowAllowedMoves();
                }
                else
                {
                    // Example: a unit with 20 points cannot attack, since 25 are needed, but it is
                    // still deselected on the next lines.
                    if (PlyerSelectedUnit !=null) if (PlyerSelectedUnit.intMovementPoints >= classBattleField.intCostAttack)
                        if (this.bolPlyrControlledTargetMap[udrMapSquare.X, udrMapSquare.Y])//allowed attack
                            PlyrMove_AttackInterface(udrMapSquare);
                    PlyerSelectedUnit = null;
                    unshadeMap();
                }
        }

        /// <summary>
        /// Stores the target and its location on the attacker, asks for the attack type in a modal
        /// dialog, then starts the attack and its animation. Cancel returns after unshading, with
        /// unitIAmAttacking and udrAttackLoc still set.
        /// </summary>
        private void PlyrMove_AttackInterface(Point udrMapSquare)
        {
            PlyerSelectedUnit.unitIAmAttacking = terrain[udrMapSquare.X ,udrMapSquare.Y].unit;
            PlyerSelectedUnit.udrAttackLoc = udrMapSquare;

            if (PlyerSelectedUnit.unitIAmAttacking != null)
            {
                classPlyrAttackInterfaceMessageBox.enuPlyrAttackInterfaceResults replyMsgBox = classPlyrAttackInterfaceMessageBox.enuPlyrAttackInterfaceResults.cancelAttack;
                //create a message box to get reply.
                classPlyrAttackInterfaceMessageBox msgPlyrAttackInterface = new classPlyrAttackInterfaceMessageBox(PlyerSelectedUnit, PlyerSelectedUnit.unitIAmAttacking, replyMsgBox);
                msgPlyrAttackInterface.Owner = cLibBattle.mainForm;
                // ShowDialog blocks until the player answers. Reply is read before Dispose.
                msgPlyrAttackInterface.ShowDialog();
                replyMsgBox = msgPlyrAttackInterface.Reply;
                msgPlyrAttackInterface.Dispose();
                //
                switch (replyMsgBox)
                {
                    case classPlyrAttackInterfaceMessageBox.enuPlyrAttackInterfaceResults.confirmNormalAttack:
                        PlyerSelectedUnit.attackType = classBattle.enuAttackTypes.normal;
                        break;
                    case classPlyrAttackInterfaceMessageBox.enuPlyrAttackInterfaceResults.confirmCharge:
                        PlyerSelectedUnit.attackType = classBattle.enuAttackTypes.charge;
                        break;
                    case classPlyrAttackInterfaceMessageBox.enuPlyrAttackInterfaceResults.confirmBarrageAttack:
                        PlyerSelectedUnit.attackType = classBattle.enuAttackTypes.barrage;
                        break;
                    case classPlyrAttackInterfaceMessageBox.enuPlyrAttackInterfaceResults.cancelAttack:
                        unshadeMap();
                        return;//goodbye
                }
            }//else, attack, the unit can be dying so that we can disperse the allowed squares.
            // With no unit on the square the dialog is skipped and the unit's previous attackType
            // is used.
            PlyerSelectedUnit.attack(PlyerSelectedUnit.udrAttackLoc, PlyerSelectedUnit.attackType);// 
            // unit_Animated tells tmrAnimateAttack_Tick whose attack to play, and
            // udrAnimation.unit is the unit tmrAnimateUnit continues with afterwards.
            unit_Animated = udrAnimation.unit = PlyerSelectedUnit;
            unshadeMap();
            //the artillery barrage animation requires the inital animation phase to be set
            udrAnimation.animation_AttackPhase = enuAttackAnimationPhase.init;
            //
            launchAnimateAttackTimer();
        }
        #endregion
        #region "animation and movement subroutines"
        #region "enumerated types"
        public enum enuUnitAnimationType
        {
            move,
            attack,
            _numUnitAnimationTypes
        }

        #endregion


        /// <summary>
        /// State shared by the move and attack timers: the unit being moved, the attack phase, and
        /// a tick counter that the attack animation counts up to 11.
        /// </summary>
        public class classAnimation
        {
            public bool flag;
            public classBattleUnit unit;
            public enuUnitAnimationType typeAnimation;
            public enuAttackAnimationPhase animation_AttackPhase;
            public Int32 intAnimationCounter;
        }
        /// <summary>
        /// Example on a 10 by 10 map: (9, 0) is on the map, while (10, 0) and (0, -1) are not.
        /// </summary>
        public bool ptOnMap(Point udrLoc)
        {
            return ((udrLoc.X >= 0 && udrLoc.X < szMapSize.Width && udrLoc.Y >= 0 && udrLoc.Y < szMapSize.Height));
        }

        public void displayMapLoc(Point udrLoc, classBattle.enuTerrainImageSetting terrainImageSetting)
        {
            displayMapLoc(udrLoc, terrainImageSetting, false);
        }

        /// <summary>
        /// Redraws one cell's terrain at its hex position in the requested shade, then the unit
        /// standing there, if any. Squares off the map are skipped.
        /// </summary>
        public void displayMapLoc(Point udrLoc, classBattle.enuTerrainImageSetting terrainImageSetting,
            bool bolForceResize)
        {
            if (ptOnMap(udrLoc)) {
                System.Drawing.Point udrObjLoc = new Point(getGridMapObjectLeft(udrLoc.X), getGridMapObjectTop(udrLoc));
                displayMapLoc(udrObjLoc, cLibBattle.getTerrainImage(terrain[udrLoc.X,udrLoc.Y].type, terrainImageSetting));
                if (terrain[udrLoc.X,udrLoc.Y].unit != null)
                    terrain[udrLoc.X,udrLoc.Y].unit.display(bolForceResize);
            }

        }

        /// <summary>
        /// Draws straight into picMap.Image, so the change stays in the bitmap. Callers refresh
        /// picMap to show it.
        /// </summary>
        public void displayMapLoc(Point pt, Image img)
        {
            using (Graphics gr = Graphics.FromImage(picMap.Image)) {
                gr.DrawImage(img, pt.X, pt.Y, intMapGridSize, intMapGridSize);
            }
        }
        public void displayMap()
        {
            displayMap(false);
        }
        /// <summary>
        /// Rebuilds the whole map bitmap, Width * grid wide and (Height + 0.5) * grid high so that
        /// the even columns, drawn half a cell lower, fit. Example: a 10 by 10 map at 55 px gives
        /// 550 by 577. It draws every cell, then both lists' units, and saves a copy in
        /// bm_Map_Original.
        /// </summary>
        public void displayMap(bool bolForceResize)
        {
            if (szMapSize.Width == 0 || szMapSize.Height == 0) return;
            Bitmap bitmap1;

            bitmap1 = new Bitmap(szMapSize.Width * intMapGridSize, (int)((szMapSize.Height + .5) * intMapGridSize));
            // Swaps in the new image before disposing the old one, so picMap never holds a
            // disposed bitmap.
            Image imgOld = picMap.Image;
            picMap.Image = bitmap1;
            if (imgOld != null) imgOld.Dispose();
            if (gr != null) gr.Dispose();
            gr = Graphics.FromImage(bitmap1);
            //and now we'll be ready to draw

            if (terrain != null)
                for (int y = 0; y < szMapSize.Height; y++)
                    for (int x = 0; x < szMapSize.Width; x++)
                        displayMapLoc(cLibBattle.getPos(x,y), classBattle.enuTerrainImageSetting.normal,bolForceResize);

            //after the map is placed. we're ready to dispay the other
            picMap.Width = szMapSize.Width * intMapGridSize;
            // Matches the bitmap's own height, including the extra half cell for the shifted
            // columns.
            picMap.Height = (int)((szMapSize.Height + .5) * intMapGridSize);
            displayUnitQ(ref Unit_Q[(int)classBattle.enuUnitColors.blue]);
            displayUnitQ(ref Unit_Q[(int)classBattle.enuUnitColors.red]);
            //the map is also resized again because the picturebox changes the size of the image to be displayed,
            //after the bitmap has been drawn upon.
            picMap.Width = szMapSize.Width * intMapGridSize;
            picMap.Height = (int)((szMapSize.Height + .5) * intMapGridSize);
            if (bm_Map_Original != null) bm_Map_Original.Dispose();
            // new Bitmap(Image) copies the pixels, so later drawing on picMap.Image leaves this
            // copy unchanged.
            bm_Map_Original = new Bitmap(picMap.Image);
            picMap.Refresh();
            btnDebug.BringToFront();
        }
        #region "Plyer Control Move subroutines "
        /// <summary>
        /// Shades every square except those getReachableMap returns for the clicked square, records
        /// that square as the pending move and puts the unit in the showSelectedPath stage. It then
        /// blackens the enemies the unit could attack from there.
        /// </summary>
        private void PlyrMove_ShowShortestPath(Point udrMapSquare)
        {
            shadeMap(PlyerSelectedUnit.getReachableMap(udrMapSquare));
            PlyerSelectedUnit.myStage = classBattleUnit.enuUnitStage.showSelectedPath;
            udrPlyrSelectedMoveMapSquare = udrMapSquare;
            PlyrMove_ShowAttackMap(udrMapSquare);
        }

        /// <summary>
        /// A unit at full stop keeps the map unshaded. Targets are shown only when the unit has the
        /// 25 points an attack needs.
        /// </summary>
        private void PlyrMove_ShowAllowedMoves()
        {
            PlyerSelectedUnit.myStage = classBattleUnit.enuUnitStage.showAllowedMoves;
            if (!PlyerSelectedUnit.bolFullStop)
                shadeMap(PlyerSelectedUnit.getAllowedMovesMap());
            if (PlyerSelectedUnit.intMovementPoints >= classBattleField.intCostAttack)
                PlyrMove_ShowAttackMap(PlyerSelectedUnit.myPosition);
        }

        /// <summary>
        /// Stores the attack map for the square, so the next click on an enemy is checked against
        /// the same squares that were blackened.
        /// </summary>
        private void PlyrMove_ShowAttackMap(Point udrMapSquare)
        {
            bolPlyrControlledTargetMap = PlyerSelectedUnit.getAttackMapFromLoc(udrMapSquare, PlyerSelectedUnit.intRange);
            showTargetsOnMap(bolPlyrControlledTargetMap);
        }

        /// <summary>
        /// Blackens the cells of enemy units inside the target map and leaves friendly units and
        /// empty cells as they are. PlyerSelectedUnit must be set.
        /// </summary>
        public void showTargetsOnMap(bool[,] bolTargetMap)
        {
            for (int x = 0; x < szMapSize.Width; x++)
            {
                for (int y = 0; y < szMapSize.Height; y++)
                {
                    if (bolTargetMap[x,y])
                        if (terrain[x, y].unit != null)
                            if (terrain[x, y].unit.myClr != PlyerSelectedUnit.myClr)
                                displayMapLoc(this.cLibBattle.getPos(x, y), classBattle.enuTerrainImageSetting.blackened);
                }
            }
            picMap.Refresh();
        }
        #endregion
        #region "animation subroutines"
        /// <summary>
        /// Draws each cell normal where bolMap is true and blackened where it is false, then
        /// redraws any unit on top. bolMap must be at least szMapSize in both dimensions.
        /// </summary>
        public void shadeMap(bool[,] bolMap)
        {
            for (int x = 0; x < szMapSize.Width; x++)
            {
                for (int y = 0; y < szMapSize.Height; y++)
                {
                    displayMapLoc(cLibBattle.getPos(x, y), bolMap[x,y] ? classBattle.enuTerrainImageSetting.normal : classBattle.enuTerrainImageSetting.blackened);
                    //shade units that are not on movement zone array
                    if(terrain[x, y].unit!=null)
                        terrain[x, y].unit.display();
                }
            }
            picMap.Refresh();
        }
        /// <summary>
        /// Redraws every cell in normal shade with its unit. This clears move, path and target
        /// shading, and any charge drawings left in the bitmap.
        /// </summary>
        public void unshadeMap()
        {
            Image[] imgTerrains = new Image[] {
                Battlefield_Simulator_2019.Resources.terrain_grass,
                Battlefield_Simulator_2019.Resources.terrain_forest ,
                Battlefield_Simulator_2019.Resources.terrain_road,
                Battlefield_Simulator_2019.Resources.terrain_water,
                Battlefield_Simulator_2019.Resources.terrain_mountain ,
                Battlefield_Simulator_2019.Resources.terrain_castle
            };
            for (int x = 0; x < szMapSize.Width; x++)
            {
                for (int y = 0; y < szMapSize.Height; y++)
                {
                    displayMapLoc(cLibBattle.getPos(x, y), enuTerrainImageSetting.normal);
                    if (terrain[x, y].unit != null)
                        terrain[x, y].unit.display();
                }
            }
            picMap.Refresh();
        }
        #endregion
        #endregion
        #region "receive unit subroutines"
        private void clearHoverOverUnitInfo()
        {
        }

        private void showHoverOverUnitInfo()
        {
        }

        /// <summary>
        /// Hides the banner and stops the timer, so each showFeedback message shows only once.
        /// </summary>
        private void tmrFeedback_Tick(object sender, EventArgs e)
        {
            lblFeedback.Visible = tmrFeedback.Enabled  = false;
        }
        private void feedback_StartTurn()
        {
            if (TurnColor == enuUnitColors.blue)
                feedback_BlueTurn();
            else
                feedback_RedTurn();
        }

        private void feedback_RedTurn()
        {
            showFeedback("Red's Turn", Color.Magenta, Color.Black, new Font("Vivaldi", 22f, FontStyle.Italic));
        }

        private void feedback_BlueTurn()
        {
            showFeedback("Blue's Turn", Color.LightBlue, Color.Black, new Font("Vivaldi", 22f, FontStyle.Italic));
        }

        /// <summary>
        /// Picks the winner only from whether blue's list is empty: empty means red wins, anything
        /// else means blue wins. startTurn calls it when the side about to move has no units, so a
        /// red turn with no red units shows Blue Wins.
        /// </summary>
        private void feedback_GameOver()
        {
            string strMessage = "";
            Color clr = Color.LightBlue;
            if (Unit_Q[(int)enuUnitColors.blue] == null)
            {
                strMessage = "Game Over\r\nRed Wins";
                clr = Color.Magenta;
            }
            else
            {
                strMessage = "Game Over\r\nBlue Wins";
            }
            showFeedback(strMessage, clr, Color.Black, new Font("Vivaldi", 72f, FontStyle.Italic));
        }

        /// <summary>
        /// Sets the text and style before placeFeedback, because AutoSize recomputes the label size
        /// from them. Turning the timer off and on restarts its five seconds.
        /// </summary>
        public void showFeedback(string strText, Color clrBack, Color clrFore, Font thisFont)
        {
            lblFeedback.Text = strText;
            lblFeedback.Font = thisFont;
            lblFeedback.BackColor = clrBack;
            lblFeedback.ForeColor = clrFore;
            lblFeedback.Visible = true;
            placeFeedback();
            tmrFeedback.Enabled = false;
            tmrFeedback.Enabled = true;
        }

        /// <summary>
        /// Centres the banner on the panel using the label's current size.
        /// </summary>
        private void placeFeedback()
        {
            lblFeedback.Top = (this.Height - lblFeedback.Height) / 2;
            lblFeedback.Left = (this.Width - lblFeedback.Width) / 2;
        }
        #endregion
        #region "getSizeandState subroutines"

        public int getGridMapObjectTop(Point pos)
        {
            return getGridMapObjectTop(pos.X, pos.Y);
        }
        /// <summary>
        /// Even columns sit half a cell lower. Example at 55 px: (2, 3) gives (3 + 0.5) * 55 = 192
        /// after truncation, and (3, 3) gives 165.
        /// </summary>
        public int getGridMapObjectTop(int intX, int intY)
        {
            return (int)((intY + (this.intIsEven(intX) ? .5 : 0)) * intMapGridSize);
        }
        public int getGridMapObjectLeft(Point pos)
        {
            return getGridMapObjectLeft(pos.X);
        }
        /// <summary>
        /// Columns do not overlap horizontally: column x starts at x * intMapGridSize.
        /// </summary>
        public int getGridMapObjectLeft(int intX)
        {
            return (intMapGridSize * intX);
        }
       public System.Drawing.Point getGridLocation(System.Drawing.Point pos)
        {
            Point udrNewPt = new Point();
            udrNewPt.X = getGridMapObjectLeft(pos);
            udrNewPt.Y = getGridMapObjectTop(pos);
            return udrNewPt;
        }

        private Point determineMapGridLocByObjectLoc(Point udrPos)
        {
            return determineMapGridLocByObjectLoc(udrPos.X, udrPos.Y);
        }
        /// <summary>
        /// Picks the first column whose right edge lies past the pixel, then the first row in that
        /// column whose bottom lies past it. Pixels beyond the map give Width or Height, which
        /// ptOnMap rejects. Example at 55 px, pixel (120, 30): the column edges 55, 110 and 165
        /// give X = 2; column 2 is even, its first row ends at 1.5 * 55 = 82, so Y = 0.
        /// </summary>
        private Point determineMapGridLocByObjectLoc(int intLeft, int intTop)
        {
            Point udrLoc = new Point();
            for (udrLoc.X = 0; udrLoc.X < szMapSize.Width; udrLoc.X++)
                if (getGridMapObjectLeft(udrLoc.X + 1) > intLeft)
                    break;
            for (udrLoc.Y = 0; udrLoc.Y < szMapSize.Height; udrLoc.Y++)
                if (getGridMapObjectTop(udrLoc.X, udrLoc.Y + 1) > intTop)
                    break;
            return udrLoc;
        }


        #endregion


        /// <summary>
        /// Redraws each unit in one color's list, in list order.
        /// </summary>
        private void displayUnitQ(ref classBattleUnit unitQ)
        {
            for (classBattleUnit thisScout = unitQ; thisScout != null; thisScout = thisScout.next) {
                    thisScout.display();

            }
        }

        /// <summary>
        /// Limits deserialization of the battlefield file to byte and string. Any other type name
        /// throws SerializationException and stops the load.
        /// </summary>
        private sealed class classMapFileBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(byte).FullName || typeName == typeof(string).FullName)
                    return Type.GetType(typeName);
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in battlefield file: " + typeName);
            }
        }

        /// <summary>
        /// Reads, in this order: a width byte, a height byte, one terrain string per row, eight red
        /// directions of ten points each as X and Y byte pairs, then ten blue points the same way.
        /// Terrain is parsed only after the stream is closed.
        /// </summary>
        public void loadBattleField(string strBattlefieldFilename)
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter;
            System.IO.FileStream fs;
            byte bytWidth, byteHeight;
            string[] strTerrain;
            formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Binder = new classMapFileBinder();
            fs = new System.IO.FileStream(strBattlefieldFilename, System.IO.FileMode.Open);
            bytWidth = (byte)formatter.Deserialize(fs);
            szMapSize.Width = bytWidth;
            byteHeight = (byte)formatter.Deserialize(fs);
            szMapSize.Height = byteHeight;
            // Sets the zero-padded width used in coordinate strings from the new map size before
            // any search builds those strings.
            setIntStandardCartesianStringFieldLength();
            strTerrain = new string[byteHeight];
            for (int i = 0; i < byteHeight; i++)
                strTerrain[i] = ((string)(formatter.Deserialize(fs))).ToUpper();

            udrRedLaunchLocs = new classBattle.classRedLaunchLocations();
            udrRedLaunchLocs.dir = new classBattle.Point_Array[8];
            udrBlueLaunchLocs = new Point[10];
            // Starting at Red_N, the loop reads eight consecutive direction indices, and the red
            // launch table is indexed by those same values.
            for (classBattle.enuInitialUnitLocDirIndices dirIndex = classBattle.enuInitialUnitLocDirIndices.Red_N; (int)dirIndex < 8; dirIndex++)
            {
                udrRedLaunchLocs.dir[(int)dirIndex] = new classBattle.Point_Array();
                udrRedLaunchLocs.dir[(int)dirIndex].pt = new Point[10];
                for (int j = 0; j < 10; j++)
                {
                    udrRedLaunchLocs.dir[(int)dirIndex].pt[j] = new Point();
                    udrRedLaunchLocs.dir[(int)dirIndex].pt[j].X = (byte)formatter.Deserialize(fs);
                    udrRedLaunchLocs.dir[(int)dirIndex].pt[j].Y = (byte)formatter.Deserialize(fs);
                }
            }
            for (int j = 0; j < 10; j++)
            {
                udrBlueLaunchLocs[j] = new Point();
                udrBlueLaunchLocs[j].X = (byte)formatter.Deserialize(fs);
                udrBlueLaunchLocs[j].Y = (byte)formatter.Deserialize(fs);
            }
            fs.Close();

            loadTerrain(strTerrain);

        }
        /// <summary>
        /// Sizes the map from the row count and the first row's length, maps each letter through
        /// GFRWMC to a terrain type, records the castle and redraws. An unknown letter gives index
        /// -1, whose array access throws after the cell object exists, so that cell keeps the
        /// enum's default type.
        /// </summary>
        public void loadTerrain(string[] strTerrain)
        {
            if (strTerrain == null) return;
            szMapSize.Height = strTerrain.Length;
            szMapSize.Width = strTerrain[0].Length;
            string strMapping = "GFRWMC";//G:grass,F:forest,R:road,W:Water,M:mountain, C:castle
            Image[] imgTerrains = new Image[] {
                Battlefield_Simulator_2019.Resources.terrain_grass,
                Battlefield_Simulator_2019.Resources.terrain_forest ,
                Battlefield_Simulator_2019.Resources.terrain_road,
                Battlefield_Simulator_2019.Resources.terrain_water,
                Battlefield_Simulator_2019.Resources.terrain_mountain ,
                Battlefield_Simulator_2019.Resources.terrain_castle
            };
            classBattle.enuTerrainTypes[] typeTerrains = new classBattle.enuTerrainTypes[] { classBattle.enuTerrainTypes.grass, classBattle.enuTerrainTypes.forest, classBattle.enuTerrainTypes.road, classBattle.enuTerrainTypes.water, classBattle.enuTerrainTypes.mountain, classBattle.enuTerrainTypes.castle };
            terrain = new classBattle.classTerrain[szMapSize.Width,szMapSize.Height];
            for (int inty = 0; inty < szMapSize.Height; inty++)
            {
                strTerrain[inty] = strTerrain[inty].ToUpper();
                for (int intx = 0; intx < szMapSize.Width; intx++)
                {
                    try
                    {
                        int intImageIndex = strMapping.IndexOf(strTerrain[inty][intx]);
                        terrain[intx, inty] = new classBattle.classTerrain();
                        terrain[intx, inty].type = typeTerrains[intImageIndex];
                        if (terrain[intx, inty].type == enuTerrainTypes.castle)
                            udrCastleLoc = cLibBattle.getPos(intx, inty);
                    }
                    catch (Exception parse_ex)
                    {
                    }
                }
            }
            // Blue starts in initDefense until its first computer turn picks a real strategy.
            strategyBlue = enuAIStrategies.initDefense;
            displayMap();
        }

        public void addUnitsToBattleGround(ref classBattleUnit[] units)
        {
            addUnitsToBattleGround(ref units, classBattle.enuInitialUnitLocDirIndices.Blue);
        }
        /// <summary>
        /// The Blue index selects the ten blue launch points. Any other index selects that red
        /// direction's ten points.
        /// </summary>
        public void addUnitsToBattleGround(ref classBattleUnit[] units,classBattle.enuInitialUnitLocDirIndices initUnitDir )
        {
            if (initUnitDir == classBattle.enuInitialUnitLocDirIndices.Blue)
                addUnitsToBattleGround(ref units, udrBlueLaunchLocs);
            else
                addUnitsToBattleGround(ref units, udrRedLaunchLocs.dir[(int)initUnitDir].pt);
        }

        /// <summary>
        /// units[i] goes to udrLocs[i], so there can be at most as many units as launch points. A
        /// null entry or an occupied square skips that unit. The side's list is then sorted and
        /// newDay runs, which leaves TurnColor at red. units[0] decides which list is sorted, so it
        /// must not be null.
        /// </summary>
        private void addUnitsToBattleGround(ref classBattleUnit[] units, System.Drawing.Point[] udrLocs)
        {
            for (int i = 0; i < units.Length; i++)
            {
                if (units[i] != null)
                    if (terrain[udrLocs[i].X, udrLocs[i].Y].unit == null)//can't place unit on top of another
                    {
                        units[i].myPosition = udrLocs[i];
                        this.enQUnit(ref units[i]);
                        units[i].setRangeForTerrain();
                        units[i].display();
                    }
            }
            if (units[0].myClr == enuUnitColors.blue)
                reorderQ(ref Unit_Q[(int)enuUnitColors.blue]);
            else
                reorderQ(ref Unit_Q[(int)enuUnitColors.red]);
            newDay();//the order has been shuffled, new day ready to begin;
        }
        private void displayTurnInfo()
        {

        }
        #region "pOCHandling subroutines"
        #region "POC representation classes"
        /// <summary>
        /// One choke-point search. In POCMap, determinePointsOfConvergence starts blocked squares
        /// at -1 and the others at 0, and addPOC sets chosen squares to 1. POCLocs lists the chosen
        /// squares, and intDefensiveStrength is their count times the cost of a tour through them.
        /// </summary>
        public class classPOCSearchInfo
        {
            public bool[,] bolAvoidMap;
            public Int16[,] POCMap;
            public classBattleUnit unit;
            /// <summary>
            /// Raised by one for each successful path search, then set to the POC count once a
            /// round's list is final.
            /// </summary>
            public Int16 shrNumFound;
            public classPOCLocs[] POCLocs;
            public System.Int32 intDefensiveStrength;
        }
        /// <summary>
        /// flag is the bolValid argument of addPOC, a reachability test that differs by call site.
        /// highlightPOC colors flagged squares red, and AI_ControlThisUnit only lists flagged
        /// squares as unguarded.
        /// </summary>
        public class classPOCLocs
        {
            public Point pt;
            public bool flag;
        }
        #endregion
        #endregion

        #region "architectural elements "
        #region "enum"
        public enum enuOpenFieldDefensePosition_Status
        {
            empty,//do not have a fortification counter in this square, nor a unit.
            occupied,//
            safe //we have a unit there, and it's of the right type.
        }

        /// <summary>
        /// GoToPriorityPos moves a unit into the empty first position; VacatePriorityPos moves a
        /// wrong-type unit off it. A node's command follows whether its Pos[0].unit is null.
        /// </summary>
        public enum enuOpenFieldDefenseSearchTree_Command
        {
            GoToPriorityPos,
            VacatePriorityPos
        }
        #endregion
        #region "classes"
        /// <summary>
        /// A square in the deployment plan, the unit type reserved for it, and the unit there now.
        /// </summary>
        public class classOpenFieldDefense_Position
        {
            public Point udrLoc;
            public classBattle.enuUnitTypes typeUnit;
            public enuOpenFieldDefensePosition_Status status;
            /// <summary>
            /// Set when a position is filled or needs no change. OFD_getPrioritizedLocs drops
            /// finished positions from the list it returns.
            /// </summary>
            public bool bolSearchComplete;
            public classBattleUnit unit;
            /// <summary>
            /// Units of this position's type that can reach it. Only positions of the current focus
            /// type get this list filled.
            /// </summary>
            public classOpenFieldDefenseSearch_UnitInfo[] suitableUnitsThatCanReachThisPos;
        }
        public class classOpenFieldDefense_MapUnit
        {
            public classBattle.enuUnitTypes typeUnit;
            public classBattleUnit unitThere;//if typeUnit==_num_UnitTypes, then the square has not been reserved yet.
        }
        public class classOpenFieldDefenseInfo
        {
            /// <summary>
            /// typeUnit is _num_UnitTypes on squares not yet reserved, as posUnusedOFDLoc checks.
            /// </summary>
            public classOpenFieldDefense_MapUnit[,] deploymentMap;
            public bool[,] bolAvoidMap;
            /// <summary>
            /// True on impassable squares and on every enemy square and cell touching one. A unit
            /// whose planned move ends here is treated as fixed in place.
            /// </summary>
            public bool[,] bolFreeTravelZone;
            public classOpenFieldDefense_Position[] Pos;
            /// <summary>
            /// Commands joined end to end, each being the unit's ID string, its two-character
            /// direction codes, then a dot.
            /// </summary>
            public string strMoveSequence;
            /// <summary>
            /// Whether AI_DefendCastle has already taken its one start from the head of the list.
            /// </summary>
            public bool bolInitialMovesComplete;

        }
        /// <summary>
        /// Outcome of one search step. Fewer unsolved positions is better, and among full solutions
        /// more movement points left is better.
        /// </summary>
        public class classOpenFieldDefenseSearch_Result
        {
            public int intNumberPosLeftUnsolved;
            public string strMoves;
            public int intTotalMovementPointsLeft;
        }
        #endregion
        #endregion

        #region "move subroutines"
        /// <summary>
        /// Starts a move only while udrAnimation.flag is false. The path from getShortestPath is
        /// stored on the unit, and tmrAnimateUnit walks it step by step.
        /// </summary>
        public void moveToTarget(ref classBattleUnit thisUnit, Point udrTargetLoc_)
        {
            if (udrAnimation.flag==false)
            {
                thisUnit.udrTargetLoc = udrTargetLoc_;
                thisUnit.strMovePath = thisUnit.getShortestPath(thisUnit.myPosition, thisUnit.udrTargetLoc);
                udrAnimation.unit = thisUnit;
                this.launchAnimateUnitTimer();
            }
        }
        /// <summary>
        /// Starts tmrAnimateUnit on the path the unit already holds, only while udrAnimation.flag
        /// is false.
        /// </summary>
        public void AttackTarget(ref classBattleUnit thisUnit, Point udrTargetLoc_)
        {
            if (udrAnimation.flag == false)
            {
                udrAnimation.unit = thisUnit;
                this.launchAnimateUnitTimer();
            }
        }

        /// <summary>
        /// Resets the day counters, calls NewDay on every unit of both colors while counting the
        /// blue ones, clears shading and selection, and sets TurnColor to red.
        /// </summary>
        public void newDay()
        {
            classBattleUnit.intNumberBlueUnitsOnField = 0;
            classBattleUnit.intCurrentTurn = 0;
            classBattleUnit.bolBlueSideHasMoved = false;
            classBattleUnit scout = Unit_Q[(int)enuUnitColors.blue];
            while (scout != null)
            {
                scout.NewDay();
                classBattleUnit.intNumberBlueUnitsOnField++;
                scout = scout.next;
            }
            scout = Unit_Q[(int)enuUnitColors.red];
            while (scout != null)
            {
                scout.NewDay();
                scout = scout.next;
            }
            unshadeMap();
            PlyerSelectedUnit = null;
            TurnColor = enuUnitColors.red;
        }

        private void startTurn()
        {
            // A new day begins whenever a red turn starts, so both sides' units are refreshed
            // after each blue turn.
            if (TurnColor == enuUnitColors.red) newDay();
            displayTurnInfo();
            bool bolControlledByComputer = (ColorControl[(int)TurnColor] == classBattle.enuColorControlledBy.computer);
            if (!bolControlledByComputer)
                feedback_StartTurn();
            btnEndTurn.Visible = !bolControlledByComputer;
            txtDebug.BackColor = (((int)TurnColor == (int)enuUnitColors.red) ? Color.Red : Color.Blue);
            
            // Game over is checked only for the side about to move.
            if (Unit_Q[(int)TurnColor] == null)
                feedback_GameOver();
            // Computer turns start here and chain through the timers until endTurn.
            if (bolControlledByComputer)
            {
                CommandArmy();
            }
        }
        /// <summary>
        /// Stops any unit animation, flips TurnColor between 0 and 1, tints the debug button for
        /// the new side and clears shading before the next turn starts.
        /// </summary>
        public void endTurn()
        {
            setTimerAnimate = false;
            TurnColor = (classBattle.enuUnitColors)(((int)TurnColor + 1) % 2);
            btnDebug.BackColor = (((int)TurnColor == (int)enuUnitColors.red) ? Color.Red : Color.Blue);
            unshadeMap();
            startTurn();
        }

        #region "queue handling subroutines"
        /// <summary>
        /// Copies the list into an array, cuts every link, selection-sorts the array ascending by
        /// myType and pushes each unit onto the emptied head with enQUnit. Pushing reverses the
        /// order, so the final list runs from the highest myType value to the lowest. enQUnit also
        /// rewrites each unit's terrain cell and pictures. Units of equal type may change their
        /// relative order.
        /// </summary>
        public void reorderQ(ref classBattleUnit thisQ)
        {
            classBattleUnit[] udrTempUnit = new classBattleUnit[0];
            classBattleUnit scout = thisQ;
            while (scout != null)
            {
                Array.Resize<classBattleUnit>(ref udrTempUnit, udrTempUnit.Length + 1);
                udrTempUnit[udrTempUnit.Length - 1] = scout;
                scout = scout.next;
            }
            thisQ = null;
            //now reorder array
            for (int i = 0; i < udrTempUnit.Length; i++) udrTempUnit[i].next = udrTempUnit[i].previous = null;
            for (int i = 0; i < udrTempUnit.Length - 1; i++)
            {
                enuUnitTypes typeTemp = udrTempUnit[i].myType;
                int intIndex = i;
                for (int j = i + 1; j < udrTempUnit.Length; j++)
                {
                    if (udrTempUnit[j].myType < typeTemp)
                    {
                        typeTemp = udrTempUnit[j].myType;
                        intIndex = j;
                    }
                }
                if (intIndex != i)
                {//perform the swap
                    classBattleUnit udrTempHoldUnit = udrTempUnit[i];
                    udrTempUnit[i] = udrTempUnit[intIndex];
                    udrTempUnit[intIndex] = udrTempHoldUnit;
                }
            }

            for (int i = 0; i < udrTempUnit.Length; i++)
            {
                enQUnit(ref thisQ, ref udrTempUnit[i]);
            }
        }
        /// <summary>
        /// Chooses the list by the unit's own color.
        /// </summary>
        public void enQUnit(ref classBattleUnit unitNew)
        {
            if (unitNew.myClr == enuUnitColors.blue)
                enQUnit(ref Unit_Q[(int)enuUnitColors.blue], ref unitNew);
            else
                enQUnit(ref Unit_Q[(int)enuUnitColors.red], ref unitNew);
        }
        /// <summary>
        /// Pushes unitNew at the head of the list, links it to this field, writes it into the
        /// terrain cell at myPosition and rebuilds its pictures. A null unit only passes through
        /// the semaphore.
        /// </summary>
        public void enQUnit(ref classBattleUnit unitQ, ref classBattleUnit unitNew)
        {
            unitQ_Semaphore.WaitOne();
            if (unitNew == null)
                unitQ_Semaphore.Release();
            else
            {
                unitNew.battlefield = this;
                if (unitQ != null)
                {
                    unitNew.next = unitQ;
                    unitQ.previous = unitNew;
                    unitNew.previous = null;
                    unitQ = unitNew;
                }
                else
                {
                    unitQ = unitNew;
                    unitNew.next = null;
                    unitNew.previous = null;
                }
                // The cell is overwritten, so any unit reference stored there before is replaced.
                terrain[unitNew.myPosition.X, unitNew.myPosition.Y].unit = unitNew;
                unitNew.initPics();
                unitQ_Semaphore.Release();
            }
        }
        /// <summary>
        /// Unlinks unitNew from the list and clears its links; when it is the head, the head moves
        /// on. Exceptions while patching the neighbours are ignored. The terrain array is not
        /// touched here; killUnit does that.
        /// </summary>
        public void deQUnit(ref classBattleUnit unitQ, ref classBattleUnit unitNew)
        {
            unitQ_Semaphore.WaitOne();
            if (unitNew == null)
            {
                unitQ_Semaphore.Release();
                return;
            }
            if (unitQ == null)
                unitQ_Semaphore.Release();
            else
            {
                if (unitNew == unitQ)
                {
                    unitQ = unitQ.next;
                    // The new head must lose its back link, or a later walk backwards would reach
                    // the removed unit.
                    if (unitQ != null) unitQ.previous = null;
                }
                else//general case
                {
                    try
                    {
                        unitNew.previous.next = unitNew.next;
                    }
                    catch (Exception errmsg)
                    {
                        //whatever
                    }
                    try
                    {
                        if (unitNew.next != null)
                            unitNew.next.previous = unitNew.previous;
                    } catch (Exception errmsg)
                    {
                        //whatever
                    }
                }
                unitNew.next = null;
                unitNew.previous = null;
                unitQ_Semaphore.Release();
            }
        }
        /// <summary>
        /// Unlinks unitNew and appends it after the current last unit. When unitNew was the only
        /// unit, it becomes the queue again.
        /// </summary>
        public void moveToEndOfQ(ref classBattleUnit unitQ, ref classBattleUnit unitNew)
        {
            unitQ_Semaphore.WaitOne();
            if (unitNew == null)
            {
                unitQ_Semaphore.Release();
                return;
            }
            if (unitQ == null)
                unitQ_Semaphore.Release();
            else
            {
                if (unitNew == unitQ)
                {
                    unitQ = unitQ.next;
                    if (unitQ != null) unitQ.previous = null;
                }
                else//general case
                {
                    try
                    {
                        unitNew.previous.next = unitNew.next;
                    }
                    catch (Exception errmsg)
                    {
                        //whatever
                    }
                    try
                    {
                        unitNew.next.previous = unitNew.previous;
                    }
                    catch (Exception errmsg)
                    {
                        //whatever
                    }
                }
                unitNew.next = null;
                unitNew.previous = null;
                //now we move to end of queue
                classBattleUnit thisQ = unitQ;
                if (thisQ == null) unitQ = unitNew;
                else
                {
                    while (thisQ.next != null) thisQ = thisQ.next;
                    thisQ.next = unitNew;
                    unitNew.previous = thisQ;
                }
                unitQ_Semaphore.Release();
            }
        }
        #endregion
        /// <summary>
        /// Refreshes both army totals first, because WeAreStronger, called inside
        /// DetermineStrategy, reads them.
        /// </summary>
        public void CommandArmy()
        {
            evaluateArmyStats();
            switch (TurnColor)
            {
                case enuUnitColors.red:
                    CommandArmy_Red();
                    return;
                case enuUnitColors.blue:
                    CommandArmy_Blue();
                    return;
            }
        }
        #region "army evaluation subroutines"
        #region "structures"
        /// <summary>
        /// A color's units in list order and the sum of their stats.
        /// </summary>
        public class classArmyStats
        {
            public classBattleUnit[] units;
            public classUnitStats total = new classUnitStats();
        }
        public class classUnitStats
        {
            public classTypeStat melee = new classTypeStat();
            public classTypeStat range = new classTypeStat();
        }
        public class classTypeStat
        {
            public double defense;
            public double offense;
        }
        #endregion
        private void evaluateArmyStats()
        {
            for (classBattle.enuUnitColors intClr = enuUnitColors.red; intClr <= enuUnitColors.blue; intClr++)
            {
                udrArmyStats[(int)intClr] = getArmyStats(ref Unit_Q[(int)intClr]);
            }
        }
        /// <summary>
        /// Calls setMyStats on each unit to refresh its stats, collects the units in list order and
        /// sums the melee and range offense and defense.
        /// </summary>
        private classArmyStats getArmyStats(ref classBattleUnit unitQ)//this function gets total stats of unit.
        {
            classArmyStats udrArmyStats = new classArmyStats();
            classBattleUnit thisUnit = unitQ;
            udrArmyStats.units = new classBattleUnit[0];
            while (thisUnit != null)
            {
                Array.Resize<classBattleUnit>(ref udrArmyStats.units, udrArmyStats.units.Length + 1);
                thisUnit.setMyStats();
                udrArmyStats.units[udrArmyStats.units.Length - 1] = thisUnit;
                addUnitStats(ref udrArmyStats.total, thisUnit.myStats);
                thisUnit = thisUnit.next;
            }
            return udrArmyStats;
        }
        private void addUnitStats(ref classUnitStats total, classUnitStats thisUnit)
        {
            total.melee.offense += thisUnit.melee.offense;
            total.melee.defense += thisUnit.melee.defense;
            total.range.defense += thisUnit.range.defense;
            total.range.offense += thisUnit.range.offense;
        }
        #endregion
        /// <summary>
        /// Blue needs more than 1.5 times red's offense in both melee and range; red only needs to
        /// beat blue in one of them. Example: blue melee 30 against red 20 gives 30 &gt; 30, which
        /// is false, so blue is not stronger whatever the range totals are.
        /// </summary>
        private bool WeAreStronger()
        {
            int otherArmy = (((int)TurnColor + 1) % 2);
            switch (TurnColor)
            {
                case enuUnitColors.blue:
                    return ((udrArmyStats[(int)TurnColor].total.melee.offense > udrArmyStats[otherArmy].total.melee.offense * 1.5)
                        && (udrArmyStats[(int)TurnColor].total.range.offense > udrArmyStats[otherArmy].total.range.offense * 1.5)
                        );
                case enuUnitColors.red:
                    return ((udrArmyStats[(int)TurnColor].total.melee.offense > udrArmyStats[otherArmy].total.melee.offense)
                        || (udrArmyStats[(int)TurnColor].total.range.offense > udrArmyStats[otherArmy].total.range.offense)
                        );
            }
            return false;
        }
        /// <summary>
        /// Dispatches the current AI unit by its color and the matching strategy. A null unit means
        /// the list has been walked to its end, so the turn ends.
        /// </summary>
        private void AI_ControlThisUnit()
        {
            if (AIControlledUnit != null)
            {
                switch (AIControlledUnit.myClr)
                {
                    case enuUnitColors.red:
                        switch (strategyRed)
                        {
                            case enuAIStrategies.harass:
                                AI_MoveUnit_Harras_Init();
                                break;
                            case enuAIStrategies.retreat:
                                AI_RetreatUnit();
                                break;
                        }
                        break;
                    case enuUnitColors.blue:

                        //setup udrUnGuard array. for guardPOC subroutines.
                        classBattleUnit.udrUnGuardPOCs = new Point[0];//we must clear the array as it was pointing to a dead POC array.
                        // Builds the list of flagged POCs that have no friendly unit beside them,
                        // in the static udrUnGuardPOCs shared by all units. The list is rebuilt
                        // for each blue unit before it moves.
                        if (udrPOC[(int)enuUnitColors.blue].POCLocs != null)
                            if (udrPOC[(int)enuUnitColors.blue].POCLocs.Length > 0)
                            {
                                for (int i = 0; i < udrPOC[(int)enuUnitColors.blue].POCLocs.Length; i++)
                                {
                                    if (udrPOC[(int)enuUnitColors.blue].POCLocs[i].flag == true)
                                        if (AIControlledUnit.countFriendlyUnitsNextToThisSquare(udrPOC[(int)enuUnitColors.blue].POCLocs[i].pt) == 0)
                                        {
                                            Array.Resize<Point>(ref classBattleUnit.udrUnGuardPOCs, classBattleUnit.udrUnGuardPOCs.Length + 1);
                                            classBattleUnit.udrUnGuardPOCs[classBattleUnit.udrUnGuardPOCs.Length - 1]
                                                = udrPOC[(int)enuUnitColors.blue].POCLocs[i].pt;
                                        }
                                }
                            }

                        switch (strategyBlue)
                        {
                            case enuAIStrategies.harass:
                                AI_MoveUnit_Harras_Init();
                                break;
                            case enuAIStrategies.retreat:
                                AI_RetreatUnit();
                                break;
                            case enuAIStrategies.hold_POCs:
                                AI_HoldPOCs();
                                break;
                            case enuAIStrategies.defend_castle:
                                AI_DefendCastle();
                                break;
                        }
                        break;
                }
                //begin control of first unit. 
                //after all units are controlled, timer will command the next turn.
            }
            else
            {
                endTurn();//no units to move!
            }
        }
        /// <summary>
        /// Sends the unit one move's worth of path toward the nearest square from which it can
        /// attack, avoiding only impassable terrain.
        /// </summary>
        private void AI_MoveUnit_Harras_Init()
        {
            Point udrAttackLoc_ = AIControlledUnit.getNearestAttackLocation(getBolDefaultAvoidMap());
            AIControlledUnit.strMovePath = AIControlledUnit.getNextMovePath(udrAttackLoc_);
            this.udrAnimation.unit = AIControlledUnit;
            this.launchAnimateUnitTimer();
        }




        private void AI_RetreatUnit()
        {
        }


        /// <summary>
        /// When the unit has no path left, takes the next command from strMoveSequence: the text
        /// before the first dot, split into an ID prefix as wide as the red head's myIDstring and
        /// the move path. Example with two-character IDs: 03N_NE.05S_. hands unit 3 the path N_NE
        /// and leaves 05S_. for later. With no commands left, it starts once from the head of the
        /// moving side's list.
        /// </summary>
        private void AI_DefendCastle()
        {
            if (AIControlledUnit.strMovePath.Length == 0)
            {
                //check for push orders in the command string.
                if (udrCDInfo.strMoveSequence.Length > 0)
                {
                    //we have commands, set the new movement string.
                    int intDotIndex = udrCDInfo.strMoveSequence.IndexOf(".");
                    // A command needs at least one character before its dot; a leading dot leaves
                    // the sequence unchanged.
                    if (intDotIndex>0)
                    {//we have a valid delimiter
                        string strUnitIDString = Unit_Q[(int)classBattle.enuUnitColors.red].myIDstring;
                        string strMoveCommand = udrCDInfo.strMoveSequence.Substring(0, intDotIndex);
                        //chop command off of string
                        udrCDInfo.strMoveSequence = udrCDInfo.strMoveSequence.Substring(strMoveCommand.Length + 1);
                        string strUnitID = strMoveCommand.Substring(0, strUnitIDString.Length);
                        string strMovePath = strMoveCommand.Substring(strUnitIDString.Length);
                        // The ID prefix must be numeric; the unit is then looked up in both lists
                        // by MyID.
                        Int16 shrUnitID = Convert.ToInt16(strUnitID);
                        AIControlledUnit = getUnitFromQWithUnitID(shrUnitID);
                        AIControlledUnit.strMovePath = strMovePath;
                    }
                }
                else//we have no push orders, see which unit to push to the correct positions.
                {
                    if (udrCDInfo.bolInitialMovesComplete==false)
                    {
                        AIControlledUnit = Unit_Q[(int)TurnColor];
                        udrCDInfo.bolInitialMovesComplete = true;//set a flag that we have completed the moves. 
                    }
                }
            }
            this.udrAnimation.unit = AIControlledUnit;
            this.launchAnimateUnitTimer();
        }
        /// <summary>
        /// Sends the unit one move's worth of path toward the nearest defensible square in the
        /// moving side's POC set.
        /// </summary>
        private void AI_HoldPOCs()
        {
            Point udrAttackLoc_ = AIControlledUnit.getNearestDefensibleLocation(ref udrPOC[(int)TurnColor]);
            AIControlledUnit.strMovePath = AIControlledUnit.getNextMovePath(udrAttackLoc_);
            this.udrAnimation.unit = AIControlledUnit;
            this.launchAnimateUnitTimer();
        }
        /// <summary>
        /// Starts or stops the unit-move timer.
        /// </summary>
        public bool setTimerAnimate {
            get
            {
                return (tmrAnimateUnit.Enabled);
            }
            set
            {
                tmrAnimateUnit.Enabled = value;
            }
        }
        /// <summary>
        /// Takes the first two characters of the animated unit's path and calls moveOneStep. True
        /// re-arms the timer. False ends this unit's move: the computer hands control on (for blue
        /// defend_castle, once to the list head if initial moves are pending), and a player's move
        /// clears the animation flag. With fewer than two characters left, the computer tries an
        /// attack and otherwise moves to the next unit.
        /// </summary>
        public void tmrAnimateUnit_Tick(object sender, EventArgs e)
        {
            setTimerAnimate = false;
            // Only the first tick waits the 250 ms set in initPanel; every later one waits
            // intInterval.
            tmrAnimateUnit.Interval = intInterval;
            if (udrAnimation.unit.strMovePath.Length >= 2)
            {
                // Each direction code is two characters, such as N_ or NE, so removing two
                // characters advances the path by one step.
                string strLastUdrPath = udrAnimation.unit.strMovePath.Substring(0, 2);
                udrAnimation.unit.strMovePath = udrAnimation.unit.strMovePath.Substring(2);
                if (udrAnimation.unit.moveOneStep(getDirFromString(strLastUdrPath)))
                    setTimerAnimate = true;
                else if (ColorControl[(int)TurnColor] == enuColorControlledBy.computer)
                {
                    if (TurnColor == enuUnitColors.blue)
                    {
                        if (strategyBlue == enuAIStrategies.defend_castle)
                            if (udrCDInfo.bolInitialMovesComplete == false)
                            {//we have one more, background initial moves to query
                                AIControlledUnit = Unit_Q[(int)TurnColor];
                                udrCDInfo.bolInitialMovesComplete = true;
                                AI_ControlThisUnit();
                            }
                            else
                                AI_ControlNextUnit();
                    }
                    // A blue defend_castle turn has passed control on in the branch above.
                    if (TurnColor != enuUnitColors.blue || strategyBlue != enuAIStrategies.defend_castle)
                        AI_ControlNextUnit();
                }
                else
                    udrAnimation.flag = false;
            }
            else//no more moves to animate.
            {
                if (ColorControl[(int)TurnColor] == enuColorControlledBy.computer)
                {
                    // Pending defend_castle commands run before any attack, so the whole opening
                    // deployment plays out first.
                    if (strategyBlue == enuAIStrategies.defend_castle
                        && udrCDInfo.strMoveSequence.Length > 0)//more background animations to handle.
                    {
                        if (udrCDInfo.bolInitialMovesComplete == false)
                            this.AI_DefendCastle();
                        else
                            this.AI_ControlNextUnit();
                    }
                    else//regular stuff
                    {
                        // After the attack animation, launchAnimateUnitTimer brings control back
                        // here with an empty path, so the same unit may attack again while it
                        // still has enough points.
                        if (AI_AttackUnit())
                        {
                            udrAnimation.animation_AttackPhase = enuAttackAnimationPhase.init;
                            this.unit_Animated = AIControlledUnit;
                            this.launchAnimateAttackTimer();
                        }
                        else
                            this.AI_ControlNextUnit();
                    }
                }
                else
                    udrAnimation.flag = false;
            }
        }
        /// <summary>
        /// Arms the attack timer unless the battle has been stopped.
        /// </summary>
        public void launchAnimateAttackTimer()
        {
            if (bolKillBattle == false)
                tmrAnimateAttack.Enabled = true;
        }
        /// <summary>
        /// One tick of attack animation. The counter rises every tick. Normal and charge attacks
        /// shake both units on ticks 1 to 10, and on tick 11 apply the defender's damage, hand
        /// control back to tmrAnimateUnit and resolve deaths. A barrage first launches a
        /// classBarrage control in its init phase, then shakes only the defender.
        /// </summary>
        private void tmrAnimateAttack_Tick(object sender, EventArgs e)
        {
            Timer thisSender = (Timer)sender;
            thisSender.Enabled = false;
            thisSender.Interval = intInterval;
            udrAnimation.intAnimationCounter++;
            switch (unit_Animated.attackType)
            {
                case enuAttackTypes.barrage:
                    switch (udrAnimation.animation_AttackPhase)
                    {
                        case enuAttackAnimationPhase.init:
                            classBarrage bmbNew = new classBarrage(this, unit_Animated);
                            //short range will produce greater deviations at the end
                            picMap.Controls.Add(bmbNew);
                            // The init phase leaves this timer disabled, since it is not
                            // re-enabled in this branch.
                            bmbNew.go();
                            udrAnimation.animation_AttackPhase = enuAttackAnimationPhase.animateDefender;
                            udrAnimation.intAnimationCounter = 0;
                            break;
                        case enuAttackAnimationPhase.animateDefender:
                            // The counter was reset to 0 when this phase began, so the defender
                            // shakes on ticks 1 to 10 and is hit on tick 11.
                            if (udrAnimation.intAnimationCounter > 10)
                            {
                                unit_Animated.unitIAmAttacking.hit(unit_Animated.unitIAmAttacking.intTotalDamageFromHit);
                                //
                                this.launchAnimateUnitTimer();
                                udrAnimation.intAnimationCounter = 0;
                                udrAnimation.flag = false;
                                testIfBelligerentsDie();
                            }
                            else
                            {
                                unit_Animated.unitIAmAttacking.shake();
                                if (bolKillBattle==false)
                                    thisSender.Enabled = true;
                            }
                            break;
                    }
                    break;
                case enuAttackTypes.normal:
                    if (udrAnimation.intAnimationCounter > 10)
                    {
                        unit_Animated.unitIAmAttacking.hit(unit_Animated.unitIAmAttacking.intTotalDamageFromHit);
                        //
                        this.launchAnimateUnitTimer();
                        udrAnimation.intAnimationCounter = 0;
                        udrAnimation.flag = false;
                        testIfBelligerentsDie();
                    }
                    else
                    {
                        unit_Animated.unitIAmAttacking.shake();
                        unit_Animated.shake();
                        if (bolKillBattle == false)
                            thisSender.Enabled = true;
                    }
                    break;
                case enuAttackTypes.charge:
                    if (udrAnimation.intAnimationCounter > 10)
                    {
                        unit_Animated.unitIAmAttacking.hit(unit_Animated.unitIAmAttacking.intTotalDamageFromHit);
                        //
                        this.launchAnimateUnitTimer();
                        udrAnimation.intAnimationCounter = 0;
                        udrAnimation.flag = false;
                        testIfBelligerentsDie();
                    }
                    else
                    {
                        unit_Animated.unitIAmAttacking.shake();
                        unit_Animated.shake();
                        drawChargeGraphics();
                        if (bolKillBattle == false)
                            thisSender.Enabled = true;
                    }
                    break;
            }
            udrAnimation.flag = false;
        }

        /// <summary>
        /// Draws a half-cell horse between the attacker's and the defender's centres at i / 5 of
        /// the distance, where i = counter % 5 + 1. Ticks 1 to 9 give 40, 60, 80, 100, 20, 40, 60,
        /// 80 and 100 percent, and tick 10 draws nothing. The horse goes into the map bitmap, so it
        /// stays until those cells are redrawn.
        /// </summary>
        private void drawChargeGraphics()
        {
            //the cavalry's horse rides forward through half of the opposing cavalries way.
            if (udrAnimation.intAnimationCounter == 10) return;
            int i = (udrAnimation.intAnimationCounter % 5) + 1;
            double dblPercent_ofLength = 0.5;
            // The horse faces left when the attacker stands to the right of the defender.
            Bitmap bmpResource = (unit_Animated.myPosition.X > unit_Animated.unitIAmAttacking.myPosition.X) ? Battlefield_Simulator_2019.Resources.horse_Left : Battlefield_Simulator_2019.Resources.horse_Right;
            Bitmap bmpHorse = new Bitmap(bmpResource,
                (int)(intMapGridSize * dblPercent_ofLength), (int)(intMapGridSize * dblPercent_ofLength));
            bmpResource.Dispose();
            System.Drawing.Point udrFrom = new System.Drawing.Point(getGridMapObjectLeft(unit_Animated.myPosition) + (intMapGridSize / 2), getGridMapObjectTop(unit_Animated.myPosition) + (intMapGridSize / 2));
            System.Drawing.Point udrTo = new System.Drawing.Point(getGridMapObjectLeft(unit_Animated.unitIAmAttacking.myPosition) + (intMapGridSize / 2), getGridMapObjectTop(unit_Animated.unitIAmAttacking.myPosition) + (intMapGridSize / 2));
            int intCourseDistance = (int)Math.Sqrt(Math.Pow(udrFrom.X - udrTo.X, 2) + Math.Pow(udrFrom.Y - udrTo.Y, 2));
            double dblAngleRadians = Math.PI / 2;
            // A vertical line gets plus or minus pi/2 directly, so arcTan is only called with a
            // non-zero X difference.
            if (udrFrom.X == udrTo.X)
            {
                if (udrFrom.Y > udrTo.Y)
                    dblAngleRadians = -Math.PI / 2;
            }
            else
            {
                dblAngleRadians = cLibBattle.arcTan(udrTo.X - udrFrom.X, udrTo.Y - udrFrom.Y);
            }
            Point udrHorseLoc = new Point(
                udrFrom.X + (int)(i / 5.0 * intCourseDistance * Math.Cos(dblAngleRadians)),
                udrFrom.Y + (int)(i / 5.0 * intCourseDistance * Math.Sin(dblAngleRadians))
                );
            Point udrHorsePt = new Point(udrHorseLoc.X - (int)(intMapGridSize * dblPercent_ofLength) / 2,
                udrHorseLoc.Y - (int)(intMapGridSize * dblPercent_ofLength) / 2);
            bmpHorse.MakeTransparent();
            using (Graphics gr1 = Graphics.FromImage(picMap.Image)) {
                gr1.DrawImage(bmpHorse, udrHorsePt);
                picMap.Refresh();
            }
            bmpHorse.Dispose();
        }
        /// <summary>
        /// Removes whichever side hit() marked with bolDie. A unit held at full stop next to the
        /// dead one is freed when no other enemy is now beside it.
        /// </summary>
        private void testIfBelligerentsDie()
        {
            if (unit_Animated.unitIAmAttacking.bolDie == true)
            {
                unit_Animated.unitIAmAttacking.die();
                if (unit_Animated.bolFullStop == true)//our unit was in a zoc
                    if (unit_Animated.thereIsAnEnemyUnitNextToThisSquare(unit_Animated.myPosition) == false)
                        unit_Animated.bolFullStop = false;
            }
            if (unit_Animated.bolDie == true)
            {
                classBattleUnit tmp = unit_Animated.unitIAmAttacking;//store reference to unit, possibly beginning zoc effect.
                unit_Animated.die();
                if (tmp.bolFullStop == true)//we're in a zoc
                    if (tmp.thereIsAnEnemyUnitNextToThisSquare(tmp.myPosition) == false)
                        tmp.bolFullStop = false;
            }
        }
        /// <summary>
        /// Advances to the next unit in list order and clears its old target. At the end of the
        /// list, AI_ControlThisUnit ends the turn.
        /// </summary>
        private void AI_ControlNextUnit()
        {
            udrAnimation.flag = false;
            AIControlledUnit = AIControlledUnit.next;
            if (AIControlledUnit != null) AIControlledUnit.unitIAmAttacking = null;
            AI_ControlThisUnit();
        }

        /// <summary>
        /// Erases the unit's picture, unlinks it from its color's list, then pops the top of its
        /// terrain cell's stack down to terrain_next.
        /// </summary>
        public void killUnit(classBattleUnit thisUnit)
        {
            thisUnit.erase();
            deQUnit(ref Unit_Q[(int)thisUnit.myClr], ref thisUnit);
            if (terrain[thisUnit.myPosition.X, thisUnit.myPosition.Y].unit != null)
                terrain[thisUnit.myPosition.X, thisUnit.myPosition.Y].unit = terrain[thisUnit.myPosition.X, thisUnit.myPosition.Y].unit.terrain_next;//may be null, then removal is still fine.
        }

        /// <summary>
        /// Attacks from the current square when a target is in range and enough points remain.
        /// Example: with 35 points, blue attacks (needs 25) but red does not (needs 25 + 3 * 5 =
        /// 40).
        /// </summary>
        private bool AI_AttackUnit()
        {
            if (AIControlledUnit.CanIAttackFromThisPos(AIControlledUnit.myPosition, AIControlledUnit.intRange)
                && (
                AIControlledUnit.intMovementPoints >= classBattleField.intCostAttack + ((AIControlledUnit.myClr == classBattle.enuUnitColors.red) ? (classBattleField.intCostCounterAttack * 3) : 0)))
            {//red keeps enough points left over for counter attacks.
                AIControlledUnit.attack();
                return true;
            }
            return false;
        }
        public void launchAnimateUnitTimer()
        {//enables timer, should be no dependency on when a timer tick event gets rolling.
            this.setTimerAnimate = true;
        }

        #endregion
        #region "art support "

        #region "brass tacks subroutines"
        private void CommandArmy_Retreat()
        {
        }
        /// <summary>
        /// Returns the sum of intSize per unit type index. The three slots cover the three unit
        /// types.
        /// </summary>
        private int[] countSizeTypesInQ(ref classBattleUnit unitQ)
        {
            int[] intTypeCounter = new int[3];
            for (int i = 0; i < 3; i++) intTypeCounter[i] = 0;
            classBattleUnit thisUnit = unitQ;
            while (thisUnit != null)
            {
                intTypeCounter[(int)thisUnit.myType] += thisUnit.intSize;
                thisUnit = thisUnit.next;
            }
            return intTypeCounter;
        }
        /// <summary>
        /// Returns the number of units per unit type index, ignoring their size.
        /// </summary>
        private int[] countUnitTypesInQ(ref classBattleUnit unitQ)
        {
            int[] intTypeCounter = new int[3];
            for (int i = 0; i < 3; i++) intTypeCounter[i] = 0;
            classBattleUnit thisUnit = unitQ;
            while (thisUnit != null)
            {
                intTypeCounter[(int)thisUnit.myType]++;
                thisUnit = thisUnit.next;
            }
            return intTypeCounter;
        }

        /// <summary>
        /// A stronger side harasses. Otherwise red always harasses, and blue harasses when red's
        /// cavalry plus infantry size times 5 is still below its own, holds its POCs when there are
        /// any, or defends the castle when none were found. Example: red 10 and blue 60 gives 50
        /// &lt; 60, so harass; red 15 gives 75, so hold_POCs. It reads udrPOC[blue], so initDefense
        /// must run first.
        /// </summary>
        private enuAIStrategies DetermineStrategy()
        {
            int[] blue_intTypeCounter = countSizeTypesInQ(ref Unit_Q[(int)classBattle.enuUnitColors.blue]);
            int[] red_intTypeCounter = countSizeTypesInQ(ref Unit_Q[(int)classBattle.enuUnitColors.red]);
            if (WeAreStronger())
                return enuAIStrategies.harass;
            else
            {
                if (TurnColor == enuUnitColors.blue)
                {
                    if (udrPOC[(int)TurnColor].POCLocs.Length != 0)
                    {
                        if ((red_intTypeCounter[(int)classBattle.enuUnitTypes.cavalry] + red_intTypeCounter[(int)classBattle.enuUnitTypes.infantry]) * 5 < (blue_intTypeCounter[(int)classBattle.enuUnitTypes.cavalry] + blue_intTypeCounter[(int)classBattle.enuUnitTypes.infantry]))
                            return enuAIStrategies.harass;
                        else//
                            return enuAIStrategies.hold_POCs;
                    }
                    else
                        return enuAIStrategies.defend_castle;
                }
                else
                    return enuAIStrategies.harass;
            }
        }
        /// <summary>
        /// Searches the red list and then the blue list, and returns the first unit with this ID or
        /// null.
        /// </summary>
        public classBattleUnit getUnitFromQWithUnitID(int intUnitID)
        {
            classBattleUnit thisUnit;
            for (int i = (int)classBattle.enuUnitColors.red; i <= (int)classBattle.enuUnitColors.blue; i++)
            {
                thisUnit = Unit_Q[i];
                while (thisUnit != null)
                {
                    if (thisUnit.MyID == intUnitID)
                        return thisUnit;
                    thisUnit = thisUnit.next;
                }
            }
            return null;
        }
        #endregion
        #region "red armies commands"
        /// <summary>
        /// Picks red's strategy and starts the unit chain at the list head. An empty list starts no
        /// chain.
        /// </summary>
        private void CommandArmy_Red()
        {
            if (Unit_Q[(int)TurnColor] != null)
            {
                strategyRed = DetermineStrategy();
                AIControlledUnit = Unit_Q[(int)TurnColor];
                AI_ControlThisUnit();
            }
        }
        #endregion
        #region "blue armies commands"
        /// <summary>
        /// Computes blue's POCs and re-sorts its list, chooses a strategy, prepares and shows
        /// either the castle deployment plan or the POC marks, then starts the unit chain at the
        /// head.
        /// </summary>
        private void CommandArmy_Blue()
        {
            clearOldDebugLabels();
            if (Unit_Q[(int)TurnColor] != null)
            {   //continue to initialize 
                initDefense();//set POCS array, the friendly unit is set from unit coming in the queue.

                strategyBlue = DetermineStrategy();

                switch (strategyBlue)
                {
                    case enuAIStrategies.defend_castle:
                        OFD_setMap();
                        OFD_setBestOpeningMoves();
                        udrCDInfo.bolInitialMovesComplete = false;//we want to process the background moves for our unit.
                        highlightOpenFieldDefenseDeploymentMap(udrCDInfo);
                        break;
                    case enuAIStrategies.hold_POCs:

                        highlightPOC(udrPOC[(int)enuUnitColors.blue]);
                        break;
                    case enuAIStrategies.harass:
                        clearOldDebugLabels();//just to make things clear back to its orig status.
                        break;
                    default:
                        break;
                }//switch
                AIControlledUnit = Unit_Q[(int)TurnColor];
                AI_ControlThisUnit();
            }
        }

        #endregion
        #endregion
        #region "OpenFieldDefense subroutines"
        /// <summary>
        /// Turns dir left twice through cLibBattle.turnLeft and steps one cell that way from
        /// udrLoc.
        /// </summary>
        private Point getPosTwoTurnsLeft(Point udrLoc, classBattle.enuDirections dir)
        {
            dir = cLibBattle.turnLeft(dir);
            dir = cLibBattle.turnLeft(dir);
            return getNextPos(udrLoc, dir);
        }
        private bool posTwoTurnsLeftIsUnusedOFDLoc(classOpenFieldDefenseInfo udrCD, Point udrLoc, classBattle.enuDirections dir)
        {
            Point udrPos = getPosTwoTurnsLeft(udrLoc, dir);
            return posUnusedOFDLoc(udrCD, udrPos);

        }
        /// <summary>
        /// A square is free for a new position while its deploymentMap type is still
        /// _num_UnitTypes, the marker OFD_setMap writes into every cell.
        /// </summary>
        private bool posUnusedOFDLoc(classOpenFieldDefenseInfo udrCD, Point udrLoc)
        {
            return (udrCD.deploymentMap[udrLoc.X, udrLoc.Y].typeUnit == classBattle.enuUnitTypes._num_UnitTypes);

        }
        private Point getPosTwoTurnsRight(Point udrLoc, classBattle.enuDirections dir)
        {
            dir = cLibBattle.turnRight(dir);
            dir = cLibBattle.turnRight(dir);
            return getNextPos(udrLoc, dir);
        }
        private bool posTwoTurnsRightIsUnusedOFDLoc(classOpenFieldDefenseInfo udrCD, Point udrLoc, classBattle.enuDirections dir)
        {
            Point udrPos = getPosTwoTurnsRight(udrLoc, dir);
            return posUnusedOFDLoc(udrCD, udrPos);
        }
        /// <summary>
        /// Marks udrLoc and each of its six on-map neighbours. OFD_setMap uses it to block every
        /// enemy square and the cells touching it.
        /// </summary>
        private void setBolArrayAroundLoc(ref bool[,] bolArtilleryDangerZone, Point udrLoc)
        {
            for (classBattle.enuDirections dir = classBattle.enuDirections.N_; (int)dir < 6; dir++)
            {
                Point udrNxtPt = getNextPos(udrLoc, dir);
                if (ptOnMap(udrNxtPt))
                    bolArtilleryDangerZone[udrNxtPt.X, udrNxtPt.Y] = true;
                bolArtilleryDangerZone[udrLoc.X, udrLoc.Y] = true;
            }
        }

        /// <summary>
        /// Reserves the square for typeUnit and appends a position whose status is empty, safe or
        /// occupied, based on the unit now on the square. deploymentMap is written on the udrCDInfo
        /// field while Pos grows on the argument; every caller here passes udrCDInfo.
        /// </summary>
        private void addOFDPosToArray(ref classOpenFieldDefenseInfo udrOFDInfo, Point udrLoc, classBattle.enuUnitTypes typeUnit)
        {

            udrCDInfo.deploymentMap[udrLoc.X, udrLoc.Y].typeUnit = typeUnit;
            udrCDInfo.deploymentMap[udrLoc.X, udrLoc.Y].unitThere = terrain[udrLoc.X, udrLoc.Y].unit;
            Array.Resize<classOpenFieldDefense_Position>(ref udrOFDInfo.Pos, udrOFDInfo.Pos.Length + 1);
            udrOFDInfo.Pos[udrOFDInfo.Pos.Length - 1] = new classOpenFieldDefense_Position();
            udrOFDInfo.Pos[udrOFDInfo.Pos.Length - 1].typeUnit = typeUnit;
            udrOFDInfo.Pos[udrOFDInfo.Pos.Length - 1].udrLoc = udrLoc;
            udrOFDInfo.Pos[udrOFDInfo.Pos.Length - 1].unit = terrain[udrLoc.X, udrLoc.Y].unit;
            udrOFDInfo.Pos[udrOFDInfo.Pos.Length - 1].suitableUnitsThatCanReachThisPos = new classOpenFieldDefenseSearch_UnitInfo[0];
            if (terrain[udrLoc.X, udrLoc.Y].unit == null)
                udrOFDInfo.Pos[udrOFDInfo.Pos.Length - 1].status = enuOpenFieldDefensePosition_Status.empty;
            else
            {
                if (terrain[udrLoc.X, udrLoc.Y].unit.myType == typeUnit)
                    udrOFDInfo.Pos[udrOFDInfo.Pos.Length - 1].status = enuOpenFieldDefensePosition_Status.safe;
                else
                    udrOFDInfo.Pos[udrOFDInfo.Pos.Length - 1].status = enuOpenFieldDefensePosition_Status.occupied;
            }
        }
        /// <summary>
        /// Follows the newest child down the tree. It stops at a childless node, or at a node whose
        /// newest child is exhausted or already a solution. That node is expanded next, so after a
        /// dead end the search tries the next option of the parent, which makes the search
        /// depth-first.
        /// </summary>
        private classOpenFieldDefenseSearchTreeNode OFD_getLastNodeInSearchTree(classOpenFieldDefenseSearchTreeNode thisNode)
        {
            if (thisNode.childNodes.Length == 0)
                return thisNode;
            else
            {
                if (thisNode.childNodes[thisNode.childNodes.Length - 1].bolAllOptionsAreExhausted) return thisNode;
                if (thisNode.childNodes[thisNode.childNodes.Length - 1].bolValidSolution) return thisNode;
                return OFD_getLastNodeInSearchTree(thisNode.childNodes[thisNode.childNodes.Length - 1]);
            }
        }

        /// <summary>
        /// Joins strStepFromParent up the parent chain into the full move string, root first, and
        /// sums the movement points left across all units. Unsolved equals Pos.Length, so a full
        /// solution reports 0.
        /// </summary>
        private classOpenFieldDefenseSearch_Result OFD_GetResult(classOpenFieldDefenseSearchTreeNode thisNode)
        {
            classOpenFieldDefenseSearch_Result udrResult = new classOpenFieldDefenseSearch_Result();
            udrResult.intTotalMovementPointsLeft = 0;
            udrResult.strMoves = thisNode.strStepFromParent;
            udrResult.intNumberPosLeftUnsolved = thisNode.OFDInfo.Pos.Length;
            classOpenFieldDefenseSearchTreeNode traceBackNode = thisNode;
            while (traceBackNode.parentNode != null)
            {
                traceBackNode = traceBackNode.parentNode;
                udrResult.strMoves = traceBackNode.strStepFromParent + udrResult.strMoves;
            }
            // Points are summed over this node's own unitInfo, which already reflects every move
            // on the path from the root.
            for (int i = 0; i < thisNode.unitInfo.Length; i++)
                udrResult.intTotalMovementPointsLeft += thisNode.unitInfo[i].intMovementPointsLeft;
            return udrResult;
        }
        /// <summary>
        /// Linear search by coordinates; -1 means the square is not a position.
        /// </summary>
        private int OFD_getIndexPos(classOpenFieldDefense_Position[] PosArray, Point udrLoc)
        {
            //error answer
            int intAnswer = -1;
            for (int i = 0; i < PosArray.Length; i++)
                if (PosArray[i].udrLoc.X == udrLoc.X && PosArray[i].udrLoc.Y == udrLoc.Y)
                    return i;
            return intAnswer;
        }
        /// <summary>
        /// Moves the wrong-type unit off the first priority position to an untried empty position
        /// of its own type. On success a child node records the move, and its command follows what
        /// its new first position needs. Either way the result describes this node.
        /// </summary>
        private classOpenFieldDefenseSearch_Result OFD_HandleNode_VPP(ref classOpenFieldDefenseSearchTreeNode thisNode, ref classBattleUnit unitWorker)
        {
            classOpenFieldDefenseSearch_Result udrResult = new classOpenFieldDefenseSearch_Result();
            udrResult.intTotalMovementPointsLeft = 0;
            udrResult.strMoves = "";
            udrResult.intNumberPosLeftUnsolved = thisNode.OFDInfo.Pos.Length - 1;
            Point udrLoc_To; //will be determined in the Newlyprioritized array.
            udrLoc_To = new Point();//needed so compiler will chew up program knowing definiteley udrLoc_To exists and is a valid point.
            Point udrLoc_From = thisNode.OFDInfo.Pos[0].udrLoc;// ofdPos is shared with the whole class in general
            //find a new spot.

            if (OFD_ThereIsAnUntriedPlaceForUnitToMoveFromPP(thisNode, ref udrLoc_To))
            {
                classOpenFieldDefenseSearchTreeNode nodeNew = OFD_getNode_Copy(thisNode);
                int intIdxUnitInUnitInfo = OFD_getIndexUnitInUnitInfo(thisNode, thisNode.OFDInfo.Pos[0].unit.MyID);
                if (intIdxUnitInUnitInfo >= 0)//it is actually valid!
                {
                    string strUnitIDString = thisNode.unitInfo[intIdxUnitInUnitInfo].unit.myIDstring;
                    //prepare redfine travel for this seq only.
                    bool pp = thisNode.OFDInfo.bolFreeTravelZone[udrLoc_From.X, udrLoc_From.Y];
                    // The start and end squares are briefly cleared in the free-travel map so the
                    // path may start and end on blocked squares. The old values are restored
                    // straight after, because every node shares this array.
                    thisNode.OFDInfo.bolFreeTravelZone[udrLoc_From.X, udrLoc_From.Y] = false;
                    bool qq = thisNode.OFDInfo.bolFreeTravelZone[udrLoc_To.X, udrLoc_To.Y];
                    thisNode.OFDInfo.bolFreeTravelZone[udrLoc_To.X, udrLoc_To.Y] = false;
                    string strPath = thisNode.unitInfo[intIdxUnitInUnitInfo].unit.getShortestPath(udrLoc_From, udrLoc_To, false, false, thisNode.OFDInfo.bolFreeTravelZone);
                    thisNode.OFDInfo.bolFreeTravelZone[udrLoc_From.X, udrLoc_From.Y] = pp;
                    thisNode.OFDInfo.bolFreeTravelZone[udrLoc_To.X, udrLoc_To.Y] = qq;
                    // The move is accepted when it fits the unit's remaining points and the target
                    // lies outside the free-travel zone, or inside it on a position reserved for
                    // this unit's type.
                    int intCostToReach = thisNode.unitInfo[intIdxUnitInUnitInfo].unit.getMovementCostAlongTravelPath(strPath, thisNode.OFDInfo.Pos[0].udrLoc);
                    //now check if not beyond the pale or a zone of control.
                    int idxPos = OFD_getIndexPos(thisNode.OFDInfo.Pos, udrLoc_To);
                    //
                    //if unit can travel to that pos, the unit is of the right type, and its in controlled movement
                    if (intCostToReach <= thisNode.unitInfo[intIdxUnitInUnitInfo].intMovementPointsLeft
                        && (bool)(
                        (!thisNode.OFDInfo.bolFreeTravelZone[udrLoc_To.X, udrLoc_To.Y]) ||
                        ((bool)(thisNode.OFDInfo.bolFreeTravelZone[udrLoc_To.X, udrLoc_To.Y]
                        && nodeNew.OFDInfo.Pos[idxPos].typeUnit == nodeNew.unitInfo[intIdxUnitInUnitInfo].unit.myType))
                        ))
                    {
                        //assign unit to new type, convert old type to "empty"
                        nodeNew.OFDInfo.Pos[0].status = enuOpenFieldDefensePosition_Status.empty;
                        nodeNew.OFDInfo.Pos[0].unit = null;
                        //update unit stats (movement points, location)
                        nodeNew.unitInfo[intIdxUnitInUnitInfo].intMovementPointsLeft -= intCostToReach;
                        // The unit is marked fullstop when its new square is inside the
                        // free-travel zone, so later searches leave it there.
                        nodeNew.unitInfo[intIdxUnitInUnitInfo].pt = udrLoc_To;
                        //set flag if moved to the right type
                        nodeNew.unitInfo[intIdxUnitInUnitInfo].fullstop = thisNode.OFDInfo.bolFreeTravelZone[udrLoc_To.X, udrLoc_To.Y];
                        //place unit in right type spot.
                        if (idxPos >= 0)
                        {//we are allowed to place unit on a pos that it can travel or not.
                         //typically we would not have to do this because it would not be in the priority positions meant for this unit type
                         //if however we are pushing  a unit of the same type. It will not travel over that unit of the same type.
                            nodeNew.OFDInfo.Pos[idxPos].unit = nodeNew.unitInfo[intIdxUnitInUnitInfo].unit;
                            nodeNew.OFDInfo.Pos[idxPos].status = (nodeNew.OFDInfo.Pos[idxPos].typeUnit == nodeNew.OFDInfo.Pos[idxPos].unit.myType
                            ) ? enuOpenFieldDefensePosition_Status.safe : enuOpenFieldDefensePosition_Status.occupied;
                            // Ending inside the free-travel zone fixes the unit there, so this
                            // position is finished.
                            if (thisNode.OFDInfo.bolFreeTravelZone[udrLoc_To.X, udrLoc_To.Y])
                            {  //movement is full stopped in the desired square 
                                nodeNew.OFDInfo.Pos[idxPos].bolSearchComplete = true;
                            }
                        }
                        //initialize new node command
                        nodeNew.childNodes = new classOpenFieldDefenseSearchTreeNode[0];
                        nodeNew.parentNode = thisNode;
                        // Re-ranking the copy drops finished positions and puts the most
                        // constrained unfilled position of the focus type first.
                        nodeNew.OFDInfo.Pos = OFD_getPrioritizedLocs(nodeNew.OFDInfo, nodeNew.unitInfo);
                        // The step becomes one command of the final move sequence, read back by
                        // AI_DefendCastle.
                        nodeNew.strStepFromParent = strUnitIDString + strPath + ".";
                        //assign the command for the solver of the new node
                        if (nodeNew.OFDInfo.Pos[0].unit == null)//add 
                            nodeNew.command = enuOpenFieldDefenseSearchTree_Command.GoToPriorityPos;
                        else
                            nodeNew.command = enuOpenFieldDefenseSearchTree_Command.VacatePriorityPos;
                        Array.Resize<classOpenFieldDefenseSearchTreeNode>(ref thisNode.childNodes, thisNode.childNodes.Length + 1);
                        thisNode.childNodes[thisNode.childNodes.Length - 1] = nodeNew;
                        udrResult = OFD_GetResult(thisNode);
                        return udrResult;
                    }
                }
            }
            udrResult = OFD_GetResult(thisNode);
            return udrResult;
        }


        /// <summary>
        /// Linear search by unit ID; -1 means the unit is not in this node's snapshot.
        /// </summary>
        private int OFD_getIndexUnitInUnitInfo(classOpenFieldDefenseSearchTreeNode thisNode, int intUnitID)
        {
            for (int i = 0; i < thisNode.unitInfo.Length; i++)
                if ((intUnitID) == (thisNode.unitInfo[i].intUnitID))
                    return i;
            return -1;
        }
        /// <summary>
        /// Zero-pads X and Y to the same width. Example: with width 2, (3, 10) becomes 0310.
        /// </summary>
        private string OFD_getCartesianString(Point udrLoc)
        {
            return udrLoc.X.ToString().PadLeft(intStandardCartesianStringFieldLength, '0') + udrLoc.Y.ToString().PadLeft(intStandardCartesianStringFieldLength, '0');
        }
        /// <summary>
        /// Lists the children's targets, each wrapped in dots, and returns the first empty position
        /// of the occupying unit's type that has a path, is not in that list and costs less than
        /// the unit's remaining points. The dots prevent false matches across entries: 0310
        /// followed by 1003 contains 1010 as plain text, but .0310..1003. does not contain .1010.
        /// </summary>
        private bool OFD_ThereIsAnUntriedPlaceForUnitToMoveFromPP(classOpenFieldDefenseSearchTreeNode thisNode, ref Point udrMoveToLoc)
        {
            string strChildNodesDirections = "";
            if (thisNode.childNodes.Length != 0)
            {
                for (int i = 0; i < thisNode.childNodes.Length; i++)
                    strChildNodesDirections += "." + OFD_getCartesianString(thisNode.childNodes[i].udrVPP_TargetLoc) + ".";
            }
            for (int i = 1; i < thisNode.OFDInfo.Pos.Length; i++)
            {
                if (thisNode.OFDInfo.Pos[i].status == enuOpenFieldDefensePosition_Status.empty)
                {
                    if (thisNode.OFDInfo.Pos[i].typeUnit == thisNode.OFDInfo.Pos[0].unit.myType)
                    {
                        string strPath = thisNode.OFDInfo.Pos[0].unit.getShortestPath(thisNode.OFDInfo.Pos[0].udrLoc, thisNode.OFDInfo.Pos[i].udrLoc, false, false, thisNode.OFDInfo.bolFreeTravelZone);
                        if (strPath.Length > 0)
                            if (strChildNodesDirections.Contains("." + OFD_getCartesianString(thisNode.OFDInfo.Pos[i].udrLoc)+".")==false)
                                {//the space is unoccupied and belongs to the same unit type.
                                //check if it can "reach" the square in a taxicab controlled move
                                int intCost = thisNode.OFDInfo.Pos[0].unit.getMovementCostAlongTravelPath(strPath, thisNode.OFDInfo.Pos[i].udrLoc);
                                int intIdxOfNodeToMove = OFD_getIndexUnitInUnitInfo(thisNode, thisNode.OFDInfo.Pos[0].unit.MyID);
                                if (intIdxOfNodeToMove >= 0)
                                    if (intCost < thisNode.unitInfo[intIdxOfNodeToMove].intMovementPointsLeft)
                                    {
                                        udrMoveToLoc = thisNode.OFDInfo.Pos[i].udrLoc;
                                        return true;
                                    }
                            }

                    }
                }
            }
            return false;//failed to find new place
        }

        /// <summary>
        /// Fills the empty first priority position with its next untried suitable unit. A fill that
        /// leaves no positions marks this node exhausted and valid and reports the child, whose
        /// zero positions mean solved. Running out of candidates marks the node exhausted, so the
        /// search backs up.
        /// </summary>
        private classOpenFieldDefenseSearch_Result OFD_HandleNode_GPP(ref classOpenFieldDefenseSearchTreeNode thisNode, ref classBattleUnit unitWorker)
        {
            classOpenFieldDefenseSearch_Result udrResult = new classOpenFieldDefenseSearch_Result();
            udrResult.intTotalMovementPointsLeft = 0;
            udrResult.strMoves = "";
            udrResult.intNumberPosLeftUnsolved = thisNode.OFDInfo.Pos.Length - 1;
            if (thisNode.OFDInfo.Pos.Length == 0)
            {
                udrResult = OFD_GetResult(thisNode);
                return udrResult;
            }
            Point udrLoc_From; //need this var declared for fulfilling first condition
            Point udrLoc_To;

            if (thisNode.OFDInfo.Pos[0].unit != null)
            {
                MessageBox.Show("stop ");
            }
            else
            {
                // Child k of this node used candidate k, so childNodes.Length is the next
                // candidate. Example: after two children candidate 2 is tried, and with only two
                // candidates the node is exhausted.
                int intAvailableUnitWithCorrictType = thisNode.childNodes.Length;
                if (intAvailableUnitWithCorrictType >= 0 && intAvailableUnitWithCorrictType < thisNode.OFDInfo.Pos[0].suitableUnitsThatCanReachThisPos.Length)
                {
                    classOpenFieldDefenseSearchTreeNode nodeNew = OFD_getNode_Copy(thisNode);
                    string strUnitIDString = thisNode.OFDInfo.Pos[0].suitableUnitsThatCanReachThisPos[intAvailableUnitWithCorrictType].strUnitID;
                    udrLoc_From = thisNode.OFDInfo.Pos[0].suitableUnitsThatCanReachThisPos[intAvailableUnitWithCorrictType].pt;
                    udrLoc_To = thisNode.OFDInfo.Pos[0].udrLoc;
                    //set destinationtravel avoidance to false, has to be evaluated before the shortest path finder.
                    bool vv = thisNode.OFDInfo.bolFreeTravelZone[udrLoc_From.X, udrLoc_From.Y];
                    // From and to are unblocked only for this path search and restored below,
                    // because all nodes share this free-travel map.
                    thisNode.OFDInfo.bolFreeTravelZone[udrLoc_From.X, udrLoc_From.Y] = false;
                    bool xx = thisNode.OFDInfo.bolFreeTravelZone[udrLoc_To.X, udrLoc_To.Y];
                    thisNode.OFDInfo.bolFreeTravelZone[udrLoc_To.X, udrLoc_To.Y] = false;
                    string strPath = thisNode.OFDInfo.Pos[0].suitableUnitsThatCanReachThisPos[intAvailableUnitWithCorrictType].unit.getShortestPath(udrLoc_From, udrLoc_To, false, false, thisNode.OFDInfo.bolFreeTravelZone);
                    //!set back
                    thisNode.OFDInfo.bolFreeTravelZone[udrLoc_From.X, udrLoc_From.Y] = vv;
                    thisNode.OFDInfo.bolFreeTravelZone[udrLoc_To.X, udrLoc_To.Y] = xx;
                    //prepare to move unit to square
                    //remove priority square from closelist (will be brought up later when unit gets there)
                    int intMoveCost = thisNode.OFDInfo.Pos[0].suitableUnitsThatCanReachThisPos[intAvailableUnitWithCorrictType].unit.getMovementCostAlongTravelPath(strPath, thisNode.OFDInfo.Pos[0].suitableUnitsThatCanReachThisPos[intAvailableUnitWithCorrictType].pt);
                    nodeNew.OFDInfo.Pos[0].bolSearchComplete = true;
                    //assign the priority square to the new unit, set its status to "safe"
                    nodeNew.OFDInfo.Pos[0].status = enuOpenFieldDefensePosition_Status.safe;
                    nodeNew.OFDInfo.Pos[0].unit = thisNode.OFDInfo.Pos[0].suitableUnitsThatCanReachThisPos[intAvailableUnitWithCorrictType].unit;
                    //next, from square that unit vacated,  check if vacating square is also another priority square.
                    int idxVacatedSquare = OFD_getIndexPos(nodeNew.OFDInfo.Pos, thisNode.OFDInfo.Pos[0].suitableUnitsThatCanReachThisPos[intAvailableUnitWithCorrictType].pt);
                    // Greater than 0 because index 0 is the position being filled. A unit that
                    // leaves another priority position empties it.
                    if (idxVacatedSquare > 0)
                    {//we removed unit on another square because it was not in the way.
                        nodeNew.OFDInfo.Pos[idxVacatedSquare].unit = null;
                        nodeNew.OFDInfo.Pos[idxVacatedSquare].status = enuOpenFieldDefensePosition_Status.empty;
                    }
                    int idx_inUnitInfo = OFD_getIndexUnitInUnitInfo(nodeNew, thisNode.OFDInfo.Pos[0].suitableUnitsThatCanReachThisPos[intAvailableUnitWithCorrictType].intUnitID);

                    //update moving unit stats
                    nodeNew.unitInfo[idx_inUnitInfo].intMovementPointsLeft -= intMoveCost;
                    nodeNew.unitInfo[idx_inUnitInfo].pt = nodeNew.OFDInfo.Pos[0].udrLoc;
                    // The unit now stands on a position of its own type, and the search does not
                    // move it again.
                    nodeNew.unitInfo[idx_inUnitInfo].fullstop = true;
                    // The copy inherited this node's parent, so it is re-parented to make it a
                    // child of this node.
                    nodeNew.parentNode = thisNode;
                    nodeNew.OFDInfo.Pos = OFD_getPrioritizedLocs(nodeNew.OFDInfo, nodeNew.unitInfo);

                    nodeNew.strStepFromParent = strUnitIDString + strPath + ".";
                    //we successfully performed an operation.
                    Array.Resize<classOpenFieldDefenseSearchTreeNode>(ref thisNode.childNodes, thisNode.childNodes.Length + 1);
                    thisNode.childNodes[thisNode.childNodes.Length - 1] = nodeNew;
                    if (nodeNew.OFDInfo.Pos.Length != 0)
                    {
                        if (nodeNew.OFDInfo.Pos[0].unit == null)//add 
                            nodeNew.command = enuOpenFieldDefenseSearchTree_Command.GoToPriorityPos;
                        else
                            nodeNew.command = enuOpenFieldDefenseSearchTree_Command.VacatePriorityPos;
                    }
                    else
                    { //the node has all been filled, we have a solution!
                        thisNode.bolAllOptionsAreExhausted = true;
                        thisNode.bolValidSolution = true;
                        udrResult = OFD_GetResult(nodeNew);
                        return udrResult;
                    }
                    udrResult = OFD_GetResult(thisNode);
                    return udrResult;
                }
                else//we've gone through every unit, and still found no place to move it.
                {
                    thisNode.bolAllOptionsAreExhausted = true;//no more nodes can be made with this priority quare.

                    udrResult = OFD_GetResult(thisNode);
                    return udrResult;
                }
            }
            udrResult = OFD_GetResult(thisNode);
            return udrResult;
        }
        /// <summary>
        /// Copies the scalar fields and the unit reference. suitableUnitsThatCanReachThisPos is
        /// left null for OFD_getPrioritizedLocs to rebuild.
        /// </summary>
        private classOpenFieldDefense_Position OFD_getPosCopy(classOpenFieldDefense_Position ofdPos)
        {
            classOpenFieldDefense_Position pos = new classOpenFieldDefense_Position();
            pos.bolSearchComplete = ofdPos.bolSearchComplete;
            pos.status = ofdPos.status;
            pos.typeUnit = ofdPos.typeUnit;
            pos.udrLoc.X = ofdPos.udrLoc.X;
            pos.udrLoc.Y = ofdPos.udrLoc.Y;
            pos.unit = ofdPos.unit;

            return pos;
        }
        /// <summary>
        /// Deep-copies the positions and unit snapshots so a child can change them, but shares
        /// bolFreeTravelZone and deploymentMap with the source. The avoid map is rebuilt from
        /// terrain. The copy keeps the source's parent and command until the caller resets them.
        /// </summary>
        private classOpenFieldDefenseSearchTreeNode OFD_getNode_Copy(classOpenFieldDefenseSearchTreeNode thisNode)
        {
            classOpenFieldDefenseInfo udrOFDInfo = new classOpenFieldDefenseInfo();
            udrOFDInfo.bolAvoidMap = this.getBolDefaultAvoidMap();
            udrOFDInfo.bolFreeTravelZone = thisNode.OFDInfo.bolFreeTravelZone;
            udrOFDInfo.deploymentMap = thisNode.OFDInfo.deploymentMap;
            udrOFDInfo.Pos = new classOpenFieldDefense_Position[thisNode.OFDInfo.Pos.Length];
            //copy pos array.
            for (int i = 0; i < thisNode.OFDInfo.Pos.Length; i++)
                udrOFDInfo.Pos[i] = OFD_getPosCopy(thisNode.OFDInfo.Pos[i]);
            classOpenFieldDefenseSearch_UnitInfo[] udrUnitInfo = new classOpenFieldDefenseSearch_UnitInfo[thisNode.unitInfo.Length];
            //copy unitInfo array.
            for (int i = 0; i < thisNode.unitInfo.Length; i++)
            {
                udrUnitInfo[i] = new classOpenFieldDefenseSearch_UnitInfo();
                udrUnitInfo[i].intMovementPointsLeft = thisNode.unitInfo[i].intMovementPointsLeft;
                udrUnitInfo[i].fullstop = thisNode.unitInfo[i].fullstop;
                udrUnitInfo[i].intUnitID = thisNode.unitInfo[i].intUnitID;
                udrUnitInfo[i].strUnitID = thisNode.unitInfo[i].strUnitID;
                udrUnitInfo[i].pt.X = thisNode.unitInfo[i].pt.X;
                udrUnitInfo[i].pt.Y = thisNode.unitInfo[i].pt.Y;
                udrUnitInfo[i].unit = thisNode.unitInfo[i].unit;
            }
            classOpenFieldDefenseSearchTreeNode nodeNew = new classOpenFieldDefenseSearchTreeNode(thisNode.parentNode, thisNode.command, thisNode.strStepFromParent, udrOFDInfo, udrUnitInfo);
            return nodeNew;
        }
        /// <summary>
        /// Expands outward from the target square, using a lieutenant of the position's type as the
        /// path helper, until the popped cost reaches that helper's maximum movement points. A
        /// popped square holding a not yet fixed unit of that type is accepted when the cost so far
        /// is below the unit's remaining points. Costs add getMovementCost of each square entered
        /// moving away from the target, so they count the unit's own square and not the target.
        /// Example: a unit on road next to the target costs 10.
        /// </summary>
        private classOpenFieldDefenseSearch_UnitInfo[] OFD_getSuitableUnitsThatCanReachThisPos(classOpenFieldDefenseInfo udrOFDInfo, classOpenFieldDefenseSearch_UnitInfo[] unitInfo, Point udrLoc)
        {
            // Cost given to squares not yet reached; any real path cost below it replaces it.
            int intUninfinity = (int)Math.Pow(10, 5);
            classOpenFieldDefenseSearch_UnitInfo[] udrReturn = new classOpenFieldDefenseSearch_UnitInfo[0];
            //now we just clone shortest path algorithm

            classOpenFieldDefenseSearch_UnitInfo[,] OFDUnitInfoMap = new classOpenFieldDefenseSearch_UnitInfo[szMapSize.Width, szMapSize.Height];
            // Snapshot entries are indexed by square, so a popped square can be matched to a unit
            // directly.
            for (int i = 0; i < unitInfo.Length; i++)
                OFDUnitInfoMap[unitInfo[i].pt.X, unitInfo[i].pt.Y] = unitInfo[i];
            classBattleUnit.classPathMap[,] udrmyPathMap = new classBattleUnit.classPathMap[szMapSize.Width, szMapSize.Height];
            for (int i = 0; i < szMapSize.Width; i++)
            {
                for (int j = 0; j < szMapSize.Height; j++)
                {
                    udrmyPathMap[i, j] = new classBattleUnit.classPathMap();
                    udrmyPathMap[i, j].direction = classBattle.enuDirections._num_directions;
                    udrmyPathMap[i, j].intMovementCost = intUninfinity;
                    udrmyPathMap[i, j].unit = terrain[i, j].unit;
                }
            }
            classShortestPathQelement Q = null;
            int intIndexPos = OFD_getIndexPos(udrOFDInfo.Pos, udrLoc);
            classBattle.enuUnitTypes typeUnit = udrOFDInfo.Pos[intIndexPos].typeUnit;
            classBattleUnit tempUnit = new classBattleUnit(typeUnit, TurnColor, classBattle.enuUnitRanks.lieutenant);
            classShortestPathQelement newEl = new classShortestPathQelement(0, udrLoc, classBattle.enuDirections._num_directions);
            tempUnit.enQShortestPathElement(ref Q, ref newEl);
            udrmyPathMap[newEl.pos.X, newEl.pos.Y].intMovementCost = 0;
            classShortestPathQelement udrAdjacentPos, poppedEl;
            //start the search.
            poppedEl = tempUnit.deQShortestPathElement(ref Q);//first node deque.
            bool[,] bolAvoidMap = getBolDefaultAvoidMap();
            int intMaxMovement = tempUnit.intMovementPoints_Max;

            //We have a maximum movement value for finding valid squares.
            while (poppedEl != null && poppedEl.intMovementCost < intMaxMovement)
            {
                string strPossibleExpansion = "";
                //determine eligible neighbours (movement array.
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; (int)dir < 6; dir++)
                {
                    // Bounds are tested before getMovementCost, which returns int.MaxValue off the
                    // map and would overflow when added to a cost.
                    Point udrAdjacentPt = getNextPos(poppedEl.pos, dir);
                    //checkforValidity, possibly update backrefence, push on top of Q.
                    if (udrAdjacentPt.X >= 0 && udrAdjacentPt.Y >= 0
                            && udrAdjacentPt.X < szMapSize.Width
                            && udrAdjacentPt.Y < szMapSize.Height
                            && poppedEl.intMovementCost + getMovementCost(udrAdjacentPt) < udrmyPathMap[udrAdjacentPt.X, udrAdjacentPt.Y].intMovementCost
                            && (!bolAvoidMap[udrAdjacentPt.X, udrAdjacentPt.Y] ))
                    {
                        // Direction names are two characters, so the accepted directions are
                        // joined into one string and read back two at a time below.
                        strPossibleExpansion += dir.ToString();
                    }
                }
                //we also have to check to make sure a unit owns the square popped. This unit is also of the right type, and has not "reached" its maximum allowed movement points.
                if (OFDUnitInfoMap[poppedEl.pos.X, poppedEl.pos.Y] != null)
                {
                    // A unit already fixed in place, or of another type, cannot serve this
                    // position.
                    if (OFDUnitInfoMap[poppedEl.pos.X, poppedEl.pos.Y].unit.myType == typeUnit && OFDUnitInfoMap[poppedEl.pos.X, poppedEl.pos.Y].fullstop == false)
                    {
                        if (poppedEl.intMovementCost < OFDUnitInfoMap[poppedEl.pos.X, poppedEl.pos.Y].intMovementPointsLeft)
                        {
                            Array.Resize<classOpenFieldDefenseSearch_UnitInfo>(ref udrReturn, udrReturn.Length + 1);
                            udrReturn[udrReturn.Length - 1] = OFDUnitInfoMap[poppedEl.pos.X, poppedEl.pos.Y];
                        }
                    }
                }
                while (strPossibleExpansion.Length > 0)
                {
                    string strThisDir = strPossibleExpansion.Substring(0, 2);
                    strPossibleExpansion = strPossibleExpansion.Substring(2);
                    classBattle.enuDirections dir_ = getDirFromString(strThisDir);
                    classBattle.enuDirections dir = dir_;
                    Point udrAdjacentPt = getNextPos(poppedEl.pos, dir);
                    //checkforValidity, possibly update backrefence, push on top of Q.
                    int intAdjacentPathCost = poppedEl.intMovementCost + getMovementCost(udrAdjacentPt);
                    if (intAdjacentPathCost < udrmyPathMap[udrAdjacentPt.X, udrAdjacentPt.Y].intMovementCost
                            && (!bolAvoidMap[udrAdjacentPt.X, udrAdjacentPt.Y] ))
                    {
                        // Stores the way back toward the target, the opposite of the step just
                        // taken.
                        udrmyPathMap[udrAdjacentPt.X, udrAdjacentPt.Y].direction = getOppositedirection(dir);
                        udrmyPathMap[udrAdjacentPt.X, udrAdjacentPt.Y].intMovementCost = intAdjacentPathCost;
                        udrmyPathMap[udrAdjacentPt.X, udrAdjacentPt.Y].unit = terrain[udrAdjacentPt.X, udrAdjacentPt.Y].unit;
                        udrAdjacentPos = new classShortestPathQelement(udrmyPathMap[udrAdjacentPt.X, udrAdjacentPt.Y].intMovementCost, udrAdjacentPt, udrmyPathMap[udrAdjacentPt.X, udrAdjacentPt.Y].direction);
                        tempUnit.enQShortestPathElement(ref Q, ref udrAdjacentPos);
                    }
                }
                poppedEl = tempUnit.deQShortestPathElement(ref Q);
            }//while found dest false then
            return udrReturn;
        }
        /// <summary>
        /// Chooses one focus type: artillery if any of its positions are unfinished and need a
        /// unit, otherwise infantry on the same test, otherwise cavalry. Positions of types with
        /// nothing to fix are marked finished, and the rest are returned, with reaching units
        /// listed only for the focus type. A selection sort then puts focus positions that still
        /// need a unit first, fewest reaching units first; example: counts 2, 0, 1 come out as 0,
        /// 1, 2. The returned array shares its position objects with udrOFDInfo.Pos.
        /// </summary>
        private classOpenFieldDefense_Position[] OFD_getPrioritizedLocs(classOpenFieldDefenseInfo udrOFDInfo, classOpenFieldDefenseSearch_UnitInfo[] udrUnitInfo)
        {
            classOpenFieldDefense_Position[] udrPriorityLocs = new classOpenFieldDefense_Position[0];
            int[] intNotFilledSlotsCount = new int[3];
            bool[] bolHasFriendlyNonMatchingUnit = new bool[3];
            for (int i = 0; i < udrOFDInfo.Pos.Length; i++)
            {
                if (udrOFDInfo.Pos[i].bolSearchComplete == false)
                    intNotFilledSlotsCount[(int)udrOFDInfo.Pos[i].typeUnit]++;
                // An empty position also counts here: the flag is true when a type has any
                // position without a matching unit.
                if (udrOFDInfo.Pos[i].unit == null)

                    bolHasFriendlyNonMatchingUnit[(int)udrOFDInfo.Pos[i].typeUnit] = true;
                else if (udrOFDInfo.Pos[i].unit.myType != udrOFDInfo.Pos[i].typeUnit)
                    bolHasFriendlyNonMatchingUnit[(int)udrOFDInfo.Pos[i].typeUnit] = true;
            }
            classBattle.enuUnitTypes typeUnit = classBattle.enuUnitTypes.cavalry;
            if (intNotFilledSlotsCount[(int)classBattle.enuUnitTypes.artillery] > 0 && bolHasFriendlyNonMatchingUnit[(int)classBattle.enuUnitTypes.artillery] == true) typeUnit = classBattle.enuUnitTypes.artillery;
            else if (intNotFilledSlotsCount[(int)classBattle.enuUnitTypes.infantry] > 0 && bolHasFriendlyNonMatchingUnit[(int)classBattle.enuUnitTypes.infantry] == true) typeUnit = classBattle.enuUnitTypes.infantry;
            for (int i = 0; i < udrOFDInfo.Pos.Length; i++)
            {
                // A type whose every position already holds a matching unit needs nothing more, so
                // all its positions are finished.
                if (bolHasFriendlyNonMatchingUnit[(int)udrOFDInfo.Pos[i].typeUnit] == false)
                    udrOFDInfo.Pos[i].bolSearchComplete = true;
                if (udrOFDInfo.Pos[i].bolSearchComplete == false)
                {
                    Array.Resize<classOpenFieldDefense_Position>(ref udrPriorityLocs, udrPriorityLocs.Length + 1);
                    udrPriorityLocs[udrPriorityLocs.Length - 1] = udrOFDInfo.Pos[i];
                    udrPriorityLocs[udrPriorityLocs.Length - 1].suitableUnitsThatCanReachThisPos = new classOpenFieldDefenseSearch_UnitInfo[0];
                    udrPriorityLocs[udrPriorityLocs.Length - 1].typeUnit = udrOFDInfo.Pos[i].typeUnit;
                    if (udrPriorityLocs[udrPriorityLocs.Length - 1].typeUnit == typeUnit)
                        udrPriorityLocs[udrPriorityLocs.Length - 1].suitableUnitsThatCanReachThisPos = OFD_getSuitableUnitsThatCanReachThisPos(udrOFDInfo, udrUnitInfo, udrPriorityLocs[udrPriorityLocs.Length - 1].udrLoc);
                }
            }
            //now order priority locs so that the ones with the least suitable units are first!
            int intm1 = 0, intk = 0;
            classOpenFieldDefense_Position udrTmp = new classOpenFieldDefense_Position();
            for (int i = 0; i < udrPriorityLocs.Length - 1; i++)
            {
                if (udrPriorityLocs[i].typeUnit == typeUnit
                    && (udrPriorityLocs[i].unit == null || (udrPriorityLocs[i].unit != null && udrPriorityLocs[i].typeUnit != udrPriorityLocs[i].unit.myType)))
                {
                    intm1 = udrPriorityLocs[i].suitableUnitsThatCanReachThisPos.Length;
                    intk = i;
                }
                else
                {
                    // Positions outside the focus type, or already correctly filled, get this
                    // value so any needy focus position ranks before them.
                    intm1 = 100000;//fake representation of infinity in practice. !!!
                    intk = i;
                }
                for (int j = i + 1; j < udrPriorityLocs.Length; j++)
                {
                    if (udrPriorityLocs[j].typeUnit == typeUnit)
                        if (udrPriorityLocs[j].unit == null || (udrPriorityLocs[j].unit != null && udrPriorityLocs[j].typeUnit != udrPriorityLocs[j].unit.myType))
                            if (udrPriorityLocs[j].suitableUnitsThatCanReachThisPos.Length < intm1) {
                                intm1 = udrPriorityLocs[j].suitableUnitsThatCanReachThisPos.Length;
                                intk = j; }
                }
                if (intk != i)
                {
                    udrTmp = udrPriorityLocs[i];
                    udrPriorityLocs[i] = udrPriorityLocs[intk];
                    udrPriorityLocs[intk] = udrTmp;
                }
            }
            return udrPriorityLocs;
        }
        /// <summary>
        /// Depth-first search over fill and vacate steps, capped at 5000 node expansions. It keeps
        /// the result with the fewest unsolved positions. A full solution replaces a partial one,
        /// and among full solutions the one leaving the most movement points is kept. The chosen
        /// move string goes into strMoveSequence.
        /// </summary>
        private void OFD_setBestOpeningMoves()
        {
            classOpenFieldDefenseSearch_Result udrSolution = new classOpenFieldDefenseSearch_Result();
            // Starts as nothing solved: every position unsolved and no moves, so any result that
            // solves at least one position replaces it.
            udrSolution.intNumberPosLeftUnsolved = udrCDInfo.Pos.Length;
            udrSolution.intTotalMovementPointsLeft = 0;
            udrSolution.strMoves = "";
            highlightOpenFieldDefenseDeploymentMap(udrCDInfo);
            int intno_nodes = 0;
            int intMaxNumberOfNodes_Explore = 5000;//limit the search so the program still finishes.

            udrCDInfo.bolAvoidMap = getBolDefaultAvoidMap();
            // The root works on udrCDInfo itself, not a copy, so the prioritisation below rewrites
            // udrCDInfo.Pos into the root's priority order.
            classOpenFieldDefenseSearchTreeNode thisNode = new classOpenFieldDefenseSearchTreeNode(
                null,
                enuOpenFieldDefenseSearchTree_Command.GoToPriorityPos,
                "",
                this.udrCDInfo,
                OFD_getUnitInfo());
            thisNode.OFDInfo.Pos = OFD_getPrioritizedLocs(thisNode.OFDInfo, thisNode.unitInfo);
            // With no priority positions the plan is already complete, and the move sequence stays
            // empty.
            if (thisNode.OFDInfo.Pos.Length != 0)
            {
                thisNode.command = (thisNode.OFDInfo.Pos[0].unit == null) ? enuOpenFieldDefenseSearchTree_Command.GoToPriorityPos : enuOpenFieldDefenseSearchTree_Command.VacatePriorityPos;
                do
                {
                    classOpenFieldDefenseSearchTreeNode thisNodeLast = OFD_getLastNodeInSearchTree(thisNode);
                    classOpenFieldDefenseSearch_Result udrResult = new classOpenFieldDefenseSearch_Result();

                    switch (thisNodeLast.command)
                    {
                        case enuOpenFieldDefenseSearchTree_Command.GoToPriorityPos:
                            udrResult = OFD_HandleNode_GPP(ref thisNodeLast, ref Unit_Q[(int)TurnColor]);

                            break;
                        case enuOpenFieldDefenseSearchTree_Command.VacatePriorityPos:
                            udrResult = OFD_HandleNode_VPP(ref thisNodeLast, ref Unit_Q[(int)TurnColor]);

                            break;
                    }

                    // Example: the best so far leaves 2 unsolved. A full solution with 30 points
                    // left replaces it, and a later one with 20 does not.
                    if (udrResult.intNumberPosLeftUnsolved == 0) {
                        if (udrSolution.intNumberPosLeftUnsolved != 0 || udrSolution.intTotalMovementPointsLeft < udrResult.intTotalMovementPointsLeft)
                            udrSolution = udrResult;
                    }
                    else//we don't have a full solution. 
                    {
                        // A partial result only replaces a best that leaves strictly more
                        // positions unsolved.
                        if (udrSolution.intNumberPosLeftUnsolved > udrResult.intNumberPosLeftUnsolved)
                            udrSolution = udrResult;
                    }
                    intno_nodes++;
                } while (!(
                    (thisNode.bolAllOptionsAreExhausted == true) || (intno_nodes >= intMaxNumberOfNodes_Explore)
                    ));

            }
            //now save new strMoveSequence that determined which units to move first.
            udrCDInfo.strMoveSequence = udrSolution.strMoves;
        }//set OFD_bestOpeningMoves
        /// <summary>
        /// Plans the deployment around the castle square found by loadTerrain.
        /// </summary>
        private void OFD_setMap()//set the default defense point around the castle
        {
            OFD_setMap(udrCastleLoc);

        }//OFD_castleMap
        /// <summary>
        /// Plans the deployment around udrDefendLoc. The free-travel map starts as impassable
        /// terrain plus every enemy square and its neighbours. Artillery goes on the defended
        /// square, then beside the paths toward the nearest enemies. Ground units go along paths
        /// from the castle, infantry first, and each placed square blocks the next path.
        /// </summary>
        private void OFD_setMap(System.Drawing.Point udrDefendLoc)//set the default defense point around the castle
        {
            classBattleUnit unitImCastle;
            bool needToUnregisterDummyTroop = false;
            // An empty defended square gets a temporary infantry unit marked bolDie, so the path
            // searches have a unit to start from. It is removed at the end with killUnit.
            if (terrain[udrDefendLoc.X, udrDefendLoc.Y].unit == null)
            {
                unitImCastle = new classBattleUnit(classBattle.enuUnitTypes.infantry, TurnColor, classBattle.enuUnitRanks.lieutenant);
                unitImCastle.myPosition = udrDefendLoc;
                unitImCastle.bolDie = true;
                enQUnit(ref unitImCastle);//temporarily, fake castle troop.
                needToUnregisterDummyTroop = true;
            }
            else
                unitImCastle = terrain[udrDefendLoc.X, udrDefendLoc.Y].unit;
            udrCDInfo.Pos = new classOpenFieldDefense_Position[0];
            udrCDInfo.deploymentMap = new classOpenFieldDefense_MapUnit[szMapSize.Width, szMapSize.Height];
            for (int i = 0; i < szMapSize.Width; i++)
                for (int j = 0; j < szMapSize.Height; j++)
                {
                    udrCDInfo.deploymentMap[i, j] = new classOpenFieldDefense_MapUnit();
                    udrCDInfo.deploymentMap[i, j].typeUnit = classBattle.enuUnitTypes._num_UnitTypes;
                }
            //init bolFreeTravelZone,fill it in with enemy as we go.
            udrCDInfo.bolFreeTravelZone = getBolDefaultAvoidMap();
            // (TurnColor + 1) % 2 is the other color.
            classBattleUnit thisUnit = Unit_Q[(((int)TurnColor + 1) % 2)];
            while (thisUnit != null)
            {
                this.setBolArrayAroundLoc(ref udrCDInfo.bolFreeTravelZone, thisUnit.myPosition);
                thisUnit = thisUnit.next;
            }
            udrCDInfo.bolAvoidMap = this.getBolDefaultAvoidMap();
            int[] intTypeCounter = countUnitTypesInQ(ref Unit_Q[(int)TurnColor]);
            Point[] udrArrayLoc = new Point[0];
            addLocToArray(ref udrArrayLoc, udrDefendLoc);
            //long range placement first
            int intRef1 = 0;
            bool bolNoPathToEnemy = false;
            if (intTypeCounter[(int)classBattle.enuUnitTypes.artillery] > 0)
            {

                addOFDPosToArray(ref udrCDInfo, udrDefendLoc, classBattle.enuUnitTypes.artillery);
                // After the artillery placed on the defended square, up to count - 1 more
                // artillery positions are added, stopping early once no path to an enemy is found.
                for (int i = 1; i < intTypeCounter[(int)classBattle.enuUnitTypes.artillery] && !bolNoPathToEnemy; i++)//fence post problem
                {
                    //find nearest enemy.
                    string strPath;
                    // Path origins are tried in udrArrayLoc order from intRef1. An origin whose
                    // flanking squares are both unusable is skipped for good by advancing intRef1.
                    while (intRef1 < udrArrayLoc.Length)   //for each enemy seek until we've found something.
                    {
                        //for that enemy, find path to it.
                        strPath = unitImCastle.getShortestPathToNearestEnemyUnit(udrArrayLoc[intRef1], udrCDInfo.bolAvoidMap);
                        if (strPath.Length==0)
                        {
                            //there probably is not a new shortestpath to a nearest enemy unit.
                            bolNoPathToEnemy = true;
                            break;
                        }
                        classBattle.enuDirections dir = getDirFromString(strPath.Substring(0, 2));
                        //look at the forward two blocks.
                        // and make sure that we are using legal open field attack squares.
                        //want only adjacent squares to avoid problems later. Also improves tactical situation,
                        //because we have a concentration of force when accounting for flank protection.
                        if (strPath.Length>2)
                        {
                            Point udrNextPt=getNextPos(udrArrayLoc[intRef1],dir);
                            Point[] v=new Point[2];
                            //locations are checked in this order.
                            v[0]=getPosTwoTurnsLeft(udrNextPt,dir);
                            // The two candidates sit beside the first step of the path, two left
                            // turns and two right turns from the forward square. The right-hand
                            // one, index 1, is tried first.
                            v[1]=getPosTwoTurnsRight(udrNextPt,dir);
                            //attempt defensive pos A
                            int intIdx = 1;
                            int intIdx2 = 0;
                            if (posUnusedOFDLoc(udrCDInfo, v[intIdx]) && (udrCDInfo.bolFreeTravelZone[v[intIdx].X, v[intIdx].Y] == false))
                            {//we've found a nice spot without any mobile units on it.
                                // mark it as used, and a loc there
                                addOFDPosToArray(ref udrCDInfo, v[intIdx], classBattle.enuUnitTypes.artillery);//another attack loc added
                                addLocToArray(ref udrArrayLoc, v[intIdx]);//add the location to an array of locations. For easy referencing.
                                break;
                            }
                            else if (posUnusedOFDLoc(udrCDInfo, v[intIdx2]) && (udrCDInfo.bolFreeTravelZone[v[intIdx2].X, v[intIdx2].Y] == false))
                            {
                                addOFDPosToArray(ref udrCDInfo, v[intIdx2], classBattle.enuUnitTypes.artillery);
                                addLocToArray(ref udrArrayLoc, v[intIdx2]);
                                break;
                            }
                            else
                            {
                                //point no good.
                                //this unit should avoid pursuing or following closely to either set of flanks
                                udrCDInfo.bolAvoidMap[udrNextPt.X, udrNextPt.Y] = true;//avoid next square forward
                                // The forward square is blocked before trying the next origin, so
                                // later paths from here take another route.
                                intRef1++;
                                continue;
                            }
                        }
                        else
                        {
                            //ignore flanking testing, because our map is all full up with artillery units.
                            Point udrNextStep = new Point();
                            // A one-step path leaves no room to flank, so the first unreserved
                            // square along the path from the defended square is used, and the step
                            // after it is blocked for later searches.
                            Point udrPos = OFD_getNearestUnusedSquareAlongPath(udrDefendLoc, strPath, udrCDInfo, ref udrNextStep);
                            addOFDPosToArray(ref udrCDInfo, udrPos, classBattle.enuUnitTypes.artillery);
                            addLocToArray(ref udrArrayLoc, udrPos);
                            udrCDInfo.bolAvoidMap[udrNextStep.X, udrNextStep.Y] = true;
                            break;
                        }
                    }
                }
                //all artillery units are filled in.
            }
            if (!bolNoPathToEnemy)
            {
                int intTotalGroundForces = intTypeCounter[(int)classBattle.enuUnitTypes.cavalry] + intTypeCounter[(int)classBattle.enuUnitTypes.infantry];

                udrCDInfo.bolAvoidMap = this.getBolDefaultAvoidMap();
                // Up to intTotalGroundForces - 1 attempts. An attempt that only blocks a direction
                // still uses one up.
                for (int i = 1; i < intTotalGroundForces; i++)//fence post problem
                {
                    //for ground unit, start at castle
                    string strPath = unitImCastle.getShortestPathToNearestEnemyUnit(udrCastleLoc, udrCDInfo.bolAvoidMap);
                    if (strPath.Length == 0)
                    {
                        break;//from loop
                    }
                    else//valid path
                    {
                        Point fake1;
                        fake1 = new Point();
                        Point pos = OFD_getNearestUnusedSquareAlongPath(udrDefendLoc, strPath, udrCDInfo, ref fake1);
                        // The path helper returns its start when the start is unreserved or the
                        // path is a single step. That direction is then blocked so the next search
                        // takes another.
                        if (pos.X == udrDefendLoc.X && pos.Y == udrDefendLoc.Y)
                        {
                            //we simply forget about the direction if we've already gone there.
                            //all directions from the castle will be tried.. if none are usable, we quit the loop.
                            classBattle.enuDirections dir = getDirFromString(strPath.Substring(0, 2));
                            Point p = getNextPos(udrDefendLoc, dir);
                            //
                            udrCDInfo.bolAvoidMap[p.X, p.Y] = true;
                        }
                        else
                        {
                            // Indices below the infantry count get infantry, the rest cavalry.
                            // Example with 2 infantry and 2 cavalry: i = 1 is infantry, i = 2 and
                            // 3 cavalry.
                            addOFDPosToArray(ref udrCDInfo, pos, (i < intTypeCounter[(int)classBattle.enuUnitTypes.infantry]) ? classBattle.enuUnitTypes.infantry : classBattle.enuUnitTypes.cavalry);
                            udrCDInfo.bolAvoidMap[pos.X, pos.Y] = true;
                        }
                    }//end if valid path
                }
            }

            // The dummy's position is emptied before killUnit, so the plan does not count the
            // dummy as a defender.
            if (needToUnregisterDummyTroop)
            {
                int intIdx= OFD_getIndexPos(udrCDInfo.Pos,unitImCastle.myPosition);
                if (intIdx >= 0)
                {
                    udrCDInfo.Pos[intIdx].status = enuOpenFieldDefensePosition_Status.empty;
                    udrCDInfo.Pos[intIdx].unit = null;
                }
                killUnit(unitImCastle );
            }
            highlightOpenFieldDefenseDeploymentMap(udrCDInfo);
        }
        /// <summary>
        /// Snapshot of the moving side's units, with ID, ID string, movement points and position,
        /// that the search can change without touching the units.
        /// </summary>
        public classOpenFieldDefenseSearch_UnitInfo[] OFD_getUnitInfo()
        {
            classOpenFieldDefenseSearch_UnitInfo[] udrReturnArray = new classOpenFieldDefenseSearch_UnitInfo[0];
            for (classBattleUnit thisUnit = Unit_Q[(int)TurnColor]; thisUnit != null; thisUnit = thisUnit.next)
            {
                Array.Resize<classOpenFieldDefenseSearch_UnitInfo>(ref udrReturnArray, udrReturnArray.Length + 1);
                udrReturnArray[udrReturnArray.Length - 1] = new classOpenFieldDefenseSearch_UnitInfo();
                udrReturnArray[udrReturnArray.Length - 1].intUnitID = thisUnit.MyID;
                udrReturnArray[udrReturnArray.Length - 1].strUnitID = thisUnit.myIDstring;
                udrReturnArray[udrReturnArray.Length - 1].intMovementPointsLeft = thisUnit.intMovementPoints;
                udrReturnArray[udrReturnArray.Length - 1].pt = thisUnit.myPosition;
                udrReturnArray[udrReturnArray.Length - 1].unit = thisUnit;
            }
            return udrReturnArray;
        }
        /// <summary>
        /// Appends the location, rebuilt through cLibBattle.getPos.
        /// </summary>
        private void addLocToArray(ref Point[] udrArrayLoc, Point udrLocNew)
        {
            Array.Resize<Point>(ref udrArrayLoc, udrArrayLoc.Length + 1);

            udrArrayLoc[udrArrayLoc.Length - 1] = cLibBattle.getPos(udrLocNew.X, udrLocNew.Y);
        }

        /// <summary>
        /// Walks strPath from udrStartLoc and returns the first square not reserved in
        /// deploymentMap, starting with udrStartLoc itself. The path's final square is never
        /// returned; when every earlier square is reserved, the one before it comes back.
        /// udrNextStep receives the square after the result. Example: a path A to D through B and
        /// C, with A and B reserved, returns C and sets udrNextStep to D. An empty path returns
        /// udrCastleLoc.
        /// </summary>
        private Point OFD_getNearestUnusedSquareAlongPath(Point udrStartLoc, string strPath, classOpenFieldDefenseInfo udrCDInfo, ref Point udrNextStep)
        {
            Point udrCurrPos = udrStartLoc;
            if (strPath.Length == 0) return udrCastleLoc;
            udrNextStep = getNextPos(udrStartLoc, getDirFromString(strPath.Substring(0, 2)));
            strPath = strPath.Substring(2);
            while (strPath.Length > 0 && udrCDInfo.deploymentMap[udrCurrPos.X, udrCurrPos.Y].typeUnit != classBattle.enuUnitTypes._num_UnitTypes)
            {
                udrCurrPos = udrNextStep;
                udrNextStep = getNextPos(udrNextStep, getDirFromString(strPath.Substring(0, 2)));
                strPath = strPath.Substring(2);
            }
            return udrCurrPos;

        }
        #region "art and science code"

        #endregion
        #region "Planning POCs, New, Better, not tested yet"

        /// <summary>
        /// Stores the chosen POC set in blue's slot and re-sorts the moving side's list.
        /// </summary>
        private void initDefense()
        {
            udrPOC[(int)classBattle.enuUnitColors.blue] = determinePointsOfConvergence();
            reorderQ(ref Unit_Q[(int)TurnColor]);
        }
        /// <summary>
        /// Runs rounds of choke-point searches from the castle toward the enemy. Each round
        /// collects POCs on paths not blocked by earlier rounds' finds, ranks them and drops any
        /// with no free neighbour. The rounds stop when one finds nothing, and the round with the
        /// lowest defensive strength wins.
        /// </summary>
        private classPOCSearchInfo determinePointsOfConvergence()
        {
            classBattleField.classPOCSearchInfo[] udrPOCArray = new classBattleField.classPOCSearchInfo[0];
            classBattleField.classPOCSearchInfo[] udrPOCInfoStruct = new classBattleField.classPOCSearchInfo[0];
            classBattleField.classPOCSearchInfo udrBestPOCInfo = new classBattleField.classPOCSearchInfo();
            bool[,] bolIgnorePOCMap;
            classBattleUnit unitImCastle = null;
            // An empty castle gets a temporary cavalry unit as the search's starting unit. It is
            // removed with killUnit before returning.
            if (terrain[udrCastleLoc.X, udrCastleLoc.Y].unit == null)
            {
                unitImCastle = new classBattleUnit(classBattle.enuUnitTypes.cavalry, TurnColor, classBattle.enuUnitRanks.lieutenant);
                unitImCastle.myPosition = udrCastleLoc;
                enQUnit(ref unitImCastle);//temporarily, fake castle troop.
                unitImCastle.bolDie = true;
            }
            classBattleUnit unitWorker = terrain[udrCastleLoc.X, udrCastleLoc.Y].unit;

            // Squares found in any round are ignored by later rounds, so each round finds a
            // different set.
            bolIgnorePOCMap = new bool[szMapSize.Width, szMapSize.Height];
            do
            {
                Array.Resize<classBattleField.classPOCSearchInfo>(ref udrPOCInfoStruct, udrPOCInfoStruct.Length + 1);
                // Array.Resize leaves the new slot null, so it is filled with a fresh object.
                for (int i = 0; i < udrPOCInfoStruct.Length; i++) if (udrPOCInfoStruct[i] == null) udrPOCInfoStruct[i] = new classBattleField.classPOCSearchInfo();
                udrPOCInfoStruct[udrPOCInfoStruct.Length - 1].POCMap = new Int16[szMapSize.Width, szMapSize.Height];
                udrPOCInfoStruct[udrPOCInfoStruct.Length - 1].POCLocs = new classBattleField.classPOCLocs[0];
                for (int x = 0; x < szMapSize.Width; x++)
                    for (int y = 0; y < szMapSize.Height; y++)
                        udrPOCInfoStruct[udrPOCInfoStruct.Length - 1].POCMap[x, y] = (Int16)((impassableTerrain(terrain[x, y].type)) ? -1 : 0);
                Array.Resize<classBattleField.classPOCSearchInfo>(ref udrPOCArray, udrPOCArray.Length + 1);
                for (int i = 0; i < udrPOCArray.Length; i++) if (udrPOCArray[i] == null) udrPOCArray[i] = new classBattleField.classPOCSearchInfo();
                udrPOCArray[udrPOCArray.Length - 1].bolAvoidMap = new bool[szMapSize.Width, szMapSize.Height];
                udrPOCArray[udrPOCArray.Length - 1].POCMap = new Int16[szMapSize.Width, szMapSize.Height];
                udrPOCArray[udrPOCArray.Length - 1].POCLocs = new classBattleField.classPOCLocs[0];
                udrPOCArray[udrPOCArray.Length - 1].unit = unitWorker;
                for (int x = 0; x < szMapSize.Width; x++)
                    for (int y = 0; y < szMapSize.Height; y++)
                    {
                        udrPOCArray[udrPOCArray.Length - 1].bolAvoidMap[x, y] = impassableTerrain(terrain[x, y].type);
                        // A square is closed (-1) when it is impassable or already a POC (1) in
                        // this round's map.
                        udrPOCArray[udrPOCArray.Length - 1].POCMap[x, y] = (Int16)(
                            (!(
                            (udrPOCArray[udrPOCArray.Length - 1].bolAvoidMap[x, y] || udrPOCInfoStruct[udrPOCInfoStruct.Length - 1].POCMap[x, y] == 1)
                            ))
                            ? 0 : -1);//contaminated, don't enter.
                    }
                // Each successful call adds one POC to the search entry and blocks squares in its
                // avoid map, so the loop ends once no path yields a new one.
                while (determinePointsOfConvergence(ref udrPOCArray[udrPOCArray.Length - 1], bolIgnorePOCMap))
                {//counting on the fact that determinePOC(), will continue to return true until there is no result to find.
                    Point testEndOfCurrPath = cLibBattle.getPos(udrPOCArray[udrPOCArray.Length - 1].POCLocs[udrPOCArray[udrPOCArray.Length - 1].POCLocs.Length - 1].pt.X,
                        udrPOCArray[udrPOCArray.Length - 1].POCLocs[udrPOCArray[udrPOCArray.Length - 1].POCLocs.Length - 1].pt.Y);
                    // Copies the newest find into the round's result only when the search map
                    // marks it and the result does not hold it yet.
                    if (udrPOCArray[udrPOCArray.Length - 1].POCMap[testEndOfCurrPath.X, testEndOfCurrPath.Y] > 0)
                        if (udrPOCInfoStruct[udrPOCInfoStruct.Length - 1].POCMap[testEndOfCurrPath.X, testEndOfCurrPath.Y] == 0)
                            this.addPOC(ref udrPOCInfoStruct[udrPOCInfoStruct.Length - 1]
                                , cLibBattle.getPos(testEndOfCurrPath.X, testEndOfCurrPath.Y)
                            , udrPOCArray[udrPOCArray.Length - 1].POCLocs[udrPOCArray[udrPOCArray.Length - 1].POCLocs.Length - 1].flag
                            );
                }
                //this is where we put loc to ignore below.
                for (int i = 0; i < udrPOCArray[udrPOCArray.Length - 1].POCLocs.Length; i++)
                    bolIgnorePOCMap[udrPOCArray[udrPOCArray.Length - 1].POCLocs[i].pt.X, udrPOCArray[udrPOCArray.Length - 1].POCLocs[i].pt.Y] = true;
                setDefensiveStrength(ref udrPOCInfoStruct[udrPOCInfoStruct.Length - 1]);//from path of POCs
                if (udrPOCInfoStruct[udrPOCInfoStruct.Length - 1].POCLocs.Length > 0)
                {
                    udrPOCInfoStruct[udrPOCInfoStruct.Length - 1].shrNumFound = (Int16)udrPOCInfoStruct[udrPOCInfoStruct.Length - 1].POCLocs.Length;
                    // Each enemy unit that is not standing on a POC square ranks the POCs; they
                    // are then ordered by their map values.
                    classBattleUnit thisUnit = Unit_Q[((int)TurnColor + 1) % 2];
                    while (thisUnit != null)
                    {
                        //check unit is not sitting itself.
                        if (udrPOCInfoStruct[udrPOCInfoStruct.Length - 1].POCMap[thisUnit.myPosition.X, thisUnit.myPosition.Y] <= 0)
                        {
                            thisUnit.RankPOCs(ref udrPOCInfoStruct[udrPOCInfoStruct.Length - 1]);
                        }
                        thisUnit = thisUnit.next;
                    }
                    reorderPOCs(ref udrPOCInfoStruct[udrPOCInfoStruct.Length - 1]);
                }
                clearInvalidPOCs(ref udrPOCInfoStruct[udrPOCInfoStruct.Length - 1]);

            } while (udrPOCArray[udrPOCArray.Length-1].POCLocs.Length != 0);//CONTINUE DO
          
            System.Int32 intLowestDefV = udrPOCInfoStruct[0].intDefensiveStrength;
            int intLowestDefIdx = 0;
            // The loop stops before the last round, whose empty set always scores 0. Example:
            // strengths 40 and 25 followed by the empty round pick index 1. With a single round,
            // index 0 is returned anyway.
            for (int i = 1; i < udrPOCInfoStruct.Length - 1; i++)
            {
                if (intLowestDefV > udrPOCInfoStruct[i].intDefensiveStrength)
                {
                    intLowestDefV = udrPOCInfoStruct[i].intDefensiveStrength;
                    intLowestDefIdx = i;
                }
            }
            udrBestPOCInfo = udrPOCInfoStruct[intLowestDefIdx];
            // The winner's avoid map is reset to impassable terrain only, dropping the blocks left
            // by the search.
            udrBestPOCInfo.bolAvoidMap = this.getBolDefaultAvoidMap();//non-traversable terrain becomes avoid squares!
            if (unitImCastle != null)
                killUnit(unitImCastle);//remove the castle unit we have put on the field for the sake of simplicity.

            return udrBestPOCInfo;
        }

        /// <summary>
        /// Strength is the POC count times the cost of a closed tour through them, found on a map
        /// that blocks every square whose POCMap value is not 0. Example: 3 POCs with a tour cost
        /// of 60 give 180; an empty set gives 0.
        /// </summary>
        private void setDefensiveStrength(ref classBattleField.classPOCSearchInfo udrPOCInfo)
        {
            Point[] udrLocs = new Point[udrPOCInfo.POCLocs.Length];
            for (int i = 0; i < udrPOCInfo.POCLocs.Length; i++)
                udrLocs[i] = udrPOCInfo.POCLocs[i].pt;
            bool[,] bolAvoidMap = new bool[szMapSize.Width, szMapSize.Height];
            //need to make a simple map, since the map we have is also burdened with actual positive values.
            for (int i = 0; i < szMapSize.Width; i++)
                for (int j = 0; j < szMapSize.Height; j++)
                    bolAvoidMap[i, j] = (udrPOCInfo.POCMap[i, j] != 0);
            udrPOCInfo.intDefensiveStrength = udrPOCInfo.POCLocs.Length * getLowestTravelCostBetweenMultipleLocs(udrLocs, bolAvoidMap);
        }

        /// <summary>
        /// Selection sort, highest POCMap value first.
        /// </summary>
        private void reorderPOCs(ref classBattleField.classPOCSearchInfo udrPOC)
        {
            Int16 shrG = 0;
            int intIdx = 0;
            if (udrPOC.POCLocs != null)
            {
                classBattleField.classPOCLocs udrTemp;
                for (int i = 0; i < udrPOC.POCLocs.Length - 1; i++)
                {
                    shrG = udrPOC.POCMap[udrPOC.POCLocs[i].pt.X, udrPOC.POCLocs[i].pt.Y];
                    intIdx = i;

                    for (int j = i + 1; j < udrPOC.POCLocs.Length; j++)
                    {
                        if (shrG < udrPOC.POCMap[udrPOC.POCLocs[j].pt.X, udrPOC.POCLocs[j].pt.Y])
                        {
                            shrG = udrPOC.POCMap[udrPOC.POCLocs[j].pt.X, udrPOC.POCLocs[j].pt.Y];
                            intIdx = j;
                        }
                    }
                    if (intIdx != i)
                    {
                        udrTemp = udrPOC.POCLocs[i];
                        udrPOC.POCLocs[i] = udrPOC.POCLocs[intIdx];
                        udrPOC.POCLocs[intIdx] = udrTemp;
                    }
                }
            }
        }
        /// <summary>
        /// Gets paths from the worker to every enemy, sorts them longest first and walks the list
        /// backwards, so the shortest path is tried first. The first path that yields a POC returns
        /// true. Because findPOCOnPath blocks squares in the avoid map, the next call finds a
        /// different one.
        /// </summary>
        private bool determinePointsOfConvergence(ref classBattleField.classPOCSearchInfo udrPOCInfo, bool[,] bolIgnorePOCMap)
        {
            classBattleField.classAIShortestPathToEnemy[] udrAIShortestPathToEnemy;

            Point udrPlaceHolder = cLibBattle.getPos(0, 0);
            udrAIShortestPathToEnemy = udrPOCInfo.unit.getShortestPathToAllEnemyUnits(udrPOCInfo.unit.myPosition, udrPOCInfo.bolAvoidMap);
            // Entries left null get an empty record, whose default path fails the length test
            // below.
            for (int i = 0; i < udrAIShortestPathToEnemy.Length; i++) if (udrAIShortestPathToEnemy[i] == null) udrAIShortestPathToEnemy[i] = new classAIShortestPathToEnemy();
            if (udrAIShortestPathToEnemy.Length == 0) return false;//
            else
            {
                if (udrAIShortestPathToEnemy.Length > 1)
                    reorderByPathLengthAIShortestPathToEnemyArray(ref udrAIShortestPathToEnemy);
                for (int i = udrAIShortestPathToEnemy.Length - 1; i >= 0; i--)
                {
                    if (udrAIShortestPathToEnemy[i].path.Trim().Length > 0)
                    {



                        if (findPOCOnPath(ref udrPOCInfo, udrAIShortestPathToEnemy[i], bolIgnorePOCMap))
                        {//we found a point of convergence
                            udrPOCInfo.shrNumFound++;
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// True when any unit of the list has a shortest path to the square costing less than its
        /// maximum movement points.
        /// </summary>
        private bool CanUnitInQReachThisLocationWithMaxMovementPoints(ref classBattleUnit unitQ, Point udrLoc)
        {
            classBattleUnit Unit_this = unitQ;
            while (Unit_this != null)
            {
                string strPathToLoc = Unit_this.getShortestPath(Unit_this.myPosition, udrLoc);
                int intCostToReach = Unit_this.getMovementCostAlongTravelPath(strPathToLoc);
                if (intCostToReach < Unit_this.intMovementPoints_Max) return true;
                Unit_this = Unit_this.next;
            }
            return false;
        }
        /// <summary>
        /// Quickest travel time in turns over the list's units, or 1000000 when the list is empty.
        /// </summary>
        private int getTravelTimeForColorToReachLoc(ref classBattleUnit unit_ThisQ, Point udrLoc)
        {
            int intQuickestRoute = 1000000;
            classBattleUnit unitThis = unit_ThisQ;
            while (unitThis != null)
            {
                int intTravelTime = unitThis.getTravelTimeToLocInTurns(udrLoc);
                if (intTravelTime < intQuickestRoute)
                {
                    intQuickestRoute = intTravelTime;
                }
                unitThis = unitThis.next;
            }
            return intQuickestRoute;
        }

        /// <summary>
        /// Removes POCs with no free neighbour by moving the last entry into the slot and shrinking
        /// the array. The inner loop rechecks that moved entry before i advances. Removed squares
        /// get -1 in POCMap.
        /// </summary>
        private void clearInvalidPOCs(ref classBattleField.classPOCSearchInfo udrPOCInfo)
        {
            for (int i = 0; i < udrPOCInfo.POCLocs.Length; i++)
            {
                while (i < udrPOCInfo.POCLocs.Length && countSafeSquaresAroundLoc(udrPOCInfo, udrPOCInfo.POCLocs[i].pt) == 0)
                {
                    udrPOCInfo.POCMap[udrPOCInfo.POCLocs[i].pt.X, udrPOCInfo.POCLocs[i].pt.Y] = -1;//mark as "never use agn"
                    udrPOCInfo.POCLocs[i] = udrPOCInfo.POCLocs[udrPOCInfo.POCLocs.Length - 1];
                    Array.Resize<classBattleField.classPOCLocs>(ref udrPOCInfo.POCLocs, udrPOCInfo.POCLocs.Length - 1);
                }
            }
        }
        /// <summary>
        /// Counts on-map neighbours whose POCMap value is 0, meaning free and not a POC.
        /// </summary>
        private int countSafeSquaresAroundLoc(classBattleField.classPOCSearchInfo udrPOCInfo, Point udrLoc)
        {
            int intCounter = 0;
            Point nxt;
            for (classBattle.enuDirections dir = classBattle.enuDirections.N_; (int)dir < 6; dir++)
            {
                nxt = getNextPos(udrLoc, dir);
                if (ptOnMap(nxt))
                    if (udrPOCInfo.POCMap[nxt.X, nxt.Y] == 0)
                        intCounter++;
            }
            return intCounter;
        }
        /// <summary>
        /// The first variable holds blue's quickest time and the second red's. Red is returned only
        /// when red is strictly faster, so ties go to blue.
        /// </summary>
        private classBattle.enuUnitColors WhoCanReachLocFirst(Point udrLoc)
        {
            int intRedTravelTime = getTravelTimeForColorToReachLoc(ref Unit_Q[(int)enuUnitColors.blue], udrLoc);
            int intBlueTravelTime = getTravelTimeForColorToReachLoc(ref Unit_Q[(int)enuUnitColors.red], udrLoc);
            int intAnswer;
            if (intRedTravelTime > intBlueTravelTime) intAnswer = (int)enuUnitColors.red; else intAnswer = (int)enuUnitColors.blue;
            return (classBattle.enuUnitColors)intAnswer;
        }

        /// <summary>
        /// Walks one path to an enemy looking for a choke point: a square that, when blocked,
        /// leaves the squares before and after it unable to join in fewer than 5 steps. A choke
        /// counts when the square before it has more than 2 open neighbours and this side reaches
        /// it first or within one turn. The result is the first square of the last run of such
        /// chokes; the enemy's square and the worker's start are fallbacks.
        /// </summary>
        private bool findPOCOnPath(ref classBattleField.classPOCSearchInfo udrPOCInfo, classBattleField.classAIShortestPathToEnemy udrPathToEnemyUnit, bool[,] bolIgnorePOCMap)
        {
            string strTmp = udrPathToEnemyUnit.path;
            Point nxt1;
            nxt1 = new Point();
            Point current_Location = udrPOCInfo.unit.myPosition;
            Point nxt = getNextPos(current_Location, getDirFromString(udrPathToEnemyUnit.path.Substring(0, 2)));
            bool bolPOCFound = false;
            bool bolLastPOCFound = false;
            Point udrLastPOC;
            // When the first step already lands on an enemy, the worker's own square is kept as a
            // fallback POC.
            udrLastPOC = new Point();
            //let's check next space
            if (terrain[nxt.X, nxt.Y].unit != null && terrain[nxt.X, nxt.Y].unit.myClr != TurnColor && bolIgnorePOCMap[nxt.X, nxt.Y] == false)
            {
                //we will use this location if no others identified.
                udrLastPOC = current_Location;
                bolLastPOCFound = true;
            }

            //skip the first two moves (we already check if there is an E. unit they are standing next to). then we start at pos 3.
            string strPath = udrPathToEnemyUnit.path.Substring(2);
            Point[] udrTempPathsTraveled = new Point[0];

            int intTotalPathCost = 0;

            int intTotalPathLength = udrPOCInfo.unit.getMovementCostAlongTravelPath(udrPathToEnemyUnit.path);
            bool bolSkipLastSquare = false;
            while (strPath.Length > 0)
            {
                nxt1 = current_Location;
                current_Location = nxt;
                nxt = getNextPos(current_Location, getDirFromString(strPath.Substring(0, 2)));
                intTotalPathCost += getMovementCost(current_Location);
                strPath = strPath.Substring(2);
                // Blocking the current square first is what makes the bypass test below
                // meaningful. The square is unblocked again at the end of the step.
                udrPOCInfo.bolAvoidMap[current_Location.X, current_Location.Y] = true;//FULLSTOP AVOID NEXT STEP.
                if (bolIgnorePOCMap[current_Location.X, current_Location.Y] == false)
                {
                    if (udrPOCInfo.unit.CanTravelBetweenLocsInLessThanNSteps(nxt1, nxt, udrPOCInfo.bolAvoidMap, 5) == false)
                    {//if we can travel inbetween we don't form a POC

                        //we do a check if there would be enough room to place our units:
                        //at least we'd need more than three spots either side of the path
                        if (getNumMoveSquaresAroundLoc(nxt1, udrPOCInfo.bolAvoidMap) > 2)
                        {
                            if ((WhoCanReachLocFirst(current_Location) == TurnColor) || (getTravelTimeForColorToReachLoc(ref Unit_Q[(int)TurnColor], current_Location) <= 1))
                            {
                                // Only the first square of a run of chokes is kept. A failing
                                // square resets the run, so a later run replaces it. Example:
                                // choke, choke, open, choke keeps the fourth square.
                                if (bolPOCFound == false)
                                {
                                    udrLastPOC = current_Location;
                                    bolLastPOCFound = true;
                                }
                                bolPOCFound = true;
                            }
                            else
                            {
                                // A choke the enemy reaches first ends the walk, and the final
                                // square is not tested.
                                udrPOCInfo.bolAvoidMap[current_Location.X, current_Location.Y] = false;//let the AI unit path on,it's another's POC
                                bolSkipLastSquare = true;
                                break;
                            }
                        }
                        else bolPOCFound = false;//too narrow, give up
                    }
                    else
                    {
                        bolPOCFound = false;//give up because we're taking a wide approach.
                    }
                }
                else
                {
                    // A square already used by an earlier round ends the walk in the same way.
                    udrPOCInfo.bolAvoidMap[current_Location.X, current_Location.Y] = false;
                    bolSkipLastSquare = true;
                    break;
                }
                udrPOCInfo.bolAvoidMap[current_Location.X, current_Location.Y] = false;//let the AI unit path on,it's another's POC
            }
            // The final square is only considered when it is still free in POCMap, this side has
            // units next to it, and it holds an enemy not used by an earlier round.
            if (!bolSkipLastSquare && udrPOCInfo.POCMap[nxt.X, nxt.Y] == 0)//the last square in travel we haven't even tested yet we must!
                if (udrPOCInfo.unit.countFriendlyUnitsNextToThisSquare(nxt) > 0)
                    if (terrain[nxt.X, nxt.Y].unit != null && terrain[nxt.X, nxt.Y].unit.myClr != TurnColor
                        && bolIgnorePOCMap[nxt.X, nxt.Y] == false)
                    {
                        if (udrPOCInfo.unit.CanTravelBetweenLocsInLessThanNSteps(nxt1, nxt, udrPOCInfo.bolAvoidMap, 5) == false)
                        {
                            udrPOCInfo.bolAvoidMap[nxt.X, nxt.Y] = true;
                            // The flag passed here uses the travel time to the square before the
                            // final one, not to the final square itself.
                            addPOC(ref udrPOCInfo, nxt,
                                (
                                (WhoCanReachLocFirst(nxt) == TurnColor) || (getTravelTimeForColorToReachLoc(ref Unit_Q[(int)TurnColor], current_Location) <= 1)
                                )
                                );
                            return true;
                        }
                        else//special case #2
                        {
                            // The final square can be bypassed, but it still becomes the fallback
                            // when, with it blocked, one of three neighbours around it cannot be
                            // reached from the square before it in fewer than 5 steps. The
                            // neighbours come from the last path direction and the directions one
                            // either side of it, numerically modulo 6.
                            string strLastTurn = strTmp.Substring(strTmp.Length - 2);
                            //test three locs adjacent to last locs in path. 
                            classBattle.enuDirections dir_ = getDirFromString(strLastTurn), dir = dir_;
                            Point udrRightLoc = getNextPos(nxt, dir);
                            Point udrLeftLoc = getNextPos(nxt, (classBattle.enuDirections)((((int)dir - 1) + 6) % 6));
                            Point udrForwardLoc = getNextPos(nxt, (classBattle.enuDirections)(((int)dir + 1) % 6));
                            bool bolField9 = udrPOCInfo.bolAvoidMap[nxt.X, nxt.Y];
                            //to determine "last possible turn" to use if this square is our only foothold in the map
                            udrPOCInfo.bolAvoidMap[nxt.X, nxt.Y] = true;
                            if (!impassableTerrain(udrLeftLoc) && udrPOCInfo.unit.CanTravelBetweenLocsInLessThanNSteps(current_Location, udrLeftLoc, udrPOCInfo.bolAvoidMap, 5) == false)
                                { bolLastPOCFound = true; udrLastPOC = nxt; }
                            else if (!impassableTerrain(udrRightLoc) && udrPOCInfo.unit.CanTravelBetweenLocsInLessThanNSteps(current_Location, udrRightLoc, udrPOCInfo.bolAvoidMap, 5) == false)
                                { bolLastPOCFound = true; udrLastPOC = nxt; }
                            else if (!impassableTerrain(udrForwardLoc) && udrPOCInfo.unit.CanTravelBetweenLocsInLessThanNSteps(current_Location, udrForwardLoc, udrPOCInfo.bolAvoidMap, 5) == false)
                                { bolLastPOCFound = true; udrLastPOC = nxt; }
                            udrPOCInfo.bolAvoidMap[nxt.X, nxt.Y] = bolField9;
                        }
                    }//end if terrain[nxt.X,nxt.Y]...
            if (bolLastPOCFound)
            {
                // The chosen square is blocked, so the next search from the same worker has to
                // find another.
                udrPOCInfo.bolAvoidMap[udrLastPOC.X, udrLastPOC.Y] = true;
                // The flag records whether any unit of this side can reach the square within its
                // maximum movement points.
                bool bolCouldRepresentSquare = CanUnitInQReachThisLocationWithMaxMovementPoints(ref Unit_Q[(int)TurnColor], udrLastPOC);
                addPOC(ref udrPOCInfo, udrLastPOC, bolCouldRepresentSquare);
                foreach (Point p in udrTempPathsTraveled) udrPOCInfo.bolAvoidMap[p.X, p.Y] = false;//clear out avoid map
            }
            return bolLastPOCFound;
        }//endsub
        private void addPOC(ref classBattleField.classPOCSearchInfo udrPOC, Point udrLoc)
        {
            addPOC(ref udrPOC, udrLoc, true);
        }
        /// <summary>
        /// Appends the square with its flag and sets POCMap there to 1, which the other searches
        /// treat as taken.
        /// </summary>
        private void addPOC(ref classBattleField.classPOCSearchInfo udrPOC, Point udrLoc, bool bolValid)
        {
            classBattleField.classPOCLocs POCsquare = new classBattleField.classPOCLocs();
            POCsquare.pt = udrLoc;
            POCsquare.flag = bolValid;
            Array.Resize<classBattleField.classPOCLocs>(ref udrPOC.POCLocs, udrPOC.POCLocs.Length + 1);
            udrPOC.POCLocs[udrPOC.POCLocs.Length - 1] = POCsquare;

            udrPOC.POCMap[udrLoc.X, udrLoc.Y] = 1;
        }
        public int getNumMoveSquaresAroundLoc(Point udrLoc)
        {
            return getNumMoveSquaresAroundLoc(udrLoc, getBolDefaultAvoidMap());
        }

        /// <summary>
        /// Counts on-map neighbours that are neither impassable nor blocked in bolAvoidMap.
        /// </summary>
        public int getNumMoveSquaresAroundLoc(Point udrLoc, bool[,] bolAvoidMap)
        {
            int intCounter = 0;
            for (classBattle.enuDirections dir = classBattle.enuDirections.N_; (int)dir < 6; dir++)
            {
                Point nxt = getNextPos(udrLoc, dir);
                if (nxt.X >= 0 && nxt.X < szMapSize.Width && nxt.Y >= 0 && nxt.Y < szMapSize.Height)
                    intCounter += (impassableTerrain(nxt) || bolAvoidMap[nxt.X, nxt.Y]) ? 0 : 1;
            }
            return intCounter;
        }

        #endregion
        #region "Sub routines just for AI"
        #region "sorts!"
        /// <summary>
        /// Selection sort, longest path first. Null paths count as length 0.
        /// </summary>
        public void reorderByPathLengthAIShortestPathToEnemyArray(ref classAIShortestPathToEnemy[] udrArray)
        {
            classAIShortestPathToEnemy udrTmp = new classAIShortestPathToEnemy();
            int strl = 0;
            int cvce = 0;
            for (int i = 0; i < udrArray.Length - 1; i++)
            {
                if (udrArray[i].path != null)
                    strl = udrArray[i].path.Length;
                else strl = 0;
                cvce = i;
                for (int j = i + 1; j < udrArray.Length; j++)
                {
                    if (udrArray[j].path != null)
                        if (udrArray[j].path.Length > strl)
                        {
                            cvce = j;
                            strl = udrArray[cvce].path.Length;
                        }
                }
                if (cvce != i)
                {//perform the swap
                    udrTmp = udrArray[cvce];
                    udrArray[cvce] = udrArray[i];
                    udrArray[i] = udrTmp;
                }
            }
        }
        /// <summary>
        /// Selection sort, highest rating first.
        /// </summary>
        public void reorderByPathLengthAIShortestPathToEnemyArray_byRating(ref classAIShortestPathToEnemy[] udrArray)
        {
            classAIShortestPathToEnemy udrTmp = new classAIShortestPathToEnemy();
            int ia = 0;
            int ip = 0;
            for (int i = 0; i < udrArray.Length - 1; i++)
            {
                ia = udrArray[i].rating;
                ip = i;
                for (int j = i + 1; j < udrArray.Length; j++)
                {
                    if (udrArray[j].rating > ia)
                    {
                        ip = j;
                        ia = udrArray[ip].rating;
                    }
                }
                if (ip != i)
                {//perform the swap
                    udrTmp = udrArray[ip];
                    udrArray[ip] = udrArray[i];
                    udrArray[i] = udrTmp;
                }
            }
        }
        #endregion
        #endregion
        #region "primary structures"

        #region "public Structures"
        #region "open field defense stuff"
        #endregion
        //sort by length of action units to enemy

        public class classAIShortestPathToEnemy
        {
            public classBattleUnit unit;
            public bool flag;
            public Point udrLoc;
            public int rating;
            public int intTotalMovementCost;
            /// <summary>
            /// Empty rather than null by default, so Trim and Length work on records whose path was
            /// never set.
            /// </summary>
            public string path = "";
        }
        #endregion
        #endregion
        #region "Public Path Consideratoins structures"
        /// <summary>
        /// One row of the tour table: the costs from udrLoc_Start to every location.
        /// </summary>
        public class classTravelCost_Array
        {
            public classTravelCost[] Array;
            public Point udrLoc_Start;
        }
        public class classTravelCost
        {
            public Point udrLoc_End;
            public int intMovementPoints;
            public string path;
        }
        /// <summary>
        /// Digits per coordinate in cartesian strings; loadBattleField replaces it from the map
        /// size.
        /// </summary>
        int intStandardCartesianStringFieldLength = 3;
        #endregion
        #region "imported methods from others form "
        /// <summary>
        /// Uses the digit count of the larger dimension. Example: a 120 by 9 map gives 3.
        /// </summary>
        private void setIntStandardCartesianStringFieldLength()
        {
            string x = szMapSize.Width.ToString();
            string y = szMapSize.Height.ToString();
            intStandardCartesianStringFieldLength = (x.Length > y.Length) ? x.Length : y.Length;
        }

        /// <summary>
        /// Estimates a closed tour with a nearest-neighbour rule: start at the first location, keep
        /// going to the cheapest unvisited one, then return to the start. A temporary cavalry unit
        /// on the moving side's list computes the paths and is removed at the end. Example: A to B
        /// 10, A to C 30, B to C 15 and C to A 30 give 10 + 15 + 30 = 55.
        /// </summary>
        private int getLowestTravelCostBetweenMultipleLocs(Point[] udrLocs, bool[,] bolAvoidMap)
        {
            //set up helper class to get all paths going from every direction
            if (udrLocs.Length == 0) return 0;//we run into some problem when the set is empty, 
            //so there's no need in adding to the travel distance involved.

            classTravelCost_Array[] udrTravelCost = new classTravelCost_Array[udrLocs.Length];
            classBattleUnit tempUnit = new classBattleUnit(classBattle.enuUnitTypes.cavalry, TurnColor, classBattle.enuUnitRanks.lieutenant);
            tempUnit.bolDie = true;
            enQUnit(ref Unit_Q[(int)TurnColor], ref tempUnit);
            for (int i = 0; i < udrLocs.Length; i++)
            {
                udrTravelCost[i] = new classTravelCost_Array();
                udrTravelCost[i].Array = new classTravelCost[udrLocs.Length];
                udrTravelCost[i].udrLoc_Start = udrLocs[i];
                for (int j = 0; j < udrLocs.Length; j++)
                {
                    udrTravelCost[i].Array[j] = new classTravelCost();
                    udrTravelCost[i].Array[j].udrLoc_End = udrLocs[j];
                    udrTravelCost[i].Array[j].path = tempUnit.getShortestPath(udrTravelCost[i].udrLoc_Start, udrLocs[j], false, false, bolAvoidMap);
                    udrTravelCost[i].Array[j].intMovementPoints = tempUnit.getMovementCostAlongTravelPath(udrTravelCost[i].Array[j].path, udrTravelCost[i].udrLoc_Start);
                }
            }
            //basically, we need to sort the array for the shortest path element of the first location listed
            //in each array.
            for (int i = 0; i < udrTravelCost.Length; i++) reorderTravelCostArray(ref udrTravelCost[i].Array);
            //remove first location served.
            int intTravelCost = 0;
            // The start is removed from every row, so no row picks it before the final return.
            Point udrLoc_HoldPointFilled = udrTravelCost[0].udrLoc_Start;
            for (int i = 0; i < udrTravelCost.Length; i++)
                removeLocFromTravelCost(ref udrTravelCost[i].Array, udrLoc_HoldPointFilled);

            while (udrTravelCost.Length > 1)//we loop through until we've arrived at the last possible hole
            {
                // Row 0 is always the current location, and its first entry is the cheapest
                // remaining destination because the rows are kept sorted.
                Point udrLoc_Changed = udrTravelCost[0].Array[0].udrLoc_End;
                intTravelCost += udrTravelCost[0].Array[0].intMovementPoints;

                int intIdxLoc_Changed = getIndexTravelCost_Array(udrTravelCost, udrLoc_Changed);
                // The destination's row becomes row 0, the last row fills its old slot and the
                // array shrinks, dropping the row just left.
                udrTravelCost[0] = udrTravelCost[intIdxLoc_Changed];
                udrTravelCost[intIdxLoc_Changed] = udrTravelCost[udrTravelCost.Length - 1];
                Array.Resize<classTravelCost_Array>(ref udrTravelCost, udrTravelCost.Length - 1);
                //eliminate every appearance of location that is serviced.
                for (int i = 0; i < udrTravelCost.Length; i++)
                    removeLocFromTravelCost(ref udrTravelCost[i].Array, udrLoc_Changed);
            }
            // One row remains, for the last location visited; the tour closes with the path from
            // there back to the start.
            string strLastKnots = tempUnit.getShortestPath(udrTravelCost[0].udrLoc_Start, udrLoc_HoldPointFilled);
            intTravelCost += tempUnit.getMovementCostAlongTravelPath(strLastKnots, udrTravelCost[0].udrLoc_Start);
            killUnit(tempUnit);//clean up memory, release the unit.
            return intTravelCost;
        }
        /// <summary>
        /// Finds the row whose start is the location, or returns 0 after showing a message when
        /// none matches.
        /// </summary>
        private int getIndexTravelCost_Array(classTravelCost_Array[] udrTravelCost_Array, Point udrLoc)
        {
            for (int i = 0; i < udrTravelCost_Array.Length; i++)
                if (udrTravelCost_Array[i].udrLoc_Start.X == udrLoc.X && udrTravelCost_Array[i].udrLoc_Start.Y == udrLoc.Y)
                    return i;
            MessageBox.Show("we have a problem");
            return 0;
        }

        /// <summary>
        /// Removes the first entry ending at the location by moving the last entry into its slot,
        /// then re-sorts the row.
        /// </summary>
        private void removeLocFromTravelCost(ref classTravelCost[] udrTravelCost, Point udrLocToRemove)
        {
            for (int i = 0; i < udrTravelCost.Length; i++)
            {
                if (udrTravelCost[i].udrLoc_End.X == udrLocToRemove.X && udrTravelCost[i].udrLoc_End.Y == udrLocToRemove.Y)
                {//remove this appearance, and rearrange stuff
                    udrTravelCost[i] = udrTravelCost[udrTravelCost.Length - 1];
                    Array.Resize<classTravelCost>(ref udrTravelCost, udrTravelCost.Length - 1);
                    reorderTravelCostArray(ref udrTravelCost);
                    return;
                }
            }
        }
        /// <summary>
        /// Sorts by cost ascending with 0 treated as the largest. Example: 0, 20, 10 becomes 10,
        /// 20, 0.
        /// </summary>
        private void reorderTravelCostArray(ref classTravelCost[] udrTravelCost)
        {
            int idx;
            classTravelCost udrTemp = new classTravelCost();
            for (int i = 0; i < udrTravelCost.Length - 1; i++)
            {
                idx = i;
                for (int j = i + 1; j < udrTravelCost.Length; j++)
                {
                    if (((udrTravelCost[j].intMovementPoints < udrTravelCost[idx].intMovementPoints)
                        && (udrTravelCost[j].intMovementPoints > 0))
                        || (udrTravelCost[idx].intMovementPoints == 0)) idx = j;
                }
                if (idx != i)
                {//perform the swap
                    udrTemp = udrTravelCost[i];
                    udrTravelCost[i] = udrTravelCost[idx];
                    udrTravelCost[idx] = udrTemp;
                }
            }
        }
        /// <summary>
        /// True on every impassable square; searches start from this and block more squares as
        /// needed.
        /// </summary>
        public bool[,] getBolDefaultAvoidMap()
        {
            bool[,] bolAvoidMap = new bool[szMapSize.Width, szMapSize.Height];
            for (int x = 0; x < szMapSize.Width; x++)
                for (int y = 0; y < szMapSize.Height; y++)
                    bolAvoidMap[x, y] = impassableTerrain(terrain[x, y].type);
            return bolAvoidMap;
        }
        //
        public classBattle.enuDirections getOppositedirection(classBattle.enuDirections dir)
        {
            // Pairs N_ with S_, NE with SW and NW with SE; any other value gives the
            // _num_directions marker.
            switch (dir)
            {
                case classBattle.enuDirections.N_:
                    return classBattle.enuDirections.S_;
                case classBattle.enuDirections.NE:
                    return classBattle.enuDirections.SW;
                case classBattle.enuDirections.NW:
                    return classBattle.enuDirections.SE;
                case classBattle.enuDirections.S_:
                    return classBattle.enuDirections.N_;
                case classBattle.enuDirections.SE:
                    return classBattle.enuDirections.NW;
                case classBattle.enuDirections.SW:
                    return classBattle.enuDirections.NE;
                default://must be an error as default gets prevented.
                    return classBattle.enuDirections._num_directions;
            }
        }//getOppositeDirection
         //
        public classBattle.enuDirections getDirFromString(string strDir)
        {
            // Parses the two-character codes used in every path string. An unknown code yields
            // _num_directions.
            switch (strDir)
            {
                case "NW":
                    return classBattle.enuDirections.NW;
                case "N_":
                    return classBattle.enuDirections.N_;
                case "NE":
                    return classBattle.enuDirections.NE;
                case "SW":
                    return classBattle.enuDirections.SW;
                case "S_":
                    return classBattle.enuDirections.S_;
                case "SE":
                    return classBattle.enuDirections.SE;
                default://must be an error as default gets prevented.
                    return classBattle.enuDirections._num_directions;
            }

        }//getDirFromString
        public int getMovementCost(Point udrPos)
        {
            // Off-map squares cost int.MaxValue, so callers must check bounds before adding this
            // to a running cost.
            if (!(udrPos.X >= 0 && udrPos.Y >= 0 && udrPos.X < szMapSize.Width) || !(udrPos.Y < szMapSize.Height))
            {
                return int.MaxValue;
            }
            else
            {
                classBattle.enuTerrainTypes terrainType = terrain[udrPos.X, udrPos.Y].type;
                return getMovementCost(terrainType);
            }
        }
        /// <summary>
        /// Cost is 40 times a terrain factor, truncated: road 10, grass 28, castle 30, forest 40,
        /// water and mountain 300, and any other type 40.
        /// </summary>
        public int getMovementCost(classBattle.enuTerrainTypes terrainType)
        {
            double dblMovement = 40;
            double dblTerrainCost = 1;

            switch (terrainType)
            {
                case classBattle.enuTerrainTypes.road:
                    dblTerrainCost = .25;
                    break;
                case classBattle.enuTerrainTypes.grass:
                    dblTerrainCost = .7;
                    break;
                case classBattle.enuTerrainTypes.castle:
                    dblTerrainCost = .75;
                    break;
                case classBattle.enuTerrainTypes.forest:
                    dblTerrainCost = 1;
                    break;
                case classBattle.enuTerrainTypes.water:
                case classBattle.enuTerrainTypes.mountain:
                    dblTerrainCost = 7.5;
                    break;
            }
            return (int)(dblMovement * dblTerrainCost);
        }
        /// <summary>
        /// Counts the units from the given head to the end of its list.
        /// </summary>
        public int CountUnitsInQ(classBattleUnit thisQ)
        {
            int intCounter = 0;
            for (classBattleUnit scout = thisQ; scout != null; scout = scout.next)
            {
                intCounter++;
            }
            return intCounter;
        }
        //
        public bool impassableTerrain(Point udrLoc)
        {
            // Off-map points count as impassable.
            if (udrLoc.X >= 0 && udrLoc.X < szMapSize.Width && udrLoc.Y >= 0 && udrLoc.Y < szMapSize.Height)
                return impassableTerrain(terrain[udrLoc.X, udrLoc.Y].type);
            else return true;
        }

        //
        public bool impassableTerrain(classBattle.enuTerrainTypes typeTerrain)
        {
            switch (typeTerrain)
            {
                case classBattle.enuTerrainTypes.mountain:
                case classBattle.enuTerrainTypes.water:
                    return true;
            }
            return false;
        }
        //
        public Point getNextPos(Point unitPos, classBattle.enuDirections dir)
        {
            // Hex neighbours by column. Even columns sit half a cell lower, so NW and NE keep the
            // row from an even column and go up one from an odd one, while SW and SE go down one
            // from even and keep the row from odd. Example: NE of (2, 3) is (3, 3), and SW of (3,
            // 3) is (2, 3) again. The result is not clipped to the map.
            Point a = new Point();
            a.X = 0;
            a.Y = 0;
            if (intIsEven(unitPos.X))
            {//even terms
                switch (dir)
                {
                    case classBattle.enuDirections.NW:
                        a.X = -1;
                        a.Y = 0;
                        break;
                    case classBattle.enuDirections.N_:
                        a.X = 0;
                        a.Y = -1;
                        break;
                    case classBattle.enuDirections.NE:
                        a.X = 1;
                        a.Y = 0;
                        break;

                    case classBattle.enuDirections.SE:
                        a.X = 1;
                        a.Y = 1;
                        break;
                    case classBattle.enuDirections.S_:
                        a.X = 0;
                        a.Y = 1;
                        break;
                    case classBattle.enuDirections.SW:
                        a.X = -1;
                        a.Y = 1;
                        break;
                }//even things
            }
            else
            {//odd  things
                switch (dir)
                {
                    case classBattle.enuDirections.NW:
                        a.X = -1;
                        a.Y = -1;
                        break;
                    case classBattle.enuDirections.N_:
                        a.X = 0;
                        a.Y = -1;
                        break;
                    case classBattle.enuDirections.NE:
                        a.X = 1;
                        a.Y = -1;
                        break;

                    case classBattle.enuDirections.SE:
                        a.X = 1;
                        a.Y = 0;
                        break;
                    case classBattle.enuDirections.S_:
                        a.X = 0;
                        a.Y = 1;
                        break;
                    case classBattle.enuDirections.SW:
                        a.X = -1;
                        a.Y = 0;
                        break;

                }//end odd things
            }
            unitPos.X += a.X;
            unitPos.Y += a.Y;
            return unitPos;
        }//getNextpos
         //
        public bool intIsEven(int intInput)
        {
            // -1 % 2 is -1 in C#, so negative odd numbers also test as odd.
            return (bool)((intInput % 2) == 0);
        }

        #endregion
        #region "Global graphics subroutines "





        #endregion
        #region "Sound subroutines"
        #endregion
        #region "MessageBoxes"
        /// <summary>
        /// Shows a modal classMessageBox owned by mainForm, with strButtons as its one button
        /// entry, and returns the reply after disposing the box.
        /// </summary>
        public string MsgBox(string strHeading, string strText, string strButtons)
        {
            string returnValue;
            classMessageBox msg = new classMessageBox(strHeading, strText, new string[] { strButtons });
            msg.Owner = cLibBattle.mainForm;
            msg.ShowDialog();
            returnValue = msg.Reply;
            msg.Dispose();
            return returnValue;

        }
        #endregion
        #endregion
    }
}
