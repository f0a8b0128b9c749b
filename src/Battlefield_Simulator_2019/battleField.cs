/*
 * Runs the battle launch screen and hands a configured battlefield over to the battle itself. On
 * first activation the form fills the primary screen's working area, shows an intro picture for
 * four seconds, lists the `.map` files in the current directory and shows the launch panel.
 * `LaunchBattle` builds a fresh `classBattleField` preview, fills default armies, creates the red
 * direction labels and loads the first map. The user edits each army through chained dialogs in
 * `editUnit` and picks controllers and a red direction. Go moves the battlefield into the
 * full-window container, adds the units and starts the battle one second later. Size changes are
 * routed through a timer into `Resize`, which lays out whichever mode is showing.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using battle;

namespace Battlefield_Simulator_2019
{
    public partial class BattleField : Form
    {

        Random rnd = new Random();
        /// <summary>
        /// The current battlefield control. `LaunchBattle` replaces it; it sits in
        /// `pnlLB_Map_Container` as a preview and is moved into `pnlBattleContainer` when Go is
        /// pressed.
        /// </summary>
        battle.classBattleField battlefield;
        battle.classBattle cLibBattle;
        battle.classMapEditor cLibMapEditor;
        /// <summary>
        /// Pixels reserved at the top of the form above the containers. Every layout in `Resize`
        /// offsets from it.
        /// </summary>
        const int intVerticalOffset = 35;
        /// <summary>
        /// Runs `Resize` from a tick instead of inside the `SizeChanged` event.
        /// </summary>
        Timer tmrSizechange = new Timer();
        /// <summary>
        /// One label per red direction index, indexed by the enum's int value. They are created
        /// once in `LaunchBattle` and reused on later launches.
        /// </summary>
        System.Windows.Forms.Label[] lblRedInvasionDirLabels;

        /// <summary>
        /// Backing arrays for the two unit list boxes, with entries in the form "type, rank".
        /// `editUnit` can replace them through `ref` with a shorter or longer array, so their
        /// length is the unit count.
        /// </summary>
        string[] strRedUnits = new string[10];
        string[] strBlueUnits = new string[10];
        /// <summary>
        /// One-shot delay of 1000 ms between showing the battle view and calling `launchBattle`.
        /// </summary>
        Timer tmrLaunchDelay = new Timer();
        /// <summary>
        /// Set on the first `Activated` event so the full-screen setup and intro run once.
        /// </summary>
        Boolean bolInit = false;
        private System.Windows.Forms.Timer tmrIntro = new System.Windows.Forms.Timer();
        PictureBox picIntro = new PictureBox();
        /// <summary>
        /// Selected red direction, used both as an index into `lblRedInvasionDirLabels` and cast to
        /// `enuInitialUnitLocDirIndices`. It starts at 0.
        /// </summary>
        int intRedLaunchDirIndex;

        public BattleField()
        {
            InitializeComponent();
            // `cLibBattle` must exist before `LaunchBattle`, which passes it to the new
            // battlefield and uses it in `reorderUnits` to parse unit strings.
            cLibBattle = new battle.classBattle(this);
            SizeChanged += BattleField_SizeChanged;
            tmrSizechange.Interval = 5;
            tmrSizechange.Tick += tmrSizechange_Tick;
            btnBL_Go.Click += btnBL_Go_Click;
            cmbLB_MapsAvailable.SelectedIndexChanged += cmbLB_MapsAvailable_SelectedIndexChanged;
            lstLB_Units_Blue.Click += lstLB_Units_Blue_Click;
            lstLB_Units_Red.Click += lstLB_Units_Red_Click;
            // Runs while the form is still hidden. It follows the `SelectedIndexChanged` wiring
            // because selecting map 0 there is what loads the preview.
            LaunchBattle();
            tmrSizechange.Enabled = true;
            tmrLaunchDelay.Tick += tmrLaunchDelay_Tick;
            tmrLaunchDelay.Interval = 1000;
            Activated += BattleField_Activated;
            grbLaunchBattle.MouseEnter += grbLaunchBattle_MouseEnter;
            cmbLB_MapsAvailable.GotFocus += cmbLB_MapsAvailable_GotFocus;
            tmrIntro.Interval = 4000;
            tmrIntro.Tick += tmrIntro_Tick;
            // AutoSize makes the picture box take the image's size, which `BattleField_Activated`
            // uses to centre it.
            picIntro.Image = Resources.BattleField_Intro;
            picIntro.SizeMode = PictureBoxSizeMode.AutoSize;
            Controls.Add(picIntro);
            picIntro.BringToFront();
        }

        /// <summary>
        /// Rescans the directory so `.map` files added or removed since the last scan appear before
        /// the user opens the list.
        /// </summary>
        private void cmbLB_MapsAvailable_GotFocus(object sender, EventArgs e)
        {
            testNeedToRebuildCmbLB_Maps();
        }

        private void grbLaunchBattle_MouseEnter(object sender, EventArgs e)
        {
            testNeedToRebuildCmbLB_Maps();
        }

        /// <summary>
        /// One-shot: the intro hides itself after the 4000 ms interval.
        /// </summary>
        private void tmrIntro_Tick(object sender, EventArgs e)
        {
            tmrIntro.Enabled = false;
            picIntro.Visible = false;
        }

        /// <summary>
        /// Last directory listing seen by `testNeedToRebuildCmbLB_Maps`; it stays null until the
        /// first scan.
        /// </summary>
        string[] strMapFilenames;
        /// <summary>
        /// `Activated` fires every time the form regains focus; `bolInit` limits the body to the
        /// first time.
        /// </summary>
        private void BattleField_Activated(object sender, EventArgs e)
        {
            if (!bolInit)
            {
                bolInit = true;

                Width = Screen.PrimaryScreen.WorkingArea.Width;
                Height = Screen.PrimaryScreen.WorkingArea.Height;
                Top = 0;
                Left = 0;

                Controls.Add(picIntro);
                // Centres the intro using the form size set just above, e.g. a 1920-wide form and
                // a 600-wide image give Left = 660.
                picIntro.Top = (Height - picIntro.Height) / 2;
                picIntro.Left = (Width - picIntro.Width) / 2;
                picIntro.Visible = true;
                picIntro.BringToFront();
                tmrIntro.Enabled = true;

                // Relists the maps, applies the default controllers and shows the launch panel.
                mnuLoad_Click();
            }
        }

        private void tmrSizechange_Tick(object sender, EventArgs e)
        {
            // The tick disables the timer, so each enabling of it from `SizeChanged` leads to one
            // `Resize` call.
            tmrSizechange.Enabled = false;
            Resize();
        }

        private void BattleField_SizeChanged(object sender, EventArgs e)
        {
            this.tmrSizechange.Enabled = true;
        }

        /// <summary>
        /// Lays out one of two modes. With the launch panel hidden, the battlefield fills the form
        /// below the offset and is redrawn. With the launch panel shown, the unit lists are pinned
        /// to the left and right edges, the map group fills the gap between them, and the control
        /// groups and Go button sit beneath.
        /// </summary>
        private void Resize()
        {
            if (battlefield != null && grbLaunchBattle.Visible == false)
            {
                battlefield.Width = this.Width;
                // Matches the height given to `pnlBattleContainer` below. The battlefield's Top of
                // 0 is relative to that container.
                battlefield.Height = this.Height - intVerticalOffset;
                battlefield.Left = 0;
                battlefield.Top = 0;
                battlefield.displayMap(true);
            }

            pnlBattleContainer.Top = intVerticalOffset;
            pnlBattleContainer.Height = this.Height - intVerticalOffset;
            pnlBattleContainer.Left = 0;
            pnlBattleContainer.Width = this.Width;

            if (grbLaunchBattle.Visible)
            {
                grbLaunchBattle.Left = 5;
                grbLaunchBattle.Width = this.Width - 15;
                grbLaunchBattle.Top = intVerticalOffset;
                // Leaves the offset above and below, e.g. a form height of 800 gives a group
                // height of 730.
                grbLaunchBattle.Height = this.Height - grbLaunchBattle.Top - intVerticalOffset;

                grbLB_Map.Top = lstLB_Units_Red.Top = lstLB_Units_Blue.Top = 15;
                lstLB_Units_Blue.Left = 5;
                // Leaves room for the controller groups under the lists plus a 10 px margin.
                lstLB_Units_Blue.Height = lstLB_Units_Red.Height = grbLaunchBattle.Height - grbLB_Units_Blue_Control.Height - 10;
                lstLB_Units_Red.Left = grbLaunchBattle.Width - lstLB_Units_Red.Width - 10;

                grbLB_Map.Left = lstLB_Units_Blue.Left + lstLB_Units_Blue.Width;
                // Spans exactly the gap between the lists. For a group 1000 wide with 212-wide
                // lists, red Left = 778, map Left = 217 and map Width = 778 - 5 - 212 = 561.
                grbLB_Map.Width = lstLB_Units_Red.Left - lstLB_Units_Blue.Left - lstLB_Units_Blue.Width;
                grbLB_Map.Height = lstLB_Units_Blue.Height - 5;

                cmbLB_MapsAvailable.Left = 5;
                cmbLB_MapsAvailable.Top = 15;
                cmbLB_MapsAvailable.Width = grbLB_Map.Width - 10;

                pnlLB_Map_Container.Top = cmbLB_MapsAvailable.Top + cmbLB_MapsAvailable.Height + 5;
                pnlLB_Map_Container.Height = grbLB_Map.Height - pnlLB_Map_Container.Top;
                pnlLB_Map_Container.Left = 5;
                pnlLB_Map_Container.Width = grbLB_Map.Width - 15;

                // In preview mode the battlefield fills the map container beneath the combo box.
                if (battlefield != null)
                {
                    battlefield.Left = 0;
                    battlefield.Top = 0;
                    battlefield.Width = pnlLB_Map_Container.Width;
                    battlefield.Height = pnlLB_Map_Container.Height;
                }

                grbLB_Units_Blue_Control.Left = 5;
                grbLB_Units_Red_Control.Left = grbLaunchBattle.Width - grbLB_Units_Red_Control.Width - 15;
                grbLB_Units_Red_Control.Top = grbLB_Units_Blue_Control.Top = lstLB_Units_Blue.Top + lstLB_Units_Blue.Height + 5;

                btnBL_Go.Left = grbLB_Map.Left;
                btnBL_Go.Width = grbLB_Map.Width;
                btnBL_Go.Height = grbLB_Units_Blue_Control.Height;
                btnBL_Go.Top = grbLB_Units_Blue_Control.Top;

                // The direction group takes the red controller group's size and sits directly to
                // its left. The labels are then re-placed because the group size changed.
                grbLB_RedInvasionDirection.Top = grbLB_Units_Red_Control.Top;
                grbLB_RedInvasionDirection.Width = grbLB_Units_Red_Control.Width;
                grbLB_RedInvasionDirection.Left = grbLB_Units_Red_Control.Left - grbLB_RedInvasionDirection.Width;
                grbLB_RedInvasionDirection.Height = grbLB_Units_Red_Control.Height;
                // Requires the labels created in `LaunchBattle`; that method builds them before
                // its own `Resize` call.
                resetInvasionDirectionControlLabels();
            }


        }

        /// <summary>
        /// Places the direction labels evenly on an ellipse around the group centre, clockwise from
        /// the top, at 70% of the half-width and half-height. For a 100x67 group the centre is
        /// (50,38) and the radii are 35 and 26.6. Index 0 (angle 0) gives an offset of (0,-26), so
        /// its label is centred at (50,12).
        /// </summary>
        private void resetInvasionDirectionControlLabels()
        {
            Point ptOrg = new Point();
            ptOrg.X = grbLB_RedInvasionDirection.Width / 2;
            ptOrg.Y = grbLB_RedInvasionDirection.Height / 2 + 5;

            double dblOffsetX = ptOrg.X * .7, dblOffsetY = ptOrg.Y * .7;

            for (battle.classBattle.enuInitialUnitLocDirIndices index = battle.classBattle.enuInitialUnitLocDirIndices.Red_N;
                (int)index < (int)(battle.classBattle.enuInitialUnitLocDirIndices._num_RedInitialLocIndices); index = index + 1)
            {
                double dblAngle = ((double)((int)index)) / ((double)((int)battle.classBattle.enuInitialUnitLocDirIndices._num_RedInitialLocIndices)) * 2 * Math.PI;
                Point ptOffset = new Point();
                ptOffset.X = (int)(dblOffsetX * Math.Sin(dblAngle));
                // The negated cosine makes angle 0 point up on screen, where Y grows downward.
                ptOffset.Y = -(int)(dblOffsetY * Math.Cos(dblAngle));

                // Subtracting half the label size centres each label on its point instead of
                // placing its corner there.
                lblRedInvasionDirLabels[(int)index].Top = (int)(ptOrg.Y + ptOffset.Y - ((double)(lblRedInvasionDirLabels[(int)index].Height) / 2));
                lblRedInvasionDirLabels[(int)index].Left = (int)(ptOrg.X + ptOffset.X - ((double)(lblRedInvasionDirLabels[(int)index].Width) / 2));
            }
        }

        private void mnuFile_Quit_Click(object sender, EventArgs e)
        {
            this.Dispose();
        }

        private void mnuMapEditor_Click(object sender, EventArgs e)
        {
            // Any previous editor and its edit-controls form are hidden and disposed first, so
            // this menu keeps at most one editor open.
            if (cLibMapEditor != null)
            {
                cLibMapEditor.Visible = false;
                cLibMapEditor.formEditControls.Visible = false;
                cLibMapEditor.formEditControls.Dispose();
                cLibMapEditor.Dispose();
            }

            cLibMapEditor = new battle.classMapEditor(cLibBattle, this);
            cLibMapEditor.Visible = true;
        }

        /// <summary>
        /// Called from `BattleField_Activated`, not from the menu. It lists each map by its bare
        /// name, e.g. "C:\games\hill.map" in directory "C:\games" becomes "hill". It leaves
        /// `strMapFilenames` untouched.
        /// </summary>
        private void mnuLoad_Click()
        {
            String strDir = Directory.GetCurrentDirectory();
            String[] strFiles = Directory.GetFiles(strDir, "*.map");
            cmbLB_MapsAvailable.Items.Clear();
            foreach (String strFile in strFiles) cmbLB_MapsAvailable.Items.Add(strFile.Substring(0, strFile.Length - ".map".Length).Replace(strDir + Path.DirectorySeparatorChar, ""));

            // Overrides the initial choices, where both sides start as computer, with blue as
            // computer and red as player.
            rdbLB_Units_Blue_Control_Computer.Checked = true;
            rdbLB_Units_Red_Control_Player.Checked = true;

            grbLaunchBattle.Visible = true;
            Resize();
        }

        /// <summary>
        /// Parses each list entry at its first comma, e.g. "infantry, lieutenant" gives type
        /// "infantry" and rank "lieutenant", into a fixed 10-slot array. An entry without a comma,
        /// or an eleventh entry, throws inside the try and leaves its slot null. Red units are
        /// placed from the chosen direction.
        /// </summary>
        private void addRedUnits(ref battle.classBattleField battlefield)
        {
            battle.classBattleUnit[] unitArray = new battle.classBattleUnit[10];
            battle.classBattle.enuInitialUnitLocDirIndices enuLocDir;
            int i = 0;
            while (i < lstLB_Units_Red.Items.Count)
            {
                try
                {
                    int intPointer = lstLB_Units_Red.Items[i].ToString().IndexOf(",");
                    string strType = lstLB_Units_Red.Items[i].ToString().Substring(0, intPointer).Trim();
                    string strRank = lstLB_Units_Red.Items[i].ToString().Substring(intPointer + 1).Trim();
                    battle.classBattle.enuUnitRanks rank = cLibBattle.getRankFromString(strRank);
                    battle.classBattle.enuUnitTypes unitType = cLibBattle.getTypeFromString(strType);
                    unitArray[i] = new battle.classBattleUnit(unitType, battle.classBattle.enuUnitColors.red, rank);
                }
                catch (Exception)
                {
                }
                i++;
            }

            enuLocDir = (battle.classBattle.enuInitialUnitLocDirIndices)intRedLaunchDirIndex;
            battlefield.addUnitsToBattleGround(ref unitArray, enuLocDir);
        }

        /// <summary>
        /// Same parsing as `addRedUnits`, but the blue units are added without a direction
        /// argument.
        /// </summary>
        private void addBlueUnits(ref battle.classBattleField battlefield)
        {
            battle.classBattleUnit[] unitArray = new battle.classBattleUnit[10];
            int i = 0;
            while (i < lstLB_Units_Blue.Items.Count)
            {
                try
                {
                    int intPointer = lstLB_Units_Blue.Items[i].ToString().IndexOf(",");
                    string strType = lstLB_Units_Blue.Items[i].ToString().Substring(0, intPointer).Trim();
                    string strRank = lstLB_Units_Blue.Items[i].ToString().Substring(intPointer + 1).Trim();
                    battle.classBattle.enuUnitRanks rank = cLibBattle.getRankFromString(strRank);
                    battle.classBattle.enuUnitTypes unitType = cLibBattle.getTypeFromString(strType);
                    unitArray[i] = new battle.classBattleUnit(unitType, battle.classBattle.enuUnitColors.blue, rank);
                }
                catch (Exception)
                {
                }
                i++;
            }

            battlefield.addUnitsToBattleGround(ref unitArray);
        }

        private void mnuLaunchBattle_Click(object sender, EventArgs e)
        {
            LaunchBattle();
        }

        /// <summary>
        /// Rebuilds the combo box only when the directory listing differs from the cached one.
        /// Lists are compared by length first, then name by name in the order `GetFiles` returns
        /// them. On the first call, when the cache is null, it always rebuilds.
        /// </summary>
        public void testNeedToRebuildCmbLB_Maps()
        {
            string strDir = Directory.GetCurrentDirectory();
            bool rebuildList = false;
            if (strMapFilenames == null)
            {
                strMapFilenames = Directory.GetFiles(strDir, "*.map");
                rebuildList = true;
            }
            else
            {
                string[] tmp = Directory.GetFiles(strDir, "*.map");
                if (strMapFilenames.Length != tmp.Length)
                {
                    strMapFilenames = tmp;
                    rebuildList = true;
                }
                else
                {
                    for (int i = 0; i < strMapFilenames.Length; i++) if (strMapFilenames[i].CompareTo(tmp[i]) != 0)
                        {
                            strMapFilenames = tmp;
                            rebuildList = true;
                        }
                }
            }

            if (rebuildList)
            {
                cmbLB_MapsAvailable.Items.Clear();
                foreach (string strFile in strMapFilenames) cmbLB_MapsAvailable.Items.Add(strFile.Substring(0, strFile.Length - ".map".Length).Replace(strDir + Path.DirectorySeparatorChar, ""));
            }
        }

        /// <summary>
        /// Replaces the battlefield with a fresh one. The user is asked first only when both colour
        /// queues are non-null; otherwise the old battle is stopped silently. Answering No leaves
        /// everything as it was. It then resets the launch screen and shows it.
        /// </summary>
        private void LaunchBattle()
        {
            if (battlefield != null)
            {
                // While both armies are still on the field, the user is asked before the current
                // battle is dropped.
                if (battlefield.Unit_Q[(int)battle.classBattle.enuUnitColors.red] != null &&
                    battlefield.Unit_Q[(int)battle.classBattle.enuUnitColors.blue] != null)
                {
                    if (MessageBox.Show("Quit current battle?", "Are you sure?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        battlefield.killBattle();
                        battlefield.Visible = false;
                        battlefield = new battle.classBattleField(cLibBattle, this);
                    }
                    else return;
                }
                else
                {
                    battlefield.killBattle();
                    battlefield.Visible = false;
                    battlefield = new battle.classBattleField(cLibBattle, this);
                }
            }
            else
            {
                battlefield = new battle.classBattleField(cLibBattle, this);
            }

            // Preview grid size; Go switches it to 55 for the battle view.
            battlefield.intMapGridSize = 29;


            testNeedToRebuildCmbLB_Maps();

            // Defaults are filled only when both lists are empty, which on the constructor's call
            // they always are. Later launches keep the user's armies.
            if (lstLB_Units_Blue.Items.Count <= 0 && lstLB_Units_Red.Items.Count <= 0)
            {
                // The default army for each side: 2 artillery, 5 infantry and 3 cavalry, paired by
                // position with the ranks below, so only the first artillery is a captain.
                battle.classBattle.enuUnitTypes[] unitType = new battle.classBattle.enuUnitTypes[10]
                {
                   battle.classBattle.enuUnitTypes.artillery, battle.classBattle.enuUnitTypes.artillery,
                   battle.classBattle.enuUnitTypes.infantry, battle.classBattle.enuUnitTypes.infantry, battle.classBattle.enuUnitTypes.infantry,
                   battle.classBattle.enuUnitTypes.infantry, battle.classBattle.enuUnitTypes.infantry, battle.classBattle.enuUnitTypes.cavalry,
                   battle.classBattle.enuUnitTypes.cavalry, battle.classBattle.enuUnitTypes.cavalry
                };
                battle.classBattle.enuUnitRanks[] unitRank = new battle.classBattle.enuUnitRanks[10]
                {
                   battle.classBattle.enuUnitRanks.captain, battle.classBattle.enuUnitRanks.lieutenant, battle.classBattle.enuUnitRanks.lieutenant,
                   battle.classBattle.enuUnitRanks.lieutenant, battle.classBattle.enuUnitRanks.lieutenant, battle.classBattle.enuUnitRanks.lieutenant,
                   battle.classBattle.enuUnitRanks.lieutenant, battle.classBattle.enuUnitRanks.lieutenant, battle.classBattle.enuUnitRanks.lieutenant,
                   battle.classBattle.enuUnitRanks.lieutenant
                };
                for (int i = 0; i < 10; i++)
                {
                    strBlueUnits[i] = unitType[i].ToString() + ", " + unitRank[i].ToString();
                    strRedUnits[i] = unitType[i].ToString() + ", " + unitRank[i].ToString();
                }
                reorderUnits(ref strBlueUnits);
                reorderUnits(ref strRedUnits);
                setLstUnits(ref lstLB_Units_Blue, strBlueUnits);
                setLstUnits(ref lstLB_Units_Red, strRedUnits);
            }

            grbLB_RedInvasionDirection.Width = grbLB_Units_Red_Control.Width;
            grbLB_RedInvasionDirection.Text = "Dir";
            grbLB_RedInvasionDirection.BackColor = Color.White;
            // This 80x95 size holds only until the `Resize` at the end, which gives the group the
            // red controller group's size.
            grbLB_RedInvasionDirection.Width = 80;
            grbLB_RedInvasionDirection.Height = grbLB_RedInvasionDirection.Width + 15;

            if (lblRedInvasionDirLabels == null)
            {
                // Each `classDirLabel` carries its direction in `myDir`, and its text drops the
                // "Red_" prefix, e.g. "Red_N" shows "N".
                lblRedInvasionDirLabels = new Label[(int)battle.classBattle.enuInitialUnitLocDirIndices._num_RedInitialLocIndices];
                for (battle.classBattle.enuInitialUnitLocDirIndices index = battle.classBattle.enuInitialUnitLocDirIndices.Red_N;
                    (int)index < (int)(battle.classBattle.enuInitialUnitLocDirIndices._num_RedInitialLocIndices); index = index + 1)
                {
                    battle.classDirLabel lbl = new battle.classDirLabel();
                    grbLB_RedInvasionDirection.Controls.Add(lbl);
                    lbl.Visible = true;
                    lbl.AutoSize = true;
                    lbl.myDir = index;
                    lbl.Text = index.ToString().Replace("Red_", "");
                    lbl.BackColor = Color.Red;
                    lbl.Click += dirLabel_Click;
                    lbl.MouseEnter += dirLabel_MouseEnter;
                    lbl.MouseLeave += dirLabel_MouseLeave;
                    lblRedInvasionDirLabels[(int)index] = lbl;
                }
            }
            resetInvasionDirectionControlLabels();

            // Loads the map at index 0 into the new battlefield's preview. Selecting index 0 raises
            // SelectedIndexChanged only when it was not already selected, so the handler is then
            // called directly.
            if (cmbLB_MapsAvailable.Items.Count > 0)
            {
                if (cmbLB_MapsAvailable.SelectedIndex == 0) cmbLB_MapsAvailable_SelectedIndexChanged(cmbLB_MapsAvailable, EventArgs.Empty);
                else cmbLB_MapsAvailable.SelectedIndex = 0;
            }

            // `BringToFront` keeps the panel above `pnlBattleContainer`, which stays laid out
            // behind it.
            grbLaunchBattle.Visible = true;
            grbLaunchBattle.BringToFront();

            Resize();
        }

        /// <summary>
        /// Restores colours when the pointer leaves: the selected direction shows black with red
        /// text, the others red with black text.
        /// </summary>
        private void dirLabel_MouseLeave(object sender, EventArgs e)
        {
            battle.classDirLabel lbl = (battle.classDirLabel)sender;
            if ((int)lbl.myDir == intRedLaunchDirIndex)
            {
                lbl.BackColor = Color.Black;
                lbl.ForeColor = Color.Red;
            }
            else
            {
                lbl.BackColor = Color.Red;
                lbl.ForeColor = Color.Black;
            }
        }

        private void dirLabel_MouseEnter(object sender, EventArgs e)
        {
            battle.classDirLabel lbl = (battle.classDirLabel)sender;
            lbl.BackColor = Color.Black;
            lbl.ForeColor = Color.Purple;
        }

        /// <summary>
        /// Resets only the previously selected label. The clicked label keeps its hover colours
        /// until `MouseLeave` gives it the selected look.
        /// </summary>
        private void dirLabel_Click(object sender, EventArgs e)
        {
            lblRedInvasionDirLabels[intRedLaunchDirIndex].BackColor = Color.Red;
            lblRedInvasionDirLabels[intRedLaunchDirIndex].ForeColor = Color.Black;
            battle.classDirLabel lbl = (battle.classDirLabel)sender;
            intRedLaunchDirIndex = (int)lbl.myDir;
        }

        /// <summary>
        /// Builds the full path only to check that the file exists, then passes the bare file name
        /// to `loadBattleField`. It adds the battlefield to the preview container and hides its
        /// debug and end-turn buttons there.
        /// </summary>
        private void cmbLB_MapsAvailable_SelectedIndexChanged(object sender, EventArgs e)
        {
            string strMapFile = cmbLB_MapsAvailable.SelectedItem.ToString() + ".map";
            string strDir = Directory.GetCurrentDirectory();
            string strMapPath = strDir + Path.DirectorySeparatorChar + strMapFile;

            if (File.Exists(strMapPath))
            {
                battlefield.loadBattleField(strMapFile);
                pnlLB_Map_Container.Controls.Add(battlefield);
                battlefield.btnDebug.Visible = false;
                battlefield.btnEndTurn.Visible = false;
                battlefield.Visible = true;
            }

        }

        /// <summary>
        /// Order matters here. Adding the battlefield to `pnlBattleContainer` takes it out of the
        /// preview container, and the launch panel must be hidden before `Resize` so the
        /// battle-mode branch sizes it to the form.
        /// </summary>
        private void btnBL_Go_Click(object sender, EventArgs e)
        {
            battlefield.Control_Blue = rdbLB_Units_Blue_Control_Computer.Checked ? battle.classBattle.enuColorControlledBy.computer : battle.classBattle.enuColorControlledBy.player;
            battlefield.Control_Red = rdbLB_Units_Red_Control_Computer.Checked ? battle.classBattle.enuColorControlledBy.computer : battle.classBattle.enuColorControlledBy.player;

            addBlueUnits(ref battlefield);
            addRedUnits(ref battlefield);

            pnlBattleContainer.Controls.Add(battlefield);

            grbLaunchBattle.Visible = false;
            battlefield.intMapGridSize = 55;

            Resize();
            battlefield.setScrollBarLocations();
            battlefield.displayMap();
            battlefield.PlaceMap();
            // `launchBattle` runs on the next timer tick, one second later, after the map has been
            // placed.
            tmrLaunchDelay.Enabled = true;
        }

        private void tmrLaunchDelay_Tick(object sender, EventArgs e)
        {
            tmrLaunchDelay.Enabled = false;
            battlefield.launchBattle();
        }

        /// <summary>
        /// A selected row 0–9 edits that unit. With no selection (index -1), a new unit is offered
        /// only while the list has fewer than 10 entries. The list is redrawn from the array
        /// `editUnit` may have replaced.
        /// </summary>
        private void lstLB_Units_Red_Click(object sender, EventArgs e)
        {
            int index = lstLB_Units_Red.SelectedIndex;

            if ((index < 10 && index >= 0) ||
                (index < 0 && lstLB_Units_Red.Items.Count < 10))
            {
                editUnit(ref strRedUnits, index);
                setLstUnits(ref lstLB_Units_Red, strRedUnits);
            }

        }

        private void lstLB_Units_Blue_Click(object sender, EventArgs e)
        {
            int index = lstLB_Units_Blue.SelectedIndex;

            if (index < 10 && index >= 0
                || index < 0 && lstLB_Units_Blue.Items.Count < 10)
            {
                editUnit(ref strBlueUnits, index);
                setLstUnits(ref lstLB_Units_Blue, strBlueUnits);
            }
        }

        /// <summary>
        /// Clears and refills the list from every array entry, so the array alone decides the list
        /// contents.
        /// </summary>
        private void setLstUnits(ref ListBox lstBox, string[] strText)
        {
            lstBox.Items.Clear();
            for (int i = 0; i < strText.Length; i++)
                lstBox.Items.Add(strText[i]);
        }

        /// <summary>
        /// Pairs a unit string with its sort key for `reorderUnits`.
        /// </summary>
        public class classReorderUnits
        {
            public string strUnitDescription;
            public int intValue;
        }

        /// <summary>
        /// Sorts the strings in place, descending by key = 100 × type value + rank value, using a
        /// selection sort that picks the largest remaining key. For example, type 2 rank 1 (201)
        /// comes before type 1 rank 5 (105). Every entry must be non-null and contain a comma.
        /// </summary>
        private void reorderUnits(ref string[] strText)
        {
            classReorderUnits[] myUnits = new classReorderUnits[strText.Length];

            for (int index = 0; index < strText.Length; index++)
            {
                int intPointer = strText[index].IndexOf(",");
                string strType = strText[index].Substring(0, intPointer).Trim();
                string strRank = strText[index].Substring(intPointer + 1).Trim();

                myUnits[index] = new classReorderUnits();
                myUnits[index].strUnitDescription = strText[index];
                myUnits[index].intValue = 100 * (int)(cLibBattle.getTypeFromString(strType)) + (int)(cLibBattle.getRankFromString(strRank));
            }

            classReorderUnits tmp = new classReorderUnits();
            for (int index1 = 0; index1 < myUnits.Length - 1; index1++)
            {
                int intMinIndex = index1;
                for (int index2 = index1 + 1; index2 < myUnits.Length; index2++)
                {
                    if (myUnits[index2].intValue > myUnits[intMinIndex].intValue) intMinIndex = index2;
                }

                if (index1 != intMinIndex)
                {
                    tmp = myUnits[index1];
                    myUnits[index1] = myUnits[intMinIndex];
                    myUnits[intMinIndex] = tmp;
                }
            }

            for (int index1 = 0; index1 < myUnits.Length; index1++)
                strText[index1] = myUnits[index1].strUnitDescription;
        }


        /// <summary>
        /// Runs dialogs until the user commits, cancels or gives an unrecognised answer. For an
        /// existing row it first offers Edit/Delete/Cancel, then asks for type, rank and a
        /// Yes/No/Cancel confirmation. Yes overwrites the row or appends a new one. Every exit
        /// re-sorts the array.
        /// </summary>
        private void editUnit(ref string[] strText, int intSelectedIndex)
        {
            while (true)
            {
                string[] strTypes = new string[3];
                // Button captions come from each enum value from `cavalry` up to the count marker,
                // stored at the value's int position.
                for (battle.classBattle.enuUnitTypes tType = battle.classBattle.enuUnitTypes.cavalry; tType < battle.classBattle.enuUnitTypes._num_UnitTypes; tType++)
                    strTypes[(int)tType] = tType.ToString();

                string[] strRanks = new string[6];
                for (battle.classBattle.enuUnitRanks rank = battle.classBattle.enuUnitRanks.lieutenant; rank < battle.classBattle.enuUnitRanks._numUnitRanks; rank++)
                    strRanks[(int)rank] = rank.ToString();

                string strType = "", strRank = "";

                // An index outside the array, such as -1 from an unselected list, means a new unit
                // is being created.
                Boolean isEditing = intSelectedIndex < strText.Length && intSelectedIndex >= 0;
                if (isEditing)
                {
                    Boolean bolDone = false;
                    string[] intButtons = { "Edit", "Delete", "Cancel" };
                    using (classMessageBox myMessageBox = new classMessageBox("Edit :" + strText[intSelectedIndex], "Do you want to edit or delete this unit?", intButtons))
                    {
                        int intMinWidth = 300;
                        myMessageBox.Owner = this;
                        myMessageBox.Width = (myMessageBox.Width < intMinWidth ? intMinWidth : myMessageBox.Width);
                        myMessageBox.ShowDialog();

                        switch (myMessageBox.Reply)
                        {
                            case "Delete":
                                // Delete shifts later entries down one place, then shrinks the
                                // array by one, replacing the caller's array through `ref`.
                                for (int index = intSelectedIndex; index < strText.Length - 1; index++)
                                    strText[index] = strText[index + 1];
                                Array.Resize(ref strText, strText.Length - 1);
                                bolDone = true;
                                break;
                            case "Cancel":
                                bolDone = true;
                                break;
                        }
                    }
                    // Delete and Cancel end here. Edit, or any other reply, goes on to the type
                    // question.
                    if (bolDone) break;
                }

                using (classMessageBox myMessageBox = new classMessageBox("current : " + (isEditing ? strText[intSelectedIndex] : "new unit"), "What type for this unit?", strTypes))
                {
                    int intMinWidth = 300;
                    myMessageBox.Owner = this;
                    myMessageBox.Width = (myMessageBox.Width < intMinWidth ? intMinWidth : myMessageBox.Width);
                    myMessageBox.ShowDialog();
                    strType = myMessageBox.Reply;
                }

                using (classMessageBox myMessageBox = new classMessageBox("current : " + (isEditing ? strText[intSelectedIndex] : "new unit"), "What Rank for this unit?", strRanks))
                {
                    int intMinWidth = 400;
                    myMessageBox.Owner = this;
                    myMessageBox.Width = (myMessageBox.Width < intMinWidth ? intMinWidth : myMessageBox.Width);
                    myMessageBox.ShowDialog();
                    strRank = myMessageBox.Reply;
                }

                // An answer that maps to neither a type nor a rank ends editing with no change.
                // The getters return the count markers in that case.
                if (cLibBattle.getTypeFromString(strType) == battle.classBattle.enuUnitTypes._num_UnitTypes ||
                    cLibBattle.getRankFromString(strRank) == battle.classBattle.enuUnitRanks._numUnitRanks)
                {
                    break;
                }

                string strQuestion = strType + ", " + strRank;
                string strTitle = "";
                string strWording = "";
                string[] intReplies = { "Yes", "No", "Cancel" };

                if (intSelectedIndex < strText.Length && intSelectedIndex >= 0)
                {
                    strWording = "Do you want to edit " + strText[intSelectedIndex] + " to " + strQuestion + "?";
                    strTitle = "Edit Unit";
                }
                else
                {
                    strWording = "Do you want to create a new unit " + strQuestion + "?";
                    strTitle = "Create new unit";
                }

                string strAnswer = "";
                using (classMessageBox myMessageBox = new classMessageBox(strTitle, strWording, intReplies))
                {
                    int intMinWidth = 300;
                    myMessageBox.Owner = this;
                    myMessageBox.Width = (myMessageBox.Width < intMinWidth ? intMinWidth : myMessageBox.Width);
                    myMessageBox.ShowDialog();
                    strAnswer = myMessageBox.Reply;
                }

                switch (strAnswer.ToUpper())
                {
                    case "CANCEL":
                        // A break inside the switch leaves only the switch. The break after it
                        // ends the loop, so Cancel and Yes both finish editing.
                        break;
                    case "YES":
                        if (intSelectedIndex < strText.Length && intSelectedIndex >= 0)
                        {
                            strText[intSelectedIndex] = strQuestion;
                            break;
                        }
                        else
                        {
                            Array.Resize(ref strText, strText.Length + 1);
                            strText[strText.Length - 1] = strQuestion;
                            break;
                        }
                    case "NO":
                        // No restarts the whole sequence, including the Edit/Delete question for
                        // an existing row.
                        continue;
                }
                break;
            }

            // Also runs after a delete or cancel, so the array is always left sorted.
            reorderUnits(ref strText);
        }
    }
}
