/*
 * Exercises the map editor opened from the main menu: resizing, painting single cells and flood
 * filling, setting red and blue launch cells, saving, starting a new map and loading the saved one
 * back. The editor draws the map while a separate Edit Controls window holds the size boxes,
 * terrain pictures and drawing options, so most steps change one and check the other.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using battle;
using Xunit;

namespace Battlefield_Simulator_2019.Tests
{
    public class MapEditorTests
    {
        static void ClickCell(classMapEditor editor, int x, int y)
        {
            PictureBox picMap = Ui.Get<PictureBox>(editor, "picMap");
            // Five pixels are added to the cell's top-left corner so that the point falls inside
            // the cell; the top is computed from both x and y.
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, editor.getGridMapObjectLeft(x) + 5, editor.getGridMapObjectTop(x, y) + 5, 0);
            Ui.Call(editor, "picMap_MouseMove", picMap, e);
            Ui.Call(editor, "picMap_Click", picMap, e);
        }

        static void PickTerrain(classEditControls controls, classBattle.enuTerrainTypes type)
        {
            // The terrain pictures are indexed by terrain type, and a click on one makes it the
            // paint.
            Ui.Raise(controls.picSelection[(int)type], "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
        }

        static classBattle.enuTerrainTypes Terrain(classMapEditor editor, int x, int y)
        {
            return editor.TerrainColumns[x].Rows[y].type;
        }

        [Fact]
        public void MapEditor_PaintsSizesSetsLaunchLocationsSavesAndLoads()
        {
            BattleField form = Ui.StartMainForm();
            Ui.Get<ToolStripMenuItem>(form, "mnuMapEditor").PerformClick();
            classMapEditor editor = Ui.Get<classMapEditor>(form, "cLibMapEditor");
            classEditControls controls = editor.formEditControls;

            // Changing either size box resizes the map at once; terrain is held as columns indexed
            // by x, each with rows indexed by y.
            controls.nudWidth.Value = 12;
            controls.nudHeight.Value = 11;
            Assert.Equal(new Size(12, 11), editor.szMapSize);
            Assert.Equal(12, editor.TerrainColumns.Length);
            Assert.Equal(11, editor.TerrainColumns[11].Rows.Length);

            // The black frame stands behind the chosen terrain picture and follows a new choice.
            Panel frame = Ui.Get<Panel>(controls, "pnlBackOfSelectedPic");
            Assert.Same(controls, frame.Parent);
            PickTerrain(controls, classBattle.enuTerrainTypes.forest);
            // The frame sits five pixels left of the forest picture, which has index 1.
            Assert.Equal(controls.picSelection[1].Left - 5, frame.Left);
            ClickCell(editor, 3, 3);
            Assert.Equal(classBattle.enuTerrainTypes.forest, Terrain(editor, 3, 3));
            Assert.Equal(classBattle.enuTerrainTypes.grass, Terrain(editor, 3, 4));

            PickTerrain(controls, classBattle.enuTerrainTypes.water);
            Ui.Get<RadioButton>(controls, "rdbDrawingStyleFloodFill").Checked = true;
            // A flood fill from (0, 0) turns all the connected grass into water, reaching the far
            // corner (11, 10) but sparing the forest at (3, 3).
            ClickCell(editor, 0, 0);
            Assert.Equal(classBattle.enuTerrainTypes.water, Terrain(editor, 11, 10));
            Assert.Equal(classBattle.enuTerrainTypes.water, Terrain(editor, 3, 4));
            Assert.Equal(classBattle.enuTerrainTypes.forest, Terrain(editor, 3, 3));

            GroupBox red = Ui.Get<GroupBox>(controls, "grbRedInvasionDirection");
            // Clicking the red group box turns launch-cell setting on and the second click turns
            // it off; between them the east label is chosen and (3, 8) set. The blue label works
            // the same way for (2, 2).
            Ui.Click(red);
            Ui.Click(Ui.Get<classDirLabel[]>(controls, "lblRedInvasionDirLabels")[(int)classBattle.enuInitialUnitLocDirIndices.Red_E]);
            ClickCell(editor, 3, 8);
            Ui.Click(red);
            Label blue = Ui.Get<Label>(controls, "lblBlueDefenseLaunch");
            Ui.Click(blue);
            ClickCell(editor, 2, 2);
            Ui.Click(blue);

            // The file is deleted before the save and again in finally, so an earlier run cannot
            // affect the test.
            string path = Path.Combine(Path.GetTempPath(), "editor_test.map");
            File.Delete(path);
            try
            {
                // The file dialog is answered with the path, first to save and later to open.
                using (Ui.AnswerFile(path, "Save"))
                    Ui.Call(editor, "mnuSave_Click", null, EventArgs.Empty);
                Ui.Call(editor, "mnuNew_Click", null, EventArgs.Empty);
                // A new map returns to 15 × 15 grass.
                Assert.Equal(new Size(15, 15), editor.szMapSize);
                Assert.Equal(classBattle.enuTerrainTypes.grass, Terrain(editor, 3, 3));
                using (Ui.AnswerFile(path, "Open"))
                    Ui.Call(editor, "mnuLoad_Click", null, EventArgs.Empty);
            }
            finally
            {
                File.Delete(path);
            }

            Assert.Equal(new Size(12, 11), editor.szMapSize);
            Assert.Equal(classBattle.enuTerrainTypes.forest, Terrain(editor, 3, 3));
            Assert.Equal(classBattle.enuTerrainTypes.water, Terrain(editor, 11, 10));
            Assert.Equal(new Point(3, 8), Ui.Get<classBattle.classRedLaunchLocations>(editor, "udrRedLaunchLocs")
                .dir[(int)classBattle.enuInitialUnitLocDirIndices.Red_E].pt[0]);
            Assert.Equal(new Point(2, 2), Ui.Get<Point[]>(editor, "udrBlueLaunchLocs")[0]);

            // A reopened Edit Controls window shows the map's size, so a larger map still loads.
            editor.formEditControls.Close();
            // The height box reads 11 after its window is closed, so the window opened next starts
            // from the map's size.
            Assert.Equal(11, editor.formEditControls.nudHeight.Value);
            using (Ui.AnswerFile(Path.GetFullPath("Castle.map"), "Open"))
                Ui.Call(editor, "mnuLoad_Click", null, EventArgs.Empty);
            Assert.Equal(new Size(15, 15), editor.szMapSize);
            Assert.Equal(classBattle.enuTerrainTypes.castle, Terrain(editor, 7, 7));
            Assert.Equal(classBattle.enuTerrainTypes.water, Terrain(editor, 11, 4));

            // Quitting the editor disposes both the editor and its controls window.
            Ui.Call(editor, "mnuQuit_Click", null, EventArgs.Empty);
            Assert.True(editor.IsDisposed);
            Assert.True(editor.formEditControls.IsDisposed);
            form.Close();
        }
    }
}
