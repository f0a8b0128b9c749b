/*
 * Checks what the main form offers before and around a battle: the default armies, editing an army
 * through dialogs, the map list and its preview, launching, dropping and relaunching a battle, and
 * quitting. The tests drive the form's own controls, reached by name, and script the answers to
 * any dialogs it shows.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using battle;
using Xunit;

namespace Battlefield_Simulator_2019.Tests
{
    public class LaunchPanelTests
    {
        /// <summary>
        /// Each side starts with these ten units, listed with artillery first, then infantry, then
        /// cavalry.
        /// </summary>
        static readonly string[] DefaultArmy =
        {
            "artillery, captain", "artillery, lieutenant",
            "infantry, lieutenant", "infantry, lieutenant", "infantry, lieutenant", "infantry, lieutenant", "infantry, lieutenant",
            "cavalry, lieutenant", "cavalry, lieutenant", "cavalry, lieutenant"
        };

        static string[] Units(ListBox list)
        {
            return list.Items.Cast<string>().ToArray();
        }

        [Fact]
        public void Start_ShowsTheLaunchPanelWithBothDefaultArmiesSorted()
        {
            // This test runs the program's real entry point, which blocks until its form closes; a
            // timer set beforehand fires inside that run, inspects the new form and closes it so
            // the call returns.
            Ui.InProgramFolder();
            // Forms already open are noted so that the new one can be told apart from them.
            BattleField[] before = Application.OpenForms.OfType<BattleField>().ToArray();
            BattleField form = null;
            bool panelShown = false, introShown = false;
            Timer look = new Timer { Interval = 300 };
            look.Tick += (s, e) =>
            {
                look.Stop();
                // Results are kept in locals and checked after the entry point returns.
                form = Application.OpenForms.OfType<BattleField>().Single(f => !before.Contains(f));
                panelShown = Ui.Get<GroupBox>(form, "grbLaunchBattle").Visible;
                introShown = Ui.Get<PictureBox>(form, "picIntro").Image != null;
                Assert.Equal(DefaultArmy, Units(Ui.Get<ListBox>(form, "lstLB_Units_Blue")));
                Assert.Equal(DefaultArmy, Units(Ui.Get<ListBox>(form, "lstLB_Units_Red")));
                form.Close();
            };
            look.Start();
            typeof(BattleField).Assembly.EntryPoint.Invoke(null, null);

            Assert.Equal("Battlefield", form.Text);
            Assert.True(panelShown);
            Assert.True(introShown);
        }

        [Fact]
        public void ArmyList_IsEditedThroughTheDialogs()
        {
            BattleField form = Ui.StartMainForm();
            ListBox blue = Ui.Get<ListBox>(form, "lstLB_Units_Blue");
            // The helper selects an index, clicks the list, and requires the click to use up the
            // scripted replies with none left over.
            Action<int, string[]> clickOn = (index, replies) =>
            {
                using (Ui.Answers answers = Ui.Answer(replies))
                {
                    blue.SelectedIndex = index;
                    Ui.Click(blue);
                    Assert.Equal(0, answers.Left);
                    Assert.Equal(0, answers.Extra);
                }
            };

            // Index 1 holds the captain-less artillery, the only "artillery, lieutenant", which
            // Delete removes.
            clickOn(1, new[] { "Delete" });
            Assert.Equal(DefaultArmy.Where((u, i) => i != 1), Units(blue));

            // Index -1 means no selection, so the click lands on the list's empty part and adds a
            // unit: type, rank, then confirm; the new cavalry general sorts before the cavalry
            // lieutenants.
            clickOn(-1, new[] { "cavalry", "general", "Yes" });
            Assert.Equal(new[] { "artillery, captain", "infantry, lieutenant", "infantry, lieutenant", "infantry, lieutenant",
                "infantry, lieutenant", "infantry, lieutenant", "cavalry, general",
                "cavalry, lieutenant", "cavalry, lieutenant", "cavalry, lieutenant" }, Units(blue));

            // Ten units: a click on the list's empty part offers no eleventh.
            clickOn(-1, new string[0]);
            Assert.Equal(10, blue.Items.Count);

            // No starts the questions again.
            clickOn(1, new[] { "Edit", "cavalry", "colonel", "No", "Edit", "infantry", "major", "Yes" });
            Assert.Equal("infantry, major", blue.Items[1]);
            Assert.DoesNotContain("cavalry, colonel", Units(blue));
            Assert.Equal(4, Units(blue).Count(u => u == "infantry, lieutenant"));

            string[] before = Units(blue);
            // Each dialog is answered with null, and the list must come out unchanged.
            clickOn(0, new string[] { null, null, null });
            Assert.Equal(before, Units(blue));
            Ui.Close(form);
        }

        [Fact]
        public void MapList_ListsTheShippedMapByNameAndLoadsItIntoThePreview()
        {
            BattleField form = Ui.StartMainForm();
            ComboBox maps = Ui.Get<ComboBox>(form, "cmbLB_MapsAvailable");
            Assert.Contains("Castle", maps.Items.Cast<string>());
            // Choosing the map loads it into the battlefield shown inside the preview panel.
            maps.SelectedItem = "Castle";

            classBattleField field = Ui.Get<classBattleField>(form, "battlefield");
            Assert.Same(Ui.Get<Panel>(form, "pnlLB_Map_Container"), field.Parent);
            Assert.Equal(new Size(15, 15), field.szMapSize);
            Assert.Equal(classBattle.enuTerrainTypes.castle, field.terrain[7, 7].type);
            Assert.Equal(new Point(7, 7), field.udrCastleLoc);
            Assert.Equal(classBattle.enuTerrainTypes.road, field.terrain[7, 0].type);
            Assert.Equal(classBattle.enuTerrainTypes.forest, field.terrain[3, 4].type);
            Assert.Equal(classBattle.enuTerrainTypes.water, field.terrain[11, 4].type);

            // A map saved into the folder is listed the next time the mouse enters the panel.
            File.Copy("Castle.map", "Second.map", true);
            try
            {
                // The map list is rebuilt when the mouse enters the panel, so raising that event
                // makes the copy appear.
                Ui.Raise(Ui.Get<GroupBox>(form, "grbLaunchBattle"), "OnMouseEnter", EventArgs.Empty);
                Assert.Contains("Second", maps.Items.Cast<string>());
            }
            finally
            {
                File.Delete("Second.map");
                Ui.Close(form);
            }
        }

        [Fact]
        public void Go_PlacesBlueOnItsLaunchLocationsAndRedOnThoseOfTheChosenDirection()
        {
            BattleField form = Ui.StartMainForm();
            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_E,
                classBattle.enuColorControlledBy.player, classBattle.enuColorControlledBy.player);

            Assert.False(Ui.Get<GroupBox>(form, "grbLaunchBattle").Visible);
            Assert.Same(Ui.Get<Panel>(form, "pnlBattleContainer"), field.Parent);
            // Blue fills the castle at (7, 7) and the cells around it; red from the east fills
            // columns 13 and 14, rows 5 to 9. Both sides are compared as sorted strings.
            Assert.Equal(new[] { "7,7", "8,6", "7,6", "6,6", "6,7", "7,8", "8,7", "9,7", "9,6", "8,5" }.OrderBy(p => p),
                Battles.Positions(field, classBattle.enuUnitColors.blue));
            Assert.Equal(new[] { "14,5", "14,6", "14,7", "14,8", "14,9", "13,5", "13,6", "13,7", "13,8", "13,9" }.OrderBy(p => p),
                Battles.Positions(field, classBattle.enuUnitColors.red));
            // Blue moves first once the launch delay is over.
            Ui.Pump(() => field.btnEndTurn.Visible);
            Assert.Equal(classBattle.enuUnitColors.blue, field.TurnColor);
            Ui.Close(form);
        }

        [Fact]
        public void LaunchBattle_DuringABattleAsksBeforeDroppingIt()
        {
            BattleField form = Ui.StartMainForm();
            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_N,
                classBattle.enuColorControlledBy.player, classBattle.enuColorControlledBy.player);
            ToolStripMenuItem launch = Ui.Get<ToolStripMenuItem>(form, "mnuLaunchBattle");
            GroupBox panel = Ui.Get<GroupBox>(form, "grbLaunchBattle");

            // During a battle the launch menu first asks for confirmation; No keeps the same
            // battlefield and leaves the panel hidden.
            using (Ui.Answers answers = Ui.Answer("No"))
            {
                launch.PerformClick();
                Assert.Equal(new[] { "Are you sure?" }, answers.Titles);
            }
            Assert.Same(field, Ui.Get<classBattleField>(form, "battlefield"));
            Assert.False(panel.Visible);

            // Yes marks the old field to be stopped, puts a new battlefield in its place and shows
            // the panel again.
            using (Ui.Answer("Yes"))
                launch.PerformClick();
            Assert.NotSame(field, Ui.Get<classBattleField>(form, "battlefield"));
            Assert.True(field.bolKillBattle);
            Assert.True(panel.Visible);
            Ui.Close(form);
        }

        [Fact]
        public void SecondBattle_OnTheSameMapPlacesBothArmiesAndBlueMovesFirst()
        {
            BattleField form = Ui.StartMainForm();
            // The first battle is dropped before the second is launched on the same map, which
            // must again start full armies with blue to move first.
            Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_E,
                classBattle.enuColorControlledBy.player, classBattle.enuColorControlledBy.computer);
            using (Ui.Answer("Yes"))
                Ui.Get<ToolStripMenuItem>(form, "mnuLaunchBattle").PerformClick();

            classBattleField field = Battles.Go(form, classBattle.enuInitialUnitLocDirIndices.Red_E,
                classBattle.enuColorControlledBy.player, classBattle.enuColorControlledBy.computer);
            Assert.Equal(new Size(15, 15), field.szMapSize);
            Assert.Equal(10, Battles.Army(field, classBattle.enuUnitColors.blue).Count());
            Assert.Equal(10, Battles.Army(field, classBattle.enuUnitColors.red).Count());
            Ui.Pump(() => field.btnEndTurn.Visible);
            Assert.Equal(classBattle.enuUnitColors.blue, field.TurnColor);
            Ui.Close(form);
        }

        [Fact]
        public void Quit_ClosesTheMainForm()
        {
            BattleField form = Ui.StartMainForm();
            // Quit closes the main form, which leaves it disposed.
            Ui.Get<ToolStripMenuItem>(form, "mnuFile_Quit").PerformClick();
            Assert.True(form.IsDisposed);
        }
    }
}
