/*
 * Sets up and reads battles for the tests: Go fills in the launch panel and presses Go, Army walks
 * one color's linked queue of units, Positions turns that queue into sorted "x,y" strings, and
 * Place and ClickCell move or click units on a running field.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using battle;

namespace Battlefield_Simulator_2019.Tests
{
    /// <summary>Starts battles on the shipped map from the Launch Battle panel, as a user does.</summary>
    static class Battles
    {
        public static classBattleField Go(BattleField form, classBattle.enuInitialUnitLocDirIndices redDirection,
            classBattle.enuColorControlledBy blue, classBattle.enuColorControlledBy red)
        {
            Ui.Get<ComboBox>(form, "cmbLB_MapsAvailable").SelectedItem = "Castle";
            // The direction enum indexes the array of direction labels, and a click on the label
            // chooses it.
            Ui.Click(Ui.Get<Label[]>(form, "lblRedInvasionDirLabels")[(int)redDirection]);
            Ui.Get<RadioButton>(form, blue == classBattle.enuColorControlledBy.player ? "rdbLB_Units_Blue_Control_Player" : "rdbLB_Units_Blue_Control_Computer").Checked = true;
            Ui.Get<RadioButton>(form, red == classBattle.enuColorControlledBy.player ? "rdbLB_Units_Red_Control_Player" : "rdbLB_Units_Red_Control_Computer").Checked = true;
            Ui.Get<Button>(form, "btnBL_Go").PerformClick();
            // The field is read after the click, so the caller gets the one holding the new
            // battle.
            return Ui.Get<classBattleField>(form, "battlefield");
        }

        public static IEnumerable<classBattleUnit> Army(classBattleField field, classBattle.enuUnitColors color)
        {
            // The queue ends at a null link; an empty army gives nothing.
            for (classBattleUnit unit = field.Unit_Q[(int)color]; unit != null; unit = unit.next)
                yield return unit;
        }

        public static IEnumerable<string> Positions(classBattleField field, classBattle.enuUnitColors color)
        {
            // Sorting makes the result independent of queue order; the strings sort as text, so
            // "13,5" comes before "6,6".
            return Army(field, color).Select(u => u.myPosition.X + "," + u.myPosition.Y).OrderBy(p => p);
        }

        /// <summary>Moves a unit to another cell of the field.</summary>
        public static void Place(classBattleField field, classBattleUnit unit, Point cell)
        {
            // The old cell is cleared and redrawn before myPosition changes, since its location is
            // read from myPosition.
            field.terrain[unit.myPosition.X, unit.myPosition.Y].unit = null;
            field.displayMapLoc(unit.myPosition, classBattle.enuTerrainImageSetting.normal);
            unit.myPosition = cell;
            field.terrain[cell.X, cell.Y].unit = unit;
            unit.setRangeForTerrain();
            unit.display();
        }

        /// <summary>Moves the mouse onto a cell of the map and clicks it.</summary>
        public static void ClickCell(classBattleField field, Point cell)
        {
            // The point is the centre of the cell's grid square; the mouse move comes before the
            // click so that the field knows which cell is under the pointer.
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1,
                field.getGridMapObjectLeft(cell) + field.intMapGridSize / 2, field.getGridMapObjectTop(cell) + field.intMapGridSize / 2, 0);
            Ui.Call(field, "picMap_MouseMove", field.picMap, e);
            Ui.Call(field, "picMap_MouseClick", field.picMap, e);
        }
    }
}
