using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Battlefield_Simulator_2019.Tests
{
    /// <summary>
    /// Drives the program's forms from a test: reads and calls their private members, pumps the
    /// message loop, and answers the modal dialogs they open.
    /// </summary>
    static class Ui
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>The test output folder holds the shipped map, as the program's own folder does.</summary>
        public static void InProgramFolder()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        public static T Get<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        public static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethods(Any).First(x => x.Name == name && x.GetParameters().Length == args.Length).Invoke(o, args);
        }

        /// <summary>Raises the control's Click event, as a mouse click on it does.</summary>
        public static void Click(Control c)
        {
            Raise(c, "OnClick", EventArgs.Empty);
        }

        /// <summary>Raises one of the control's events through its On... method.</summary>
        public static void Raise(Control c, string onEvent, EventArgs e)
        {
            typeof(Control).GetMethod(onEvent, Any).Invoke(c, new object[] { e });
        }

        public static void Pump(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(2);
            }
            Assert.True(done(), "timed out");
        }

        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            Pump(() => DateTime.Now >= end);
        }

        public static BattleField StartMainForm()
        {
            InProgramFolder();
            BattleField form = new BattleField();
            form.Show();
            Pump(200);
            return form;
        }

        /// <summary>Stops the form's battle, as a relaunch does, and closes the form.</summary>
        public static void Close(BattleField form)
        {
            Get<battle.classBattleField>(form, "battlefield").killBattle();
            form.Close();
            Pump(50);
        }

        /// <summary>
        /// Answers the next modal dialogs in turn, one reply each. A dialog beyond the replies is
        /// closed and counted in Extra.
        /// </summary>
        public class Answers : IDisposable
        {
            readonly Queue<Action<Form>> replies;
            readonly HashSet<Form> seen = new HashSet<Form>();
            readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            public readonly List<string> Titles = new List<string>();
            public int Extra;
            public int Left { get { return replies.Count; } }

            public Answers(IEnumerable<Action<Form>> replies_local)
            {
                replies = new Queue<Action<Form>>(replies_local);
                timer.Interval = 20;
                timer.Tick += timer_Tick;
                timer.Start();
            }

            void timer_Tick(object sender, EventArgs e)
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && !seen.Contains(f));
                if (dialog == null) return;
                seen.Add(dialog);
                Titles.Add(dialog.Text);
                if (replies.Count == 0)
                {
                    Extra++;
                    dialog.Close();
                }
                else
                    replies.Dequeue()(dialog);
            }

            public void Dispose()
            {
                timer.Dispose();
            }
        }

        /// <summary>Each reply clicks the button with that text; a null reply closes the dialog with its X.</summary>
        public static Answers Answer(params string[] replies)
        {
            return new Answers(replies.Select(reply => (Action<Form>)(dialog =>
            {
                if (reply == null)
                    dialog.Close();
                else
                    Buttons(dialog).First(b => b.Text.Replace("&", "") == reply).PerformClick();
            })));
        }

        /// <summary>Types the path into a file dialog's file name box and clicks the button.</summary>
        public static Answers AnswerFile(string path, string button)
        {
            return new Answers(new Action<Form>[] { dialog =>
            {
                dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("*.")).Text = path;
                Buttons(dialog).First(b => b.Text == button).PerformClick();
            } });
        }

        public static IEnumerable<Button> Buttons(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Button) yield return (Button)c;
                foreach (Button b in Buttons(c)) yield return b;
            }
        }
    }
}
