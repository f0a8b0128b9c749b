using System;
using System.Windows.Forms;
using System.Drawing;

namespace battle
{
    public class classMessageBox : Form
    {
        private string reply = "";

        /// <summary>
        /// The text sits above one button for each entry of strButtons, laid out left to right in
        /// their order, and the form is made just wide enough for the text and the buttons.
        /// </summary>
        public classMessageBox(string strTitle, string strText, string[] strButtons)
        {
            Label lbl1 = new Label();
            lbl1.Font = new Font("ms sans-serif", 12f);
            this.Controls.Add(lbl1);
            lbl1.AutoSize = true;
            lbl1.Text = strText;
            lbl1.Top = 25;
            lbl1.Left = 5;
            lbl1.Visible = true;

            int intLeft = 10;
            int intTop = lbl1.Top + lbl1.Height + 25;
            int intBottom = intTop;
            foreach (string strButton in strButtons)
            {
                Button btnReply = new Button();
                this.Controls.Add(btnReply);
                btnReply.AutoSize = true;
                btnReply.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                btnReply.Text = strButton;
                btnReply.Top = intTop;
                btnReply.Left = intLeft;
                intLeft = btnReply.Left + btnReply.Width + 10;
                intBottom = btnReply.Top + btnReply.Height;
                btnReply.Click += new System.EventHandler(btnReply_Click);
                btnReply.Visible = true;
            }

            this.ClientSize = new Size(Math.Max(intLeft, lbl1.Left + lbl1.Width + 10), intBottom + 15);
            this.Text = strTitle;
        }

        /// <summary>
        /// The text of the button clicked, or the empty string when the form is closed without
        /// one.
        /// </summary>
        public string Reply
        {
            get { return reply; }
        }

        private void btnReply_Click(object sender, EventArgs e)
        {
            reply = ((Button)sender).Text;
            this.Close();
        }
    }
}
