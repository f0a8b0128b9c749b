/*
 * Form for editing a grid of terrain cells laid out in offset columns, where even-numbered columns
 * sit half a cell lower, plus ten blue launch points and eight sets of ten red launch points. The
 * grid lives in TerrainColumns as columns of cells: resizeMap rebuilds it and the launch points,
 * and displayMap repaints every cell into a bitmap shown by a picture box inside a panel that the
 * two scroll bars shift. Mouse movement tracks the hovered cell in udrMouseHoverIndex, and clicks
 * act on that cell according to mode and DrawingStyle: painting one cell, toggling a brush, flood
 * filling, or moving a launch point slot. A companion classEditControls form supplies the selected
 * terrain, slot counters and size controls, and is recreated whenever it is disposed unless this
 * form is going away. The File menu saves and loads the map with BinaryFormatter as sizes, one
 * letter string per row, and launch point coordinates, always in the same fixed order.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace battle
{
    /// <summary>
    /// Holds all editor state itself; the grid, the launch arrays and the drawing surface gr are
    /// shared by the handlers below, so any method that draws assumes gr already targets the
    /// current map bitmap.
    /// </summary>
    public class classMapEditor : Form
    {
        /// <summary>
        /// Container whose Left and Top the scroll handlers move; displayMap sizes it to match the
        /// map bitmap, and the picture box fills it.
        /// </summary>
        Panel pnlMap = new Panel();
        /// <summary>
        /// Indexed as TerrainColumns[x].Rows[y]; resizeMap makes it Width columns of Height cells,
        /// each cell with its own classInitUnitLoc.
        /// </summary>
        public classMapEditor.class2DTerrain[] TerrainColumns;
        /// <summary>
        /// Map size in cells; the constructor and initMap overwrite this start value with 15 by 15,
        /// and Load replaces it with the sizes read from the file.
        /// </summary>
        public Size szMapSize = new Size(10, 10);
        /// <summary>
        /// Pixel edge of one square cell: a cell's left is x times this and its top is y times
        /// this, plus half a cell on even columns.
        /// </summary>
        public int intMapGridSize = 35;
        /// <summary>
        /// Drawing surface used by displayMapLoc; displayMap disposes it and recreates it from each
        /// new bitmap, so it must exist before the first displayMap call.
        /// </summary>
        Graphics gr;
        PictureBox picMap = new PictureBox();
        /// <summary>
        /// Last cell the mouse moved over; clicks act on this cell rather than on the click
        /// position.
        /// </summary>
        public Point udrMouseHoverIndex = new Point();
        public Form callingForm;
        public classBattle cLibBattle;
        public classMapEditor.enuDrawingStyle DrawingStyle = classMapEditor.enuDrawingStyle.singleCell;
        /// <summary>
        /// Companion form that supplies the selected terrain, the blue and red slot counters and
        /// the size controls; it is replaced whenever it is disposed unless the editor is closing.
        /// </summary>
        public classEditControls formEditControls;
        /// <summary>
        /// Pixel top of the map panel when no vertical scrolling is needed; the vertical scroll
        /// math measures the panel offset from it.
        /// </summary>
        const int intVerticalOffset = 40;
        /// <summary>
        /// Scroll bars work on a fixed 0 to 1000 scale independent of map size; resetScrollBars
        /// subtracts LargeChange from this to get Maximum.
        /// </summary>
        const int intScrollBarMax = 1000;
        /// <summary>
        /// Set only by killEditForm, so that disposing the edit form during shutdown does not
        /// create a new one.
        /// </summary>
        private bool bolKillEditForm = false;
        /// <summary>
        /// While true in brush style, every newly hovered cell is painted; each click in brush
        /// style flips it.
        /// </summary>
        public bool bolToggleBrush;
        VScrollBar VSB = new VScrollBar();
        HScrollBar HSB = new HScrollBar();
        /// <summary>
        /// Delays resetScrollBars until a tick after SizeChanged instead of running the layout
        /// inside the event.
        /// </summary>
        Timer tmrSizechange = new Timer();
        /// <summary>
        /// Ten blue launch points; slot i holds the cell for unit index i.
        /// </summary>
        Point[] udrBlueLaunchLocs = new Point[10];
        classInitLaunchDisplayLabel[] lblBlueLaunchLabels = new classInitLaunchDisplayLabel[10];
        /// <summary>
        /// Eight red point sets, one per red direction index, each holding ten points in
        /// dir[index].pt.
        /// </summary>
        classBattle.classRedLaunchLocations udrRedLaunchLocs = new classBattle.classRedLaunchLocations();
        classInitLaunchDisplayLabel[] lblRedLaunchLabels = new classInitLaunchDisplayLabel[10];
        /// <summary>
        /// Which red set a RedLaunchSet click edits and displayRedLaunchLabels shows; it is cast to
        /// the direction enum when a cell is marked.
        /// </summary>
        public int intRedLaunchDirIndex = 0;
        /// <summary>
        /// Chooses what a click on the map does; see picMap_Click.
        /// </summary>
        public classMapEditor.enuModes mode = classMapEditor.enuModes.Drawing;
        public enum enuDrawingStyle
        {
            singleCell,
            brush,
            floodfill
        }
        public enum enuModes
        {
            Drawing,
            RedLaunchSet,
            BlueLaunchSet
        }
        /// <summary>
        /// Launch marker kept in each cell: flag says a launch point occupies the cell, typeLoc
        /// names the blue set or a red direction, and intIndex is the slot from 0 to 9.
        /// </summary>
        public class classInitUnitLoc
        {
            public classBattle.enuInitialUnitLocDirIndices typeLoc;
            public int intIndex;
            public bool flag;
        }
        /// <summary>
        /// One map cell holding its terrain and its launch marker, both created in resizeMap.
        /// </summary>
        public class classMapEditTerrain
        {
            public classBattle.enuTerrainTypes type;
            public classMapEditor.classInitUnitLoc initUnitLoc;
        }
        /// <summary>
        /// One column of cells, indexed by y.
        /// </summary>
        public class class2DTerrain
        {
            public classMapEditor.classMapEditTerrain[] Rows;
        }
        /// <summary>
        /// Restricts what BinaryFormatter may rebuild from a map file to byte and string, the only
        /// two types Save writes.
        /// </summary>
        private class classMapFileBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Any other type name stops deserialization with a SerializationException, so a
                // file holding other objects fails during Load instead of producing them.
                if (typeName == typeof(byte).FullName) return typeof(byte);
                if (typeName == typeof(string).FullName) return typeof(string);
                throw new SerializationException("Unexpected type in map file: " + typeName);
            }
        }
        /// <summary>
        /// Builds the controls and then the map. gr is created before resizeMap because displayMap
        /// disposes the previous graphics before making one for its bitmap, and the size is set to
        /// 15 by 15 before resizeMap so the arrays and launch points use it.
        /// </summary>
        public classMapEditor(classBattle _cLibBattle, Form callingForm_local)
        {
            cLibBattle = _cLibBattle;
            callingForm = callingForm_local;
            Text = "Map Editor";

            Controls.Add(HSB);
            HSB.Visible = true;
            Controls.Add(VSB);
            VSB.Visible = true;
            Controls.Add(pnlMap);
            pnlMap.Visible = true;

            #region SET EVENTS
            tmrSizechange.Tick += tmrSizechange_Tick;
            this.SizeChanged += classMapEditor_SizeChanged;
            this.Disposed += classMapEditor_Disposed;
            VSB.ValueChanged += VSB_ValueChanged;
            HSB.ValueChanged += HSB_ValueChanged;
            #endregion

            // Adds the File menu; it is brought to the front so it stays above the panel.
            setMenuStrip();

            pnlMap.Controls.Add(picMap);
            picMap.Dock = DockStyle.Fill;
            picMap.Visible = true;

            gr = picMap.CreateGraphics();
            szMapSize.Width = 15;
            szMapSize.Height = 15;
            // The edit form exists before the map is built; the click and hover handlers read its
            // selected terrain and counters.
            createEditForm();
            resizeMap();
            displayMap();
            // Lays out the scroll bars for the initial form size and the panel that displayMap has
            // just sized.
            resetScrollBars();

            #region MOUSE EVENTS
            // Once blinkCursor enables the timer, it alternates cursors every 500 ms.
            tmrBlinkCurosr.Interval = 500;
            tmrBlinkCurosr.Tick += tmrBlinkCurosr_Tick;
            picMap.MouseMove += picMap_MouseMove;
            picMap.Click += picMap_Click;
            picMap.Paint += picMap_Paint;
            this.Activated += classMapEditor_Activated;
            #endregion
        }

        private void picMap_Paint(object sender, PaintEventArgs e)
        {
            PictureBox pb = (PictureBox)sender;
        }

        private void classMapEditor_Activated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Converts the pixel position to a cell; positions off the map only refresh the picture
        /// box.
        /// </summary>
        private void picMap_MouseMove(object sender, MouseEventArgs e)
        {
            PictureBox pb = (PictureBox)sender;
            Point udrLoc = determineMapGridLocByObjectLoc(e.X, e.Y);
            if(ptOnMap(udrLoc))
            {
                Text = "(" + udrLoc.X.ToString() + ", " + udrLoc.Y.ToString() + ")";
                // The old cell is redrawn plain and the new one shaded only when the hovered cell
                // changes, so moving inside one cell draws nothing.
                if((udrLoc.X != udrMouseHoverIndex.X)||(udrLoc.Y != udrMouseHoverIndex.Y))
                {
                    displayMapLoc(udrMouseHoverIndex, classBattle.enuTerrainImageSetting.normal);
                    udrMouseHoverIndex = udrLoc;
                    displayMapLoc(udrMouseHoverIndex, classBattle.enuTerrainImageSetting.shaded);
                }
                // While the brush toggle is on, each hovered cell takes the terrain currently
                // selected in the edit form.
                if((DrawingStyle == enuDrawingStyle.brush)&&(bolToggleBrush))
                {
                    TerrainColumns[udrMouseHoverIndex.X].Rows[udrMouseHoverIndex.Y].type = formEditControls.SelectedNewTerrainType;
                }
                showHoverOverTerrainInfo();
            }
            // Refresh repaints the picture box so that drawing done into its bitmap through gr
            // becomes visible.
            pb.Refresh();
        }

        /// <summary>
        /// Draws one cell's terrain image at its pixel position, scaled to an intMapGridSize
        /// square, and ignores points off the map. The image comes from cLibBattle for the cell's
        /// type and the requested setting, for example shaded for the hovered cell.
        /// </summary>
        private void displayMapLoc(Point udrLoc, classBattle.enuTerrainImageSetting terrainImageSetting)
        {
            if (ptOnMap(udrLoc))
            {
                Point udrPos = new Point();
                udrPos.X = getGridMapObjectLeft(udrLoc.X);
                // The top needs the whole point because even columns are shifted down by half a
                // cell.
                udrPos.Y = getGridMapObjectTop(udrLoc);
                gr.DrawImage(
                    cLibBattle.getTerrainImage(TerrainColumns[udrLoc.X].Rows[udrLoc.Y].type, terrainImageSetting),
                    udrPos.X,
                    udrPos.Y,
                    intMapGridSize,
                    intMapGridSize);
            }
        }
        /// <summary>
        /// Scales an image to one cell square.
        /// </summary>
        Image ResizeImage(Image imgInput)
        {
            return ResizeImage(intMapGridSize, imgInput);
        }
        /// <summary>
        /// Passes the side twice to getPos to form the width and height pair that the overload
        /// below reads.
        /// </summary>
        Image ResizeImage(int intSizeSquare, Image imgInput)
        {
            return ResizeImage(cLibBattle.getPos(intSizeSquare, intSizeSquare), imgInput);
        }
        /// <summary>
        /// Creates a new bitmap of the given size from the input, reading X as the width and Y as
        /// the height.
        /// </summary>
        Image ResizeImage(Point udrNewDimensions, Image imgInput)
        {
            return (Image)new Bitmap(imgInput,udrNewDimensions.X,udrNewDimensions.Y);
        }

        /// <summary>
        /// Acts on udrMouseHoverIndex, the cell last set by MouseMove, according to mode. In a
        /// launch mode the click fills the current slot: a cell that already holds any launch
        /// marker is ignored, the slot's previous cell loses its marker, the new cell gains it, and
        /// the slot counter advances with wrap, so slot 9 is followed by slot 0.
        /// </summary>
        private void picMap_Click(object sender, EventArgs e)
        {
            switch(mode)
            {
                case enuModes.Drawing:
                    // Single cell sets the terrain, flood fill replaces the connected area, and
                    // brush toggles painting on mouse move.
                    if (DrawingStyle == enuDrawingStyle.singleCell)
                        TerrainColumns[udrMouseHoverIndex.X].Rows[udrMouseHoverIndex.Y].type = formEditControls.SelectedNewTerrainType;
                    else if (DrawingStyle == enuDrawingStyle.floodfill)
                        floodFill();
                    else if (DrawingStyle == enuDrawingStyle.brush)
                    {
                        bolToggleBrush = !bolToggleBrush;
                        displayBolToggleBrush();
                    }
                    break;
                case enuModes.BlueLaunchSet:
                    // Returning here also skips the picMap.Refresh at the end.
                    if (TerrainColumns[udrMouseHoverIndex.X].Rows[udrMouseHoverIndex.Y].initUnitLoc.flag) return;
                    // Clears the marker first, so the slot's old cell no longer counts as
                    // occupied.
                    resetTerrainInitUnitLoc(udrBlueLaunchLocs[formEditControls.intCurrentBlueLaunchLabelCounter]);
                    udrBlueLaunchLocs[formEditControls.intCurrentBlueLaunchLabelCounter] = udrMouseHoverIndex;
                    setTerrainInitUnitLoc(
                        udrMouseHoverIndex,
                        classBattle.enuInitialUnitLocDirIndices.Blue,
                        formEditControls.intCurrentBlueLaunchLabelCounter);
                    formEditControls.intCurrentBlueLaunchLabelCounter =
                        (formEditControls.intCurrentBlueLaunchLabelCounter + 1) % 10;
                    displayBlueLaunchLabels();
                    break;
                case enuModes.RedLaunchSet:
                    // Same steps as the blue case, but on the point set of the red direction
                    // chosen by intRedLaunchDirIndex.
                    if (TerrainColumns[udrMouseHoverIndex.X].Rows[udrMouseHoverIndex.Y].initUnitLoc.flag) return;
                    resetTerrainInitUnitLoc(
                        udrRedLaunchLocs.dir[intRedLaunchDirIndex].pt[formEditControls.intCurrentRedLaunchLabelCounter]);
                    udrRedLaunchLocs.dir[intRedLaunchDirIndex].pt[formEditControls.intCurrentRedLaunchLabelCounter] = udrMouseHoverIndex;
                    setTerrainInitUnitLoc(
                        udrMouseHoverIndex,
                        (classBattle.enuInitialUnitLocDirIndices)intRedLaunchDirIndex,
                        formEditControls.intCurrentRedLaunchLabelCounter);
                    formEditControls.intCurrentRedLaunchLabelCounter =
                        (formEditControls.intCurrentRedLaunchLabelCounter + 1) % 10;
                    displayRedLaunchLabels();
                    break;
                default:
                    break;
            }
            picMap.Refresh();
        }
        Timer tmrBlinkCurosr = new Timer();
        Cursor cRememberCursor;
        /// <summary>
        /// While true, each tick keeps the timer running; setting it false stops the timer at the
        /// next tick.
        /// </summary>
        public bool bolBlinkCursor;
        /// <summary>
        /// Which cursor the next tick shows: true restores the remembered cursor, false shows the
        /// arrow.
        /// </summary>
        public bool bolBlinkCursorImage;
        /// <summary>
        /// Saves the current cursor so that ticks can alternate between it and the arrow, then
        /// starts the timer.
        /// </summary>
        public void blinkCursor()
        {
            cRememberCursor = this.Cursor;
            bolBlinkCursor = true;
            tmrBlinkCurosr.Enabled = true;
        }
        private void tmrBlinkCurosr_Tick(object sender, EventArgs e)
        {
            // The timer's running state follows bolBlinkCursor, so the tick that stops it still
            // swaps the cursor once more.
            tmrBlinkCurosr.Enabled = bolBlinkCursor;
            if (bolBlinkCursorImage)
                this.Cursor = cRememberCursor;
            else
                this.Cursor = Cursors.Arrow;
            bolBlinkCursorImage = !bolBlinkCursorImage;
        }

        /// <summary>
        /// Clears every cell's marker, then rebuilds every launch point for the current map size
        /// and marks the chosen cells. Red sets lie along each edge or in each corner, and blue
        /// points form a cluster around the map centre. Called from resizeMap, so TerrainColumns
        /// must already hold cells of the current size.
        /// </summary>
        private void initLaunchLocs()
        {
            udrRedLaunchLocs.dir = new classBattle.Point_Array[8];
            // Edge sets are two rows of five centred along the edge. With width 15 the left start
            // is (15 - 5) / 2 = 5, so north points use columns 5 to 9.
            int intArraySpacing = 5;
            int intArrayRedLeftStart = (szMapSize.Width - intArraySpacing) / 2;
            int intArrayRedTopStart = (szMapSize.Height - intArraySpacing) / 2;
            Point udrRedLaunchCornerStart = new Point();
            Point udrRedLaunchCornerDiff = new Point();
            // Corner pattern given as offsets from the corner: indices 0, 1 to 2, 3 to 5 and 6 to
            // 9 lie on diagonals whose offsets sum to 0, 1, 2 and 3, which makes a triangle of ten
            // cells.
            int[] arrNWCornerArrayX = new int[] { 0, 0, 1, 0, 1, 2, 0, 1, 2, 3 };
            int[] arrNWCornerArrayY = new int[] { 0, 1, 0, 2, 1, 0, 3, 2, 1, 0 };
            for (int intX = 0; intX < szMapSize.Width; intX++)
            {
                for (int intY = 0; intY < szMapSize.Height; intY++)
                    TerrainColumns[intX].Rows[intY].initUnitLoc.flag = false;
            }
            // dir is indexed by the enum's integer value, so this loop covers the values below 8,
            // starting at Red_N.
            for (classBattle.enuInitialUnitLocDirIndices eDirIndex = classBattle.enuInitialUnitLocDirIndices.Red_N;
                (int)eDirIndex < 8;
                eDirIndex = eDirIndex + 1)
            {
                udrRedLaunchLocs.dir[(int)eDirIndex] = new classBattle.Point_Array();
                udrRedLaunchLocs.dir[(int)eDirIndex].pt = new Point[10];
                // Only corner directions set a start corner and a step sign; the sign turns the
                // offsets toward the map interior. For Red_SE on a 15 by 15 map, start (14, 14)
                // with step (-1, -1) turns offset (1, 2) into (13, 12).
                switch (eDirIndex)
                {
                    case classBattle.enuInitialUnitLocDirIndices.Red_NE:
                        udrRedLaunchCornerStart.X = szMapSize.Width - 1;
                        udrRedLaunchCornerStart.Y = 0;
                        udrRedLaunchCornerDiff.X = -1;
                        udrRedLaunchCornerDiff.Y = 1;
                        break;
                    case classBattle.enuInitialUnitLocDirIndices.Red_NW:
                        udrRedLaunchCornerStart.X = 0;
                        udrRedLaunchCornerStart.Y = 0;
                        udrRedLaunchCornerDiff.X = 1;
                        udrRedLaunchCornerDiff.Y = 1;
                        break;
                    case classBattle.enuInitialUnitLocDirIndices.Red_SE:
                        udrRedLaunchCornerStart.X = szMapSize.Width - 1;
                        udrRedLaunchCornerStart.Y = szMapSize.Height - 1;
                        udrRedLaunchCornerDiff.X = -1;
                        udrRedLaunchCornerDiff.Y = -1;
                        break;
                    case classBattle.enuInitialUnitLocDirIndices.Red_SW:
                        udrRedLaunchCornerStart.X = 0;
                        udrRedLaunchCornerStart.Y = szMapSize.Height - 1;
                        udrRedLaunchCornerDiff.X = 1;
                        udrRedLaunchCornerDiff.Y = -1;
                        break;
                    default:
                        break;
                }
                for (int intTemp = 0; intTemp < 10; intTemp++)
                {
                    // Slots 0 to 4 sit on the outer row or column, and slots 5 to 9 one cell
                    // inward.
                    int intRow = intTemp >= 5 ? 1 : 0;
                    switch(eDirIndex)
                    {
                        case classBattle.enuInitialUnitLocDirIndices.Red_N:
                            // Slots 5 to 9 subtract the spacing to restart at the same column, so
                            // on width 15 slot 0 is (5, 0) and slot 5 is (5, 1).
                            udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp].X = (intArrayRedLeftStart + intTemp) - (intTemp >= intArraySpacing ? intArraySpacing : 0);
                            udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp].Y = intRow;
                            break;
                        case classBattle.enuInitialUnitLocDirIndices.Red_E:
                            udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp].Y = (intArrayRedTopStart + intTemp) - (intTemp >= intArraySpacing ? intArraySpacing : 0);
                            // East points use the last column and the one before it; south and
                            // west mirror north and east.
                            udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp].X = szMapSize.Width - 1 - intRow;
                            break;
                        case classBattle.enuInitialUnitLocDirIndices.Red_S:
                            udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp].X = (intArrayRedLeftStart + intTemp) - (intTemp >= intArraySpacing ? intArraySpacing : 0);
                            udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp].Y = szMapSize.Height - 1 - intRow;
                            break;
                        case classBattle.enuInitialUnitLocDirIndices.Red_W:
                            udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp].Y = (intArrayRedTopStart + intTemp) - (intTemp >= intArraySpacing ? intArraySpacing : 0);
                            udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp].X = intRow;
                            break;
                        case classBattle.enuInitialUnitLocDirIndices.Red_NE:
                        case classBattle.enuInitialUnitLocDirIndices.Red_SE:
                        case classBattle.enuInitialUnitLocDirIndices.Red_SW:
                        case classBattle.enuInitialUnitLocDirIndices.Red_NW:
                            udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp].X = udrRedLaunchCornerStart.X + udrRedLaunchCornerDiff.X * arrNWCornerArrayX[intTemp];
                            udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp].Y = udrRedLaunchCornerStart.Y + udrRedLaunchCornerDiff.Y * arrNWCornerArrayY[intTemp];
                            break;
                        default:
                            break;
                    }
                    // Each generated point is marked in its cell with its direction and slot.
                    setTerrainInitUnitLoc(udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp], eDirIndex, intTemp);
                }
            }

            // Blue slot 0 takes the cell at half the width and half the height.
            Point udrBlueStart = cLibBattle.getPos(szMapSize.Width / 2, szMapSize.Height / 2);
            // The step taken after placing each slot. Starting from (7, 7) on a 15 by 15 map, the
            // slots become (7, 7), (8, 6), (7, 6), (6, 6), (6, 7), (7, 8), (8, 7), (9, 7), (9, 6)
            // and (8, 5), following the even and odd column rules of getNextPos.
            classBattle.enuDirections[] arrDirections = new classBattle.enuDirections[]
            {
                classBattle.enuDirections.NE,
                classBattle.enuDirections.NW,
                classBattle.enuDirections.SW,
                classBattle.enuDirections.S_,
                classBattle.enuDirections.SE,
                classBattle.enuDirections.NE,
                classBattle.enuDirections.NE,
                classBattle.enuDirections.N_,
                classBattle.enuDirections.NW,
                classBattle.enuDirections.NW
            };
            for (int intTemp = 0; intTemp < udrBlueLaunchLocs.Length; intTemp++)
            {
                udrBlueLaunchLocs[intTemp] = udrBlueStart;
                setTerrainInitUnitLoc(udrBlueStart, classBattle.enuInitialUnitLocDirIndices.Blue, intTemp);
                udrBlueStart = getNextPos(udrBlueStart, arrDirections[intTemp]);
            }
        }
        /// <summary>
        /// Builds a File menu holding Load, Save, New and Quit, each wired to its handler below.
        /// </summary>
        private void setMenuStrip()
        {
            MenuStrip mnu = new MenuStrip();
            ToolStripMenuItem mnuFile = new ToolStripMenuItem("&File");
            mnu.Items.Add(mnuFile);
            mnuFile.Visible = true;
            ToolStripMenuItem mnuLoad = new ToolStripMenuItem("&Load", null, mnuLoad_Click);
            mnuFile.DropDownItems.Add(mnuLoad);
            mnuLoad.Visible = true;

            ToolStripMenuItem mnuSave = new ToolStripMenuItem("&Save", null, mnuSave_Click);
            mnuFile.DropDownItems.Add(mnuSave);
            mnuSave.Visible = true;

            ToolStripMenuItem mnuNew = new ToolStripMenuItem("&New", null, mnuNew_Click);
            mnuFile.DropDownItems.Add(mnuNew);
            mnuNew.Visible = true;

            ToolStripMenuItem mnuQuit = new ToolStripMenuItem("&Quit", null, mnuQuit_Click);
            mnuFile.DropDownItems.Add(mnuQuit);
            mnuQuit.Visible = true;

            this.Controls.Add(mnu);
            mnu.Visible = true;
            mnu.BringToFront();
        }

        /// <summary>
        /// Disposing the form raises Disposed, which also disposes the edit form through
        /// killEditForm.
        /// </summary>
        private void mnuQuit_Click(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Resets the editor to a 15 by 15 map of grass.
        /// </summary>
        private void mnuNew_Click(object sender, EventArgs e)
        {
            initMap();
        }

        /// <summary>
        /// Writes, in this order: width and height as bytes, one string per row, 160 bytes for the
        /// eight red sets of ten points as X then Y, and 20 bytes for the ten blue points. Load
        /// reads the same sequence, so the two must change together.
        /// </summary>
        private void mnuSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = Directory.GetCurrentDirectory();
            sfd.Filter = "Map files (*.map)|*.map";
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                string strFilename = sfd.FileName;
                // When the name has an extension, it is dropped and ".map" is appended. Example:
                // "level.map" becomes "level" and then "level.map" again.
                if (Path.HasExtension(strFilename)) strFilename = Path.ChangeExtension(strFilename, null);
                strFilename += ".map";
                BinaryFormatter bf = new BinaryFormatter();                
                Stream fs = new FileStream(strFilename, FileMode.Create);
                // Each size and coordinate is cast to a byte, so the format holds values from 0 to
                // 255.
                bf.Serialize(fs, (byte)szMapSize.Width);
                bf.Serialize(fs, (byte)szMapSize.Height);
                // Rows are written top to bottom, and each string has one character per column,
                // left to right.
                for (int intY = 0; intY < szMapSize.Height; intY++)
                {
                    string strRow = "";
                    for (int intX = 0; intX < szMapSize.Width; intX++)
                    {
                        // The character is the first letter of the terrain enum name, upper-cased.
                        // Load turns it back by its position in "GFRWMC", so a type survives a
                        // save and load only if its name starts with the letter at the position
                        // equal to its enum value.
                        strRow += TerrainColumns[intX].Rows[intY].type.ToString().Substring(0, 1).ToUpper();
                    }
                    bf.Serialize(fs, strRow);
                }
                for (classBattle.enuInitialUnitLocDirIndices eDirIndex = classBattle.enuInitialUnitLocDirIndices.Red_N; (int)eDirIndex < 8; eDirIndex = eDirIndex + 1)
                {
                    for (int intTemp = 0; intTemp < 10; intTemp++)
                    {
                        // (int)(byte)eDirIndex gives the same index as (int) for the values below
                        // 8 used here.
                        bf.Serialize(fs, (byte)udrRedLaunchLocs.dir[(int)(byte)eDirIndex].pt[intTemp].X);
                        bf.Serialize(fs, (byte)udrRedLaunchLocs.dir[(int)(byte)eDirIndex].pt[intTemp].Y);
                    }
                }
                for (int intTemp = 0; intTemp < 10; intTemp++)
                {
                    bf.Serialize(fs, (byte)udrBlueLaunchLocs[intTemp].X);
                    bf.Serialize(fs, (byte)udrBlueLaunchLocs[intTemp].Y);
                }
                fs.Close();
            }
        }
        /// <summary>
        /// Clears only the flag; typeLoc and intIndex keep their old values.
        /// </summary>
        public void resetTerrainInitUnitLoc(Point udrLoc)
        {
            TerrainColumns[udrLoc.X].Rows[udrLoc.Y].initUnitLoc.flag = false;
        }
        /// <summary>
        /// Uses the edit form's current slot counter for the given set: the blue counter for Blue
        /// and the red counter for any other value.
        /// </summary>
        public void setTerrainInitUnitLoc(Point udrLoc, classBattle.enuInitialUnitLocDirIndices initUnitLocType)
        {
            setTerrainInitUnitLoc(
                udrLoc,
                initUnitLocType,
                (initUnitLocType == classBattle.enuInitialUnitLocDirIndices.Blue ?
                    formEditControls.intCurrentBlueLaunchLabelCounter :
                    formEditControls.intCurrentRedLaunchLabelCounter));
        }
        /// <summary>
        /// Marks one cell as the launch point for slot intIndex of set initUnitLocType; the point
        /// has to lie on the map, since it indexes TerrainColumns directly.
        /// </summary>
        public void setTerrainInitUnitLoc(Point udrLoc, classBattle.enuInitialUnitLocDirIndices initUnitLocType, int intIndex)
        {
            TerrainColumns[udrLoc.X].Rows[udrLoc.Y].initUnitLoc.flag = true;
            TerrainColumns[udrLoc.X].Rows[udrLoc.Y].initUnitLoc.intIndex = intIndex;
            TerrainColumns[udrLoc.X].Rows[udrLoc.Y].initUnitLoc.typeLoc = initUnitLocType;
        }

    /// <summary>
    /// Reads the sequence that Save writes. Deserialize throws when the stream ends early or,
    /// through the binder, meets another type, and fields already read keep their new values.
    /// </summary>
    private void mnuLoad_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.InitialDirectory = Directory.GetCurrentDirectory();
            ofd.Filter = "map files (*.map)|*.map";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                string strFilename = ofd.FileName;
                if (File.Exists(strFilename))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    // The binder limits the types Deserialize will create to byte and string.
                    bf.Binder = new classMapFileBinder();
                    if (File.Exists(strFilename))
                    {
                        using Stream fs = new FileStream(strFilename, FileMode.Open);
                        szMapSize.Width = (byte)bf.Deserialize(fs);
                        szMapSize.Height = (byte)bf.Deserialize(fs);
                        // Copies the sizes read from the file to the edit form's numeric controls.
                        formEditControls.nudHeight.Value = szMapSize.Height;
                        formEditControls.nudWidth.Value = szMapSize.Width;
                        // One more slot than there are rows is allocated; the height is then taken
                        // back as Length - 1, which is the same value read from the file.
                        string[] arrayStr = new string[szMapSize.Height + 1];
                        for (int intY = 0; intY < szMapSize.Height; intY ++)
                        {
                            arrayStr[intY] = ((string)bf.Deserialize(fs)).ToUpper();
                        }

                        if (arrayStr != null && arrayStr.Length > 0)
                        {
                            szMapSize.Height = arrayStr.Length - 1;
                            if (arrayStr[0].Length > 0)
                            {
                                string strValidRowTerrain = "GFRWMC";
                                // Width comes from the length of the first row string, replacing
                                // the width byte read earlier.
                                szMapSize.Width = arrayStr[0].Length;
                                Array.Resize(ref TerrainColumns, szMapSize.Width + 1);
                                for (int intX = 0; intX < szMapSize.Width; intX++)
                                {
                                    Array.Resize(ref TerrainColumns[intX].Rows, szMapSize.Height);
                                    for (int intY = 0; intY < szMapSize.Height; intY++)
                                    {
                                        // Each letter's position in this string becomes the
                                        // terrain enum value: the first letter yields 0, the
                                        // second 1, and a letter not in the string yields -1.
                                        int intTerrainRow = strValidRowTerrain.IndexOf(arrayStr[intY].Substring(intX, 1));
                                        TerrainColumns[intX].Rows[intY].type = (classBattle.enuTerrainTypes)intTerrainRow;
                                        // Every cell's launch marker is cleared here.
                                        TerrainColumns[intX].Rows[intY].initUnitLoc.flag = false;
                                    }
                                }
                            }
                            displayMap();
                        }
                        // Launch points follow the rows in the stream: eight red sets of ten X, Y
                        // byte pairs, then ten blue pairs.
                        for (classBattle.enuInitialUnitLocDirIndices eDirIndex = classBattle.enuInitialUnitLocDirIndices.Red_N; (int)eDirIndex < 8; eDirIndex = eDirIndex + 1)
                        {
                            for (int intTemp = 0; intTemp < 10; intTemp++)
                            {
                                udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp].X = (byte)bf.Deserialize(fs);
                                udrRedLaunchLocs.dir[(int)eDirIndex].pt[intTemp].Y = (byte)bf.Deserialize(fs);
                            }
                        }
                        for (int intTemp = 0; intTemp < 10; intTemp++)
                        {
                            udrBlueLaunchLocs[intTemp].X = (byte)bf.Deserialize(fs);
                            udrBlueLaunchLocs[intTemp].Y = (byte)bf.Deserialize(fs);
                        }
                        fs.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Disposing the edit form makes formEditControls_Disposed create a new one, since
        /// bolKillEditForm is still false; resizeMap then rebuilds the cells and launch points
        /// before every cell is set to grass.
        /// </summary>
        private void initMap()
        {
            szMapSize.Width = 15;
            szMapSize.Height = 15;
            formEditControls.Dispose();
            resizeMap();
            for(int intX = 0; intX < szMapSize.Width; intX++)
            {
                for(int intY = 0; intY < szMapSize.Height; intY++)
                    TerrainColumns[intX].Rows[intY].type = classBattle.enuTerrainTypes.grass;
            }
            displayMap();
        }

        /// <summary>
        /// Disposes the edit form together with the map editor.
        /// </summary>
        private void classMapEditor_Disposed(object sender, EventArgs e)
        {
            killEditForm();
        }

        /// <summary>
        /// Each size change only enables the timer; its tick turns the timer off and lays out the
        /// scroll bars once.
        /// </summary>
        private void classMapEditor_SizeChanged(object sender, EventArgs e)
        {
            tmrSizechange.Enabled = true;
        }

        private void tmrSizechange_Tick(object sender, EventArgs e)
        {
            tmrSizechange.Enabled = false;
            resetScrollBars();
        }

        /// <summary>
        /// Subscribes to Disposed so that an edit form that gets disposed is replaced.
        /// </summary>
        private void createEditForm()
        {
            formEditControls = new classEditControls(this, ref cLibBattle);
            formEditControls.Disposed += formEditControls_Disposed;
        }

        /// <summary>
        /// Replaces every column and cell with new ones, so all terrain reverts to the enum's
        /// default value and all markers are cleared, then redraws and regenerates the launch
        /// points. Each new column starts with Rows null, and Array.Resize turns that into a new
        /// array of Height slots.
        /// </summary>
        public void resizeMap()
        {
            Array.Resize(ref TerrainColumns, szMapSize.Width);
            for (int intX = 0; intX < TerrainColumns.Length; intX++)
            {
                TerrainColumns[intX] = new class2DTerrain();
                class2DTerrain row = TerrainColumns[intX];
                Array.Resize(ref row.Rows, szMapSize.Height);
                for(int intY = 0; intY < row.Rows.Length; intY++)
                {
                    row.Rows[intY] = new classMapEditTerrain();
                    row.Rows[intY].initUnitLoc = new classInitUnitLoc();
                }
            }
            // Launch points are generated after the cells exist, because initLaunchLocs writes
            // markers into them.
            displayMap();
            initLaunchLocs();
        }

        /// <summary>
        /// Creates a bitmap of Width times the cell size by (Height + 0.5) times the cell size; the
        /// extra half cell holds the lower end of the shifted even columns, so 15 by 15 at 35 gives
        /// 525 by 542. The bitmap becomes the picture box image, the previous image and graphics
        /// are disposed, gr is pointed at the new bitmap, and every cell is drawn plain.
        /// </summary>
        public void displayMap()
        {
            Bitmap bmp = new Bitmap(szMapSize.Width * intMapGridSize, (int)((szMapSize.Height + 0.5) * intMapGridSize));
            Image imgOld = picMap.Image;
            picMap.Image = (Image)bmp;
            if (imgOld != null) imgOld.Dispose();
            gr.Dispose();
            gr = Graphics.FromImage(bmp);
            // Skips cell drawing while the grid has no cells yet.
            if (TerrainColumns != null && TerrainColumns[0].Rows != null)
            {
                for (int intY = 0; intY < szMapSize.Height; intY++)
                {
                    for (int intX = 0; intX < szMapSize.Width; intX++)
                    {
                        Point udrPos = cLibBattle.getPos(intX, intY);
                        displayMapLoc(udrPos, classBattle.enuTerrainImageSetting.normal);
                    }
                }
            }
            // The panel takes the bitmap's size; resetScrollBars uses it to decide whether
            // scrolling is needed.
            pnlMap.BackColor = Color.Black;
            pnlMap.Width = szMapSize.Width * intMapGridSize;
            pnlMap.Height = (int)((szMapSize.Height + 0.5) * intMapGridSize);
        }
        /// <summary>
        /// Scales the terrain image to a third of a cell, 11 pixels at size 35, and wraps its icon
        /// handle in a Cursor; the bitmap is disposed once the handle exists.
        /// </summary>
        public Cursor getTerrainTypeCursor(classBattle.enuTerrainTypes terrainType)
        {
            Bitmap bt = new Bitmap(cLibBattle.getTerrainImage(terrainType), intMapGridSize / 3, intMapGridSize / 3);
            IntPtr ptr = bt.GetHicon();
            bt.Dispose();
            return new Cursor(ptr);
        }
        /// <summary>
        /// Shows the brush state: red radio text and a terrain cursor while painting, and the No
        /// cursor while painting is paused.
        /// </summary>
        private void displayBolToggleBrush()
        {
            formEditControls.rdbDrawingStyleBrush.ForeColor = (bolToggleBrush ? Color.Red : Color.Black);
            this.Cursor = (bolToggleBrush ? getTerrainTypeCursor(formEditControls.SelectedNewTerrainType) : Cursors.No);
        }

        /// <summary>
        /// Same mode dispatch as picMap_Click, without the final picture box refresh.
        /// </summary>
        private void picMap_MouseClick(object sender, MouseEventArgs e)
        {
            switch (mode)
            {
                case enuModes.Drawing:
                    if (DrawingStyle == enuDrawingStyle.singleCell)
                        TerrainColumns[udrMouseHoverIndex.X].Rows[udrMouseHoverIndex.Y].type = formEditControls.SelectedNewTerrainType;
                    else if (DrawingStyle == enuDrawingStyle.floodfill)
                        floodFill();
                    else if (DrawingStyle == enuDrawingStyle.brush)
                    {
                        bolToggleBrush = !bolToggleBrush;
                        displayBolToggleBrush();
                    }
                    break;
                case enuModes.BlueLaunchSet:
                    if (TerrainColumns[udrMouseHoverIndex.X].Rows[udrMouseHoverIndex.Y].initUnitLoc.flag) return;
                    resetTerrainInitUnitLoc(udrBlueLaunchLocs[formEditControls.intCurrentBlueLaunchLabelCounter]);
                    udrBlueLaunchLocs[formEditControls.intCurrentBlueLaunchLabelCounter] = udrMouseHoverIndex;
                    setTerrainInitUnitLoc(
                        udrMouseHoverIndex,
                        classBattle.enuInitialUnitLocDirIndices.Blue,
                        formEditControls.intCurrentBlueLaunchLabelCounter);
                    formEditControls.intCurrentBlueLaunchLabelCounter =
                        (formEditControls.intCurrentBlueLaunchLabelCounter + 1) % 10;
                    displayBlueLaunchLabels();
                    break;
                case enuModes.RedLaunchSet:
                    if (TerrainColumns[udrMouseHoverIndex.X].Rows[udrMouseHoverIndex.Y].initUnitLoc.flag) return;
                    resetTerrainInitUnitLoc(
                        udrRedLaunchLocs.dir[intRedLaunchDirIndex].pt[formEditControls.intCurrentRedLaunchLabelCounter]);
                    udrRedLaunchLocs.dir[intRedLaunchDirIndex].pt[formEditControls.intCurrentRedLaunchLabelCounter] = udrMouseHoverIndex;
                    setTerrainInitUnitLoc(
                        udrMouseHoverIndex,
                        (classBattle.enuInitialUnitLocDirIndices)intRedLaunchDirIndex,
                        formEditControls.intCurrentRedLaunchLabelCounter);
                    formEditControls.intCurrentRedLaunchLabelCounter =
                        (formEditControls.intCurrentRedLaunchLabelCounter + 1) % 10;
                    displayRedLaunchLabels();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The flag must be set before Dispose, because disposing raises formEditControls_Disposed,
        /// which would otherwise create a new edit form.
        /// </summary>
        private void killEditForm()
        {
            bolKillEditForm = true;
            formEditControls.Dispose();
        }
        
        /// <summary>
        /// Recreates the edit form whenever it is disposed, unless the editor itself is shutting
        /// down.
        /// </summary>
        private void formEditControls_Disposed(object sender, EventArgs e)
        {
            if (bolKillEditForm) return;
            createEditForm();
        }

        /// <summary>
        /// True only for cells inside 0 to Width - 1 and 0 to Height - 1;
        /// determineMapGridLocByObjectLoc returns Width or Height for positions past the map, and
        /// this rejects them.
        /// </summary>
        private bool ptOnMap(Point udrLoc)
        {
            return (
                (udrLoc.X >= 0)
                && (udrLoc.X < szMapSize.Width)
                && (udrLoc.Y >= 0)
                && (udrLoc.Y < szMapSize.Height));
        }

        /// <summary>
        /// Writes the hovered cell and its terrain name into the edit form's info label.
        /// </summary>
        private void showHoverOverTerrainInfo()
        {
            if(ptOnMap(udrMouseHoverIndex))
                formEditControls.lblMouseInfo.Text =
                    "(" + udrMouseHoverIndex.X.ToString() + ", " +
                    udrMouseHoverIndex.Y.ToString() + ") : " +
                    TerrainColumns[udrMouseHoverIndex.X].Rows[udrMouseHoverIndex.Y].type.ToString();
        }

        /// <summary>
        /// Places the bars along the right and bottom edges, hides each bar the map does not need,
        /// and scales each bar's range to the visible share of the map. It then sets each bar's
        /// value from the cell at the panel's current top-left, so the view stays near the same
        /// cells after a resize.
        /// </summary>
        private void resetScrollBars()
        {
            VSB.Top = 5;
            VSB.Left = this.Width - VSB.Width - 15;
            VSB.Height = this.Height - intVerticalOffset - HSB.Height;
            VSB.Visible = true;
            HSB.Top = VSB.Top + VSB.Height;
            HSB.Left = 5;
            HSB.Width = this.Width - 35;
            HSB.Visible = true;

            VSB.BringToFront();
            HSB.BringToFront();
            Point udrMapLoc = new Point();
            // The panel's negated offset is the map pixel shown at the view's top-left.
            udrMapLoc.X = -1 * pnlMap.Left;
            udrMapLoc.Y = -1 * pnlMap.Top;
            Point udrMapCellMouseIs = determineMapGridLocByObjectLoc(udrMapLoc);
            if (this.Width > pnlMap.Width)
            {
                HSB.Visible = false;
            }
            else
            {
                // LargeChange is half the visible share of the 1000 scale: a 400 pixel wide form
                // over a 525 pixel panel gives 400 / 525 × 500 = 380, and Maximum becomes 620.
                HSB.LargeChange = (int)((double)this.Width / (double)(pnlMap.Width) * (double)intScrollBarMax / 2.0);
                HSB.Maximum = intScrollBarMax - HSB.LargeChange;
            }
            // Hiding the vertical bar also pins the panel back to its unscrolled top.
            if (this.Height - intVerticalOffset> pnlMap.Height)
            {
                VSB.Visible = false;
                pnlMap.Top = intVerticalOffset;
            }
            else
            {
                VSB.LargeChange = (int)((double)this.Height / (double)(pnlMap.Height) * (double)intScrollBarMax / 2.0);
                VSB.Maximum = intScrollBarMax - VSB.LargeChange;
            }
            // Assigning a Value outside Minimum to Maximum throws; the catch leaves the bar where
            // it was.
            try
            {
                // Value is the cell column's share of the width applied to Maximum: column 5 of 15
                // with Maximum 620 gives 206.
                HSB.Value = (int)((double)udrMapCellMouseIs.X / (double)(szMapSize.Width) * (double)(HSB.Maximum));
            }
            catch(Exception)
            {
            }
            try
            {
                VSB.Value = (int)((double)udrMapCellMouseIs.Y / (double)(szMapSize.Height) * (double)(VSB.Maximum));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps the bar value to a panel offset. intGoToMax is how far the panel must move for its
        /// right edge to meet the vertical bar, and the value is divided by Maximum - LargeChange,
        /// close to where a user-moved bar stops (Maximum - LargeChange + 1). With panel 525, bar
        /// left 370, LargeChange 380, Maximum 620 and value 120, the share is 0.5 and Left becomes
        /// -77.
        /// </summary>
        private void HSB_ValueChanged(object sender, EventArgs e)
        {
            int intGoToMax = pnlMap.Width - VSB.Left;
            double dblScrollPositionPct = (double)HSB.Value / (double)(HSB.Maximum - HSB.LargeChange);
            pnlMap.Left = -1 * (int)((double)intGoToMax * dblScrollPositionPct);
        }

        /// <summary>
        /// Same mapping vertically, measured from intVerticalOffset and ending at the horizontal
        /// bar's top.
        /// </summary>
        private void VSB_ValueChanged(object sender, EventArgs e)
        {
            int intGoToMax = pnlMap.Height + intVerticalOffset - HSB.Top;
            double dblScrollPositionPct = (double)VSB.Value / (double)(VSB.Maximum - VSB.LargeChange);
            pnlMap.Top = intVerticalOffset - (int)((double)intGoToMax * dblScrollPositionPct);
        }
        private Point determineMapGridLocByObjectLoc(Point udrPos)
        {
            return determineMapGridLocByObjectLoc(udrPos.X, udrPos.Y);
        }
        /// <summary>
        /// Scans the columns for the first one whose right neighbour starts past intLeft, then
        /// scans that column's rows the same way using its shifted tops. At size 35, pixel (40, 20)
        /// gives column 1 because 70 &gt; 40, and row 0 because 35 &gt; 20. Negative positions map
        /// to 0, and positions past the map give Width or Height.
        /// </summary>
        private Point determineMapGridLocByObjectLoc(int intLeft, int intTop)
        {
            Point udrMapLoc = new Point();
            udrMapLoc.X = 0;
            for (; udrMapLoc.X < szMapSize.Width; udrMapLoc.X++)
                if (getGridMapObjectLeft(udrMapLoc.X + 1) > intLeft) break;
            udrMapLoc.Y = 0;
            for (; udrMapLoc.Y < szMapSize.Height; udrMapLoc.Y++)
                if (getGridMapObjectTop(udrMapLoc.X, udrMapLoc.Y + 1) > intTop) break;

            return udrMapLoc;
        }
        private bool intIsEven(int intX)
        {
            return (intX % 2 == 0);
        }
        /// <summary>
        /// Moves one cell in the offset-column grid, where even columns sit half a cell lower. From
        /// an even column NE is (+1, 0) and SE is (+1, +1); from an odd column NE is (+1, -1) and
        /// SE is (+1, 0); N_ and S_ change only y. Any other direction leaves the point unchanged.
        /// The result may lie off the map, so callers check bounds; Point is a struct, so the
        /// caller's value is not modified.
        /// </summary>
        public Point getNextPos(Point unitPos, classBattle.enuDirections dir)
        {
            Point udrNewIndex = new Point();
            udrNewIndex.X = 0;
            udrNewIndex.Y = 0;
            if (intIsEven(unitPos.X))
            {
                switch (dir)
                {
                    case classBattle.enuDirections.NW:
                        udrNewIndex.X = -1;
                        udrNewIndex.Y = 0;
                        break;
                    case classBattle.enuDirections.N_:
                        udrNewIndex.X = 0;
                        udrNewIndex.Y = -1;
                        break;
                    case classBattle.enuDirections.NE:
                        udrNewIndex.X = 1;
                        udrNewIndex.Y = 0;
                        break;
                    case classBattle.enuDirections.SE:
                        udrNewIndex.X = 1;
                        udrNewIndex.Y = 1;
                        break;
                    case classBattle.enuDirections.S_:
                        udrNewIndex.X = 0;
                        udrNewIndex.Y = 1;
                        break;
                    case classBattle.enuDirections.SW:
                        udrNewIndex.X = -1;
                        udrNewIndex.Y = 1;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (dir)
                {
                    case classBattle.enuDirections.NW:
                        udrNewIndex.X = -1;
                        udrNewIndex.Y = -1;
                        break;
                    case classBattle.enuDirections.N_:
                        udrNewIndex.X = 0;
                        udrNewIndex.Y = -1;
                        break;
                    case classBattle.enuDirections.NE:
                        udrNewIndex.X = 1;
                        udrNewIndex.Y = -1;
                        break;
                    case classBattle.enuDirections.SE:
                        udrNewIndex.X = 1;
                        udrNewIndex.Y = 0;
                        break;
                    case classBattle.enuDirections.S_:
                        udrNewIndex.X = 0;
                        udrNewIndex.Y = 1;
                        break;
                    case classBattle.enuDirections.SW:
                        udrNewIndex.X = -1;
                        udrNewIndex.Y = 0;
                        break;
                    default:
                        break;
                }
            }
            unitPos.X += udrNewIndex.X;
            unitPos.Y += udrNewIndex.Y;
            return unitPos;
        }
        public int getGridMapObjectTop(Point pos)
        {
            return getGridMapObjectTop(pos.X, pos.Y);
        }
        /// <summary>
        /// Pixel top of a cell, with half a cell added on even columns: at size 35, (0, 0) starts
        /// at 17 after truncating 17.5, and (1, 0) starts at 0.
        /// </summary>
        public int getGridMapObjectTop(int intX, int intY)
        {
            return (int)((double)(intY + (intIsEven(intX) ? 0.5 : 0)) * (double)intMapGridSize);
        }

        public int getGridMapObjectLeft(Point pos)
        {
            return getGridMapObjectLeft(pos.X);
        }
        /// <summary>
        /// Columns are not shifted horizontally, so left is x times the cell size.
        /// </summary>
        public int getGridMapObjectLeft(int intX)
        {
            return intMapGridSize * intX;
        }
        /// <summary>
        /// Pixel top-left where displayMapLoc draws the cell.
        /// </summary>
        public Point getGridLocation(Point pos)
        {
            return new Point { X = getGridMapObjectLeft(pos), Y = getGridMapObjectTop(pos) };
        }

        /// <summary>
        /// Parses the two-character direction names that the flood fill builds from enum ToString;
        /// any other string returns _num_directions.
        /// </summary>
        public classBattle.enuDirections getDirFromString(string strDir)
        {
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
                default:
                    break;
            }
            return classBattle.enuDirections._num_directions;
        }
        /// <summary>
        /// Replaces the terrain of the hovered cell and of every cell with the same terrain
        /// reachable through neighbours. It runs a breadth-first search ordered by step count:
        /// arrTempPathMap keeps each cell's best count, starting high, and a cell is queued only
        /// when a new count is lower. Because entries leave the queue in step order, each cell is
        /// queued at most once, even when the new terrain equals the old.
        /// </summary>
        private void floodFill()
        {
            classBattle.enuTerrainTypes terrainToReplace = TerrainColumns[udrMouseHoverIndex.X].Rows[udrMouseHoverIndex.Y].type;
            classBattle.enuTerrainTypes terrainToReplaceWith = formEditControls.SelectedNewTerrainType;
            // Marks a cell as not yet reached; any path through a map of fewer than 100000 cells
            // is shorter.
            int intMaxStepsFromStartPossible = (int)Math.Pow(10, 5);

            classBattleUnit.classPathMap[,] arrTempPathMap = new classBattleUnit.classPathMap[szMapSize.Width, szMapSize.Height];
            for (int intX = 0; intX < szMapSize.Width; intX++)
            {
                for (int intY = 0; intY < szMapSize.Height; intY++)
                {
                    arrTempPathMap[intX, intY] = new classBattleUnit.classPathMap();
                    arrTempPathMap[intX, intY].direction = classBattle.enuDirections._num_directions;
                    arrTempPathMap[intX, intY].intMovementCost = intMaxStepsFromStartPossible;
                }
            }
            classFloodFillElement ele = null;
            classFloodFillElement newEle = new classFloodFillElement(0, udrMouseHoverIndex);
            enQFloodFillElement(ref ele, ref newEle);
            // The start cell gets 0, so no neighbour can queue it again.
            arrTempPathMap[newEle.pos.X, newEle.pos.Y].intMovementCost = 0;
            classFloodFillElement eleCurrent = deQShortestPathElement(ref ele);
            while (eleCurrent != null)
            {
                // Cells change terrain when they leave the queue; a changed cell is never queued
                // again because its count is already the lowest possible.
                TerrainColumns[eleCurrent.pos.X].Rows[eleCurrent.pos.Y].type = terrainToReplaceWith;
                string strDirsToCheck = "";
                // First pass: lists, as concatenated two-character enum names, the directions
                // whose neighbour is on the map and could get a lower count. The loop covers
                // direction values from N_ up to but not including 6.
                for (classBattle.enuDirections dirFlood = classBattle.enuDirections.N_;
                (int)dirFlood < 6;
                dirFlood = dirFlood + 1)
                {
                    Point nextPos = getNextPos(eleCurrent.pos, dirFlood);
                    if (nextPos.X >= 0 && nextPos.Y >= 0 && nextPos.X < szMapSize.Width && nextPos.Y < szMapSize.Height)
                    {
                        int intComputedValue = (eleCurrent.intStepsFromStart + 1);
                        if (intComputedValue < arrTempPathMap[nextPos.X, nextPos.Y].intMovementCost)
                        {
                            strDirsToCheck += dirFlood.ToString();
                        }
                    }
                }
                // Second pass: takes the names two characters at a time, parses each back to a
                // direction, and queues the neighbour if it still has the terrain being replaced.
                // Bounds need no check here because only on-map directions were listed.
                while (strDirsToCheck.Length > 0)
                {
                    string strDir = strDirsToCheck.Substring(0, 2);
                    strDirsToCheck = strDirsToCheck.Substring(2);
                    int intComputedValue;
                    // Start and end are the same parsed direction, so this loop runs once per
                    // name.
                    for(classBattle.enuDirections dirFlood = getDirFromString(strDir);
                    dirFlood <= getDirFromString(strDir);
                    dirFlood = dirFlood + 1)
                    {
                        Point nextPos = getNextPos(eleCurrent.pos, dirFlood);
                        intComputedValue = eleCurrent.intStepsFromStart + 1;
                        if ((intComputedValue < arrTempPathMap[nextPos.X, nextPos.Y].intMovementCost) && (TerrainColumns[nextPos.X].Rows[nextPos.Y].type == terrainToReplace))
                        {
                            // Recording the count when the cell is queued keeps the neighbour from
                            // being queued a second time.
                            arrTempPathMap[nextPos.X, nextPos.Y].intMovementCost = intComputedValue;
                            classFloodFillElement newEle2 = new classFloodFillElement(intComputedValue, nextPos);
                            enQFloodFillElement(ref ele, ref newEle2);
                        }
                    }
                }
                eleCurrent = deQShortestPathElement(ref ele);
            }
            displayMap();
        }

        /// <summary>
        /// Removes and returns the head of the list, which is the entry with the fewest steps, and
        /// detaches its links; returns null when the queue is empty.
        /// </summary>
        public classFloodFillElement deQShortestPathElement(ref classFloodFillElement FFele)
        {
            classFloodFillElement FFeleReturn = FFele;
            if (FFele != null)
            {
                FFele = FFele.next;
                if (FFele != null) FFele.previous = null;
                FFeleReturn.next = null;
            }
            return FFeleReturn;
        }
        /// <summary>
        /// Inserts into a list kept in nondecreasing step order. A new entry goes to the head only
        /// when it is strictly smaller than the head; otherwise it follows every entry with fewer
        /// steps and precedes the next entry with equal or more. A queue with steps 1, 1, 2 plus a
        /// new 2 becomes 1, 1, 2 (new), 2.
        /// </summary>
        public void enQFloodFillElement(ref classFloodFillElement FFele_thisQ, ref classFloodFillElement FFeleNew)
        {
            if (FFeleNew == null) return;
            if (FFele_thisQ == null)
            {
                FFele_thisQ = FFeleNew;
                FFeleNew.next = null;
                FFeleNew.previous = null;
            }
            else
            {
                if (FFele_thisQ.intStepsFromStart > FFeleNew.intStepsFromStart)
                {
                    FFeleNew.next = FFele_thisQ;
                    FFele_thisQ.previous = FFeleNew;
                    FFeleNew.previous = null;
                    FFele_thisQ = FFeleNew;
                }
                else
                {
                    classFloodFillElement FFeleTemp = FFele_thisQ;
                    while ((FFeleTemp.next != null) && (FFeleTemp.next.intStepsFromStart < FFeleNew.intStepsFromStart))
                    {
                        FFeleTemp = FFeleTemp.next;
                    }
                    FFeleNew.next = FFeleTemp.next;
                    if (FFeleNew.next != null) FFeleNew.next.previous = FFeleNew;
                    FFeleTemp.next = FFeleNew;
                    FFeleNew.previous = FFeleTemp;
                }
            }
        }

        public void eraseRedLaunchLabels()
        {
            eraseLaunchLabels(ref lblRedLaunchLabels);
        }
        /// <summary>
        /// Shows the ten points of the red set chosen by intRedLaunchDirIndex.
        /// </summary>
        public void displayRedLaunchLabels()
        {
            displayLaunchLabels(
                ref lblRedLaunchLabels,
                udrRedLaunchLocs.dir[intRedLaunchDirIndex].pt,
                classBattle.enuUnitColors.red);
        }
        public void eraseBlueLaunchLabels()
        {
            eraseLaunchLabels(ref lblBlueLaunchLabels);
        }
        public void displayBlueLaunchLabels()
        {
            displayLaunchLabels(
                ref lblBlueLaunchLabels,
                udrBlueLaunchLocs,
                classBattle.enuUnitColors.blue);
        }
        /// <summary>
        /// Hides the labels but keeps them for reuse.
        /// </summary>
        public void eraseLaunchLabels(ref classInitLaunchDisplayLabel[] lbls)
        {
            if (lbls != null)
            {
                for (int i = 0; i < lbls.Length; i++)
                    if (lbls[i] != null) lbls[i].Visible = false;
            }
        }
        /// <summary>
        /// Creates the ten labels on first use as children of the picture box, each showing its
        /// slot number, then places each five pixels inside its cell. Label i goes to udrLocs[i],
        /// so udrLocs needs at least as many points as lbls.
        /// </summary>
        public void displayLaunchLabels(ref classInitLaunchDisplayLabel[] lbls, Point[] udrLocs, classBattle.enuUnitColors clr)
        {
            if (udrLocs != null && udrLocs.Length > 0)
            {
                if (lbls == null)
                    lbls = new classInitLaunchDisplayLabel[10];
                for (int intCounter = 0; intCounter < lbls.Length; intCounter++)
                {
                    if (lbls[intCounter] == null)
                    {
                        classInitLaunchDisplayLabel lblTemp = new classInitLaunchDisplayLabel();
                        lblTemp.AutoSize = true;
                        lblTemp.Text = (intCounter).ToString();
                        picMap.Controls.Add(lblTemp);
                        lbls[intCounter] = lblTemp;
                    }
                    else
                    {
                        // An existing label is hidden while it moves and is shown again below.
                        lbls[intCounter].Visible = false;
                    }
                    // Positioning through getGridMapObjectTop with the point keeps the even-column
                    // shift, so each label sits inside its drawn cell.
                    lbls[intCounter].Top = getGridMapObjectTop(udrLocs[intCounter]) + 5;
                    lbls[intCounter].Left = getGridMapObjectLeft(udrLocs[intCounter]) + 5;
                    lbls[intCounter].Visible = true;
                    lbls[intCounter].BringToFront();
                    // The label whose index equals its colour's current slot counter is drawn with
                    // inverted colours.
                    if (intCounter == (clr == classBattle.enuUnitColors.blue ? formEditControls.intCurrentBlueLaunchLabelCounter : formEditControls.intCurrentRedLaunchLabelCounter))
                    {
                        lbls[intCounter].ForeColor = (clr == classBattle.enuUnitColors.blue ? Color.Blue : Color.Red);
                        lbls[intCounter].BackColor = Color.Black;
                    }
                    else
                    {
                        lbls[intCounter].ForeColor = Color.Black;
                        lbls[intCounter].BackColor = (clr == classBattle.enuUnitColors.blue ? Color.Blue : Color.Red);
                    }
                }
            }
        }
    }
}
