/*
 * Plays battles on the shipped Castle map through the main form and checks the battlefield's
 * rules: which cells a unit may enter, which attacks it is offered, how the computer holds a gap
 * or plans a castle defence, how the unit queue passes control, and how a game ends. Each test
 * starts the main form, launches a battle with Battles.Go, then either clicks cells as a player
 * would or sets the field's public state directly, asserts, and closes the form. Cell coordinates
 * assume the launch cells that the Go test in LaunchPanelTests lists for red coming from the east
 * or north.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using battle;
using Xunit;

namespace Battlefield_Simulator_2019.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// Short names for the control settings passed to Battles.Go, whose third argument sets
        /// blue and fourth sets red.
        /// </summary>
        const classBattle.enuColorControlledBy Player = classBattle.enuColorControlledBy.player;
        const classBattle.enuColorControlledBy Computer = classBattle.enuColorControlledBy.computer;

        [Fact]
        public void PlayerUnit_ShowsItsMovesAndPathThenMovesAlongIt()
        {
            BattleField form = Ui.StartMainForm();
            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_E, Player, Player);
            // Clicks only act once blue's turn is under way, which the visible end-turn button
            // shows, so the test waits for it before clicking.
            Ui.Pump(() => field.btnEndTurn.Visible);
            // The starting points are kept so that the move's cost can be checked after the unit
            // arrives.
            classBattleUnit cavalry = field.terrain[9, 6].unit;
            int points = cavalry.intMovementPoints;

            // A first click on one of the player's own units selects it and puts it in the stage
            // that shows its allowed moves.
            Battles.ClickCell(field, new Point(9, 6));
            Assert.Same(cavalry, field.PlyerSelectedUnit);
            Assert.Equal(classBattleUnit.enuUnitStage.showAllowedMoves, cavalry.myStage);

            // A click on a reachable cell picks it as the destination and shows the path; a second
            // click on the same cell below confirms the move.
            Battles.ClickCell(field, new Point(9, 3));
            Assert.Equal(classBattleUnit.enuUnitStage.showSelectedPath, cavalry.myStage);
            Assert.Equal(new Point(9, 3), field.udrPlyrSelectedMoveMapSquare);

            Battles.ClickCell(field, new Point(9, 3));
            // The move is animated, so the unit reaches (9, 3) only after the timer has run; the
            // terrain links are checked once it has.
            Ui.Pump(() => cavalry.myPosition == new Point(9, 3));
            Assert.Same(cavalry, field.terrain[9, 3].unit);
            Assert.Null(field.terrain[9, 6].unit);
            // Three grass cells at 28 points each.
            Assert.Equal(points - 3 * 28, cavalry.intMovementPoints);
            Ui.Close(form);
        }

        [Fact]
        public void AllowedMoves_HoldTheReachableCellsAndNotThoseBeyondOrBehindWater()
        {
            BattleField form = Ui.StartMainForm();
            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_E, Player, Player);
            // Red infantry (90 points) beside the pond at (11..12, 4..5); grass costs 28 a cell.
            classBattleUnit infantry = field.terrain[13, 5].unit;
            Assert.Equal(classBattle.enuUnitTypes.infantry, infantry.myType);
            // The map is indexed [x, y] like terrain, with true for each cell the unit may end its
            // move on.
            bool[,] moves = infantry.getAllowedMovesMap();

            Assert.True(moves[13, 4]);
            Assert.True(moves[13, 2]);    // three cells north
            Assert.True(moves[11, 6]);    // three cells round the pond's south side
            // Four grass cells would cost 4 × 28 = 112, more than the 90 points, while three cost
            // 84 and fit.
            Assert.False(moves[13, 1]);   // four cells north: beyond its points
            Assert.False(moves[12, 5]);   // water
            Assert.False(moves[10, 5]);   // three cells through the water, four round it
            Assert.False(moves[13, 6]);   // held by a friend
            Ui.Close(form);
        }

        [Fact]
        public void AllowedMoves_StopNextToAnEnemy()
        {
            BattleField form = Ui.StartMainForm();
            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_E, Player, Player);
            classBattleUnit infantry = field.terrain[13, 5].unit;
            // A blue unit is set two cells north of the red infantry, so (13, 4) lies next to an
            // enemy.
            Battles.Place(field, field.terrain[7, 6].unit, new Point(13, 3));

            bool[,] moves = infantry.getAllowedMovesMap();
            Assert.True(moves[13, 4]);    // next to the enemy: entered, but no further
            // Movement halts on a cell next to an enemy, so cells reached only through (13, 4)
            // drop out of the map.
            Assert.False(moves[12, 2]);
            Assert.False(moves[13, 3]);
            Ui.Close(form);
        }

        [Fact]
        public void AttackBox_OffersOnlyTheAttacksInReach()
        {
            BattleField form = Ui.StartMainForm();
            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_E, Player, Player);
            classBattleUnit enemy = field.terrain[13, 5].unit;
            // The red unit at (10, 5) is diagonally next to (9, 6), so the three blue units stand
            // at increasing distances from it.
            Battles.Place(field, enemy, new Point(10, 5));
            classBattleUnit cavalry = field.terrain[9, 6].unit, artillery = field.terrain[8, 6].unit, infantry = field.terrain[7, 6].unit;

            // Offered sorts the button texts, so the comparison does not depend on the order in
            // which the dialog lays them out.
            Assert.Equal(new[] { "Cancel", "Charge", "Normal" }, Offered(cavalry, enemy));
            Assert.Equal(new[] { "Barrage", "Cancel" }, Offered(artillery, enemy));
            Assert.Equal(new[] { "Cancel" }, Offered(infantry, enemy));
            // One point below the charge cost removes Charge from the cavalry's choices while
            // Normal stays.
            cavalry.intMovementPoints = classBattleField.intCostCharge - 1;
            Assert.Equal(new[] { "Cancel", "Normal" }, Offered(cavalry, enemy));
            Ui.Close(form);
        }

        /// <summary>
        /// The attack dialog is built but never shown; its buttons are read, their texts sorted,
        /// and the using block disposes the form.
        /// </summary>
        static string[] Offered(classBattleUnit attacker, classBattleUnit defender)
        {
            using (classPlyrAttackInterfaceMessageBox box = new classPlyrAttackInterfaceMessageBox(attacker, defender,
                classPlyrAttackInterfaceMessageBox.enuPlyrAttackInterfaceResults.cancelAttack))
                return Ui.Buttons(box).Select(b => b.Text).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void PlayerAttack_NormalHitsTheDefenderAndCancelChangesNothing()
        {
            BattleField form = Ui.StartMainForm();
            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_E, Player, Player);
            Ui.Pump(() => field.btnEndTurn.Visible);
            classBattleUnit enemy = field.terrain[13, 5].unit;
            Battles.Place(field, enemy, new Point(10, 5));
            classBattleUnit cavalry = field.terrain[9, 6].unit;
            // A cavalry that outnumbers its target could charge; the player asks for a normal attack.
            enemy.intSize = cavalry.intSize - 1;
            int size = enemy.intSize, points = cavalry.intMovementPoints;

            // The answers object collects the titles of the dialogs answered inside the block, so
            // the assertion proves that exactly one attack dialog appeared.
            using (Ui.Answers answers = Ui.Answer("Cancel"))
            {
                Battles.ClickCell(field, new Point(9, 6));
                Battles.ClickCell(field, new Point(10, 5));
                Assert.Equal(new[] { "Attack?" }, answers.Titles);
            }
            // After Cancel the test waits a little, so that any attack started by mistake would
            // already have changed the size or the points checked next.
            Ui.Pump(300);
            Assert.Equal(size, enemy.intSize);
            Assert.Equal(points, cavalry.intMovementPoints);

            using (Ui.Answer("Normal"))
            {
                Battles.ClickCell(field, new Point(9, 6));
                Battles.ClickCell(field, new Point(10, 5));
            }
            Assert.Equal(classBattle.enuAttackTypes.normal, cavalry.attackType);
            // The attack's cost is taken once Normal is chosen; the defender's loss shows only
            // later, after the attack animation.
            Assert.Equal(points - classBattleField.intCostAttack, cavalry.intMovementPoints);
            Ui.Pump(() => enemy.intSize < size);
            // The move timer that follows the attack animation runs on the attacker.
            Ui.Pump(500);
            Ui.Close(form);
        }

        [Fact]
        public void ComputerBlue_HoldsTheGapInAWallAsItsPointOfConvergence()
        {
            BattleField form = Ui.StartMainForm();
            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_E, Computer, Player);
            // A mountain wall between the armies, open only at (11, 7).
            for (int y = 0; y < 15; y++)
                if (y != 7) field.terrain[11, y].type = classBattle.enuTerrainTypes.mountain;
            // Blue is under computer control and moves first, so the end-turn button shows only
            // when its turn is done and red's player turn begins.
            Ui.Pump(() => field.btnEndTurn.Visible, 60);

            // Point-of-convergence data is kept per color and indexed by the color's enum value.
            classBattleField.classPOCSearchInfo poc = field.udrPOC[(int)classBattle.enuUnitColors.blue];
            Assert.Equal(classBattleField.enuAIStrategies.hold_POCs, field.strategyBlue);
            Assert.Equal(new Point(11, 7), poc.POCLocs.Single().pt);
            Assert.True(poc.POCMap[11, 7] > 1, "ranked");
            // At least one blue unit must stand one cell from the gap, showing that the strategy
            // moved units to hold it.
            Assert.Contains(Battles.Army(field, classBattle.enuUnitColors.blue), u => u.getDistanceBetweenSquares(u.myPosition, new Point(11, 7)) == 1);
            Ui.Close(form);
        }

        [Fact]
        public void CastleDefencePlan_KeepsTheFullSolutionThatLeavesTheMostPoints()
        {
            BattleField form = Ui.StartMainForm();
            ListBox blue = Ui.Get<ListBox>(form, "lstLB_Units_Blue");
            // The blue army is cut down to four units before launch so that the castle defence
            // search works on a small set of moves.
            blue.Items.Clear();
            blue.Items.AddRange(new object[] { "cavalry, lieutenant", "artillery, captain", "infantry, lieutenant", "cavalry, lieutenant" });
            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_E, Player, Player);
            Ui.Pump(() => field.btnEndTurn.Visible);
            // Unit IDs are read from launch cells once the battle is running, because the expected
            // plan is built from them.
            string cavalryInCastle = field.terrain[7, 7].unit.myIDstring, artillery = field.terrain[8, 6].unit.myIDstring,
                cavalry = field.terrain[6, 6].unit.myIDstring;

            Ui.Call(field, "OFD_setMap");
            Ui.Call(field, "OFD_setBestOpeningMoves");
            // The search also finds a full plan of four moves that leaves fewer points.
            Assert.Equal(cavalryInCastle + "SE." + artillery + "SW." + cavalry + "NESE.", field.udrCDInfo.strMoveSequence);
            Ui.Close(form);
        }

        [Fact]
        public void ComputerCastleDefence_PassesControlOnOnceWhenAMoveEnds()
        {
            BattleField form = Ui.StartMainForm();
            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_E, Player, Player);
            Ui.Pump(() => field.btnEndTurn.Visible);
            // Blue is switched to computer control mid-game, with castle defence as its strategy,
            // fresh convergence data and an empty move sequence, so that the tick below follows no
            // saved plan.
            field.ColorControl[(int)classBattle.enuUnitColors.blue] = Computer;
            field.strategyBlue = classBattleField.enuAIStrategies.defend_castle;
            field.udrPOC[(int)classBattle.enuUnitColors.blue] = new classBattleField.classPOCSearchInfo();
            field.udrCDInfo.strMoveSequence = "";
            classBattleUnit head = field.Unit_Q[(int)classBattle.enuUnitColors.blue];

            // With the plan's moves complete, the end of a move passes control to the next unit in
            // the queue.
            EndMove(field, head.next, true);
            Assert.Same(head.next.next, field.AIControlledUnit);
            // While the plan's moves are still made, control starts again at the head.
            EndMove(field, head.next, false);
            Assert.Same(head, field.AIControlledUnit);
            Ui.Close(form);
        }

        /// <summary>The unit's next step costs more than its points, which ends its move.</summary>
        static void EndMove(classBattleField field, classBattleUnit unit, bool initialMovesComplete)
        {
            // Zero points and a one-step path north make the tick end the unit's move; the unit is
            // set both as the computer's unit and as the one being animated.
            field.udrCDInfo.bolInitialMovesComplete = initialMovesComplete;
            unit.intMovementPoints = 0;
            unit.strMovePath = "N_";
            field.AIControlledUnit = field.udrAnimation.unit = unit;
            // The timer handler is called directly, so the test drives a single tick with no
            // sender.
            field.tmrAnimateUnit_Tick(null, System.EventArgs.Empty);
        }

        [Fact]
        public void MoveToEndOfQ_KeepsTheOnlyUnitAsTheQueue()
        {
            BattleField form = Ui.StartMainForm();
            ListBox blue = Ui.Get<ListBox>(form, "lstLB_Units_Blue");
            blue.Items.Clear();
            blue.Items.Add("infantry, lieutenant");
            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_E, Player, Player);
            // The lone blue unit is the head of its queue.
            classBattleUnit unit = field.Unit_Q[(int)classBattle.enuUnitColors.blue];

            // Both arguments are passed by ref, so moveToEndOfQ may rewrite the queue head held in
            // Unit_Q; with one unit the head must stay the same and the link end in null.
            field.moveToEndOfQ(ref field.Unit_Q[(int)classBattle.enuUnitColors.blue], ref unit);
            Assert.Same(unit, field.Unit_Q[(int)classBattle.enuUnitColors.blue]);
            Assert.Null(unit.next);
            Ui.Close(form);
        }

        [Fact]
        public void ComputerBattle_IsPlayedUntilOneSideIsGone()
        {
            BattleField form = Ui.StartMainForm();
            ListBox blue = Ui.Get<ListBox>(form, "lstLB_Units_Blue"), red = Ui.Get<ListBox>(form, "lstLB_Units_Red");
            blue.Items.Clear();
            blue.Items.AddRange(new object[] { "infantry, lieutenant", "cavalry, lieutenant" });
            red.Items.Clear();
            // Red gets three generals against two blue lieutenants, so the computer game ends
            // within the wait.
            red.Items.AddRange(new object[] { "cavalry, general", "cavalry, general", "infantry, general" });
            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_N, Computer, Computer);

            // Unit_Q is indexed by color; the game is over when either queue is empty, and the
            // side whose queue is left is the winner.
            Ui.Pump(() => field.Unit_Q[0] == null || field.Unit_Q[1] == null, 240);
            string winner = field.Unit_Q[(int)classBattle.enuUnitColors.blue] == null ? "Red" : "Blue";
            Ui.Pump(() => field.lblFeedback.Text.StartsWith("Game Over"), 30);
            // The feedback label breaks its text with a carriage return and line feed.
            Assert.Equal("Game Over\r\n" + winner + " Wins", field.lblFeedback.Text);
            Ui.Close(form);
        }
    }
}
