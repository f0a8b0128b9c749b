namespace Battlefield_Simulator_2019
{
    partial class BattleField
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.menustrip = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLaunchBattle = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMapEditor = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFile_Quit = new System.Windows.Forms.ToolStripMenuItem();
            this.grbLaunchBattle = new System.Windows.Forms.GroupBox();
            this.grbLB_RedInvasionDirection = new System.Windows.Forms.GroupBox();
            this.btnBL_Go = new System.Windows.Forms.Button();
            this.grbLB_Units_Red_Control = new System.Windows.Forms.GroupBox();
            this.rdbLB_Units_Red_Control_Player = new System.Windows.Forms.RadioButton();
            this.rdbLB_Units_Red_Control_Computer = new System.Windows.Forms.RadioButton();
            this.grbLB_Units_Blue_Control = new System.Windows.Forms.GroupBox();
            this.rdbLB_Units_Blue_Control_Player = new System.Windows.Forms.RadioButton();
            this.rdbLB_Units_Blue_Control_Computer = new System.Windows.Forms.RadioButton();
            this.grbLB_Map = new System.Windows.Forms.GroupBox();
            this.cmbLB_MapsAvailable = new System.Windows.Forms.ComboBox();
            this.pnlLB_Map_Container = new System.Windows.Forms.Panel();
            this.lstLB_Units_Red = new System.Windows.Forms.ListBox();
            this.lstLB_Units_Blue = new System.Windows.Forms.ListBox();
            this.pnlBattleContainer = new System.Windows.Forms.Panel();
            this.menustrip.SuspendLayout();
            this.grbLaunchBattle.SuspendLayout();
            this.grbLB_Units_Red_Control.SuspendLayout();
            this.grbLB_Units_Blue_Control.SuspendLayout();
            this.grbLB_Map.SuspendLayout();
            this.SuspendLayout();
            // 
            // menustrip
            // 
            this.menustrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile});
            this.menustrip.Location = new System.Drawing.Point(0, 0);
            this.menustrip.Name = "menustrip";
            this.menustrip.Size = new System.Drawing.Size(863, 24);
            this.menustrip.TabIndex = 0;
            this.menustrip.Text = "menuStrip1";
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuLaunchBattle,
            this.mnuMapEditor,
            this.mnuFile_Quit});
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Size = new System.Drawing.Size(37, 20);
            this.mnuFile.Text = "&File";
            // 
            // mnuLaunchBattle
            // 
            this.mnuLaunchBattle.Name = "mnuLaunchBattle";
            this.mnuLaunchBattle.Size = new System.Drawing.Size(146, 22);
            this.mnuLaunchBattle.Text = "Launch Battle";
            this.mnuLaunchBattle.Click += new System.EventHandler(this.mnuLaunchBattle_Click);
            // 
            // mnuMapEditor
            // 
            this.mnuMapEditor.Name = "mnuMapEditor";
            this.mnuMapEditor.Size = new System.Drawing.Size(146, 22);
            this.mnuMapEditor.Text = "Map Editor";
            this.mnuMapEditor.Click += new System.EventHandler(this.mnuMapEditor_Click);
            // 
            // mnuFile_Quit
            // 
            this.mnuFile_Quit.Name = "mnuFile_Quit";
            this.mnuFile_Quit.Size = new System.Drawing.Size(146, 22);
            this.mnuFile_Quit.Text = "&Quit";
            this.mnuFile_Quit.Click += new System.EventHandler(this.mnuFile_Quit_Click);
            // 
            // grbLaunchBattle
            // 
            this.grbLaunchBattle.Controls.Add(this.grbLB_RedInvasionDirection);
            this.grbLaunchBattle.Controls.Add(this.btnBL_Go);
            this.grbLaunchBattle.Controls.Add(this.grbLB_Units_Red_Control);
            this.grbLaunchBattle.Controls.Add(this.grbLB_Units_Blue_Control);
            this.grbLaunchBattle.Controls.Add(this.grbLB_Map);
            this.grbLaunchBattle.Controls.Add(this.lstLB_Units_Red);
            this.grbLaunchBattle.Controls.Add(this.lstLB_Units_Blue);
            this.grbLaunchBattle.Location = new System.Drawing.Point(12, 27);
            this.grbLaunchBattle.Name = "grbLaunchBattle";
            this.grbLaunchBattle.Size = new System.Drawing.Size(661, 378);
            this.grbLaunchBattle.TabIndex = 1;
            this.grbLaunchBattle.TabStop = false;
            this.grbLaunchBattle.Text = "Launch Battle";
            this.grbLaunchBattle.Visible = false;
            // 
            // grbLB_RedInvasionDirection
            // 
            this.grbLB_RedInvasionDirection.Location = new System.Drawing.Point(446, 305);
            this.grbLB_RedInvasionDirection.Name = "grbLB_RedInvasionDirection";
            this.grbLB_RedInvasionDirection.Size = new System.Drawing.Size(80, 67);
            this.grbLB_RedInvasionDirection.TabIndex = 6;
            this.grbLB_RedInvasionDirection.TabStop = false;
            this.grbLB_RedInvasionDirection.Text = "Direction";
            // 
            // btnBL_Go
            // 
            this.btnBL_Go.Location = new System.Drawing.Point(221, 325);
            this.btnBL_Go.Name = "btnBL_Go";
            this.btnBL_Go.Size = new System.Drawing.Size(219, 47);
            this.btnBL_Go.TabIndex = 5;
            this.btnBL_Go.Text = "Go";
            this.btnBL_Go.UseVisualStyleBackColor = true;
            // 
            // grbLB_Units_Red_Control
            // 
            this.grbLB_Units_Red_Control.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.grbLB_Units_Red_Control.BackColor = System.Drawing.Color.Red;
            this.grbLB_Units_Red_Control.Controls.Add(this.rdbLB_Units_Red_Control_Player);
            this.grbLB_Units_Red_Control.Controls.Add(this.rdbLB_Units_Red_Control_Computer);
            this.grbLB_Units_Red_Control.Location = new System.Drawing.Point(555, 305);
            this.grbLB_Units_Red_Control.Name = "grbLB_Units_Red_Control";
            this.grbLB_Units_Red_Control.Size = new System.Drawing.Size(100, 67);
            this.grbLB_Units_Red_Control.TabIndex = 4;
            this.grbLB_Units_Red_Control.TabStop = false;
            this.grbLB_Units_Red_Control.Text = "Red control";
            // 
            // rdbLB_Units_Red_Control_Player
            // 
            this.rdbLB_Units_Red_Control_Player.AutoSize = true;
            this.rdbLB_Units_Red_Control_Player.Location = new System.Drawing.Point(7, 17);
            this.rdbLB_Units_Red_Control_Player.Name = "rdbLB_Units_Red_Control_Player";
            this.rdbLB_Units_Red_Control_Player.Size = new System.Drawing.Size(54, 17);
            this.rdbLB_Units_Red_Control_Player.TabIndex = 1;
            this.rdbLB_Units_Red_Control_Player.Text = "Player";
            this.rdbLB_Units_Red_Control_Player.UseVisualStyleBackColor = true;
            // 
            // rdbLB_Units_Red_Control_Computer
            // 
            this.rdbLB_Units_Red_Control_Computer.AutoSize = true;
            this.rdbLB_Units_Red_Control_Computer.Checked = true;
            this.rdbLB_Units_Red_Control_Computer.Location = new System.Drawing.Point(7, 42);
            this.rdbLB_Units_Red_Control_Computer.Name = "rdbLB_Units_Red_Control_Computer";
            this.rdbLB_Units_Red_Control_Computer.Size = new System.Drawing.Size(70, 17);
            this.rdbLB_Units_Red_Control_Computer.TabIndex = 0;
            this.rdbLB_Units_Red_Control_Computer.TabStop = true;
            this.rdbLB_Units_Red_Control_Computer.Text = "Computer";
            this.rdbLB_Units_Red_Control_Computer.UseVisualStyleBackColor = true;
            // 
            // grbLB_Units_Blue_Control
            // 
            this.grbLB_Units_Blue_Control.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.grbLB_Units_Blue_Control.BackColor = System.Drawing.Color.Blue;
            this.grbLB_Units_Blue_Control.Controls.Add(this.rdbLB_Units_Blue_Control_Player);
            this.grbLB_Units_Blue_Control.Controls.Add(this.rdbLB_Units_Blue_Control_Computer);
            this.grbLB_Units_Blue_Control.Location = new System.Drawing.Point(6, 305);
            this.grbLB_Units_Blue_Control.Name = "grbLB_Units_Blue_Control";
            this.grbLB_Units_Blue_Control.Size = new System.Drawing.Size(100, 67);
            this.grbLB_Units_Blue_Control.TabIndex = 3;
            this.grbLB_Units_Blue_Control.TabStop = false;
            this.grbLB_Units_Blue_Control.Text = "Blue control";
            // 
            // rdbLB_Units_Blue_Control_Player
            // 
            this.rdbLB_Units_Blue_Control_Player.AutoSize = true;
            this.rdbLB_Units_Blue_Control_Player.Location = new System.Drawing.Point(7, 17);
            this.rdbLB_Units_Blue_Control_Player.Name = "rdbLB_Units_Blue_Control_Player";
            this.rdbLB_Units_Blue_Control_Player.Size = new System.Drawing.Size(54, 17);
            this.rdbLB_Units_Blue_Control_Player.TabIndex = 1;
            this.rdbLB_Units_Blue_Control_Player.Text = "Player";
            this.rdbLB_Units_Blue_Control_Player.UseVisualStyleBackColor = true;
            // 
            // rdbLB_Units_Blue_Control_Computer
            // 
            this.rdbLB_Units_Blue_Control_Computer.AutoSize = true;
            this.rdbLB_Units_Blue_Control_Computer.Checked = true;
            this.rdbLB_Units_Blue_Control_Computer.Location = new System.Drawing.Point(7, 42);
            this.rdbLB_Units_Blue_Control_Computer.Name = "rdbLB_Units_Blue_Control_Computer";
            this.rdbLB_Units_Blue_Control_Computer.Size = new System.Drawing.Size(70, 17);
            this.rdbLB_Units_Blue_Control_Computer.TabIndex = 0;
            this.rdbLB_Units_Blue_Control_Computer.TabStop = true;
            this.rdbLB_Units_Blue_Control_Computer.Text = "Computer";
            this.rdbLB_Units_Blue_Control_Computer.UseVisualStyleBackColor = true;
            // 
            // grbLB_Map
            // 
            this.grbLB_Map.Controls.Add(this.cmbLB_MapsAvailable);
            this.grbLB_Map.Controls.Add(this.pnlLB_Map_Container);
            this.grbLB_Map.Location = new System.Drawing.Point(221, 10);
            this.grbLB_Map.Name = "grbLB_Map";
            this.grbLB_Map.Size = new System.Drawing.Size(219, 309);
            this.grbLB_Map.TabIndex = 2;
            this.grbLB_Map.TabStop = false;
            this.grbLB_Map.Text = "Map";
            // 
            // cmbLB_MapsAvailable
            // 
            this.cmbLB_MapsAvailable.FormattingEnabled = true;
            this.cmbLB_MapsAvailable.Location = new System.Drawing.Point(6, 16);
            this.cmbLB_MapsAvailable.Name = "cmbLB_MapsAvailable";
            this.cmbLB_MapsAvailable.Size = new System.Drawing.Size(207, 21);
            this.cmbLB_MapsAvailable.TabIndex = 1;
            // 
            // pnlLB_Map_Container
            // 
            this.pnlLB_Map_Container.Location = new System.Drawing.Point(6, 43);
            this.pnlLB_Map_Container.Name = "pnlLB_Map_Container";
            this.pnlLB_Map_Container.Size = new System.Drawing.Size(207, 256);
            this.pnlLB_Map_Container.TabIndex = 0;
            // 
            // lstLB_Units_Red
            // 
            this.lstLB_Units_Red.BackColor = System.Drawing.Color.Red;
            this.lstLB_Units_Red.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstLB_Units_Red.FormattingEnabled = true;
            this.lstLB_Units_Red.ItemHeight = 20;
            this.lstLB_Units_Red.Location = new System.Drawing.Point(443, 16);
            this.lstLB_Units_Red.Name = "lstLB_Units_Red";
            this.lstLB_Units_Red.Size = new System.Drawing.Size(212, 284);
            this.lstLB_Units_Red.TabIndex = 1;
            // 
            // lstLB_Units_Blue
            // 
            this.lstLB_Units_Blue.BackColor = System.Drawing.Color.Blue;
            this.lstLB_Units_Blue.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstLB_Units_Blue.FormattingEnabled = true;
            this.lstLB_Units_Blue.ItemHeight = 20;
            this.lstLB_Units_Blue.Location = new System.Drawing.Point(3, 16);
            this.lstLB_Units_Blue.Name = "lstLB_Units_Blue";
            this.lstLB_Units_Blue.Size = new System.Drawing.Size(212, 284);
            this.lstLB_Units_Blue.TabIndex = 0;
            // 
            // pnlBattleContainer
            // 
            this.pnlBattleContainer.BackColor = System.Drawing.Color.Lime;
            this.pnlBattleContainer.Location = new System.Drawing.Point(679, 246);
            this.pnlBattleContainer.Name = "pnlBattleContainer";
            this.pnlBattleContainer.Size = new System.Drawing.Size(200, 100);
            this.pnlBattleContainer.TabIndex = 2;
            // 
            // BattleField
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(863, 493);
            this.Controls.Add(this.pnlBattleContainer);
            this.Controls.Add(this.grbLaunchBattle);
            this.Controls.Add(this.menustrip);
            this.MainMenuStrip = this.menustrip;
            this.Name = "BattleField";
            this.Text = "Battlefield";
            this.menustrip.ResumeLayout(false);
            this.menustrip.PerformLayout();
            this.grbLaunchBattle.ResumeLayout(false);
            this.grbLB_Units_Red_Control.ResumeLayout(false);
            this.grbLB_Units_Red_Control.PerformLayout();
            this.grbLB_Units_Blue_Control.ResumeLayout(false);
            this.grbLB_Units_Blue_Control.PerformLayout();
            this.grbLB_Map.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menustrip;
        private System.Windows.Forms.ToolStripMenuItem mnuFile;
        private System.Windows.Forms.ToolStripMenuItem mnuFile_Quit;
        private System.Windows.Forms.ToolStripMenuItem mnuMapEditor;
        private System.Windows.Forms.ToolStripMenuItem mnuLaunchBattle;
        private System.Windows.Forms.GroupBox grbLaunchBattle;
        private System.Windows.Forms.GroupBox grbLB_Map;
        private System.Windows.Forms.ComboBox cmbLB_MapsAvailable;
        private System.Windows.Forms.Panel pnlLB_Map_Container;
        private System.Windows.Forms.ListBox lstLB_Units_Red;
        private System.Windows.Forms.ListBox lstLB_Units_Blue;
        private System.Windows.Forms.GroupBox grbLB_Units_Red_Control;
        private System.Windows.Forms.RadioButton rdbLB_Units_Red_Control_Player;
        private System.Windows.Forms.RadioButton rdbLB_Units_Red_Control_Computer;
        private System.Windows.Forms.GroupBox grbLB_Units_Blue_Control;
        private System.Windows.Forms.RadioButton rdbLB_Units_Blue_Control_Player;
        private System.Windows.Forms.RadioButton rdbLB_Units_Blue_Control_Computer;
        private System.Windows.Forms.Button btnBL_Go;
        private System.Windows.Forms.GroupBox grbLB_RedInvasionDirection;
        private System.Windows.Forms.Panel pnlBattleContainer;
    }
}
