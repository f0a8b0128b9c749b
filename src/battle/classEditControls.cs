/*
 * Builds a tool window of controls that drive a classMapEditor form: spinners for map width and
 * height, a row of six terrain pictures, drawing-style radio buttons, a ring of eight red
 * direction labels and a blue defense-launch label. A small PictureBox subclass tags each terrain
 * picture with its terrain type. Nearly every handler writes straight into fields of the calling
 * form (map size, mode, drawing style, cursor, launch direction) and calls its methods to resize,
 * redraw or erase. Clicking the red group box or the blue label toggles the editor between Drawing
 * and one launch-set mode, and setEnabledObjects then greys out the controls that do not apply.
 * Changing the map size starts a timer that flashes the red group box.
 */
using System;
using System.Windows.Forms;
using classBattle = battle.classBattle;

using System.Drawing;

namespace battle
{
    //Utility Classes
    public class classPicSelection : PictureBox
    {
        /// <summary>
        /// Set to the terrain type this box shows; the edit form's mouse handlers read it back
        /// rather than working out the box's position.
        /// </summary>
        public classBattle.enuTerrainTypes myTerrainType;
        public classPicSelection() : base()
        {
        }
    }

    public class classEditControls : Form
    {
        public NumericUpDown nudWidth;
        public NumericUpDown nudHeight;
        /// <summary>
        /// The editor form this window controls; handlers read its mode, map size and launch
        /// direction and call its redraw, erase, resize and cursor methods.
        /// </summary>
        private classMapEditor callingForm;
        private classBattle cLibBattle;
        public Label lblMouseInfo;
        /// <summary>
        /// Terrain type the editor paints; its integer value also indexes picSelection, which
        /// setPnlBackSelectedType and the click handler depend on.
        /// </summary>
        public classBattle.enuTerrainTypes SelectedNewTerrainType;
        /// <summary>
        /// Indexed by a direction's integer value, the same value callingForm.intRedLaunchDirIndex
        /// holds; the constructor fills entries 0 to 7.
        /// </summary>
        private classDirLabel[] lblRedInvasionDirLabels = new classDirLabel[10];
        /// <summary>
        /// Number of timer ticks in one blink. The same value, 10, also sets the minimum of both
        /// size spinners and the left margin of the terrain picture row.
        /// </summary>
        const int intBlindRedLocResetCountdown_max = 10;
        /// <summary>
        /// One box per terrain type, box j showing type j, so a type's integer value finds its box.
        /// </summary>
        public classPicSelection[] picSelection = new classPicSelection[6];
        /// <summary>
        /// Black square drawn behind the selected terrain picture to frame it.
        /// </summary>
        private Panel pnlBackOfSelectedPic = new Panel();
        /// <summary>
        /// These public counters are set back to 0 whenever a launch-set mode is toggled or the red
        /// direction changes, before the editor redraws or erases its launch labels.
        /// </summary>
        public int intCurrentRedLaunchLabelCounter = 0;
        public int intCurrentBlueLaunchLabelCounter = 0;
        /// <summary>
        /// Ticks left in the current blink; blink resets it to the maximum.
        /// </summary>
        private int intBlinkRedLocResetCountdown = intBlindRedLocResetCountdown_max;
        /// <summary>
        /// Drives the blink of the red group box; it stays disabled until blink enables it.
        /// </summary>
        private Timer tmrRedLocReset = new Timer();
        GroupBox grbRedInvasionDirection = new GroupBox();
        public GroupBox grbDrawingStyle = new GroupBox();
        private RadioButton rdbDrawingStyleSingleCell = new RadioButton();
        public RadioButton rdbDrawingStyleBrush = new RadioButton();
        private RadioButton rdbDrawingStyleFloodFill = new RadioButton();
        private Label lblBlueDefenseLaunch = new Label();
        //Constructor

        public classEditControls(classMapEditor callingForm_local, ref classBattle cLibBattle_local) : base()
        {
            // Both references are kept for the form's lifetime; the constructor's loop takes
            // terrain images from cLibBattle, while the handlers use callingForm.cLibBattle.
            callingForm = callingForm_local;
            cLibBattle = cLibBattle_local;

            Text = "Edit Controls";

            //Map size
            Label lblWidth = new Label();
            lblWidth.Text = "Width";
            lblWidth.AutoSize = true;
            Controls.Add(lblWidth);
            lblWidth.Left = 5;
            lblWidth.Top = 5;
            lblWidth.Visible = true;

            Label lblHeight = new Label();
            lblHeight.Text = "Height";
            lblHeight.AutoSize = true;
            Controls.Add(lblHeight);
            lblHeight.Left = 5;
            lblHeight.Top = lblWidth.Top + lblWidth.Height + 5;
            lblHeight.Visible = true;

            nudWidth = new NumericUpDown();
            // Setting Value throws ArgumentOutOfRangeException if the editor's map size lies
            // outside 10 to 100, so the calling form must hold a size in that range before this
            // window is built.
            nudWidth.Minimum = intBlindRedLocResetCountdown_max;
            nudWidth.Maximum = 100;
            nudWidth.Value = callingForm.szMapSize.Width;
            // Both spinners start 5 pixels right of the wider of the two labels, so they line up
            // in one column whatever the label widths.
            nudWidth.Left = lblWidth.Left + (lblWidth.Width > lblHeight.Width ? lblWidth.Width : lblHeight.Width) + 5;
            nudWidth.Top = lblWidth.Top;
            nudWidth.Width = 50;
            Controls.Add(nudWidth);
            nudWidth.Visible = true;

            nudHeight = new NumericUpDown();
            nudHeight.Minimum = intBlindRedLocResetCountdown_max;
            nudHeight.Maximum = 100;
            nudHeight.Value = callingForm.szMapSize.Height;
            nudHeight.Left = lblHeight.Left + (lblWidth.Width > lblHeight.Width ? lblWidth.Width : lblHeight.Width) + 5;
            nudHeight.Top = lblHeight.Top;
            nudHeight.Width = nudWidth.Width;
            Controls.Add(nudHeight);
            nudHeight.Visible = true;

            //Mouse Position
            lblMouseInfo = new Label();
            lblMouseInfo.Text = "()";
            lblMouseInfo.Left = 5;
            lblMouseInfo.Top = lblHeight.Top + lblHeight.Height + 5;
            lblMouseInfo.AutoSize = true;
            Controls.Add(lblMouseInfo);
            lblMouseInfo.Visible = true;

            //Terrain Type
            //Background for selected type
            pnlBackOfSelectedPic.Width = pnlBackOfSelectedPic.Height = 45;
            // The panel is 45 pixels square and the pictures 35, so offsetting it 5 pixels up and
            // left leaves a 5-pixel black border on every side.
            pnlBackOfSelectedPic.BackColor = Color.Black;
            Controls.Add(pnlBackOfSelectedPic);

            //Terrain Type display and selection
            for (int j = 0; j <= 6 - 1; j++)
            {
                picSelection[j] = new classPicSelection();
                // The loop index is cast to the terrain type, so enum values 0 to 5 each get a
                // picture, and every picture starts shaded.
                picSelection[j].myTerrainType = (classBattle.enuTerrainTypes)j;
                picSelection[j].Image = cLibBattle.getTerrainImage((classBattle.enuTerrainTypes)j, classBattle.enuTerrainImageSetting.shaded);
                picSelection[j].SizeMode = PictureBoxSizeMode.StretchImage;
                picSelection[j].Width = picSelection[j].Height = pnlBackOfSelectedPic.Width - 10;
                // Pictures are 35 pixels wide with 5 pixels between them: picture j sits at 10 +
                // 40j, e.g. 10, 50, 90.
                picSelection[j].Left = intBlindRedLocResetCountdown_max + j * (5 + picSelection[j].Width);
                picSelection[j].Top = lblMouseInfo.Top + lblMouseInfo.Height + 5;
                picSelection[j].MouseEnter += new EventHandler(picTerrainType_MouseEnter);
                picSelection[j].MouseLeave += new EventHandler(picTerrainType_MouseLeave);
                picSelection[j].MouseClick += new MouseEventHandler(picTerrainType_MouseClick);
                Controls.Add(picSelection[j]);
                picSelection[j].Visible = true;
            }

            //Default type
            picSelection[0].Image = callingForm.cLibBattle.getTerrainImage(picSelection[0].myTerrainType, classBattle.enuTerrainImageSetting.normal);
            // Picture 0 is shown unshaded and selected. SelectedNewTerrainType must be set before
            // the radio button is checked below, because that check fires a handler that builds a
            // cursor from it.
            SelectedNewTerrainType = picSelection[0].myTerrainType;
            setPnlBackSelectedType();

            //Drawing Style Groupbox
            grbDrawingStyle.Text = "Drawing Style";

            //Rdbtns
            rdbDrawingStyleSingleCell.Text = "Single Cell";
            rdbDrawingStyleSingleCell.AutoSize = true;
            grbDrawingStyle.Controls.Add(rdbDrawingStyleSingleCell);
            rdbDrawingStyleSingleCell.Top = 15;
            rdbDrawingStyleSingleCell.Left = 5;
            rdbDrawingStyleSingleCell.Visible = true;
            // CheckedChanged fires both for the button being unchecked and the one being checked,
            // so each handler acts only when its own button is Checked.
            rdbDrawingStyleSingleCell.CheckedChanged += new EventHandler(rdbDrawingStyleSingleCell_CheckedChanged);

            rdbDrawingStyleBrush.Text = "Brush";
            rdbDrawingStyleBrush.AutoSize = true;
            grbDrawingStyle.Controls.Add(rdbDrawingStyleBrush);
            rdbDrawingStyleBrush.Top = rdbDrawingStyleSingleCell.Top + rdbDrawingStyleSingleCell.Height + 5;
            rdbDrawingStyleBrush.Left = 5;
            rdbDrawingStyleBrush.Visible = true;
            rdbDrawingStyleBrush.CheckedChanged += new EventHandler(rdbDrawingStyleBrush_CheckedChanged);

            rdbDrawingStyleFloodFill.Text = "FloodFill";
            rdbDrawingStyleFloodFill.AutoSize = true;
            grbDrawingStyle.Controls.Add(rdbDrawingStyleFloodFill);
            rdbDrawingStyleFloodFill.Top = rdbDrawingStyleBrush.Top + rdbDrawingStyleBrush.Height + 5;
            rdbDrawingStyleFloodFill.Left = 5;
            rdbDrawingStyleFloodFill.Visible = true;
            rdbDrawingStyleFloodFill.CheckedChanged += new EventHandler(rdbDrawingStyleFloodFill_CheckedChanged);

            // The handler wired above runs here already and sets the single-cell style and cursor.
            rdbDrawingStyleSingleCell.Checked = true;
            callingForm.DrawingStyle = classMapEditor.enuDrawingStyle.singleCell;

            //Groupbox parameters
            grbDrawingStyle.Left = 5;
            grbDrawingStyle.Top = picSelection[0].Top + picSelection[0].Height + 5;
            grbDrawingStyle.Height = 95;
            grbDrawingStyle.Width = 100;
            Controls.Add(grbDrawingStyle);
            grbDrawingStyle.Visible = true;

            //Red-invasion direction
            Point rot;
            rot = new Point();
            grbRedInvasionDirection.Text = "Red locs";
            grbRedInvasionDirection.BackColor = Color.White;
            grbRedInvasionDirection.Width = 80;
            // The ring's centre is moved 15 pixels down, matching the 15 extra pixels of height,
            // so the ring fits the square area below the caption.
            grbRedInvasionDirection.Height = grbRedInvasionDirection.Width + 15;
            rot.X = grbRedInvasionDirection.Width / 2;
            rot.Y = rot.X + 15;
            double teta;
            // Centre (40, 55) and radius 28 pixels, 70% of half the width.
            double r = rot.X * 0.7;
            Point p;
            for (classBattle.enuInitialUnitLocDirIndices j = classBattle.enuInitialUnitLocDirIndices.Red_N; (int)j < 8; j++)
            {
                classDirLabel lblDir = new classDirLabel();
                grbRedInvasionDirection.Controls.Add(lblDir);
                lblDir.Visible = true;
                lblDir.AutoSize = true;
                lblDir.myDir = j;
                lblDir.Text = j.ToString().Replace("Red_", "");
                // The 8 directions are 45 degrees apart, clockwise from the top: index 0 gives
                // offset (0, -28), straight above the centre; index 1 gives 28 × 0.707 = 19.8,
                // truncated to 19, so (19, -19); index 2 gives (28, 0).
                teta = (int)(j) / 8.0 * Math.PI * 2;
                p = new Point();
                lblDir.BackColor = Color.Red;
                p.X = (int)(r * Math.Sin(teta));
                // Negated because screen Y grows downward, so a positive cosine moves the label
                // up.
                p.Y = -(int)(r * Math.Cos(teta));
                // Half the label's size is subtracted so the label's centre, not its corner, lands
                // on the ring point.
                lblDir.Top = (int)(rot.Y + p.Y - lblDir.Height / 2.0);
                lblDir.Left = (int)(rot.X + p.X - lblDir.Width / 2.0);
                lblDir.Click += new EventHandler(dirRedInvasionDirectionLabel_Click);
                lblDir.MouseEnter += new EventHandler(dirRedInvasionDirectionLabel_MouseEnter);
                lblDir.MouseLeave += new EventHandler(dirRedInvasionDirectionLabel_MouseLeave);
                // Stored at its integer value so the click handler can find the previously chosen
                // label from callingForm.intRedLaunchDirIndex.
                lblRedInvasionDirLabels[(int)j] = lblDir;
            }

            Controls.Add(grbRedInvasionDirection);
            grbRedInvasionDirection.Left = grbDrawingStyle.Left;
            grbRedInvasionDirection.Top = grbDrawingStyle.Top + grbDrawingStyle.Height + 5;
            // WinForms does not pass a child label's Click on to its group box, so the mode is
            // toggled only by clicking the group box outside the labels.
            grbRedInvasionDirection.Click += new EventHandler(grbRedInvasionDirection_Click);

            //Blue Defense Launch
            lblBlueDefenseLaunch.Text = "Defense Launch";
            // Same size as the red group box and placed 5 pixels to its right.
            lblBlueDefenseLaunch.Width = grbRedInvasionDirection.Width;
            lblBlueDefenseLaunch.Height = grbRedInvasionDirection.Height;
            lblBlueDefenseLaunch.Left = grbRedInvasionDirection.Left + grbRedInvasionDirection.Width + 5;
            lblBlueDefenseLaunch.Top = grbRedInvasionDirection.Top;
            lblBlueDefenseLaunch.BackColor = Color.White;
            Controls.Add(lblBlueDefenseLaunch);
            lblBlueDefenseLaunch.Visible = true;
            lblBlueDefenseLaunch.Click += new EventHandler(lblBlueDefenseLaunch_Click);

            //Form
            Width = 300;
            Height = 400;
            Visible = true;

            tmrRedLocReset.Tick += new EventHandler(tmrRedLocReset_Tick);
            // 500 ms per tick, so one blink of 10 ticks lasts about five seconds.
            tmrRedLocReset.Interval = 500;

            // Hooked up last, so setting the initial values to the map's size above does not resize
            // the map or start a blink.
            nudHeight.ValueChanged += new EventHandler(nudHeight_ValueChanged);
            nudWidth.ValueChanged += new EventHandler(nudWidth_ValueChanged);
        }

        private void blink()
        {
            // Calling this during a blink restarts the count; the one timer keeps running.
            intBlinkRedLocResetCountdown = intBlindRedLocResetCountdown_max;
            tmrRedLocReset.Enabled = true;
        }

        private void tmrRedLocReset_Tick(object sender, EventArgs e)
        {
            intBlinkRedLocResetCountdown += -1;
            // Starting from 10, the first nine ticks bring the count down from 9 to 1 and toggle
            // the colour each time, and the tenth tick ends the blink on white.
            if (intBlinkRedLocResetCountdown <= 0)
            {
                grbRedInvasionDirection.BackColor = Color.White;
                tmrRedLocReset.Enabled = false;
            }
            else
            {
                if (grbRedInvasionDirection.BackColor == Color.White)
                    grbRedInvasionDirection.BackColor = Color.Red;
                else
                    grbRedInvasionDirection.BackColor = Color.White;
            }
        }

        private void setEnabledObjects()
        {
            // Only Drawing mode enables the terrain pictures; for any mode not listed, ena stays
            // false and only the pictures change, becoming disabled.
            bool ena = false;
            switch (callingForm.mode)
            {
                case classMapEditor.enuModes.BlueLaunchSet:
                    // Each chained assignment gives every listed control, and ena, the same value.
                    ena = grbRedInvasionDirection.Enabled = grbDrawingStyle.Enabled = nudHeight.Enabled = nudWidth.Enabled = false;
                    lblBlueDefenseLaunch.Enabled = true;
                    break;
                case classMapEditor.enuModes.RedLaunchSet:
                    ena = lblBlueDefenseLaunch.Enabled = grbDrawingStyle.Enabled = nudHeight.Enabled = nudWidth.Enabled = false;
                    grbRedInvasionDirection.Enabled = true;
                    break;
                case classMapEditor.enuModes.Drawing:
                    ena = grbRedInvasionDirection.Enabled = lblBlueDefenseLaunch.Enabled = grbDrawingStyle.Enabled = nudHeight.Enabled = nudWidth.Enabled = true;
                    break;
            }

            for (int j = 0; j < picSelection.Length; j++) picSelection[j].Enabled = ena;
        }

        private void grbRedInvasionDirection_Click(object sender, EventArgs e)
        {
            // The handler is wired only to this group box, so sender is always it.
            GroupBox grbTemp = (GroupBox)sender;

            // The counter is zeroed before the editor erases or redraws its red launch labels.
            intCurrentRedLaunchLabelCounter = 0;
            //Defense launch & drawing are mutually exclusive, so it's fine do it like this
            if (callingForm.mode == classMapEditor.enuModes.RedLaunchSet)
            {
                callingForm.mode = classMapEditor.enuModes.Drawing;
                callingForm.eraseRedLaunchLabels();
            }
            else
            {
                callingForm.mode = classMapEditor.enuModes.RedLaunchSet;
                callingForm.displayRedLaunchLabels();
            }

            // The box turns red while red launch locations are being set and white otherwise.
            grbTemp.BackColor = (callingForm.mode == classMapEditor.enuModes.RedLaunchSet ? Color.Red : Color.White);

            // Runs after the mode change so the enabled controls match the new mode.
            setEnabledObjects();
        }

        private void lblBlueDefenseLaunch_Click(object sender, EventArgs e)
        {
            Label lblTemp = (Label)sender;

            intCurrentBlueLaunchLabelCounter = 0;
            //Defense launch & drawing are mutually exclusive, so it's fine do it like this
            if (callingForm.mode == classMapEditor.enuModes.BlueLaunchSet)
            {
                callingForm.mode = classMapEditor.enuModes.Drawing;
                callingForm.eraseBlueLaunchLabels();
            }
            else
            {
                callingForm.mode = classMapEditor.enuModes.BlueLaunchSet;
                callingForm.displayBlueLaunchLabels();
            }

            // Blue while in BlueLaunchSet mode, white otherwise.
            lblTemp.BackColor = (callingForm.mode == classMapEditor.enuModes.BlueLaunchSet ? Color.Blue : Color.White);

            setEnabledObjects();
        }

        private void dirRedInvasionDirectionLabel_MouseLeave(object sender, EventArgs e)
        {
            // Direction labels react to the mouse only in RedLaunchSet mode.
            if (callingForm.mode != classMapEditor.enuModes.RedLaunchSet) return;

            classDirLabel lblTemp = (classDirLabel)sender;
            // On leaving, the chosen direction shows inverted, black with red text, and every
            // other label returns to red with black text.
            if ((int)lblTemp.myDir == callingForm.intRedLaunchDirIndex)
            {
                lblTemp.BackColor = Color.Black;
                lblTemp.ForeColor = Color.Red;
            }
            else
            {
                lblTemp.BackColor = Color.Red;
                lblTemp.ForeColor = Color.Black;
            }
        }

        private void dirRedInvasionDirectionLabel_MouseEnter(object sender, EventArgs e)
        {
            if (callingForm.mode != classMapEditor.enuModes.RedLaunchSet) return;

            classDirLabel lblTemp = (classDirLabel)sender;

            // Hover colours; MouseLeave restores the label's resting colours.
            lblTemp.BackColor = Color.Black;
            lblTemp.ForeColor = Color.Purple;
        }

        private void dirRedInvasionDirectionLabel_Click(object sender, EventArgs e)
        {
            if (callingForm.mode != classMapEditor.enuModes.RedLaunchSet) return;

            // The old choice is un-highlighted first. The clicked label keeps its hover colours
            // until the mouse leaves it, and MouseLeave then shows it as chosen because the index
            // has changed by then.
            lblRedInvasionDirLabels[callingForm.intRedLaunchDirIndex].BackColor = Color.Red;
            lblRedInvasionDirLabels[callingForm.intRedLaunchDirIndex].ForeColor = Color.Black;

            classDirLabel lblTemp = (classDirLabel)sender;
            // Labels for the old direction are erased before the index changes, and drawn for the
            // new one after it.
            callingForm.eraseRedLaunchLabels();

            intCurrentRedLaunchLabelCounter = 0;
            callingForm.intRedLaunchDirIndex = (int)lblTemp.myDir;

            callingForm.displayRedLaunchLabels();
        }

        private void rdbDrawingStyleFloodFill_CheckedChanged(object sender, EventArgs e)
        {
            //Auto fill the cells
            if (rdbDrawingStyleFloodFill.Checked)
            {
                // Flood fill shows the selected terrain's cursor and makes the editor blink it.
                callingForm.DrawingStyle = classMapEditor.enuDrawingStyle.floodfill;
                callingForm.Cursor = callingForm.getTerrainTypeCursor(SelectedNewTerrainType);
                callingForm.blinkCursor();
            }
        }

        private void rdbDrawingStyleBrush_CheckedChanged(object sender, EventArgs e)
        {
            if (rdbDrawingStyleBrush.Checked)
            {
                // Brush mode shows the No cursor and stops any cursor blink.
                callingForm.DrawingStyle = classMapEditor.enuDrawingStyle.brush;
                callingForm.bolBlinkCursor = false;
                callingForm.Cursor = Cursors.No;
            }
        }

        private void rdbDrawingStyleSingleCell_CheckedChanged(object sender, EventArgs e)
        {
            if (rdbDrawingStyleSingleCell.Checked)
            {
                // Single-cell mode shows the selected terrain's cursor without blinking.
                callingForm.DrawingStyle = classMapEditor.enuDrawingStyle.singleCell;
                callingForm.Cursor = callingForm.getTerrainTypeCursor(SelectedNewTerrainType);
                callingForm.bolBlinkCursor = false;
            }
        }

        private void setPnlBackSelectedType()
        {
            int j;
            j = (int)SelectedNewTerrainType;
            // Offset 5 pixels up and left of the picture; e.g. for type 2, whose picture is at
            // left 90, the panel sits at 85.
            pnlBackOfSelectedPic.Left = picSelection[j].Left - 5;
            pnlBackOfSelectedPic.Top = picSelection[j].Top - 5;
            // Sent behind so the picture draws on top and only the border shows.
            pnlBackOfSelectedPic.SendToBack();
        }

        private void picTerrainType_MouseClick(object sender, MouseEventArgs e)
        {
            // The clicked picture is not set to normal here: MouseEnter has already shown it
            // unshaded, and MouseLeave leaves the selected type unshaded.
            classPicSelection picTemp = (classPicSelection)sender;
            // Shades the previously selected picture, unless it is the one clicked. This must
            // happen before SelectedNewTerrainType changes, since that value is the index.
            if (picTemp.myTerrainType != SelectedNewTerrainType)
                picSelection[(int)SelectedNewTerrainType].Image = callingForm.cLibBattle.getTerrainImage(picSelection[(int)SelectedNewTerrainType].myTerrainType, classBattle.enuTerrainImageSetting.shaded);

            SelectedNewTerrainType = picTemp.myTerrainType;
            // The frame moves behind the new selection.
            setPnlBackSelectedType();
            // Any cursor blink stops; only flood fill below restarts it.
            callingForm.bolBlinkCursor = false;

            // Cursor changes apply only in Drawing mode; setEnabledObjects disables the pictures
            // in both launch-set modes.
            switch (callingForm.mode)
            {
                case classMapEditor.enuModes.Drawing:
                    switch (callingForm.DrawingStyle)
                    {
                        case classMapEditor.enuDrawingStyle.brush:
                            callingForm.Cursor = Cursors.No;
                            callingForm.bolToggleBrush = false;
                            break;
                        case classMapEditor.enuDrawingStyle.floodfill:
                            callingForm.Cursor = callingForm.getTerrainTypeCursor(SelectedNewTerrainType);
                            callingForm.blinkCursor();
                            break;
                        case classMapEditor.enuDrawingStyle.singleCell:
                            callingForm.Cursor = callingForm.getTerrainTypeCursor(SelectedNewTerrainType);
                            break;
                    }
                    break;
            }
        }

        private void picTerrainType_MouseLeave(object sender, EventArgs e)
        {
            classPicSelection picTemp = (classPicSelection)sender;

            // The selected type stays unshaded when the mouse leaves it.
            if (picTemp.myTerrainType != SelectedNewTerrainType)
                picTemp.Image = callingForm.cLibBattle.getTerrainImage(picTemp.myTerrainType, classBattle.enuTerrainImageSetting.shaded);
        }

        private void picTerrainType_MouseEnter(object sender, EventArgs e)
        {
            classPicSelection picTemp = (classPicSelection)sender;

            // Hovering shows any picture unshaded, selected or not.
            picTemp.Image = callingForm.cLibBattle.getTerrainImage(picTemp.myTerrainType, classBattle.enuTerrainImageSetting.normal);
        }

        private void nudWidth_ValueChanged(object sender, EventArgs e)
        {
            // The editor's size is updated first, then resizeMap is called and the red group box
            // blinks.
            callingForm.szMapSize.Width = (int)nudWidth.Value;
            callingForm.resizeMap();
            blink();
        }
        private void nudHeight_ValueChanged(object sender, EventArgs e)
        {
            callingForm.szMapSize.Height = (int)nudHeight.Value;
            callingForm.resizeMap();
            blink();
        }
    }
}
