/*
 * Models one battlefield unit: its combat and movement stats derived from type and rank, its image
 * drawn onto the shared map picture, its square-by-square moves over battlefield.terrain, its
 * attacks, and the searches its AI uses to choose paths, targets and standing squares. Each search
 * builds a fresh per-square classPathMap grid and drains a cost-ordered linked-list queue (the
 * enQ/deQ pairs below), recording at every reached square the direction back toward the square the
 * search was seeded on; the path-producing searches then read paths off as strings of
 * two-character direction names that callers split two characters at a time. The battlefield
 * object, its terrain grid and the static udrUnGuardPOCs list are shared with the other units,
 * while the target scans write udrAttackLoc, unitIAmAttacking and attackType, which attack() then
 * reads, so a scan has to run before an attack. battlefield must be assigned and initPics called
 * before anything is drawn.
 */
using System;
using System.Drawing;
using Battlefield_Simulator_2019;
using System.Linq;

namespace battle
{
    /// <summary>
    /// The constructor sets only identity and stats and never assigns battlefield; the drawing,
    /// moving and search methods all dereference battlefield, so the owner has to set it before
    /// calling any of them.
    /// </summary>
    public class classBattleUnit
    {
        /// <summary>
        /// Stage of the unit within a turn; NewDay puts it back to idle. _num_stages is a count of
        /// the values, not a stage.
        /// </summary>
        public enum enuUnitStage
        {
            idle,
            resting,
            showAllowedMoves,
            showSelectedPath,
            moving,
            _num_stages
        }
        public enuUnitStage myStage = enuUnitStage.idle;

        /// <summary>
        /// Shared by every unit. The inner getNearestDefensibleLocation reads its Length before
        /// anything else, so it must be non-null by then, and it removes an entry (moving the last
        /// one into its slot) when a unit claims that point, so units that search later in the same
        /// pass see only what remains.
        /// </summary>
        public static Point[] udrUnGuardPOCs;

        /// <summary>
        /// One record per map square for a single search call. A direction left at _num_directions
        /// means the square was never reached; otherwise it names the neighbour one step nearer the
        /// square the search was seeded on. intMovementCost starts at the 100000 sentinel, seen is
        /// used only by the range scans, and fullStop marks a square next to an enemy, which
        /// several searches record but do not expand from.
        /// </summary>
        public class classPathMap
        {
            public int intMovementCost;
            public int intStepsFromStart;
            public classBattleUnit unit;
            public classBattle.enuDirections direction;
            public bool fullStop;
            public bool seen;
        }

        /// <summary>
        /// Scratch pairing of a candidate target square's unit with its score, used only inside
        /// bestTargetLocationFromPossibleArray.
        /// </summary>
        public class classTargetRating
        {
            public classBattleUnit unit;
            public int intTargetValue;
        }

        /// <summary>
        /// Column and row into battlefield.terrain[X, Y]; within this class only moveOneStep
        /// changes it.
        /// </summary>
        public Point myPosition = new Point();
        public int intNumLoop = 0;
        public int MyID;
        /// <summary>
        /// Next id to hand out; static, so ids are unique across all units until the counter wraps
        /// in the constructor.
        /// </summary>
        private static int intUniqueUnitIDNumber;
        private const int intUniqueUnitIDNumberStringSize = 5;
        /// <summary>
        /// Fixed-width label: MyID 42 becomes "00042".
        /// </summary>
        public string myIDstring
        {
            get
            {
                return MyID.ToString().PadLeft(intUniqueUnitIDNumberStringSize, '0');
            }
        }
        public classBattle.enuUnitTypes myType;
        public classBattle.enuUnitColors myClr;
        public classBattle.enuUnitRanks myRank;
        public string strMovePath = "";
        /// <summary>
        /// Points left this turn: moveOneStep and attack subtract from it, and NewDay refills it to
        /// intMovementPoints_Max.
        /// </summary>
        public int intMovementPoints;
        public int intMovementPoints_Max;
        /// <summary>
        /// Set by moveOneStep when the unit ends a step next to an enemy; while set, moveOneStep
        /// refuses every further step until NewDay clears it.
        /// </summary>
        public bool bolFullStop;
        /// <summary>
        /// Soldier count: lowered by hit and clamped at 0, used as a multiplier by getDamage and
        /// setMyStats, and drawn on the unit image.
        /// </summary>
        public int intSize;
        public int intSize_Max;
        /// <summary>
        /// Per-soldier damage multiplier band, Min and Max lying 10% below and above a
        /// type-times-rank factor set at construction.
        /// </summary>
        public classBattle.classMaxMin udrMeleeDamage = new classBattle.classMaxMin();
        public classBattle.classMaxMin udrRangeDamage = new classBattle.classMaxMin();
        /// <summary>
        /// Reach in steps: 1 for every type but artillery, which gets getRangeForType plus one on a
        /// castle. setRangeDamage sets it at construction and setRangeForTerrain after each step.
        /// </summary>
        public int intRange;
        /// <summary>
        /// Multiplier the opponent's getDamage applies against this unit; the product of type and
        /// rank factors from setMeleeDefense.
        /// </summary>
        public double dblMeleeDefense;
        public double dblRangeDefense;

        public Point udrDrawing_MyImageLoc = new Point();
        /// <summary>
        /// Chain of units in a battlefield.Unit_Q list; getShortestPathToAllEnemyUnits walks the
        /// opposing colour's list through next.
        /// </summary>
        public classBattleUnit next;
        public classBattleUnit previous;
        /// <summary>
        /// Stack of units on one square: terrain[x, y].unit is the top, and moveOneStep pushes this
        /// unit on arrival, saving the previous top here, and pops it on departure.
        /// </summary>
        public classBattleUnit terrain_next;
        public classBattleUnit terrain_previous;

        /// <summary>
        /// Square of the chosen target. CanIAttackFromThisPos and CanIAttackAPOCFromThisPos write
        /// it; attack(), getNearestAttackLocation and getNearestDefensibleLocation read it right
        /// after such a call.
        /// </summary>
        public Point udrAttackLoc = new Point();
        /// <summary>
        /// Set by CanIAttackFromThisPos and by attack(Point, ...); the parameterless attack reads
        /// its position before refreshing it, so it must already be set by then.
        /// </summary>
        public classBattleUnit unitIAmAttacking;
        public Point udrTargetLoc;
        public classBattleField battlefield;

        public classBattleField.classUnitStats myStats = new classBattleField.classUnitStats();

        /// <summary>
        /// The range scans reset this to _numAttackTypes and may leave barrage or normal in it as a
        /// side effect, so any later scan overwrites what an earlier one left.
        /// </summary>
        public classBattle.enuAttackTypes attackType;  //barrage, normal, charge
        public bool bolDie;
        /// <summary>
        /// Damage still to be applied: attack(Point, ...) sets it on both units, replacing rather
        /// than adding, and each shake call applies part of it through hit.
        /// </summary>
        public int intTotalDamageFromHit;
        public int intTurnsSkipped = 0;
        public static bool bolBlueSideHasMoved;
        public static int intNumberBlueUnitsOnField;
        public static int intCurrentTurn;


        /// <summary>
        /// Stats come from type and rank alone; no position, battlefield or image is set here, and
        /// current movement and size start at their maxima.
        /// </summary>
        public classBattleUnit(
            classBattle.enuUnitTypes typeUnit,
            classBattle.enuUnitColors color,
            classBattle.enuUnitRanks rank)
        {
            // The counter wraps once its value needs more digits than the padded label holds:
            // after id 99999 is issued the counter reaches 100000, six digits, and resets to 0, so
            // ids stay within 00000 to 99999 and repeat after that many units.
            MyID = intUniqueUnitIDNumber++;
            if (intUniqueUnitIDNumber.ToString().Length > intUniqueUnitIDNumberStringSize) intUniqueUnitIDNumber = 0;

            myType = typeUnit;
            myClr = color;
            myRank = rank;

            // Each maximum is computed first because the current value is copied from it on the
            // next line.
            setMaxMovement();
            intMovementPoints = intMovementPoints_Max;

            setMaxSize();
            intSize = intSize_Max;

            setMeleeDefense();
            setRangeDefense();

            // setRangeDamage also sets intRange from getRangeForType, so a new unit has its base
            // range before any terrain adjustment.
            setMeleeDamage();
            setRangeDamage();
        }

        #region Graphics

        /// <summary>
        /// myOriginalBitMap is the clean type-and-rank image from setMyBitMap; myBitMap is rebuilt
        /// from it by setMyImage with the movement and size text drawn over it. imgTerrainBehindMe
        /// holds the map pixels under the unit as captured by display, and ptLoc is where display
        /// drew it.
        /// </summary>
        public System.Drawing.Bitmap myBitMap;
        public System.Drawing.Bitmap myOriginalBitMap;
        public System.Drawing.Bitmap imgTerrainBehindMe;
        public Point ptLoc;
        /// <summary>
        /// Needs battlefield set, since setMyBitMap sizes the image from
        /// battlefield.intMapGridSize; it has to run before display or setMyImage, which clone
        /// myOriginalBitMap.
        /// </summary>
        public void initPics()
        {
            setMyBitMap();
        }
        #endregion

        /// <summary>
        /// Start-of-turn reset. Points are refilled before display so the redrawn "current/max"
        /// text shows the full amount.
        /// </summary>
        public void NewDay()
        {
            intMovementPoints = intMovementPoints_Max;
            bolFullStop = false;
            display();
            intTurnsSkipped = 0;
            myStage = enuUnitStage.idle;
        }

        /// <summary>
        /// Offense is soldier count times the width of the damage band, halved. A cavalry major,
        /// band 0.9 to 1.1, with 250 soldiers gets 250 × 0.2 / 2 = 25.
        /// bestTargetLocationFromPossibleArray calls this on both units before comparing melee
        /// offense.
        /// </summary>
        public void setMyStats()
        {
            myStats.melee.defense           = dblMeleeDefense;
            myStats.melee.offense           = ((double)intSize * (udrMeleeDamage.Max - udrMeleeDamage.Min) / 2);

            myStats.range.defense            = dblRangeDefense;
            myStats.range.offense           = ((double)intSize * (udrRangeDamage.Max - udrRangeDamage.Min) / 2);
        }

        public void setMyImage()
        {
            // Each call starts from a fresh clone of the clean image so text from earlier calls
            // does not pile up; the previous working copy is disposed first.
            if (myBitMap != null) myBitMap.Dispose();
            myBitMap = (Bitmap)myOriginalBitMap.Clone();
            using (Graphics g = Graphics.FromImage(myBitMap))
            {
                string strNumberOfMovePoints = intMovementPoints.ToString() + "/" + intMovementPoints_Max.ToString();
                Bitmap imgStrNumMovePts = battlefield.cLibBattle.getFontBitMap(strNumberOfMovePoints);
                // Movement text spans 5% to 100% of the width and 40% to 70% of the height; the
                // soldier count below spans 15% to 95% of the width and 70% to 100% of the height.
                Point ptLoc1 = new Point((int)(myBitMap.Width*0.05), (int)(myBitMap.Height*.40));
                g.DrawImage(imgStrNumMovePts, ptLoc1.X, ptLoc1.Y, (int)(myBitMap.Width * 0.95), (int)(myBitMap.Height * 0.30));
                imgStrNumMovePts.Dispose();

                string strNumSoldiers = intSize.ToString(); 
                Bitmap imgStrNumSoldiers = battlefield.cLibBattle.getFontBitMap(strNumSoldiers);
                // Only the soldier-count image is made transparent before drawing; the movement
                // text is drawn as returned.
                imgStrNumSoldiers.MakeTransparent();
                Point ptLoc2 = new Point((int)(myBitMap.Width * 0.15), (int)(myBitMap.Height * 0.70));
                g.DrawImage(imgStrNumSoldiers, ptLoc2.X, ptLoc2.Y, (int)(myBitMap.Width * 0.80), (int)(myBitMap.Height * 0.30));
                imgStrNumSoldiers.Dispose();
            }
        }

        /// <summary>
        /// Applies part of the pending damage and draws the unit at a random offset inside its
        /// square, so repeated calls make it jitter while the damage drains. Each call redraws only
        /// this square and then refreshes the picture box.
        /// </summary>
        public void shake()
        {
            // Jitter limit. With a 50-pixel grid this is 5, the offsets below fall in 0 to 9, and
            // display's fixed 10% offset, also 5, sits in the middle of that range.
            int iX_amt = (int)(battlefield.intMapGridSize * .10);

            // Large damage comes off in random slices below a tenth of the remainder: with 200
            // pending the slice is 0 to 19. From 3 to 10 pending, half is taken with integer
            // division (7 gives 3), and 2 or less is applied all at once.
            if (intTotalDamageFromHit > 10)
            {
                int intTmp = (int)(battlefield.rnd.NextDouble() * 10000) % (int)(intTotalDamageFromHit * .10);
                hit(intTmp);
                intTotalDamageFromHit -= intTmp;
            }
            else if (intTotalDamageFromHit > 2)
            {
                int intTmp = intTotalDamageFromHit / 2;
                hit(intTmp);
                intTotalDamageFromHit -= intTmp;
            }
            else
            {
                hit(intTotalDamageFromHit);
                intTotalDamageFromHit = 0;
            }

            setMyImage();

            using (Graphics g = Graphics.FromImage(battlefield.picMap.Image))
            {
                // The square's plain terrain tile, scaled to one grid cell, serves as the
                // background, so each shake overwrites the previous jittered frame instead of
                // drawing over it.
                Bitmap bitMap = new Bitmap(
                    battlefield.cLibBattle.getTerrainImage(
                        battlefield.terrain[myPosition.X, myPosition.Y].type,
                       classBattle.enuTerrainImageSetting.normal),
                    battlefield.intMapGridSize,
                    battlefield.intMapGridSize);

                using (Graphics g1 = Graphics.FromImage(bitMap))
                {
                    int iShx_x = (int)(battlefield.rnd.NextDouble()*(double)iX_amt*2);
                    int iShx_y = (int)(battlefield.rnd.NextDouble() * (double)iX_amt * 2);
                    g1.DrawImage(myBitMap, iShx_x, iShx_y, myBitMap.Width, myBitMap.Height);

                }
                // The composed cell is pasted at the square's top-left corner, covering the whole
                // cell.
                g.DrawImage(bitMap, new Point(battlefield.getGridMapObjectLeft(myPosition), battlefield.getGridMapObjectTop(myPosition)));
                bitMap.Dispose();
            }

            battlefield.picMap.Refresh();
        }

        /// <summary>
        /// Reaching zero only sets bolDie; hit does not remove the unit from the map or the terrain
        /// grid, die() does that.
        /// </summary>
        public void hit(int intDamage)
        {
            intSize -= intDamage;
            if (intSize <= 0)
            {
                intSize = 0;
                bolDie = true;
            }

            setMyImage();
        }

        /// <summary>
        /// Clears the unit's pixels first, then removes it from the battlefield's lists through
        /// killUnit, and finally empties the terrain slot.
        /// </summary>
        public void die()
        {
            erase();
            battlefield.killUnit(this);
            battlefield.terrain[myPosition.X, myPosition.Y].unit = null;
        }

        public void erase()
        {
            battlefield.displayMapLoc(myPosition, classBattle.enuTerrainImageSetting.normal);

            battlefield.picMap.Refresh();
        }

        /// <summary>
        /// Damage this unit deals to a defender: a random point in the band, times the defender's
        /// defense multiplier, times the current soldier count (the size ratio times intSize_Max
        /// reduces to intSize), plus 1 after truncation.
        /// </summary>
        public int getDamage(classBattle.classMaxMin Range, double dblDefense)
        {
            double intDiff = (Range.Max - Range.Min);
            double rndAmt = battlefield.rnd.NextDouble();
            // Example: band 0.9 to 1.1, random 0.5, defense 0.068 and 250 soldiers give 1.0 ×
            // 0.068 × 250, about 17, which is truncated before 1 is added.
            int intDamage = (int)((Range.Min + intDiff * rndAmt) * dblDefense * ((double)intSize / (double)intSize_Max) * intSize_Max) + 1;
            return intDamage;
        }

        public void display()
        {
            display(false);
        }

        /// <summary>
        /// Draws the unit at its square without refreshing the picture box; callers such as
        /// moveOneStep refresh afterwards. A unit flagged bolDie is not drawn.
        /// </summary>
        public void display(bool bolForceRebuildImage)
        {
            if (bolDie) return;
            // A forced rebuild recreates the clean type-and-rank image from resources at the
            // current grid size before the text overlay is redone.
            if (bolForceRebuildImage) setMyBitMap();

            // The image is 80% of a grid cell (setMyBitMap), so a 10% margin centres it: a
            // 50-pixel cell gives a 40-pixel image drawn 5 pixels in from each edge.
            int fudgeFactor = (int)(battlefield.intMapGridSize * 0.10);

            setMyImage();

            ptLoc = new Point(battlefield.getGridMapObjectLeft(myPosition) + fudgeFactor,
                             battlefield.getGridMapObjectTop(myPosition) + fudgeFactor);

            Size sz = new Size(myBitMap.Width, myBitMap.Height);
            Rectangle rectTmp = new Rectangle(ptLoc, sz);
            // Captures the untouched map pixels under the image from bm_Map_Original, giving a
            // copy of what the unit covers.
            imgTerrainBehindMe = new Bitmap(rectTmp.Width, rectTmp.Height);
            using (Graphics g = Graphics.FromImage(imgTerrainBehindMe))
            {
                g.DrawImage(battlefield.bm_Map_Original, 0, 0, rectTmp, GraphicsUnit.Pixel);
            }

            using (Graphics g = Graphics.FromImage(battlefield.picMap.Image))
            {
                g.DrawImage(myBitMap, ptLoc);
            }
        }

        classBattle.enuUnitColors otherClr()
        {
            // Steps to the next colour and wraps at _numUnitColors. With two colours this always
            // yields the opposing side.
            return (classBattle.enuUnitColors)(((int)myClr + 1) % (int)(classBattle.enuUnitColors._numUnitColors));
        }

        private bool ClrIsSameAsMyClr(classBattle.enuUnitColors clr)
        {
            return (clr == myClr);
        }

        /// <summary>
        /// Moves one square if the destination's terrain cost fits the remaining points and the
        /// unit is not full-stopped, and returns false with nothing changed otherwise. dir must
        /// lead to a square on the map, since terrain is indexed with the result directly.
        /// </summary>
        public bool moveOneStep(classBattle.enuDirections dir)
        {
            //Proceed in direction and update terrain and display
            Point newPos = battlefield.getNextPos(myPosition, dir);
            classBattle.enuTerrainTypes terrainType = battlefield.terrain[newPos.X, newPos.Y].type;
            int iMovementCost = battlefield.getMovementCost(terrainType);

            // Example: 90 points left and a destination costing 30 leave 60 after the step; a
            // destination costing 100 fails and the unit stays.
            if (iMovementCost <= intMovementPoints && !bolFullStop)
            {
                //Move one space if movement points exist
                Point oldPos = myPosition;

                //Update movement points
                intMovementPoints -= iMovementCost;

                //Update terrain elements (unit pointer)

                //Change positions
                battlefield.terrain[myPosition.X, myPosition.Y].unit = terrain_next;
                // The old square's slot was handed to terrain_next just above; here the unit
                // pushes itself onto the new square, keeping the previous occupant in terrain_next
                // so it becomes the top again when this unit leaves.
                myPosition = newPos;
                terrain_next = battlefield.terrain[myPosition.X, myPosition.Y].unit;
                battlefield.terrain[myPosition.X, myPosition.Y].unit = this;

                // Ending a step next to an enemy sets bolFullStop, which blocks every later step
                // this turn.
                if (thereIsAnEnemyUnitNextToThisSquare(myPosition)) bolFullStop = true;

                //Adjust attack range if unit is moved to a castle
                setRangeForTerrain();

                // The new square is drawn first; display only paints into the picture, and the
                // single Refresh below shows both changes together.
                display();

                //Erase this unit off of map.  Must flush terrain and unit array before drawing original spot map.
                battlefield.displayMapLoc(oldPos, classBattle.enuTerrainImageSetting.normal);
                battlefield.picMap.Refresh();
                return true;
            }
            else return false;
        }

        public void setRangeForTerrain()
        {
            intRange = getRangeForTerrain();
        }

        public int getRangeForTerrain()
        {
            return getRangeForTerrain(myPosition);
        }

        public int getRangeForTerrain(Point udrLoc)
        {
            return getRangeForTerrain(battlefield.terrain[udrLoc.X, udrLoc.Y].type);
        }

        /// <summary>
        /// Artillery starts from getRangeForType (2) and gains one on a castle, so 3 there; every
        /// other type has range 1 whatever the terrain.
        /// </summary>
        public int getRangeForTerrain(classBattle.enuTerrainTypes terrainType)
        {
            int iRange = getRangeForType();

            if (myType == classBattle.enuUnitTypes.artillery)
            {
                switch (terrainType)
                {
                    case classBattle.enuTerrainTypes.castle:
                        iRange++;
                        break;
                    default:
                        break;
                }
            }
            else iRange = 1;

            return iRange;
        }

        public bool thereIsAnEnemyUnitNextToThisSquare()
        {
            return thereIsAnEnemyUnitNextToThisSquare(myPosition, this);
        }

        public bool thereIsAnEnemyUnitNextToThisSquare(Point udrPos)
        {
            return thereIsAnEnemyUnitNextToThisSquare(udrPos, this);
        }

        /// <summary>
        /// True as soon as any neighbour on the map holds an enemy other than classIgnoreThisUnit;
        /// only the top unit of each neighbouring square is checked. The ignore argument lets a
        /// path search toward an enemy avoid stopping just because of that enemy.
        /// </summary>
        public bool thereIsAnEnemyUnitNextToThisSquare(Point udrPos, classBattleUnit classIgnoreThisUnit)
        {
            Point udrSquare;
            for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
            {
                udrSquare = battlefield.getNextPos(udrPos, dir);

                if (udrSquare.X >= 0 && udrSquare.X < battlefield.szMapSize.Width)
                    if (udrSquare.Y >= 0 && udrSquare.Y < battlefield.szMapSize.Height)
                        if (battlefield.terrain[udrSquare.X, udrSquare.Y].unit != null)
                            if (battlefield.terrain[udrSquare.X, udrSquare.Y].unit.myClr != myClr)
                                if (battlefield.terrain[udrSquare.X, udrSquare.Y].unit != classIgnoreThisUnit)
                                    return true;
            }
            return false;
        }

        public int countFriendlyUnitsNextToThisSquare()
        {
            return countFriendlyUnitsNextToThisSquare(myPosition, this);
        }

        public int countFriendlyUnitsNextToThisSquare(Point udrPos)
        {
            return countFriendlyUnitsNextToThisSquare(udrPos, this);
        }

        /// <summary>
        /// Counts neighbours whose top unit shares this unit's colour; this unit itself is counted
        /// when it stands next to udrPos.
        /// </summary>
        public int countFriendlyUnitsNextToThisSquare(Point udrPos, classBattleUnit classIgnoreThisUnit)
        {
            Point udrSquare;
            int intReturn = 0;

            for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
            {
                udrSquare = battlefield.getNextPos(udrPos, dir);

                if (udrSquare.X >= 0 && udrSquare.X < battlefield.szMapSize.Width)
                    if (udrSquare.Y >= 0 && udrSquare.Y < battlefield.szMapSize.Height)
                        if (battlefield.terrain[udrSquare.X, udrSquare.Y].unit != null)
                            if (battlefield.terrain[udrSquare.X, udrSquare.Y].unit.myClr == myClr)
                                intReturn++;
            }
            return intReturn;
        }



        /// <summary>
        /// Up to ten times, finds a path and checks the square where this turn's points run out; if
        /// that square is empty the path is returned, otherwise the square is added to the avoid
        /// map and the search repeats. After ten failures the first path is walked step by step and
        /// cut back to the last affordable square that is empty.
        /// </summary>
        public string getNextMovePath(Point udrTargetLoc)
        {
            //First, is target reachable?
            //Then, look for the shortest legal path (enemy units)
            
            bool[,] bolAvoidMap = new bool[battlefield.szMapSize.Width,battlefield.szMapSize.Height];
            int intNumLoopMax = 10;
            // Computed before any square is avoided; this is the path the fallback below trims.
            string strPath = getShortestPath(myPosition, udrTargetLoc, false, false, bolAvoidMap);
            string strSave = strPath;

            for (int i = 0; i < intNumLoopMax; i++)
            {
                strSave = getShortestPath(myPosition, udrTargetLoc, false, false, bolAvoidMap);

                // The whole path is returned, not a trimmed one; this check only ensures the
                // square where the unit stops this turn is unoccupied.
                Point ptMaxAttempt = getSquareAlongPathWhereIRunOutofMovementPoints(strSave);
                if (battlefield.terrain[ptMaxAttempt.X, ptMaxAttempt.Y].unit == null)
                {
                    return strSave;
                }
                else
                {
                    // Avoiding the occupied stop forces the next search to route around it.
                    bolAvoidMap[ptMaxAttempt.X, ptMaxAttempt.Y] = true;
                }                
            }

            //Now - find the best possible path, leaving the last move shorter by getting rid of the last move
            Point udrPtS = myPosition;
            Point udrPtD = new Point();
            int intMovementLeft = intMovementPoints;
            string strValidPath = "";
            string strLoopPath = "";
            // Example: 90 points and steps costing 30, 30 and 40 where the second square holds a
            // friend. The first step becomes the valid path, the second is paid for but not
            // recorded as valid, and the 40-point step is unaffordable with 30 left, so the
            // one-step path is returned.
            while (strPath.Length > 0)
            {
                string c = strPath.Substring(0, 2);
                strPath = strPath.Substring(2);

                classBattle.enuDirections dir = battlefield.getDirFromString(c);

                udrPtD = battlefield.getNextPos(udrPtS, dir);
                int iMoveCost = battlefield.getMovementCost(battlefield.terrain[udrPtD.X, udrPtD.Y].type);
                if (iMoveCost > intMovementLeft)
                {
                    return strValidPath;
                }
                else
                {
                    intMovementLeft -= iMoveCost;
                    udrPtS = udrPtD;
                    strLoopPath += dir.ToString();
                    if (battlefield.terrain[udrPtS.X, udrPtS.Y].unit == null) strValidPath = strLoopPath;
                }
            }
            return strValidPath;
        }

        public Point getSquareAlongPathWhereIRunOutofMovementPoints(string strPath)
        {
            return getSquareAlongPathWhereIRunOutofMovementPoints(strPath, myPosition, intMovementPoints);
        }

        /// <summary>
        /// Walks the path spending points and returns the last square reached before a step costs
        /// more than what is left, or the end square if the whole path fits; an empty path returns
        /// the start. Example: 90 points and steps costing 30, 40 and 30 return the second square,
        /// since only 20 points remain for the 30-point step.
        /// </summary>
        public Point getSquareAlongPathWhereIRunOutofMovementPoints(string strPath, Point udrStartLoc, int intMovementPointsLeft)
        {
            Point udrPtS = udrStartLoc;
            Point udrPtD = new Point();
            while (strPath.Length > 0)
            {
                string c = strPath.Substring(0, 2);
                strPath = strPath.Substring(2);

                classBattle.enuDirections dir = battlefield.getDirFromString(c);

                udrPtD = battlefield.getNextPos(udrPtS, dir);
                int iMoveCost = battlefield.getMovementCost(battlefield.terrain[udrPtD.X, udrPtD.Y].type);
                if (iMoveCost > intMovementPointsLeft)
                {
                    return udrPtS;
                }
                else
                {
                    intMovementPointsLeft -= iMoveCost;
                    udrPtS = udrPtD;
                }
            }
            return udrPtS;
        }

        public string getShortestPath(Point udrStartLoc, Point udrTargetLoc)
        {
            return getShortestPath(udrStartLoc, udrTargetLoc, false);
        }
        /// <summary>
        /// Convenience overload: enemy units block and no square is avoided.
        /// </summary>
        public string getShortestPath(Point udrStartLoc, Point udrTargetLoc, bool bolIgnoreMovementCost)
        {
            bool[,] bolAvoidMap = new bool[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            return getShortestPath(udrStartLoc, udrTargetLoc, bolIgnoreMovementCost, false, bolAvoidMap);
        }
        /// <summary>
        /// Returns path as a string of two-character direction names
        /// </summary>
        /// <param name="udrStartLoc"></param>
        /// <param name="udrTargetLoc"></param>
        /// <param name="bolIgnoreMovementCost"></param>
        /// <returns></returns>
        public string getShortestPath(Point udrStartLoc, Point udrTargetLoc, bool bolIgnoreMovementCost, bool bolIgnoreEnemyUnits, bool[,] bolAvoidMap)
        {
            // Searches backwards from the target, seeded there at cost 0, so each reached square
            // records the direction toward the target and the path is read by following those
            // directions from the start. Unless bolIgnoreEnemyUnits is set, enemy-occupied squares
            // are never entered and a square next to an enemy other than the one on the target is
            // recorded but not expanded, so it can only be the path's first square. Impassable and
            // avoided squares are never entered. An unreached start, or a start equal to the
            // target, gives an empty string.
            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];

            //Build map of subsequent move squares.  Use index map.
            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                    PathMapArray[i, j].direction = classBattle.enuDirections._num_directions;
                    PathMapArray[i, j].intMovementCost = intInitialSubseqMovementCost;
                    PathMapArray[i, j].unit = battlefield.terrain[i, j].unit;
                }
            }

            classShortestPathQelement SPele_OpenSquares_Q = null;
            classShortestPathQelement SPele_Current = new classShortestPathQelement(0, udrTargetLoc, classBattle.enuDirections._num_directions);
            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_Current);
            PathMapArray[SPele_Current.pos.X, SPele_Current.pos.Y].intMovementCost =
                SPele_Current.intMovementCost =
                0;

            SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            // The loop ends when the start is dequeued, since with the cost-ordered queue its cost
            // is final then. A start that is never enqueued, such as one next to an enemy, still
            // has its direction recorded, so its path can be read once the queue empties.
            while (SPele_Current != null && (SPele_Current.pos.X != udrStartLoc.X || SPele_Current.pos.Y != udrStartLoc.Y))
            {
                //Find up to six paths
                string strValidPath = "";
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height)
                    {
                        if (!battlefield.impassableTerrain(battlefield.terrain[udrPt.X, udrPt.Y].type))
                            if (!bolAvoidMap[udrPt.X, udrPt.Y])
                                if (bolIgnoreEnemyUnits || PathMapArray[udrPt.X, udrPt.Y].unit == null || (PathMapArray[udrPt.X, udrPt.Y].unit != null && PathMapArray[udrPt.X, udrPt.Y].unit.myClr == myClr))
                                {
                                    // A neighbour qualifies only if entering it from here is
                                    // cheaper than the cost it already holds; the same comparison
                                    // is made again below before it is overwritten.
                                    int intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);
                                    if (intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost)
                                    {
                                        strValidPath += dir.ToString();
                                    }
                                }
                    }
                }

                //If possible paths exist more than 2, then shuffle
                if (strValidPath.Length > 4)
                {
                    for (int u = 0; u < 10; u++)
                    {
                        shuffle(ref strValidPath, 2, ref battlefield.rnd);
                    }
                }

                while (strValidPath.Length > 0)
                {
                    string c = strValidPath.Substring(0, 2);
                    strValidPath = strValidPath.Substring(2);

                    int intTmp = intInitialSubseqMovementCost;
                    classBattle.enuDirections dir = battlefield.getDirFromString(c);
                    classBattle.enuDirections oppositeDir = dir;

                    oppositeDir = dir;

                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, oppositeDir);
                    intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);

                    if ((intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost) || bolIgnoreMovementCost)
                    {
                        // The square stores the step back toward the current square, which lies
                        // one step nearer the target.
                        PathMapArray[udrPt.X, udrPt.Y].direction = battlefield.getOppositedirection(oppositeDir);
                        PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                        PathMapArray[udrPt.X, udrPt.Y].unit = battlefield.terrain[udrPt.X, udrPt.Y].unit;
                        // The unit on the target is ignored when testing for adjacent enemies, so
                        // being next to the target enemy alone does not stop expansion.
                        PathMapArray[udrPt.X, udrPt.Y].fullStop = bolIgnoreEnemyUnits ? false : thereIsAnEnemyUnitNextToThisSquare(udrPt, battlefield.terrain[udrTargetLoc.X, udrTargetLoc.Y].unit);

                        if (!PathMapArray[udrPt.X, udrPt.Y].fullStop)
                        {
                            classShortestPathQelement SPele_tmp = new classShortestPathQelement(PathMapArray[udrPt.X, udrPt.Y].intMovementCost, udrPt, PathMapArray[udrPt.X, udrPt.Y].direction);
                            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_tmp);
                        }
                    }
                }
                SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            }

            //Once the map is built, follow from starting loc until we reach target

            string strShortestPath = "";
            Point udrPos = udrStartLoc;
            // A start that was never reached keeps _num_directions, and the empty string is
            // returned.
            if (PathMapArray[udrPos.X, udrPos.Y].direction != classBattle.enuDirections._num_directions)
            {
                while (udrPos.X != udrTargetLoc.X || udrPos.Y != udrTargetLoc.Y)
                {
                    // Each recorded direction leads one step nearer the target, so the walk ends
                    // there; the direction names are appended as the two-character units callers
                    // split on.
                    strShortestPath = strShortestPath + PathMapArray[udrPos.X, udrPos.Y].direction.ToString();
                    udrPos = battlefield.getNextPos(udrPos, PathMapArray[udrPos.X, udrPos.Y].direction);
                }
            }
            return strShortestPath;
        }

        /// <summary>
        /// Treats the string as items of intSizeOfItem characters, picks two cut indices at least
        /// two items apart, and reassembles the three pieces as end, middle, start. With five
        /// two-character items A B C D E and cuts at 1 and 4: top A, middle B C D, end E, result E
        /// B C D A. At least three items are needed, since with two no pair of indices is two
        /// apart.
        /// </summary>
        public void shuffle(ref string strInput, int intSizeOfItem, ref Random rndGenerator)
        {
            int intR1 = 0, intR2 = 0;
            int intNumItems = strInput.Length / intSizeOfItem;

            if (intNumItems <= 1) return;

            // Both indices start at 0, so the loop always draws at least once.
            while (Math.Abs(intR1 - intR2) < 2)
            {
                intR1 = (int)(rndGenerator.NextDouble() * (double)intNumItems);
                intR2 = (int)(rndGenerator.NextDouble() * (double)intNumItems);
            }

            if (intR1 > intR2)
            {
                int tmp = intR1;
                intR1 = intR2;
                intR2 = tmp;
            }

            string strTop, strMid, strEnd;

            strTop = strInput.Substring(0, intR1 * intSizeOfItem);
            strMid = strInput.Substring(strTop.Length, intSizeOfItem * (intR2 - intR1));
            strEnd = strInput.Substring(intR2 * intSizeOfItem);

            strInput = strEnd + strMid + strTop;
        }

        /// <summary>
        /// Unit-cost search backwards from the target that ignores terrain costs and units and
        /// honours only the avoid map and the map edges; it returns as soon as the start turns up
        /// as a neighbour. The answer is true only when the step count there is strictly below
        /// intMaxSteps: with intMaxSteps 3, a start two steps away gives 2 &lt; 3, true, and one
        /// three steps away gives false.
        /// </summary>
        public bool CanTravelBetweenLocsInLessThanNSteps(Point udrStartLoc, Point udrTargetLoc, bool[,] bolAvoidMap, int intMaxSteps)
        {
            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];

            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                    PathMapArray[i, j].direction = classBattle.enuDirections._num_directions;
                    PathMapArray[i, j].intMovementCost = intInitialSubseqMovementCost;
                    PathMapArray[i, j].unit = battlefield.terrain[i, j].unit;
                }
            }

            classShortestPathQelement SPele_OpenSquares_Q = null;
            classShortestPathQelement SPele_Current = new classShortestPathQelement(0, udrTargetLoc, classBattle.enuDirections._num_directions);
            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_Current);
            PathMapArray[SPele_Current.pos.X, SPele_Current.pos.Y].intMovementCost =
                SPele_Current.intMovementCost =
                0;

            SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            while (SPele_Current != null)
            {
                string strValidPath = "";
                // Squares come out in cost order, so once one exceeds intMaxSteps no later one can
                // be nearer.
                if (SPele_Current.intMovementCost > intMaxSteps) return false;

                //Find up to six paths
                int intTmp = SPele_Current.intMovementCost + 1;
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    // The start is recognised as a neighbour before the bounds and avoid checks,
                    // so an avoided start still ends the search.
                    if (udrPt.X == udrStartLoc.X && udrPt.Y == udrStartLoc.Y) return intTmp < intMaxSteps;

                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height)
                        if (!bolAvoidMap[udrPt.X, udrPt.Y])
                            if (intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost)
                            {
                                strValidPath += dir.ToString();
                            }
                }

                while (strValidPath.Length > 0)
                {
                    string c = strValidPath.Substring(0, 2);
                    strValidPath = strValidPath.Substring(2);

                    classBattle.enuDirections dir = battlefield.getDirFromString(c);
                    classBattle.enuDirections oppositeDir = dir;

                    oppositeDir = dir;

                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, oppositeDir);

                    intTmp = SPele_Current.intMovementCost + 1;

                    if (udrPt.X == udrStartLoc.X && udrPt.Y == udrStartLoc.Y) return intTmp < intMaxSteps;

                    if (intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost)
                    {
                        PathMapArray[udrPt.X, udrPt.Y].direction = battlefield.getOppositedirection(oppositeDir);
                        PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                        PathMapArray[udrPt.X, udrPt.Y].unit = battlefield.terrain[udrPt.X, udrPt.Y].unit;

                        classShortestPathQelement SPele_tmp = new classShortestPathQelement(PathMapArray[udrPt.X, udrPt.Y].intMovementCost, udrPt, PathMapArray[udrPt.X, udrPt.Y].direction);
                        enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_tmp);
                    }
                }
                SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            }
            return false;
        }

        public int getTravelTimeToLocInTurns(Point udrEndLoc)
        {
            return getTravelTimeToLocInTurns(myPosition, udrEndLoc);
        }
        /// <summary>
        /// Counts how many turns the shortest path needs when every turn starts with
        /// intMovementPoints_Max. The balance starts at 0, so the first step always opens turn one.
        /// With a maximum of 90 and steps costing 30, 30, 40 and 30: turn 1 pays 30 and 30 (30
        /// left), the 40-point step opens turn 2 (50 left) and the last step leaves 20, giving 2.
        /// An empty path gives 0.
        /// </summary>
        public int getTravelTimeToLocInTurns(Point udrStartLoc, Point udrEndLoc)
        {
            int intReturn = 0;
            //Find shortest route then plug it in to read turns
            string strPath = getShortestPath(udrStartLoc, udrEndLoc);
            int intMovement_left = 0;
            int intCost = 0;
            classBattle.enuDirections dir = classBattle.enuDirections.N_;
            string c = "";
            Point udrPtTmp = udrStartLoc;

            while (strPath.Length > 0)
            {
                c = strPath.Substring(0, 2);
                strPath = strPath.Substring(2);

                dir = battlefield.getDirFromString(c);

                udrPtTmp = battlefield.getNextPos(udrPtTmp, dir);
                intCost = battlefield.getMovementCost(battlefield.terrain[udrPtTmp.X, udrPtTmp.Y].type);

                if (intCost > intMovement_left)
                {
                    intReturn++;
                    // A step costing more than a full turn still opens just one turn and drives
                    // the balance negative, so the step after it opens another.
                    intMovement_left = intMovementPoints_Max;
                }

                intMovement_left -= intCost;
            }
            return intReturn;
        }

        public string getShortestPathToNearestEnemyUnit()
        {
            return getShortestPathToNearestEnemyUnit(myPosition);
        }

        public string getShortestPathToNearestEnemyUnit(Point udrLoc)
        {
            return getShortestPathToNearestEnemyUnit(udrLoc, battlefield.getBolDefaultAvoidMap());
        }

        /// <summary>
        /// Collects a path to every reachable enemy, orders them with the battlefield's path-length
        /// sort, then scans from the last entry back and returns the first non-empty path; the
        /// empty string when there is none.
        /// </summary>
        public string getShortestPathToNearestEnemyUnit(Point udrLoc, bool[,] bolAvoidMap)
        {
            //Get list of shortest paths, including enemy units
            //Order them by number of steps to get there
            //Starting at the last path (they are reverse order), find one not 0 steps

            classBattleField.classAIShortestPathToEnemy[] classPath_Array;   //array of all enemy units and paths to them
            classPath_Array = getShortestPathToAllEnemyUnits(udrLoc, bolAvoidMap);

            if (classPath_Array.Length > 0)
            {
                battlefield.reorderByPathLengthAIShortestPathToEnemyArray(ref classPath_Array);

                for (int i = classPath_Array.Length - 1; i >= 0; i--)
                {
                    // An entry with an empty path, such as an enemy standing on udrLoc itself, is
                    // skipped.
                    if (classPath_Array[i].path.Length > 0) return classPath_Array[i].path;
                }

                return "";
            }
            else return "";
        }

        public classBattleField.classAIShortestPathToEnemy[] getShortestPathToAllEnemyUnits()
        {
            return getShortestPathToAllEnemyUnits(myPosition, battlefield.getBolDefaultAvoidMap());
        }
        /// <summary>
        /// Forward search from the start over every square not avoided, with no check for units or
        /// impassable terrain. It stops early once as many enemy-occupied squares have been
        /// dequeued as the opposing colour's queue holds units. Each enemy in that queue whose
        /// square was reached then gets a path built by walking the recorded directions back to the
        /// start.
        /// </summary>
        public classBattleField.classAIShortestPathToEnemy[] getShortestPathToAllEnemyUnits(Point udrStartLoc, bool[,] bolAvoidMap)
        {
            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];

            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                }
            }

            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j].direction = classBattle.enuDirections._num_directions;
                    PathMapArray[i, j].intMovementCost = intInitialSubseqMovementCost;
                    PathMapArray[i, j].unit = battlefield.terrain[i, j].unit;
                }
            }

            classShortestPathQelement SPele_OpenSquares_Q = null;
            classShortestPathQelement SPele_Current = new classShortestPathQelement(0, udrStartLoc, classBattle.enuDirections._num_directions);
            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_Current);
            PathMapArray[SPele_Current.pos.X, SPele_Current.pos.Y].intMovementCost = 0;

            SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            int intNumUnitsFound = 0;
            int intNumFoundSoFar = 0;
            intNumUnitsFound = battlefield.CountUnitsInQ(battlefield.Unit_Q[(int)otherClr()]);

            while (SPele_Current != null && intNumFoundSoFar < intNumUnitsFound)
            {
                //Find up to six paths
                string strValidPath = "";
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height)
                    {
                        int intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);
                        if (intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost)
                            if (!bolAvoidMap[udrPt.X, udrPt.Y])
                                strValidPath += dir.ToString();
                    }
                }

                //Count enemy units reached so far
                if (PathMapArray[SPele_Current.pos.X, SPele_Current.pos.Y].unit != null)
                    if (!ClrIsSameAsMyClr(PathMapArray[SPele_Current.pos.X, SPele_Current.pos.Y].unit.myClr))
                        intNumFoundSoFar++;

                while (strValidPath.Length > 0)
                {
                    string c = strValidPath.Substring(0, 2);
                    strValidPath = strValidPath.Substring(2);

                    int intTmp = intInitialSubseqMovementCost;
                    classBattle.enuDirections dir = battlefield.getDirFromString(c);
                    classBattle.enuDirections oppositeDir = dir;

                    oppositeDir = dir;
                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, oppositeDir);
                    if (udrPt.X >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y >= 0 && udrPt.Y < battlefield.szMapSize.Height)
                    {
                        intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);
                        if (intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost)
                            if (!bolAvoidMap[udrPt.X, udrPt.Y])
                            {
                                PathMapArray[udrPt.X, udrPt.Y].direction = battlefield.getOppositedirection(oppositeDir);
                                PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                                PathMapArray[udrPt.X, udrPt.Y].unit = battlefield.terrain[udrPt.X, udrPt.Y].unit;

                                classShortestPathQelement SPele_tmp = new classShortestPathQelement(PathMapArray[udrPt.X, udrPt.Y].intMovementCost, udrPt, PathMapArray[udrPt.X, udrPt.Y].direction);
                                enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_tmp);
                            }
                    }
                }
                SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            }

            classBattleField.classAIShortestPathToEnemy[] classPath_Array = new classBattleField.classAIShortestPathToEnemy[0];

            // Entries follow the order of the opposing colour's queue; a unit whose square was
            // never reached gets no entry.
            classBattleUnit unit_cur = battlefield.Unit_Q[(int)otherClr()];
            while (unit_cur != null)
            {
                Point udrSquare = unit_cur.myPosition;

                if (PathMapArray[udrSquare.X, udrSquare.Y].direction != classBattle.enuDirections._num_directions)
                {
                    Array.Resize(ref classPath_Array, classPath_Array.Length + 1);

                    classPath_Array[classPath_Array.Length - 1] = new classBattleField.classAIShortestPathToEnemy();

                    classPath_Array[classPath_Array.Length - 1].unit = unit_cur;
                    classPath_Array[classPath_Array.Length - 1].path = "";
                    classPath_Array[classPath_Array.Length - 1].intTotalMovementCost = 0;

                    // Each square's direction points back toward the start, so its opposite is the
                    // forward step and is prepended. The cost adds every square stepped onto while
                    // walking back, which covers the start and the intermediate squares but not
                    // the enemy's: for start S, then A, then enemy E, it is cost(A) + cost(S).
                    while (udrSquare.X != udrStartLoc.X || udrSquare.Y != udrStartLoc.Y)
                    {
                        classPath_Array[classPath_Array.Length - 1].path = battlefield.getOppositedirection(PathMapArray[udrSquare.X, udrSquare.Y].direction).ToString() + classPath_Array[classPath_Array.Length - 1].path;
                        udrSquare = battlefield.getNextPos(udrSquare, PathMapArray[udrSquare.X, udrSquare.Y].direction);
                        classPath_Array[classPath_Array.Length - 1].intTotalMovementCost += battlefield.getMovementCost(udrSquare);
                    }
                }
                unit_cur = unit_cur.next;
            }

            return classPath_Array;
        }

        public int getMovementCostAlongTravelPath(string strPath)
        {
            return getMovementCostAlongTravelPath(strPath, myPosition);
        }
        /// <summary>
        /// Sums getMovementCost for each square entered, not counting the start: steps onto squares
        /// costing 30 and 40 give 70, and an empty path gives 0.
        /// </summary>
        public int getMovementCostAlongTravelPath(string strPath, Point udrStartLoc)
        {
            //Find how many movement points this path adds up to
            int intCount = 0;
            Point udrPosition = udrStartLoc;
            while (strPath.Length > 0)
            {
                string c = strPath.Substring(0, 2);
                strPath = strPath.Substring(2);

                classBattle.enuDirections dir = battlefield.getDirFromString(c);

                udrPosition = battlefield.getNextPos(udrPosition, dir);
                intCount += battlefield.getMovementCost(udrPosition);
            }
            return intCount;
        }

        /// <summary>
        /// unreachable is 0, the default value of a new array, so squares a search never marks keep
        /// it.
        /// </summary>
        public enum enuSearchMap
        {
            unreachable,
            enemy,
            ally,
            empty,
            _numSearchMap
        }

        /// <summary>
        /// Builds an avoid map of every square whose movement cost alone exceeds a full turn's
        /// points, then floods from the unit's position.
        /// </summary>
        public enuSearchMap[,] searchMap()
        {
            bool[,] bolAvoidMap_temp = new bool[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    if (battlefield.getMovementCost(battlefield.cLibBattle.getPos(i, j)) > intMovementPoints_Max) bolAvoidMap_temp[i, j] = true;
                }
            }

            return searchMap(myPosition, bolAvoidMap_temp);
        }

        /// <summary>
        /// Classifies squares by flooding from myPosition through empty and friendly squares. Every
        /// enemy is marked first, reachable or not; reached empty and friendly squares are marked
        /// as they are dequeued, and all others stay unreachable.
        /// </summary>
        public enuSearchMap[,] searchMap(Point udrLoc, bool[,] bolAvoidMapLoc)
        {
            enuSearchMap[,] SearchMapArray = new enuSearchMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];

            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);
            Point udrDir;

            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];

            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                    PathMapArray[i, j].intMovementCost = intInitialSubseqMovementCost;
                    if (battlefield.terrain[i, j].unit != null) 
                            if (battlefield.terrain[i, j].unit.myClr != myClr)
                                SearchMapArray[i, j] = enuSearchMap.enemy;
                }
            }

            #region Are there any ways to enter unit position
            // If every on-map neighbour of the unit is avoided, the map comes back with only the
            // enemy squares marked.
            bool bolStop = true;
            for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
            {
                udrDir = battlefield.getNextPos(myPosition, dir);
                if (udrDir.X < battlefield.szMapSize.Width && udrDir.X >= 0 && udrDir.Y < battlefield.szMapSize.Height && udrDir.Y >= 0)
                {
                    if (!bolAvoidMapLoc[udrDir.X,udrDir.Y])
                    {
                        bolStop = false;
                        break;
                    }
                }
            }
            #endregion
            if (bolStop) return SearchMapArray;
            #region Set initial queue
            classShortestPathQelement SPele_OpenSquares_Q = null;
            classShortestPathQelement SPele_Current = new classShortestPathQelement(0, myPosition, classBattle.enuDirections._num_directions);
            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_Current);
            PathMapArray[SPele_Current.pos.X, SPele_Current.pos.Y].intMovementCost = 0;

            SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            #endregion
            while (SPele_Current != null)
            {
                //Find up to six paths
                string strValidPath = "";

                #region Set map location (i.e. friend or foe or empty)
                // A square's class is set when it is dequeued, after its cheapest cost is known.
                classBattle.classTerrain terrainCur = battlefield.terrain[SPele_Current.pos.X, SPele_Current.pos.Y];
                if (terrainCur.unit != null)
                {
                    if (terrainCur.unit.myClr != myClr) SearchMapArray[SPele_Current.pos.X, SPele_Current.pos.Y] = enuSearchMap.enemy;
                    else SearchMapArray[SPele_Current.pos.X, SPele_Current.pos.Y] = enuSearchMap.ally;
                }
                else SearchMapArray[SPele_Current.pos.X, SPele_Current.pos.Y] = enuSearchMap.empty;
                #endregion
                #region Create possible path from here
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height)
                    {
                        int intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);
                        // Enemy squares are never entered, so they get their mark only from the
                        // prefill above.
                        if (intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost &&
                            ((battlefield.terrain[udrPt.X, udrPt.Y].unit == null) || (battlefield.terrain[udrPt.X, udrPt.Y].unit != null && battlefield.terrain[udrPt.X, udrPt.Y].unit.myClr == myClr)) &&
                            !bolAvoidMapLoc[udrPt.X,udrPt.Y])
                            strValidPath += dir.ToString();
                    }
                }
                #endregion
                #region Add path if exists
                while (strValidPath.Length > 0)
                {
                    string c = strValidPath.Substring(0, 2);
                    strValidPath = strValidPath.Substring(2);

                    int intTmp = intInitialSubseqMovementCost;
                    classBattle.enuDirections dir = battlefield.getDirFromString(c);
                    classBattle.enuDirections oppositeDir = dir;

                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, oppositeDir);
                    intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);

                    // Candidates have already passed the cost test, so they are written without
                    // repeating it; fullStop is recorded but does not hold back the enqueue in
                    // this flood.
                    if (!bolAvoidMapLoc[udrPt.X, udrPt.Y])
                    {
                        PathMapArray[udrPt.X, udrPt.Y].direction = battlefield.getOppositedirection(oppositeDir);
                        PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                        PathMapArray[udrPt.X, udrPt.Y].unit = battlefield.terrain[udrPt.X, udrPt.Y].unit;
                        PathMapArray[udrPt.X, udrPt.Y].fullStop = thereIsAnEnemyUnitNextToThisSquare(udrPt, battlefield.terrain[udrTargetLoc.X, udrTargetLoc.Y].unit);

                        classShortestPathQelement SPele_tmp = new classShortestPathQelement(PathMapArray[udrPt.X, udrPt.Y].intMovementCost, udrPt, PathMapArray[udrPt.X, udrPt.Y].direction);
                        enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_tmp);
                    }
                }
                #endregion
                #region Move to next in line
                SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
                #endregion
            }
            return SearchMapArray;
        }

        /// <summary>
        /// True if some empty, reachable square lies within this unit's range for its current
        /// square of any enemy. The range map is built from each enemy's square using this unit's
        /// range, so it lists the squares from which that enemy could be hit.
        /// </summary>
        private bool CanReachAnAttackLocation(enuSearchMap[,] udrSM)
        {
            for (int i = 0; i < battlefield.szMapSize.Width;i++)
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    if (udrSM[i,j] == enuSearchMap.enemy)
                    {
                        bool[,] bAttackMap = battlefield.terrain[i, j].unit.getAttackMapFromLoc(battlefield.cLibBattle.getPos(i,j), getRangeForTerrain());
                        for (int x = 0; x < battlefield.szMapSize.Width; x++)
                            for (int y = 0; y < battlefield.szMapSize.Height; y++)
                                if (bAttackMap[x,y])
                                    if (udrSM[x,y] == enuSearchMap.empty)
                                        return true;
                    }
                }

            return false;
        }

        /// <summary>
        /// Returns the current square; udrOFDInfo is neither read nor changed.
        /// </summary>
        public Point getNearestOpenFieldMapLocation(ref classBattleField.classOpenFieldDefenseInfo udrOFDInfo)
        {
            return myPosition;
        }

        private Point[] getPOCsNextToLoc(classBattleField.classPOCSearchInfo udrPOC)
        {
            return getPOCsNextToLoc(udrPOC, myPosition);
        }

        /// <summary>
        /// Neighbours of udrLoc, in direction order, whose POCMap value is positive; an empty array
        /// when there are none.
        /// </summary>
        private Point[] getPOCsNextToLoc(classBattleField.classPOCSearchInfo udrPOC, Point udrLoc)
        {
            Point[] ptReturn = new Point[0];
            Point ptCheck;
            for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
            {
                ptCheck = battlefield.getNextPos(udrLoc, dir);
                if (battlefield.ptOnMap(ptCheck))
                    if (udrPOC.POCMap[ptCheck.X, ptCheck.Y] > 0)
                    {
                        Array.Resize(ref ptReturn, ptReturn.Length + 1);
                        ptReturn[ptReturn.Length - 1] = ptCheck;
                    }
            }
            return ptReturn;
        }

        /// <summary>
        /// Chooses where this unit should stand. Artillery next to an enemy is made to leave its
        /// square, and artillery that can already attack stays. A non-artillery unit off every POC
        /// square while all POCs are guarded stays put. Otherwise the work passes to the overload
        /// with a copy of udrPOC.bolAvoidMap.
        /// </summary>
        public Point getNearestDefensibleLocation(ref classBattleField.classPOCSearchInfo udrPOC)
        {
            {
                bool bolAllPOCAreGuarded = true;

                #region Determine if all POCs are guarded
                // A set flag on any POC counts here as that POC not being guarded.
                for (int i = 0; i < udrPOC.POCLocs.Length; i++)
                {
                    if (udrPOC.POCLocs[i].flag) { bolAllPOCAreGuarded = false; break; }
                }
                #endregion

                bool bolSure = false;

                if (myType == classBattle.enuUnitTypes.artillery)
                {
                    if (thereIsAnEnemyUnitNextToThisSquare(myPosition))
                    {
                        bolSure = true;
                    }
                    else
                    {
                        // CanIAttackFromThisPos also sets udrAttackLoc and unitIAmAttacking, ready
                        // for a following attack.
                        if (CanIAttackFromThisPos(myPosition, getRangeForTerrain())) return myPosition;
                    }
                }
                else if (udrPOC.POCMap[myPosition.X, myPosition.Y] == 0)
                {
                    if (bolAllPOCAreGuarded)
                    {
                        int intMovementCost = 0;
                        string strPath = "";
                        // With every flag clear, this call finds no candidate and returns
                        // myPosition at cost 100000, so either return below gives the current
                        // square.
                        Point udrLoc = getNearestPOCDefenseSquare(udrPOC, myPosition, ref strPath, ref intMovementCost);
                        if (intMovementCost > intMovementPoints_Max) return udrLoc;
                        return myPosition;
                    }
                }
                //Go to nearest map square where I can attack the unit - 
                //if not, go to nearest POC square where you can be defended by at least one more and not be in an attackable location

                bool[,] bolAvoidMapLoc = new bool[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
                // Copied because the overload writes into its avoid map (costly squares, dead
                // ends, rejected stops), which would otherwise change udrPOC.bolAvoidMap.
                for (int i = 0; i < battlefield.szMapSize.Width; i++)
                {
                    for (int j = 0; j < battlefield.szMapSize.Height; j++)
                        bolAvoidMapLoc[i, j] = udrPOC.bolAvoidMap[i, j] ? true : false;
                }

                // In the overload an avoided own square makes the branch with no unguarded POCs
                // look for an attack square even when an attack from here is possible.
                if (bolSure) bolAvoidMapLoc[myPosition.X, myPosition.Y] = true;

                return getNearestDefensibleLocation(ref udrPOC, bolAvoidMapLoc);
            }
        }

        /// <summary>
        /// Works on the caller's avoid map and adds to it: squares too costly for a full turn,
        /// dead-end squares and rejected stopping points before each recursive retry. With
        /// unguarded POCs listed, a non-artillery unit first tries to claim one; with none listed,
        /// it chooses between an attack square and a POC defence square and always returns from
        /// that branch. The flood further down runs only in the first case.
        /// </summary>
        public Point getNearestDefensibleLocation(ref classBattleField.classPOCSearchInfo udrPOC, bool[,] bolAvoidMap)
        {
            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];

            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                    PathMapArray[i, j].intMovementCost = intInitialSubseqMovementCost;
                    if (battlefield.getMovementCost(battlefield.cLibBattle.getPos(i, j)) > intMovementPoints_Max) bolAvoidMap[i, j] = true;
                }
            }

            #region FG UNGUARD
            if (udrUnGuardPOCs.Length > 0)
            {
                if (myType != classBattle.enuUnitTypes.artillery)
                {
                    //POCs next to me must be guarded so that at least two friendlies guard each POC
                    Point[] ptSquaresSurroundingMe = getPOCsNextToLoc(udrPOC);
                    bool bolCheckForUnguardedPOC = true;
                    for (int i = 0; i < ptSquaresSurroundingMe.Length; i++)
                    {
                        // Any neighbouring POC with fewer than two friendly neighbours, this unit
                        // included, skips the claiming step, so claiming is tried only when each
                        // neighbouring POC keeps at least one other friendly neighbour.
                        if (countFriendlyUnitsNextToThisSquare(ptSquaresSurroundingMe[i]) < 2) bolCheckForUnguardedPOC = false;
                    }

                    if (bolCheckForUnguardedPOC)
                    {
                        //For each unguarded POC...
                        for (int i = 0; i < udrUnGuardPOCs.Length; i++)
                        {
                            //Determine if there is a path to it...
                            string strShortestPath = getShortestPath(myPosition, udrUnGuardPOCs[i]);
                            if (strShortestPath.Length > 0)
                            {
                                //Which is within movement distance, remove last move from path
                                string strLastTravelLeg = strShortestPath.Substring(strShortestPath.Length-2);
                                strShortestPath = strShortestPath.Substring(0, strShortestPath.Length - 2);
                                int intOriginalMovementCost = getMovementCostAlongTravelPath(strShortestPath);
                                // The trimmed path must cost strictly less than the points left,
                                // so the unit can reach the square one step short of the POC this
                                // turn.
                                if (intOriginalMovementCost < intMovementPoints)
                                {
                                    // The square before the POC is found by stepping from the POC
                                    // against the last leg: if the last leg is a step in direction
                                    // d, stepping from the POC opposite to d gives the square the
                                    // path passed through.
                                    Point udrLocSaveUnGuardPOC = battlefield.getNextPos(udrUnGuardPOCs[i], battlefield.getOppositedirection(battlefield.getDirFromString(strLastTravelLeg)));
                                    // Claiming removes the POC from the shared list by moving the
                                    // last entry into its slot and shrinking the array, so the
                                    // list's order changes.
                                    udrUnGuardPOCs[i] = udrUnGuardPOCs[udrUnGuardPOCs.Length - 1];
                                    Array.Resize(ref udrUnGuardPOCs, udrUnGuardPOCs.Length - 1);
                                    return udrLocSaveUnGuardPOC;
                                }
                            }
                            else return myPosition;
                        }
                    }
                }
            }
            else
            {
                #region Cant attack from here
                // Leaving for an attack square happens only if that square is off every POC
                // (POCMap 0) and its path costs less than the points left; otherwise the POC check
                // below decides.
                if ((!CanIAttackFromThisPos(myPosition,
                        intRange)) || bolAvoidMap[myPosition.X, myPosition.Y])
                {
                    // getNearestAttackLocation adds costly squares to bolAvoidMap, and those marks
                    // stay for the rest of this call.
                    Point SafeLoc = getNearestAttackLocation(bolAvoidMap);
                    if (udrPOC.POCMap[SafeLoc.X, SafeLoc.Y] == 0)
                    {
                        string strTmp = getShortestPath(myPosition, SafeLoc);
                        if (strTmp.Length > 0)
                        {
                            int iTmp2 = getMovementCostAlongTravelPath(strTmp);
                            if (iTmp2 < intMovementPoints) return SafeLoc;
                        }
                    }
                }
                #endregion
                #region Can attack POC - move somewhere else
                // If no flagged POC is in reach from here, the unit heads for the nearest safe
                // square beside one when that costs less than a full turn; in every other case it
                // stays.
                if (!CanIAttackAPOCFromThisPos(udrPOC, myPosition, intRange, true))
                {
                        int intMovementCost2 = 0;
                        string strPath2 = "";
                        Point ptLoc2 = getNearestPOCDefenseSquare(udrPOC, myPosition, ref strPath2, ref intMovementCost2);

                        if (intMovementCost2 < intMovementPoints_Max) return ptLoc2;
                        return myPosition;
                }
                else
                {
                    return myPosition;
                }
                #endregion
            }
            #endregion

            // If every on-map neighbour is avoided there is nowhere to go.
            bool bolAllAroundUSBlocked = true;
            for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
            {
                Point tmp = battlefield.getNextPos(myPosition, dir);
                if (tmp.X < battlefield.szMapSize.Width && tmp.X >= 0 && tmp.Y < battlefield.szMapSize.Height && tmp.Y >= 0)
                {
                    if (!bolAvoidMap[tmp.X,tmp.Y])
                    {
                        bolAllAroundUSBlocked = false;
                        break;
                    }
                }
            }
            if (bolAllAroundUSBlocked) return myPosition;

            enuSearchMap[,] SearchMap = searchMap(myPosition, bolAvoidMap);

            #region Create POC array and queued walking map
            classShortestPathQelement SPele_OpenSquares_Q = null;
            classBattleField.classAIShortestPathToEnemy[] SPele_Array = new classBattleField.classAIShortestPathToEnemy[0];
            classShortestPathQelement SPele_Current = new classShortestPathQelement(0, myPosition, classBattle.enuDirections._num_directions);
            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_Current);
            PathMapArray[SPele_Current.pos.X, SPele_Current.pos.Y].intMovementCost = 0;

            SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            #endregion
            while (SPele_Current != null)
            {
                //Find up to six paths
                string strPath = "";
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height)
                    {
                        int intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);
                        // Candidates are strictly cheaper squares that are empty or friendly and
                        // not avoided.
                        if (PathMapArray[udrPt.X, udrPt.Y].intMovementCost > intTmp)
                            if ((battlefield.terrain[udrPt.X, udrPt.Y].unit == null ||
                                (battlefield.terrain[udrPt.X, udrPt.Y].unit != null &&
                                battlefield.terrain[udrPt.X, udrPt.Y].unit.myClr == myClr))
                                && !bolAvoidMap[udrPt.X, udrPt.Y])
                                strPath += dir.ToString();
                    }
                }

                bool bolFoundStop = false;
                while (strPath.Length > 0)
                {
                    string c = strPath.Substring(0, 2);
                    strPath = strPath.Substring(2);

                    classBattle.enuDirections dir = battlefield.getDirFromString(c);

                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    int intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);

                    if (!bolAvoidMap[udrPt.X, udrPt.Y])
                    {
                        PathMapArray[udrPt.X, udrPt.Y].direction = battlefield.getOppositedirection(dir);
                        PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                        PathMapArray[udrPt.X, udrPt.Y].unit = battlefield.terrain[udrPt.X, udrPt.Y].unit;
                        PathMapArray[udrPt.X, udrPt.Y].fullStop = thereIsAnEnemyUnitNextToThisSquare(udrPt, battlefield.terrain[udrPt.X, udrPt.Y].unit);

                        #region POC array set up
                        // A candidate stop must be empty, off every POC, and either within
                        // intRange of a flagged POC or, for artillery, within its terrain range of
                        // any enemy. Its unit is read from udrAttackLoc as just set by that test,
                        // before the counting calls, which overwrite attackType but not
                        // udrAttackLoc.
                        if (battlefield.terrain[udrPt.X, udrPt.Y].unit == null)
                        {
                            if (udrPOC.POCMap[udrPt.X, udrPt.Y] == 0)
                            if (CanIAttackAPOCFromThisPos(udrPOC, udrPt, intRange, true) ||
                                (myType == classBattle.enuUnitTypes.artillery && CanIAttackFromThisPos(udrPt, getRangeForTerrain(udrPt))))
                            {
                                Array.Resize(ref SPele_Array, SPele_Array.Length + 1);
                                SPele_Array[SPele_Array.Length - 1] = new classBattleField.classAIShortestPathToEnemy();
                                SPele_Array[SPele_Array.Length - 1].unit = battlefield.terrain[udrAttackLoc.X, udrAttackLoc.Y].unit;
                                SPele_Array[SPele_Array.Length - 1].udrLoc = udrPt;
                                SPele_Array[SPele_Array.Length - 1].flag = false;
                                SPele_Array[SPele_Array.Length - 1].path = "";
                                // Rating is 1, plus 2 for artillery or 1 otherwise (the POCMap
                                // test always holds here), plus 2 per flagged POC within terrain
                                // range, plus 2 per enemy found by CountUnitsIAttackFromThisPos.
                                // Example: infantry at a square that reaches one flagged POC and
                                // one adjacent enemy scores 1 + 1 + 2 + 2 = 6.
                                SPele_Array[SPele_Array.Length - 1].rating = 0 +
                                    (1) +
                                    (udrPOC.POCMap[udrPt.X, udrPt.Y] == 0 ? (myType == classBattle.enuUnitTypes.artillery ? 2 : 1) : 0) +
                                    (CountPOCsICanAttackFromThisPos(udrPOC, udrPt, getRangeForTerrain(udrPt), true) * 2) +
                                    (CountUnitsIAttackFromThisPos(udrPt, getRangeForTerrain(udrPt)) * 2);
                            }
                        }
                        #endregion

                        // Only squares not next to an enemy are expanded; bolFoundStop records
                        // whether this square led to any expansion at all.
                        if (!PathMapArray[udrPt.X, udrPt.Y].fullStop)
                        {
                            bolFoundStop = true;
                            classShortestPathQelement SPele_tmp = new classShortestPathQelement(PathMapArray[udrPt.X, udrPt.Y].intMovementCost, udrPt, PathMapArray[udrPt.X, udrPt.Y].direction);
                            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_tmp);
                        }
                    }
                }
                // A dead end is avoided from now on. If no candidate has turned up yet, the whole
                // search restarts with the larger avoid map, unless the dead end is the unit's own
                // square, in which case it stays.
                if (!bolFoundStop)
                {
                    bolAvoidMap[SPele_Current.pos.X, SPele_Current.pos.Y] = true;
                    if (SPele_Array.Length == 0)
                    {
                        if (SPele_Current.pos.X == myPosition.X && SPele_Current.pos.Y == myPosition.Y)
                            return myPosition;
                        return getNearestDefensibleLocation(ref udrPOC, bolAvoidMap);
                    }
                }

                SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            }
            #region Check to see if POC_array has any hits
            if (SPele_Array.Length == 0) return myPosition;
            for (int i = 0; i < SPele_Array.Length; i++)
            {
                Point ptNext = SPele_Array[i].udrLoc;
                SPele_Array[i].path = "";
                // Paths are rebuilt by walking the stored directions back to myPosition and
                // prepending each forward step.
                if (PathMapArray[ptNext.X, ptNext.Y].direction != classBattle.enuDirections._num_directions)
                while (ptNext.X != myPosition.X || ptNext.Y != myPosition.Y)
                {
                    SPele_Array[i].path = battlefield.getOppositedirection(PathMapArray[ptNext.X, ptNext.Y].direction).ToString() + SPele_Array[i].path;
                    ptNext = battlefield.getNextPos(ptNext, PathMapArray[ptNext.X, ptNext.Y].direction);
                }
            }
            #endregion

            // Sort by rating, keep the leading run whose rating is not below the first entry's,
            // then sort those by path length.
            battlefield.reorderByPathLengthAIShortestPathToEnemyArray_byRating(ref SPele_Array);

            int intMaxSizeOfArray = SPele_Array.Length;
            for (int i = 1; i < SPele_Array.Length;i++)
                if (SPele_Array[i].rating < SPele_Array[0].rating)
                {
                    intMaxSizeOfArray = i;
                    break;
                }
            Array.Resize(ref SPele_Array, intMaxSizeOfArray);
            battlefield.reorderByPathLengthAIShortestPathToEnemyArray(ref SPele_Array);

            #region Finalize best one
            Point ptCurLoc = myPosition;
            Point ptSave = new Point();
            int intRandInt = 0;
            if (myType == classBattle.enuUnitTypes.artillery)
            {
                for (int i = 0; i < SPele_Array.Length; i++)
                {
                    int intDistance = getDistanceBetweenSquares(SPele_Array[i].udrLoc, SPele_Array[i].udrLoc);
                    if (intDistance > 1)
                    {
                        intRandInt = i;
                        break;
                    }
                }
            }
            // The chosen entry's path is walked while the points last. If they run out at the
            // start the unit stays; if they run out on an occupied square, or the fully walked
            // path ends on one, that square is avoided and the method retries; otherwise the last
            // affordable square is returned. With 90 points and steps costing 40, 40 and 30, the
            // third step would leave -20, so the second square is the answer.
            string strPathToRemove = SPele_Array[intRandInt].path;
            int intMovementSave = intMovementPoints;
            while (SPele_Array[intRandInt].path.Length > 0)
            {
                string c = SPele_Array[intRandInt].path.Substring(0, 2);
                SPele_Array[intRandInt].path = SPele_Array[intRandInt].path.Substring(2);

                classBattle.enuDirections dir = battlefield.getDirFromString(c);

                ptSave = battlefield.getNextPos(ptCurLoc, dir);
                int iTmp = battlefield.getMovementCost(ptSave);

                if ((intMovementSave -= iTmp) < 0)
                {
                    if ((ptCurLoc.X != myPosition.X || ptCurLoc.Y != myPosition.Y) &&
                        battlefield.terrain[ptCurLoc.X, ptCurLoc.Y].unit != null)
                        break;
                    return ptCurLoc;
                }
                ptCurLoc = ptSave;
            }
            // If the whole path fit, its end is accepted only when empty; an occupied end is
            // avoided and the search starts over.
            if (battlefield.terrain[ptCurLoc.X, ptCurLoc.Y].unit == null)
                return ptCurLoc;

            //If it cant find a good solution, then try again with last bad one avoided
            bolAvoidMap[ptCurLoc.X, ptCurLoc.Y] = true;
            return getNearestDefensibleLocation(ref udrPOC, bolAvoidMap);
            #endregion
        }

        /// <summary>
        /// Returns through udrSafeLoc the first neighbour, in direction order, that is on the map,
        /// off every POC and empty; udrSafeLoc is left unchanged when the result is false.
        /// </summary>
        public bool ThereIsASafeEmptySquareNextToLoc(classBattleField.classPOCSearchInfo udrPOC, Point udrLoc, ref Point udrSafeLoc)
        {
            Point udrNext;
            for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
            {
                udrNext = battlefield.getNextPos(udrLoc, dir);
                if (battlefield.ptOnMap(udrNext))
                {
                    if (udrPOC.POCMap[udrNext.X, udrNext.Y] == 0 && battlefield.terrain[udrNext.X, udrNext.Y].unit == null)
                    {
                        udrSafeLoc = udrNext;
                        return true;
                    }
                }
            }
            return false;
        }

        public Point getNearestPOCDefenseSquare(classBattleField.classPOCSearchInfo udrPOC, ref string strPath, ref int intMovementCost)
        {
            return getNearestPOCDefenseSquare(udrPOC, myPosition, ref strPath, ref intMovementCost);
        }
        /// <summary>
        /// Among flagged POCs, finds the safe empty neighbour whose path from udrStartLoc costs
        /// least and returns it with that path and cost. If any flagged POC is already within one
        /// step of myPosition, myPosition and an empty path are returned at once. With no
        /// candidate, myPosition comes back with cost 100000, which callers compare against
        /// movement points.
        /// </summary>
        public Point getNearestPOCDefenseSquare(classBattleField.classPOCSearchInfo udrPOC, Point udrStartLoc, ref string strPath, ref int intMovementCost)
        {
            Point udrReturn = myPosition;
            strPath = "";
            intMovementCost = 100000;
            string strHold = "";
            int tmp = 0;
            for (int i = 0; i < udrPOC.POCLocs.Length; i++)
            {
                if (udrPOC.POCLocs[i].flag)
                {
                    Point udrTarget = new Point();

                    if (getDistanceBetweenSquares(myPosition, udrPOC.POCLocs[i].pt) > 1)
                    {
                        if (ThereIsASafeEmptySquareNextToLoc(udrPOC, udrPOC.POCLocs[i].pt, ref udrTarget))
                        {
                            strHold = getShortestPath(udrStartLoc, udrTarget);
                            tmp = getMovementCostAlongTravelPath(strHold, udrStartLoc);

                            if (tmp < intMovementCost)
                            {
                                intMovementCost = tmp;
                                strPath = strHold;
                                udrReturn = udrTarget;
                            }
                        }
                    }
                    else
                    {
                        strPath = "";
                        udrReturn = myPosition;
                        return udrReturn;
                    }
                }
            }
            return udrReturn;
        }

        /// <summary>
        /// Returns a square from which this unit can attack. The current square is kept when an
        /// attack is possible from it, except that artillery leaves when its chosen target is
        /// within one step. Otherwise it floods through empty and friendly squares, collects
        /// squares in range of an enemy, takes the last entry after the battlefield's path-length
        /// sort, walks it within the points left, and retries with a larger avoid map when the
        /// stopping square is occupied.
        /// </summary>
        public Point getNearestAttackLocation(bool[,] bolAvoidMapLoc)
        {
            // This call also sets udrAttackLoc and unitIAmAttacking, which the artillery distance
            // check right below depends on.
            if (CanIAttackFromThisPos(myPosition,
                getRangeForTerrain(myPosition)))
            {
                if (myType == classBattle.enuUnitTypes.artillery)
                {
                    int iDistance = getDistanceBetweenSquares(myPosition, udrAttackLoc);
                    if (iDistance > 1) return myPosition;
                }
                else return myPosition;
            }

            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                }
            }

            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j].intMovementCost = intInitialSubseqMovementCost;
                    // Squares costing more than a full turn are added to the caller's avoid map,
                    // which stays changed after return.
                    if (battlefield.getMovementCost(battlefield.cLibBattle.getPos(i, j)) > intMovementPoints_Max) bolAvoidMapLoc[i, j] = true;
                }
            }

            bool bolAllAroundUSBlocked = true;
            for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
            {
                Point tmp = battlefield.getNextPos(myPosition, dir);
                if (tmp.X < battlefield.szMapSize.Width && tmp.X >= 0 && tmp.Y < battlefield.szMapSize.Height && tmp.Y >= 0)
                {
                    if (!bolAvoidMapLoc[tmp.X, tmp.Y])
                    {
                        bolAllAroundUSBlocked = false;
                        break;
                    }
                }
            }
            if (bolAllAroundUSBlocked) return myPosition;

            enuSearchMap[,] SearchMap = searchMap(myPosition, bolAvoidMapLoc);

           // searchMap marks which squares are reachable; if none of them is empty and in range of
           // an enemy, the detailed search is skipped.
           if (!CanReachAnAttackLocation(SearchMap)) return myPosition;

            classShortestPathQelement SPele_OpenSquares_Q = null;
            classBattleField.classAIShortestPathToEnemy[] SPele_Array = new classBattleField.classAIShortestPathToEnemy[0];
            classShortestPathQelement SPele_Current = new classShortestPathQelement(0, myPosition, classBattle.enuDirections._num_directions);
            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_Current);
            PathMapArray[SPele_Current.pos.X, SPele_Current.pos.Y].intMovementCost = 0;

            SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            while (SPele_Current != null)
            {
                //Find up to six paths
                string strPath = "";
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height)
                    {
                        int intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);
                        if (PathMapArray[udrPt.X, udrPt.Y].intMovementCost > intTmp &&
                            (battlefield.terrain[udrPt.X, udrPt.Y].unit == null ||
                            (battlefield.terrain[udrPt.X, udrPt.Y].unit != null &&
                             battlefield.terrain[udrPt.X, udrPt.Y].unit.myClr == myClr))
                            && !bolAvoidMapLoc[udrPt.X, udrPt.Y])
                            strPath += dir.ToString();
                    }
                }

                bool bolFullStop = false;
                while (strPath.Length > 0)
                {
                    string c = strPath.Substring(0, 2);
                    strPath = strPath.Substring(2);

                    classBattle.enuDirections dir = battlefield.getDirFromString(c);

                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    int intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);

                    if (!bolAvoidMapLoc[udrPt.X, udrPt.Y])
                    {
                        PathMapArray[udrPt.X, udrPt.Y].direction = battlefield.getOppositedirection(dir);
                        PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                        PathMapArray[udrPt.X, udrPt.Y].unit = battlefield.terrain[udrPt.X, udrPt.Y].unit;
                        PathMapArray[udrPt.X, udrPt.Y].fullStop = thereIsAnEnemyUnitNextToThisSquare(udrPt, battlefield.terrain[udrPt.X, udrPt.Y].unit);

                        #region SPele array set up
                        // Each empty square reached is tested with CanIAttackFromThisPos at its
                        // terrain range, which resets udrAttackLoc to the target it would pick
                        // from there; the distance check and the stored unit below use that value.
                        if (battlefield.terrain[udrPt.X, udrPt.Y].unit == null)
                        {
                        if (CanIAttackFromThisPos(udrPt,
                            getRangeForTerrain(udrPt)))
                        {

                            // Melee units accept any square that reaches a target. Artillery
                            // accepts a square only if it is more than one square from the
                            // target just found, udrAttackLoc.
                            if (intRange == 1 ||
                                (myType == classBattle.enuUnitTypes.artillery && getDistanceBetweenSquares(udrPt, udrAttackLoc) > 1))  //Attack from this position results in a move
                            {
                                Array.Resize(ref SPele_Array, SPele_Array.Length + 1);
                                SPele_Array[SPele_Array.Length - 1] = new classBattleField.classAIShortestPathToEnemy();
                                SPele_Array[SPele_Array.Length - 1].unit = battlefield.terrain[udrAttackLoc.X, udrAttackLoc.Y].unit;
                                SPele_Array[SPele_Array.Length - 1].udrLoc = udrPt;
                                SPele_Array[SPele_Array.Length - 1].flag = false;
                                SPele_Array[SPele_Array.Length - 1].path = "";
                            }
                        }
                        }
                        #endregion

                        if (!PathMapArray[udrPt.X, udrPt.Y].fullStop)
                        {
                            bolFullStop = true;
                            classShortestPathQelement SPele_tmp = new classShortestPathQelement(PathMapArray[udrPt.X, udrPt.Y].intMovementCost, udrPt, PathMapArray[udrPt.X, udrPt.Y].direction);
                            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_tmp);
                        }
                    }
                }

                SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            }
            #region Set paths in SPele_array
            // Paths exist only for candidates the flood found; each is rebuilt backwards from the
            // candidate to myPosition.
            if (SPele_Array.Length > 0)
            {
                for (int i = 0; i < SPele_Array.Length; i++)
                {
                    Point udrPt = SPele_Array[i].udrLoc;
                    SPele_Array[i].path = "";
                    if (PathMapArray[udrPt.X, udrPt.Y].direction != classBattle.enuDirections._num_directions)
                        while (udrPt.X != myPosition.X || udrPt.Y != myPosition.Y)
                        {
                            SPele_Array[i].path = battlefield.getOppositedirection(PathMapArray[udrPt.X, udrPt.Y].direction).ToString() + SPele_Array[i].path;
                            udrPt = battlefield.getNextPos(udrPt, PathMapArray[udrPt.X, udrPt.Y].direction);
                        }
                }

                battlefield.reorderByPathLengthAIShortestPathToEnemyArray(ref SPele_Array);


                Point ptCurLoc = myPosition;
                Point ptSave = new Point();
                // By default the last entry after the path-length sort is taken; artillery instead
                // scans back from the end for the first entry whose target stands more than one
                // step from the square.
                int intRandInt = SPele_Array.Length - 1;
                if (myType == classBattle.enuUnitTypes.artillery)
                {
                    for (int i = SPele_Array.Length - 1; i >= 0; i--)
                    {
                        int intDistance = getDistanceBetweenSquares(SPele_Array[i].unit.myPosition, SPele_Array[i].udrLoc);
                        if (intDistance > 1)
                        {
                            intRandInt = i;
                            break;
                        }
                    }
                }
                // Same walk as in getNearestDefensibleLocation: running out at the start returns
                // the start, running out on or ending at an occupied square avoids that square and
                // restarts, and otherwise the last affordable square is returned.
                string strPathToRemove = SPele_Array[intRandInt].path;
                int intMovementSave = intMovementPoints;
                while (SPele_Array[intRandInt].path.Length > 0)
                {
                    string c = SPele_Array[intRandInt].path.Substring(0, 2);
                    SPele_Array[intRandInt].path = SPele_Array[intRandInt].path.Substring(2);

                    classBattle.enuDirections dir = battlefield.getDirFromString(c);

                    ptSave = battlefield.getNextPos(ptCurLoc, dir);
                    int iTmp = battlefield.getMovementCost(ptSave);

                    if ((intMovementSave -= iTmp) < 0)
                    {
                        if ((ptCurLoc.X != myPosition.X || ptCurLoc.Y != myPosition.Y) && (battlefield.terrain[ptCurLoc.X, ptCurLoc.Y].unit != null))
                        {
                            break;
                        }
                            return ptCurLoc;
                    }
                    ptCurLoc = ptSave;
                }
                if (battlefield.terrain[ptCurLoc.X, ptCurLoc.Y].unit == null)
                    return ptCurLoc;
                bolAvoidMapLoc[ptCurLoc.X, ptCurLoc.Y] = true;
                return getNearestAttackLocation(bolAvoidMapLoc);
            }
            else return myPosition;
            #endregion
        }

        /// <summary>
        /// Adds a rank to each POC square (positive POCMap values) by flooding from this unit: POCs
        /// are bumped in the order they are dequeued, the first by shrNumFound, the next by one
        /// less, and so on, so POCs reached sooner get larger bumps. Visited non-POC squares are
        /// decremented, and POC squares are bumped but never expanded through.
        /// </summary>
        public void RankPOCs(ref classBattleField.classPOCSearchInfo udrPOC)
        {

            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            // A unit on a POC or an unvisited square that has an enemy next to it leaves the map
            // unchanged.
            if (udrPOC.POCMap[myPosition.X, myPosition.Y] >= 0)
            {
                if (thereIsAnEnemyUnitNextToThisSquare()) return;
            }
            // The battlefield's default avoid map limits which squares are enqueued.
            bool[,] bolAvoidMapLoc = battlefield.getBolDefaultAvoidMap();

            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                    PathMapArray[i, j].direction = classBattle.enuDirections._num_directions;
                    PathMapArray[i, j].intMovementCost = intInitialSubseqMovementCost;
                    PathMapArray[i, j].unit = battlefield.terrain[i, j].unit;
                }
            }

            classShortestPathQelement SPele_OpenSquares_Q = null;
            classShortestPathQelement SPele_Current = new classShortestPathQelement(0, myPosition, classBattle.enuDirections._num_directions);
            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_Current);
            PathMapArray[SPele_Current.pos.X, SPele_Current.pos.Y].intMovementCost = 0;

            SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);

            int intPOCcount = udrPOC.shrNumFound;
            while (SPele_Current != null)
            {
                //Find up to six paths
                string strPath = "";
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height)
                    {
                        // Candidate listing counts one per step, while the enqueue below uses
                        // terrain cost; both require a cheaper cost and a square whose POCMap
                        // value is not negative.
                        int intTmp = SPele_Current.intMovementCost + 1;
                        if (intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost && udrPOC.POCMap[udrPt.X, udrPt.Y] >= 0)
                            strPath += dir.ToString();
                    }
                }
                if (udrPOC.POCMap[SPele_Current.pos.X, SPele_Current.pos.Y] > 0)                    
                {
                    // Example: shrNumFound 3 and POCs dequeued in the order A, B, C: A gains 3, B
                    // gains 2 and C gains 1.
                    udrPOC.POCMap[SPele_Current.pos.X, SPele_Current.pos.Y] += (short)(intPOCcount--);
                }
                else
                {
                    // Visited non-POC squares go negative. Only POCs and squares still at 0 are
                    // queued below, which stops any square from being flooded twice.
                    udrPOC.POCMap[SPele_Current.pos.X, SPele_Current.pos.Y]--;

                    while (strPath.Length > 0)
                    {
                        string c = strPath.Substring(0, 2);
                        strPath = strPath.Substring(2);

                        int intTmp = intInitialSubseqMovementCost;
                        classBattle.enuDirections dir = battlefield.getDirFromString(c);
                        classBattle.enuDirections oppositeDir = dir;

                        oppositeDir = dir;

                        Point udrPt = battlefield.getNextPos(SPele_Current.pos, oppositeDir);
                        intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);

                        //If enemy unit, treat like impassible terrain
                        if (intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost  && ! bolAvoidMapLoc[udrPt.X,udrPt.Y])                    
                            if (udrPOC.POCMap[udrPt.X, udrPt.Y] >= 0)
                        {
                            PathMapArray[udrPt.X, udrPt.Y].direction = battlefield.getOppositedirection(oppositeDir);
                            PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                            PathMapArray[udrPt.X, udrPt.Y].unit = battlefield.terrain[udrPt.X, udrPt.Y].unit;

                            classShortestPathQelement SPele_tmp = new classShortestPathQelement(PathMapArray[udrPt.X, udrPt.Y].intMovementCost, udrPt, PathMapArray[udrPt.X, udrPt.Y].direction);
                            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_tmp);
                        }
                    }
                }
                SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            }
        }
        #region Range Map Functions
        /// <summary>
        /// Step count between two squares ignoring terrain and units: a unit-cost flood from
        /// udrLocA that returns the count when udrLocB is first generated, which with the ordered
        /// queue is the fewest steps. Returns the 100000 sentinel when B is never reached.
        /// </summary>
        public int getDistanceBetweenSquares(Point udrLocA, Point udrLocB)
        {
            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);
            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];

            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                    PathMapArray[i, j].intMovementCost = intInitialSubseqMovementCost;
                }
            }

            classRangeMapElement RangeMapEle_OpenSquares_Q = null;
            classRangeMapElement RangeMapEle_Current = new classRangeMapElement(0, udrLocA, classBattle.enuDirections._num_directions);
            enQRangeMapElement(ref RangeMapEle_OpenSquares_Q, ref RangeMapEle_Current);
            PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].intMovementCost = 0;

            RangeMapEle_Current = deQRangeMapElement(ref RangeMapEle_OpenSquares_Q);

            while (RangeMapEle_Current!= null)
            {
                //Find up to six paths
                string strPath = "";
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(RangeMapEle_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height)
                    {
                        int intTmp = RangeMapEle_Current.intDistanceFromStart +1;
                        if (PathMapArray[udrPt.X, udrPt.Y].intMovementCost > intTmp)
                            if (intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost)
                                strPath += dir.ToString();
                    }
                }

                while (strPath.Length > 0)
                {
                    string c = strPath.Substring(0, 2);
                    strPath = strPath.Substring(2);

                    classBattle.enuDirections dir = battlefield.getDirFromString(c);
                    Point udrPt = battlefield.getNextPos(RangeMapEle_Current.pos, dir);

                    int intTmp = RangeMapEle_Current.intDistanceFromStart + 1;
                    if (udrPt.X == udrLocB.X && udrPt.Y == udrLocB.Y)
                        return intTmp;

                    PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;

                    classRangeMapElement RangeMapEle_tmp = new classRangeMapElement(PathMapArray[udrPt.X, udrPt.Y].intMovementCost, udrPt, PathMapArray[udrPt.X, udrPt.Y].direction);
                    enQRangeMapElement(ref RangeMapEle_OpenSquares_Q, ref RangeMapEle_tmp);
                }
                RangeMapEle_Current = deQRangeMapElement(ref RangeMapEle_OpenSquares_Q);
            }
            return intInitialSubseqMovementCost;
        }

        /// <summary>
        /// Marks every square within intMyRange steps of udrLoc, ignoring terrain and units; udrLoc
        /// itself stays false. With range 2 the rings one and two steps out are true. Squares one
        /// step beyond range are written false and not expanded.
        /// </summary>
        public bool[,] getAttackMapFromLoc(Point udrLoc, int intMyRange)
        {
            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            bool[,] bolReturn = new bool[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            Point udrDir;

            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];

            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                    PathMapArray[i, j].direction = classBattle.enuDirections._num_directions;
                    PathMapArray[i, j].intMovementCost = intInitialSubseqMovementCost;
                    PathMapArray[i, j].unit = battlefield.terrain[i, j].unit;
                    bolReturn[i, j] = false;
                }
            }
            #region Set initial queue
            classRangeMapElement RangeMapEle_OpenSquares_Q = null;
            classRangeMapElement RangeMapEle_Current = new classRangeMapElement(0, udrLoc, classBattle.enuDirections._num_directions);
            enQRangeMapElement(ref RangeMapEle_OpenSquares_Q, ref RangeMapEle_Current);
            PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].intMovementCost = 0;

            RangeMapEle_Current = deQRangeMapElement(ref RangeMapEle_OpenSquares_Q);
            #endregion
            while (RangeMapEle_Current != null)
            {
                //Find up to six paths
                string strPath = "";

                #region Create possible path from here
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(RangeMapEle_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height)
                    {
                        int intTmp = RangeMapEle_Current.intDistanceFromStart + 1;
                        if (PathMapArray[udrPt.X, udrPt.Y].intMovementCost > intTmp)
                            if (intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost)
                                strPath += dir.ToString();
                    }
                }
                #endregion
                #region Add path if exists
                while (strPath.Length > 0)
                {
                    string c = strPath.Substring(0, 2);
                    strPath = strPath.Substring(2);

                    int intTmp = intInitialSubseqMovementCost;
                    classBattle.enuDirections dir = battlefield.getDirFromString(c);

                    Point udrPt = battlefield.getNextPos(RangeMapEle_Current.pos, dir);
                    intTmp = RangeMapEle_Current.intDistanceFromStart + 1;

                    {
                        bolReturn[udrPt.X, udrPt.Y] = intTmp <= intMyRange ? true : false;
                        if (intTmp <= intMyRange)
                        {
                            PathMapArray[udrPt.X, udrPt.Y].direction = battlefield.getOppositedirection(dir);
                            PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                            PathMapArray[udrPt.X, udrPt.Y].unit = battlefield.terrain[udrPt.X, udrPt.Y].unit;
                            PathMapArray[udrPt.X, udrPt.Y].fullStop = thereIsAnEnemyUnitNextToThisSquare(udrPt);

                            classRangeMapElement RangeMapEle_tmp = new classRangeMapElement(PathMapArray[udrPt.X, udrPt.Y].intMovementCost, udrPt, PathMapArray[udrPt.X, udrPt.Y].direction);
                            enQRangeMapElement(ref RangeMapEle_OpenSquares_Q, ref RangeMapEle_tmp);
                        }
                    }
                }
                #endregion
                #region Move to next in line
                RangeMapEle_Current = deQRangeMapElement(ref RangeMapEle_OpenSquares_Q);
                #endregion
            }
            return bolReturn;
        }
        #endregion

        /// <summary>
        /// Picks the attack type, then attacks udrAttackLoc. A target more than one step away draws
        /// a barrage; an adjacent one is charged only by cavalry with more points than the charge
        /// cost and more soldiers than a non-artillery target; every other case is normal.
        /// unitIAmAttacking must already be set, since its position decides the distance.
        /// </summary>
        public void attack()
        {
            if (getDistanceBetweenSquares(myPosition, unitIAmAttacking.myPosition) > 1) attackType = classBattle.enuAttackTypes.barrage;
            else
            {
                if (myType == classBattle.enuUnitTypes.cavalry)
                {
                    // Strictly more points than the charge cost are needed.
                    if (intMovementPoints > classBattleField.intCostCharge)
                    {
                        if (intSize > unitIAmAttacking.intSize && unitIAmAttacking.myType != classBattle.enuUnitTypes.artillery)
                            attackType = classBattle.enuAttackTypes.charge;
                        else attackType = classBattle.enuAttackTypes.normal;
                    }
                    else attackType = classBattle.enuAttackTypes.normal;
                }
                else attackType = classBattle.enuAttackTypes.normal;
            }
            attack(udrAttackLoc, attackType);
        }

        /// <summary>
        /// Resolves an attack on whatever unit stands at udrLocAttack and does nothing when the
        /// square is empty. Damage is only stored in each side's intTotalDamageFromHit here; it
        /// takes effect through shake and hit.
        /// </summary>
        public void attack(Point udrLocAttack, classBattle.enuAttackTypes typeAttack)
        {
            unitIAmAttacking = battlefield.terrain[udrLocAttack.X, udrLocAttack.Y].unit;

            if (unitIAmAttacking != null)
            {
                int intMyDamage = 0, intYourDamage = 0;

                switch (typeAttack)
                {
                    // A barrage pays the attack cost; no damage value is written here for either
                    // unit.
                    case classBattle.enuAttackTypes.barrage:
                        intMovementPoints -= classBattleField.intCostAttack;
                        break;
                    case classBattle.enuAttackTypes.normal:
                        intMovementPoints -= classBattleField.intCostAttack;
                        // Both sides strike: the attacker's damage uses the defender's melee
                        // defense, and the defender's damage uses the attacker's.
                        intMyDamage = getDamage(udrMeleeDamage, unitIAmAttacking.dblMeleeDefense);
                        unitIAmAttacking.intTotalDamageFromHit = intMyDamage;
                        intYourDamage = getDamage(unitIAmAttacking.udrMeleeDamage, dblMeleeDefense);
                        intTotalDamageFromHit = intYourDamage;
                        break;
                    case classBattle.enuAttackTypes.charge:
                        intMovementPoints -= classBattleField.intCostCharge;
                        // Charge scales the exchange by 4 in the larger side's favour: raw damages
                        // of 20 each become 80 for the defender and 5 back to the attacker; if the
                        // attacker were smaller the factor becomes 1/4 and the result flips to 5
                        // and 80. Through attack() the attacker is always the larger side.
                        double normalToChargeFactor = 4;
                        if (intSize < unitIAmAttacking.intSize) normalToChargeFactor = 1 / normalToChargeFactor;
                        intMyDamage = (int)(getDamage(udrMeleeDamage, unitIAmAttacking.dblMeleeDefense) * normalToChargeFactor);
                        unitIAmAttacking.intTotalDamageFromHit = intMyDamage;
                        intYourDamage = (int)(getDamage(unitIAmAttacking.udrMeleeDamage, dblMeleeDefense) / normalToChargeFactor);
                        intTotalDamageFromHit = intYourDamage;
                        break;
                }

                display();
            }
        }

        /// <summary>
        /// Scans rings out to intMyRange steps from udrLoc, ignoring terrain, and counts enemy
        /// squares found as unvisited neighbours of squares nearer than intMyRange.
        /// </summary>
        public int CountUnitsIAttackFromThisPos(Point udrLoc, int intMyRange)
        {
            #region Testing few things out

            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            #region Create the PathMapArray / Range map
            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                }
            }
            #endregion
            // Resets the unit's attackType; the loop leaves barrage if the last enemy found lies
            // beyond the first ring and normal if it was adjacent to udrLoc.
            attackType = classBattle.enuAttackTypes._numAttackTypes;

            classRangeMapElement RangeMapEle_OpenSquares_Q = null;
            classRangeMapElement RangeMapEle_Current = new classRangeMapElement(0, udrLoc, classBattle.enuDirections._num_directions);
            enQRangeMapElement(ref RangeMapEle_OpenSquares_Q, ref RangeMapEle_Current);
            PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].seen = true;

            RangeMapEle_Current = deQRangeMapElement(ref RangeMapEle_OpenSquares_Q);
            Point[] udrPOCArray = new Point[0];
            while (RangeMapEle_Current != null)
            {
                string strValidPath = "";

                int intTmp = RangeMapEle_Current.intDistanceFromStart + 1;
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(RangeMapEle_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height && !PathMapArray[udrPt.X, udrPt.Y].seen)
                    {
                        if ((battlefield.terrain[udrPt.X, udrPt.Y].unit != null) && (battlefield.terrain[udrPt.X, udrPt.Y].unit.myClr != myClr))
                        {
                            if (PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].intMovementCost + 1 > 1) attackType = classBattle.enuAttackTypes.barrage;
                            else attackType = classBattle.enuAttackTypes.normal;

                            Array.Resize(ref udrPOCArray, udrPOCArray.Length + 1);
                            udrPOCArray[udrPOCArray.Length - 1] = udrPt;
                        }
                        strValidPath += dir.ToString();
                    }
                }

                while (strValidPath.Length > 0)
                {
                    string c = strValidPath.Substring(0, 2);
                    strValidPath = strValidPath.Substring(2);

                    classBattle.enuDirections dir = battlefield.getDirFromString(c);
                    Point udrPt = battlefield.getNextPos(RangeMapEle_Current.pos, dir);
                    intTmp = PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].intMovementCost + 1;

                    // Only squares nearer than intMyRange are expanded, so with range 2 the origin
                    // and the first ring are expanded and enemies up to two steps out are found;
                    // with range 1 only the origin's neighbours are checked.
                    if (intTmp < intMyRange && !PathMapArray[udrPt.X, udrPt.Y].seen)
                    {
                        PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                        PathMapArray[udrPt.X, udrPt.Y].seen = true;
                        classRangeMapElement RangeMapEle_tmp = new classRangeMapElement(intTmp, udrPt, dir);
                        enQRangeMapElement(ref RangeMapEle_OpenSquares_Q, ref RangeMapEle_tmp);
                    }
                }
                RangeMapEle_Current = deQRangeMapElement(ref RangeMapEle_OpenSquares_Q);
            }
            if (udrPOCArray.Length == 0) return 0;
            #endregion

            return udrPOCArray.Length;
        }
        /// <summary>
        /// Same ring scan as CountUnitsIAttackFromThisPos; if any enemy is in range it picks one as
        /// the target, setting udrAttackLoc and unitIAmAttacking, and returns true. attackType is
        /// reset but not reassigned here.
        /// </summary>
        public bool CanIAttackFromThisPos(Point udrLoc, int intMyRange)
        {
            #region Testing few things out

            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            #region Create the PathMapArray / Range map
            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                }
            }
            #endregion
            attackType = classBattle.enuAttackTypes._numAttackTypes;

            classRangeMapElement RangeMapEle_OpenSquares_Q = null;
            classRangeMapElement RangeMapEle_Current = new classRangeMapElement(0, udrLoc, classBattle.enuDirections._num_directions);
            enQRangeMapElement(ref RangeMapEle_OpenSquares_Q, ref RangeMapEle_Current);
            PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].seen = true;

            RangeMapEle_Current = deQRangeMapElement(ref RangeMapEle_OpenSquares_Q);
            Point[] udrPOCArray = new Point[0];
            while (RangeMapEle_Current != null)
            {
                string strValidPath = "";

                int intTmp = RangeMapEle_Current.intDistanceFromStart + 1;
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(RangeMapEle_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height && !PathMapArray[udrPt.X, udrPt.Y].seen)
                    {
                        if ((battlefield.terrain[udrPt.X, udrPt.Y].unit != null) && (battlefield.terrain[udrPt.X, udrPt.Y].unit.myClr != myClr))
                        {
                            Array.Resize(ref udrPOCArray, udrPOCArray.Length + 1);
                            udrPOCArray[udrPOCArray.Length - 1] = udrPt;
                        }
                        strValidPath += dir.ToString();
                    }
                }

                while (strValidPath.Length > 0)
                {
                    string c = strValidPath.Substring(0, 2);
                    strValidPath = strValidPath.Substring(2);

                    classBattle.enuDirections dir = battlefield.getDirFromString(c);
                    Point udrPt = battlefield.getNextPos(RangeMapEle_Current.pos, dir);
                    intTmp = PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].intMovementCost + 1;

                    if (intTmp < intMyRange && !PathMapArray[udrPt.X, udrPt.Y].seen)
                    {
                        PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                        PathMapArray[udrPt.X, udrPt.Y].seen = true;
                        classRangeMapElement RangeMapEle_tmp = new classRangeMapElement(intTmp, udrPt, dir);
                        enQRangeMapElement(ref RangeMapEle_OpenSquares_Q, ref RangeMapEle_tmp);
                    }
                }
                RangeMapEle_Current = deQRangeMapElement(ref RangeMapEle_OpenSquares_Q);
            }
            if (udrPOCArray.Length == 0) return false;
            #endregion

            {
                // Non-lieutenants take the best-rated target; lieutenants pick uniformly at random
                // among the squares found.
                if (myRank != classBattle.enuUnitRanks.lieutenant)
                {
                    udrAttackLoc = bestTargetLocationFromPossibleArray(udrPOCArray);
                }
                else
                {
                    // NextDouble is below 1, so the index stays below the array length.
                    int intRandInt = (int)(battlefield.rnd.NextDouble() * (double)udrPOCArray.Length);
                    udrAttackLoc = udrPOCArray[intRandInt];
                }
                // The chosen square came from the enemy test above, so this is a unit of another
                // colour.
                unitIAmAttacking = battlefield.terrain[udrAttackLoc.X, udrAttackLoc.Y].unit;
                return true;
            }

        }

        /// <summary>
        /// Flag of the first POCLocs entry at udrLoc, or false if no entry matches.
        /// </summary>
        private bool validPOCAtThisLoc(classBattleField.classPOCSearchInfo udrPOC, Point udrLoc)
        {
            for (int i = 0; i < udrPOC.POCLocs.Length; i++)
            {
                if (udrPOC.POCLocs[i].pt.X == udrLoc.X && udrPOC.POCLocs[i].pt.Y == udrLoc.Y)
                    return udrPOC.POCLocs[i].flag;
            }
            return false;
        }

        /// <summary>
        /// Counts POC squares (positive POCMap) within intMyRange steps of udrLoc, restricted to
        /// flagged ones when bolOnlyValidPOCs is set; the same ring scan as the unit counters.
        /// </summary>
        private int CountPOCsICanAttackFromThisPos(classBattleField.classPOCSearchInfo udrPOC, Point udrLoc, int intMyRange, bool bolOnlyValidPOCs)
        {
            #region Testing few things out

            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            #region Create the PathMapArray / Range map
            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                }
            }
            #endregion
            attackType = classBattle.enuAttackTypes._numAttackTypes;

            classRangeMapElement RangeMapEle_OpenSquares_Q = null;
            classRangeMapElement RangeMapEle_Current = new classRangeMapElement(0, udrLoc, classBattle.enuDirections._num_directions);
            enQRangeMapElement(ref RangeMapEle_OpenSquares_Q, ref RangeMapEle_Current);
            PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].seen = true;

            RangeMapEle_Current = deQRangeMapElement(ref RangeMapEle_OpenSquares_Q);
            Point[] udrPOCArray = new Point[0];
            while (RangeMapEle_Current != null)
            {
                string strValidPath = "";

                int intTmp = RangeMapEle_Current.intDistanceFromStart + 1;
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(RangeMapEle_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height && !PathMapArray[udrPt.X, udrPt.Y].seen)
                    {
                        // Reads as: a POC square, and flagged whenever only flagged ones are
                        // wanted.
                        if ((udrPOC.POCMap[udrPt.X,udrPt.Y] > 0) && 
                            (validPOCAtThisLoc(udrPOC, udrPt) & bolOnlyValidPOCs || !bolOnlyValidPOCs))
                        {
                            if (PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].intMovementCost + 1 > 1) attackType = classBattle.enuAttackTypes.barrage;
                            else attackType = classBattle.enuAttackTypes.normal;

                            Array.Resize(ref udrPOCArray, udrPOCArray.Length + 1);
                            udrPOCArray[udrPOCArray.Length - 1] = udrPt;
                        }
                        strValidPath += dir.ToString();
                    }
                }

                while (strValidPath.Length > 0)
                {
                    string c = strValidPath.Substring(0, 2);
                    strValidPath = strValidPath.Substring(2);

                    classBattle.enuDirections dir = battlefield.getDirFromString(c);
                    Point udrPt = battlefield.getNextPos(RangeMapEle_Current.pos, dir);
                    intTmp = PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].intMovementCost + 1;

                    if (intTmp < intMyRange && !PathMapArray[udrPt.X, udrPt.Y].seen)
                    {
                        PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                        PathMapArray[udrPt.X, udrPt.Y].seen = true;
                        classRangeMapElement RangeMapEle_tmp = new classRangeMapElement(intTmp, udrPt, dir);
                        enQRangeMapElement(ref RangeMapEle_OpenSquares_Q, ref RangeMapEle_tmp);
                    }
                }
                RangeMapEle_Current = deQRangeMapElement(ref RangeMapEle_OpenSquares_Q);
            }
            #endregion

            return udrPOCArray.Length;
        }
        /// <summary>
        /// Like the counter, but returns whether any POC is in range and, if so, stores the picked
        /// one in udrAttackLoc; unitIAmAttacking is not changed.
        /// </summary>
        public bool CanIAttackAPOCFromThisPos(classBattleField.classPOCSearchInfo udrPOC, Point udrLoc, int intMyRange, bool bolOnlyValidPOCs)
        {
            #region Testing few things out

            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            #region Create the PathMapArray / Range map
            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            for (int i = 0; i < battlefield.szMapSize.Width; i++)
            {
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                }
            }
            #endregion
            attackType = classBattle.enuAttackTypes._numAttackTypes;

            classRangeMapElement RangeMapEle_OpenSquares_Q = null;
            classRangeMapElement RangeMapEle_Current = new classRangeMapElement(0, udrLoc, classBattle.enuDirections._num_directions);
            enQRangeMapElement(ref RangeMapEle_OpenSquares_Q, ref RangeMapEle_Current);
            PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].seen = true;

            RangeMapEle_Current = deQRangeMapElement(ref RangeMapEle_OpenSquares_Q);
            Point[] udrPOCArray = new Point[0];
            while (RangeMapEle_Current != null)
            {
                string strValidPath = "";

                int intTmp = RangeMapEle_Current.intDistanceFromStart + 1;
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(RangeMapEle_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height && !PathMapArray[udrPt.X,udrPt.Y].seen)
                    {
                        if ((udrPOC.POCMap[udrPt.X, udrPt.Y] > 0) &&
                            (validPOCAtThisLoc(udrPOC, udrPt) & bolOnlyValidPOCs || !bolOnlyValidPOCs))
                        {
                            if (PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].intMovementCost + 1 > 1) attackType = classBattle.enuAttackTypes.barrage;
                            else attackType = classBattle.enuAttackTypes.normal;

                            Array.Resize(ref udrPOCArray, udrPOCArray.Length+1);
                            udrPOCArray[udrPOCArray.Length-1] = udrPt;
                        }
                        strValidPath += dir.ToString();
                    }
                }

                while (strValidPath.Length > 0)
                {
                    string c = strValidPath.Substring(0, 2);
                    strValidPath = strValidPath.Substring(2);

                    classBattle.enuDirections dir = battlefield.getDirFromString(c);
                    Point udrPt = battlefield.getNextPos(RangeMapEle_Current.pos, dir);
                    intTmp = PathMapArray[RangeMapEle_Current.pos.X, RangeMapEle_Current.pos.Y].intMovementCost + 1;

                    if (intTmp < intMyRange && !PathMapArray[udrPt.X,udrPt.Y].seen)
                    {
                        PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                        PathMapArray[udrPt.X, udrPt.Y].seen = true;
                        classRangeMapElement RangeMapEle_tmp = new classRangeMapElement(intTmp, udrPt, dir);
                        enQRangeMapElement(ref RangeMapEle_OpenSquares_Q, ref RangeMapEle_tmp);
                    }
                }
                RangeMapEle_Current = deQRangeMapElement(ref RangeMapEle_OpenSquares_Q);
            }
            if (udrPOCArray.Length == 0) return false;
            #endregion

            {
                if (myRank != classBattle.enuUnitRanks.lieutenant)
                {
                    udrAttackLoc = bestTargetLocationFromPossibleArray(udrPOCArray);
                }
                else
                {
                    int intRandInt = (int)(battlefield.rnd.NextDouble() * (double)udrPOCArray.Length);
                    udrAttackLoc = udrPOCArray[intRandInt];
                }
                return true;
            }

        }

        /// <summary>
        /// Scores each square's unit and returns the position of the top scorer. Distant targets
        /// score 100 plus their soldier count; adjacent ones score this unit's melee offense minus
        /// theirs. Every target then adds 10 per rank step above this unit and 50 times its type's
        /// enum value. Only a score above 0 can replace the default choice, index 0, and ties keep
        /// the earlier square. Callers pass a non-empty array; an empty square at the chosen index
        /// yields myPosition.
        /// </summary>
        private Point bestTargetLocationFromPossibleArray(Point[] udrTargetArray)
        {
            setMyStats();


            int intWeighedCount_Distance            = 100;
            int intWeighedCount_Rank                = 10;
            int intWeighedCount_Type                = 50;
            classTargetRating[] targetRating = new classTargetRating[udrTargetArray.Length];
            int maxRating = 0;
            int intChoice = 0;

            for (int i = 0; i < udrTargetArray.Length;i++)
            {
                targetRating[i] = new classTargetRating();
                targetRating[i].unit = battlefield.terrain[udrTargetArray[i].X, udrTargetArray[i].Y].unit;
                targetRating[i].intTargetValue = 0;

                if (targetRating[i].unit != null)
                {
                    targetRating[i].unit.setMyStats();

                    int intDistance = getDistanceBetweenSquares(targetRating[i].unit.myPosition, myPosition);
                    if (intDistance > 1)
                    {
                        targetRating[i].intTargetValue += intWeighedCount_Distance;
                        targetRating[i].intTargetValue += (int)targetRating[i].unit.intSize;
                    }
                    else
                    {
                        // Example: this unit's offense of 25 against an adjacent target's 20 adds
                        // 5; a stronger neighbour subtracts.
                        targetRating[i].intTargetValue += (int)(myStats.melee.offense - targetRating[i].unit.myStats.melee.offense);
                    }

                    targetRating[i].intTargetValue += ((int)targetRating[i].unit.myRank - (int)myRank) * intWeighedCount_Rank;
                    targetRating[i].intTargetValue += (int)targetRating[i].unit.myType * intWeighedCount_Type;

                }
                if (targetRating[i].intTargetValue > maxRating)
                {
                    maxRating = targetRating[i].intTargetValue;
                    intChoice = i;
                }
            }
            if (targetRating[intChoice].unit != null) return targetRating[intChoice].unit.myPosition;
            return myPosition;
        }

        /// <summary>
        /// Marks the squares along the shortest path from myPosition, start included, and always
        /// the target square itself, so an unreachable target gives a map with only that square
        /// marked.
        /// </summary>
        public bool[,] getReachableMap(Point udrMapSquare)
        {
            bool[,] bolReturn = new bool[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            Point udrNext = myPosition;

            string strPath = getShortestPath(myPosition, udrMapSquare);
            if (strPath.Length > 0)
            {
                do
                {
                    string c = strPath.Substring(0, 2);
                    strPath = strPath.Substring(2);

                    classBattle.enuDirections dir = battlefield.getDirFromString(c);
                    bolReturn[udrNext.X, udrNext.Y] = true;
                    udrNext = battlefield.getNextPos(udrNext, dir);
                } while (strPath.Length > 0);
            }
            bolReturn[udrMapSquare.X, udrMapSquare.Y] = true;
            return bolReturn;
        }

        public int getNumMoveSquaresAroundLoc(Point udrLoc)
        {
            return battlefield.getNumMoveSquaresAroundLoc(udrLoc);
        }

        /// <summary>
        /// Counts squares reachable from udrStartLoc by unit steps, not terrain cost, honouring
        /// only the avoid map; enemy-held squares are not excluded. A square is counted when first
        /// reached and expanded only while its step count is below intMovementPoints and it has no
        /// enemy neighbour: with 3 points, squares up to three steps out are counted but only those
        /// one or two steps out are expanded.
        /// </summary>
        public int getNumPlacesICanMoveDisregardingEnemy(Point udrStartLoc, bool[,] bolAvoidMap)
        {
            int intReturn = 0;

            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            for (int i = 0; i < battlefield.szMapSize.Width; i++)
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                    PathMapArray[i, j].direction = classBattle.enuDirections._num_directions;
                    PathMapArray[i, j].intMovementCost = intInitialSubseqMovementCost;
                    PathMapArray[i, j].unit = battlefield.terrain[i, j].unit;
                }

            classShortestPathQelement SPele_OpenSquares_Q = null;
            classShortestPathQelement SPele_Current = new classShortestPathQelement(0, udrStartLoc, classBattle.enuDirections._num_directions);
            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_Current);
            PathMapArray[SPele_Current.pos.X, SPele_Current.pos.Y].intMovementCost = 0;

            SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            while (SPele_Current != null)
            {
                //Find up to six paths
                string strValidPath = "";

                int upcomingSubSeqMove = SPele_Current.intMovementCost + 1;
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height && !bolAvoidMap[udrPt.X,udrPt.Y])
                    {
                        if (upcomingSubSeqMove < PathMapArray[udrPt.X, udrPt.Y].intMovementCost)
                            strValidPath += dir.ToString();
                    }
                }

                while (strValidPath.Length > 0)
                {
                    string c = strValidPath.Substring(0, 2);
                    strValidPath = strValidPath.Substring(2);

                    int intTmp = intInitialSubseqMovementCost;
                    classBattle.enuDirections dir = battlefield.getDirFromString(c);

                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    intTmp = SPele_Current.intMovementCost + 1;

                    {
                        if (upcomingSubSeqMove < PathMapArray[udrPt.X, udrPt.Y].intMovementCost)
                        {
                            PathMapArray[udrPt.X, udrPt.Y].direction = battlefield.getOppositedirection(dir);
                            PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                            PathMapArray[udrPt.X, udrPt.Y].unit = battlefield.terrain[udrPt.X, udrPt.Y].unit;
                            PathMapArray[udrPt.X, udrPt.Y].fullStop = thereIsAnEnemyUnitNextToThisSquare(udrPt);

                            intReturn++;

                            if (!PathMapArray[udrPt.X, udrPt.Y].fullStop && PathMapArray[udrPt.X, udrPt.Y].intMovementCost < intMovementPoints)
                            {
                                classShortestPathQelement SPele_tmp = new classShortestPathQelement(PathMapArray[udrPt.X, udrPt.Y].intMovementCost, udrPt, PathMapArray[udrPt.X, udrPt.Y].direction);
                                enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_tmp);
                            }
                        }
                    }
                }
                SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            }

            return intReturn;
        }

        /// <summary>
        /// Cheapest-cost flood from myPosition over empty and friendly squares by terrain cost. A
        /// square is allowed when its cost is strictly below the points left and it is empty: with
        /// 90 points, two 30-cost steps (60) are allowed but a third (90) is not. Squares next to
        /// an enemy can be allowed but are not expanded, mirroring the stop moveOneStep imposes
        /// beside an enemy.
        /// </summary>
        public bool[,] getAllowedMovesMap()
        {
            int intInitialSubseqMovementCost = (int)Math.Pow(10, 5);

            bool[,] bolReturn = new bool[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            classPathMap[,] PathMapArray = new classPathMap[battlefield.szMapSize.Width, battlefield.szMapSize.Height];
            for (int i = 0; i < battlefield.szMapSize.Width; i++)
                for (int j = 0; j < battlefield.szMapSize.Height; j++)
                {
                    PathMapArray[i, j] = new classPathMap();
                    PathMapArray[i, j].direction = classBattle.enuDirections._num_directions;
                    PathMapArray[i, j].intMovementCost = intInitialSubseqMovementCost;
                    PathMapArray[i, j].unit = battlefield.terrain[i, j].unit;
                    bolReturn[i, j] = false;
                }

            classShortestPathQelement SPele_OpenSquares_Q = null;
            classShortestPathQelement SPele_Current = new classShortestPathQelement(0, myPosition, classBattle.enuDirections._num_directions);
            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_Current);
            PathMapArray[SPele_Current.pos.X, SPele_Current.pos.Y].intMovementCost = 0;

            SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            while (SPele_Current != null)
            {
                //Find up to six paths
                string strValidPath = "";
                for (classBattle.enuDirections dir = classBattle.enuDirections.N_; dir < classBattle.enuDirections._num_directions; dir++)
                {
                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    if (udrPt.X >= 0 && udrPt.Y >= 0 && udrPt.X < battlefield.szMapSize.Width && udrPt.Y < battlefield.szMapSize.Height)
                    {
                        if (PathMapArray[udrPt.X, udrPt.Y].unit == null ||
                            (PathMapArray[udrPt.X, udrPt.Y].unit != null && PathMapArray[udrPt.X, udrPt.Y].unit.myClr == myClr))
                        {
                            int intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);
                            if (intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost)
                                strValidPath += dir.ToString();
                        }
                    }
                }

                while (strValidPath.Length > 0)
                {
                    string c = strValidPath.Substring(0, 2);
                    strValidPath = strValidPath.Substring(2);

                    int intTmp = intInitialSubseqMovementCost;
                    classBattle.enuDirections dir = battlefield.getDirFromString(c);
                    Point udrPt = battlefield.getNextPos(SPele_Current.pos, dir);
                    intTmp = SPele_Current.intMovementCost + battlefield.getMovementCost(udrPt);

                    if (intTmp < PathMapArray[udrPt.X, udrPt.Y].intMovementCost)
                    {
                        PathMapArray[udrPt.X, udrPt.Y].direction = battlefield.getOppositedirection(dir);
                        PathMapArray[udrPt.X, udrPt.Y].intMovementCost = intTmp;
                        PathMapArray[udrPt.X, udrPt.Y].unit = battlefield.terrain[udrPt.X, udrPt.Y].unit;
                        PathMapArray[udrPt.X, udrPt.Y].fullStop = thereIsAnEnemyUnitNextToThisSquare(udrPt);

                        bolReturn[udrPt.X, udrPt.Y] = PathMapArray[udrPt.X, udrPt.Y].intMovementCost < intMovementPoints && battlefield.terrain[udrPt.X, udrPt.Y].unit == null ? true : false;

                        if (!PathMapArray[udrPt.X, udrPt.Y].fullStop && PathMapArray[udrPt.X, udrPt.Y].intMovementCost < intMovementPoints)
                        {
                            classShortestPathQelement SPele_tmp = new classShortestPathQelement(PathMapArray[udrPt.X, udrPt.Y].intMovementCost, udrPt, PathMapArray[udrPt.X, udrPt.Y].direction);
                            enQShortestPathElement(ref SPele_OpenSquares_Q, ref SPele_tmp);
                        }
                    }
                }
                SPele_Current = deQShortestPathElement(ref SPele_OpenSquares_Q);
            }

            return bolReturn;
        }

        #region Shortest Path Wrappers
        //Shortest path wrapper
        public void enQShortestPathElement(ref classShortestPathQelement SPele_thisQ, ref classShortestPathQelement SPEleNew)
        {
            // Keeps the queue sorted by intMovementCost, cheapest at the head. A new element goes
            // just before the first element of equal or higher cost, except that it never
            // displaces a head of equal cost: adding 5 to [2, 5, 9] gives [2, 5new, 5, 9], and
            // adding 1 makes it the head. The queue is passed by ref because the head can change.
            if (SPEleNew == null) return;
            if (SPele_thisQ == null)
            {
                SPele_thisQ = SPEleNew;
                SPEleNew.next = null;
                SPEleNew.previous = null;
            }
            else
            {
                if (SPele_thisQ.intMovementCost > SPEleNew.intMovementCost)
                {
                    SPEleNew.next = SPele_thisQ;
                    SPele_thisQ.previous = SPEleNew;
                    SPEleNew.previous = null;
                    SPele_thisQ = SPEleNew;
                }
                else
                {
                    classShortestPathQelement SPele_Cur = SPele_thisQ;
                    while (SPele_Cur.next != null && SPele_Cur.next.intMovementCost < SPEleNew.intMovementCost)
                    {
                        SPele_Cur = SPele_Cur.next;
                    }
                    SPEleNew.next = SPele_Cur.next;
                    if (SPEleNew.next != null) SPEleNew.next.previous = SPEleNew;
                    SPele_Cur.next = SPEleNew;
                    SPEleNew.previous = SPele_Cur;
                }
            }
        }

        public classShortestPathQelement deQShortestPathElement(ref classShortestPathQelement SPele_thisQ)
        {
            // Pops the head, or returns null when the queue is empty, which is what ends each
            // search loop. The popped element's next link is cleared.
            classShortestPathQelement SPeleReturn = SPele_thisQ;
            if (SPele_thisQ != null)
            {
                SPele_thisQ = SPele_thisQ.next;
                if (SPele_thisQ != null) SPele_thisQ.previous = null;
                SPeleReturn.next = null;
            }
            return SPeleReturn;
        }
        #endregion

        #region Range Map Wrappers
        //Range map wrapper
        public void enQRangeMapElement(ref classRangeMapElement RMele_thisQ, ref classRangeMapElement RMEleNew)
        {
            // Same ordered insert as enQShortestPathElement, keyed on intDistanceFromStart.
            if (RMEleNew == null) return;
            if (RMele_thisQ == null)
            {
                RMele_thisQ = RMEleNew;
                RMEleNew.next = null;
                RMEleNew.previous = null;
            }
            else
            {
                if (RMele_thisQ.intDistanceFromStart > RMEleNew.intDistanceFromStart)
                {
                    RMEleNew.next = RMele_thisQ;
                    RMele_thisQ.previous = RMEleNew;
                    RMEleNew.previous = null;
                    RMele_thisQ = RMEleNew;
                }
                else
                {
                    classRangeMapElement RMele_Cur = RMele_thisQ;
                    while (RMele_Cur.next != null && RMele_Cur.next.intDistanceFromStart < RMEleNew.intDistanceFromStart)
                    {
                        RMele_Cur = RMele_Cur.next;
                    }
                    RMEleNew.next = RMele_Cur.next;
                    if (RMEleNew.next != null) RMEleNew.next.previous = RMEleNew;
                    RMele_Cur.next = RMEleNew;
                    RMEleNew.previous = RMele_Cur;
                }
            }
        }

        public classRangeMapElement deQRangeMapElement(ref classRangeMapElement RMele_thisQ)
        {
            classRangeMapElement RMeleReturn = RMele_thisQ;
            if (RMele_thisQ != null)
            {
                RMele_thisQ = RMele_thisQ.next;
                if (RMele_thisQ != null) RMele_thisQ.previous = null;
                RMeleReturn.next = null;
            }
            return RMeleReturn;
        }
        #endregion

        #region Stats
        /// <summary>
        /// The range damage band is type factor times rank factor, plus or minus 10%: an artillery
        /// colonel gives 0.6 × 1.1 = 0.66, so Min 0.594 and Max 0.726. A type outside the three
        /// listed keeps the default factor 100, and an unlisted rank keeps factor 1.
        /// </summary>
        private void setRangeDamage()
        {
            double intReturn = 1, RankFactor = 1, TypeFactor = 100;
            switch (myRank)
            {
                case (classBattle.enuUnitRanks.lieutenant):
                    RankFactor = .80;
                    break;
                case (classBattle.enuUnitRanks.captain):
                    RankFactor = .90;
                    break;
                case (classBattle.enuUnitRanks.major):
                    RankFactor = 1.00;
                    break;
                case (classBattle.enuUnitRanks.colonel):
                    RankFactor = 1.10;
                    break;
                case (classBattle.enuUnitRanks.general):
                    RankFactor = 1.20;
                    break;
                case (classBattle.enuUnitRanks.field_marshall):
                    RankFactor = 1.30;
                    break;
            }
            switch (myType)
            {
                case (classBattle.enuUnitTypes.artillery):
                    TypeFactor = 0.60;
                    break;
                case (classBattle.enuUnitTypes.infantry):
                    TypeFactor = 1.00;
                    break;
                case (classBattle.enuUnitTypes.cavalry):
                    TypeFactor = 1.00;
                    break;
            }
            // The base range is set here as well.
            intRange = getRangeForType();
            intReturn = TypeFactor * RankFactor;
            double intDiff = intReturn * .10;
            udrRangeDamage.Min = intReturn - intDiff;
            udrRangeDamage.Max = intReturn + intDiff;
        }
        /// <summary>
        /// Artillery has base range 2 for every rank; all other types have 1.
        /// </summary>
        private int getRangeForType()
        {
            switch (myType)
            {
                case classBattle.enuUnitTypes.artillery:
                    switch (myRank)
                    {
                        case classBattle.enuUnitRanks.lieutenant:
                            return 2;
                        default:
                            return 2;
                    }
                default:
                    return 1;
            }
        }
        /// <summary>
        /// Same scheme for melee: an infantry captain gives 0.75 × 0.9 = 0.675, so Min 0.6075 and
        /// Max 0.7425.
        /// </summary>
        private void setMeleeDamage()
        {
            double intReturn = 1, RankFactor = 1, TypeFactor = 1;
            switch (myRank)
            {
                case (classBattle.enuUnitRanks.lieutenant):
                    RankFactor = .80;
                    break;
                case (classBattle.enuUnitRanks.captain):
                    RankFactor = .90;
                    break;
                case (classBattle.enuUnitRanks.major):
                    RankFactor = 1.00;
                    break;
                case (classBattle.enuUnitRanks.colonel):
                    RankFactor = 1.10;
                    break;
                case (classBattle.enuUnitRanks.general):
                    RankFactor = 1.20;
                    break;
                case (classBattle.enuUnitRanks.field_marshall):
                    RankFactor = 1.30;
                    break;
            }
            switch (myType)
            {
                case (classBattle.enuUnitTypes.artillery):
                    TypeFactor = 0.50;
                    break;
                case (classBattle.enuUnitTypes.infantry):
                    TypeFactor = .75;
                    break;
                case (classBattle.enuUnitTypes.cavalry):
                    TypeFactor = 1.00;
                    break;
            }
            intReturn = TypeFactor * RankFactor;
            double intDiff = intReturn * .10;
            udrMeleeDamage.Min = intReturn - intDiff;
            udrMeleeDamage.Max = intReturn + intDiff;
        }
        /// <summary>
        /// Melee defense multiplier is type factor times rank factor, so a cavalry general gets
        /// 0.075 × 0.80 = 0.06; an attacker's getDamage multiplies by it.
        /// </summary>
        private void setMeleeDefense()
        {
            double intReturn = 1, RankFactor = 1, TypeFactor = .100;
            switch (myRank)
            {
                case (classBattle.enuUnitRanks.lieutenant):
                    RankFactor = 1;
                    break;
                case (classBattle.enuUnitRanks.captain):
                    RankFactor = .95;
                    break;
                case (classBattle.enuUnitRanks.major):
                    RankFactor = .80;
                    break;
                case (classBattle.enuUnitRanks.colonel):
                    RankFactor = .85;
                    break;
                case (classBattle.enuUnitRanks.general):
                    RankFactor = .80;
                    break;
                case (classBattle.enuUnitRanks.field_marshall):
                    RankFactor = .75;
                    break;
            }
            switch (myType)
            {
                case (classBattle.enuUnitTypes.artillery):
                    TypeFactor = .100;
                    break;
                case (classBattle.enuUnitTypes.infantry):
                    TypeFactor = .085;
                    break;
                case (classBattle.enuUnitTypes.cavalry):
                    TypeFactor = .075;
                    break;
            }
            dblMeleeDefense = TypeFactor * RankFactor;
        }
        /// <summary>
        /// Same for range defense: an infantry captain gets 0.10 × 0.95 = 0.095.
        /// </summary>
        private void setRangeDefense()
        {
            double intReturn = 1, RankFactor = 1, TypeFactor = 1;
            switch (myRank)
            {
                case (classBattle.enuUnitRanks.lieutenant):
                    RankFactor = 1;
                    break;
                case (classBattle.enuUnitRanks.captain):
                    RankFactor = .95;
                    break;
                case (classBattle.enuUnitRanks.major):
                    RankFactor = .9;
                    break;
                case (classBattle.enuUnitRanks.colonel):
                    RankFactor = .85;
                    break;
                case (classBattle.enuUnitRanks.general):
                    RankFactor = .80;
                    break;
                case (classBattle.enuUnitRanks.field_marshall):
                    RankFactor = .75;
                    break;
            }
            switch (myType)
            {
                case (classBattle.enuUnitTypes.artillery):
                    TypeFactor = .05;
                    break;
                case (classBattle.enuUnitTypes.infantry):
                    TypeFactor = .10;
                    break;
                case (classBattle.enuUnitTypes.cavalry):
                    TypeFactor = .075;
                    break;
            }
            dblRangeDefense = TypeFactor * RankFactor;
        }
        /// <summary>
        /// Artillery and cavalry hold 250 soldiers and infantry 500; any other type leaves
        /// intSize_Max at 0.
        /// </summary>
        private void setMaxSize()
        {
            switch (myType)
            {
                case (classBattle.enuUnitTypes.artillery):
                    intSize_Max = 250;
                    break;
                case (classBattle.enuUnitTypes.infantry):
                    intSize_Max = 500;
                    break;
                case (classBattle.enuUnitTypes.cavalry):
                    intSize_Max = 250;
                    break;
            }
        }
        /// <summary>
        /// RankFactor stays 1, so the maximum points are 65 for artillery, 90 for infantry, 125 for
        /// cavalry and 100 for any other type.
        /// </summary>
        private void setMaxMovement()
        {
            double RankFactor = 1, TypeFactor = 100;
            switch (myType)
            {
                case (classBattle.enuUnitTypes.artillery):
                    TypeFactor = 65;
                    break;
                case (classBattle.enuUnitTypes.infantry):
                    TypeFactor = 90;
                    break;
                case (classBattle.enuUnitTypes.cavalry):
                    TypeFactor = 125;
                    break;
            }
            intMovementPoints_Max = (int)(TypeFactor * RankFactor);
        }
        #endregion
    
        #region graphics
        /// <summary>
        /// Builds the clean image: the type picture scaled to 80% of a grid cell, with the rank
        /// badge, 40% of that width, in the top-right corner. A 50-pixel cell gives a 40-pixel
        /// image and a 16-pixel badge at x 24. The result is copied to myOriginalBitMap so
        /// setMyImage can start every redraw from it.
        /// </summary>
        private void setMyBitMap()
        {
            myBitMap = new Bitmap(getTypeImage(), (int)(battlefield.intMapGridSize * 0.8), (int)(battlefield.intMapGridSize * 0.8));

            #region Add rank image to upper right corner
            using (Graphics g = Graphics.FromImage(myBitMap))
            {
                int intTmp = (int)(myBitMap.Width * .40);
                Bitmap bitMapTmp = new Bitmap(getRankImage(), intTmp, intTmp);
                g.DrawImage(bitMapTmp, new Point(myBitMap.Width - intTmp, 0));
            }
            #endregion
            myOriginalBitMap = new Bitmap(myBitMap);
        }

        private Image getTypeImage()
        {
            switch (myType)
            {
                case classBattle.enuUnitTypes.cavalry:
                    // Any colour other than blue uses the red pictures.
                    return myClr == classBattle.enuUnitColors.blue ? Resources.Blue_Cavalry : Resources.Red_Cavalry;
                case classBattle.enuUnitTypes.artillery:
                    return myClr == classBattle.enuUnitColors.blue ? Resources.Blue_Artillery : Resources.Red_Artillery;
                case classBattle.enuUnitTypes.infantry:
                    return myClr == classBattle.enuUnitColors.blue ? Resources.Blue_Infantry : Resources.Red_Infantry;
                default:
                    return myClr == classBattle.enuUnitColors.blue ? Resources.Blue_Infantry : Resources.Red_Infantry;
            }
        }
        /// <summary>
        /// An unlisted rank falls back to the lieutenant badge.
        /// </summary>
        private Image getRankImage()
        {
            switch (myRank)
            {
                case classBattle.enuUnitRanks.lieutenant:
                    return Resources.rank_lieutenant;
                case classBattle.enuUnitRanks.captain:
                    return Resources.rank_captain;
                case classBattle.enuUnitRanks.major:
                    return Resources.rank_major;
                case classBattle.enuUnitRanks.colonel:
                    return Resources.rank_colonel;
                case classBattle.enuUnitRanks.general:
                    return Resources.rank_general;
                case classBattle.enuUnitRanks.field_marshall:
                    return Resources.rank_field_marshall;
                default:
                    return Resources.rank_lieutenant;
            }
        }
        #endregion
    }
}
