using System;
using System.Windows.Forms;

using System.CodeDom.Compiler;

using battle;

namespace Battlefield_Simulator_2019 {
    static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            // Must be called before any window is created, otherwise Windows Forms throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new BattleField());
        }
    }
}
