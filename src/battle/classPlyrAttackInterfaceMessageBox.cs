/*
 * Builds a small confirmation form in code that shows both units' stats and offers one button for
 * each kind of attack the attacker can make on the defender, plus Cancel. The constructor picks
 * Normal, Barrage and Charge from the square distance and from the attacker's range, type and
 * movement points. It then lays the chosen buttons right to left along one row under the label.
 * Each click handler stores its choice and closes the form. The caller reads Reply afterwards,
 * which keeps the default passed in if the form closes without any button being clicked.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace battle
{
    public class classPlyrAttackInterfaceMessageBox : Form
    {
        public enum enuPlyrAttackInterfaceResults { confirmNormalAttack, confirmBarrageAttack, confirmCharge, cancelAttack };
        private enuPlyrAttackInterfaceResults reply;

        public classPlyrAttackInterfaceMessageBox(classBattleUnit attacker, classBattleUnit defender, enuPlyrAttackInterfaceResults default_reply)
        {
            // Seeding with the caller's default means that closing the form some other way still
            // returns a defined answer.
            reply = default_reply;
            int i_range_between = attacker.getDistanceBetweenSquares(attacker.myPosition, defender.myPosition);
            // can he barrage?
            bool bolBarrage = false;
            // can he charge?
            bool bolCharge = false;
            // can he normal attack?
            bool bolAttack = false;
            // A distance above 1 allows only a barrage, and only within intRange: with intRange 4,
            // a distance of 3 offers Barrage, while a distance of 5 leaves Cancel alone.
            if (i_range_between > 1)
            {
                if (i_range_between <= attacker.intRange) bolBarrage = true;
            }
            else
            {
                // Adjacent targets always get Normal, and cavalry with at least intCostCharge
                // movement points also get Charge, so Charge and Barrage never appear together.
                if (attacker.myType == classBattle.enuUnitTypes.cavalry &&
                    attacker.intMovementPoints >= classBattleField.intCostCharge) bolCharge = true;
                bolAttack = true;
            }
            Label lbl1 = new Label();
            lbl1.Font = new Font("ms sans-serif", 12f);
            this.Controls.Add(lbl1);
            lbl1.Text = "Do you want to attack:" + Environment.NewLine + Environment.NewLine + "Attacker : " +
                getUnitStats(attacker) + Environment.NewLine + Environment.NewLine + "Defender : " + getUnitStats(defender);

            // With these fixed sizes, the label is 490 pixels wide and the button row sits at top
            // 200, below the 150-pixel label.
            this.Width = 500; // changes depending on text
            this.Height = 300;
            lbl1.Top = 25;
            lbl1.Left = 5;
            lbl1.Width = this.Width - 2 * lbl1.Left;
            lbl1.Height = 150; // changes depending on text
            lbl1.BackColor = this.BackColor;
            lbl1.Visible = true;
            lbl1.BorderStyle = BorderStyle.None;

            // intLeft is the right edge for the next button: each button is placed 10 pixels left
            // of it and then becomes the new edge, so from the right the order is Cancel, Charge,
            // Barrage, Normal.
            int intLeft = this.Width - 10;
            int intTop = lbl1.Top + lbl1.Height + 25;

            Button btnCancel = new Button();
            this.Controls.Add(btnCancel);
            btnCancel.AutoSize = true;
            btnCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            btnCancel.Text = "Cancel";
            btnCancel.Top = intTop;
            btnCancel.Left = intLeft - btnCancel.Width - 10;
            intLeft = btnCancel.Left;
            btnCancel.Click += new System.EventHandler(btnCancel_Click);
            btnCancel.Visible = true;

            if (bolCharge)
            {
                Button btnCharge = new Button();
                this.Controls.Add(btnCharge);
                btnCharge.AutoSize = true;
                btnCharge.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                btnCharge.Text = "Charge";
                btnCharge.Top = intTop;
                btnCharge.Left = intLeft - btnCharge.Width - 10;
                intLeft = btnCharge.Left;
                btnCharge.Click += new System.EventHandler(btnCharge_Click);
                btnCharge.Visible = true;
            }
                
            if (bolBarrage)
            {
                Button btnBarrage = new Button();
                this.Controls.Add(btnBarrage);
                btnBarrage.AutoSize = true;
                btnBarrage.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                btnBarrage.Text = "Barrage";
                btnBarrage.Top = intTop;
                btnBarrage.Left = intLeft - btnBarrage.Width - 10;
                intLeft = btnBarrage.Left;
                btnBarrage.Click += new System.EventHandler(btnBarrage_Click);
                btnBarrage.Visible = true;
            }

            if (bolAttack)
            {
                Button btnNormalAttack = new Button();
                this.Controls.Add(btnNormalAttack);
                btnNormalAttack.AutoSize = true;
                btnNormalAttack.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                btnNormalAttack.Text = "Normal";
                btnNormalAttack.Top = intTop;
                btnNormalAttack.Left = intLeft - btnNormalAttack.Width - 10;
                intLeft = btnNormalAttack.Left;
                btnNormalAttack.Click += new System.EventHandler(btnNormal_Click);
                btnNormalAttack.Visible = true;
            }

            btnCancel.Focus();
            this.Text = "Attack?";
        }

        /// <summary>
        /// Meaningful once the form has closed; until a button is clicked it holds the default
        /// given to the constructor.
        /// </summary>
        public enuPlyrAttackInterfaceResults Reply
        {
            get { return reply; }
        }

        /// <summary>
        /// Each handler sets reply before Close, so the choice is already stored when the caller
        /// regains control.
        /// </summary>
        private void btnNormal_Click(object sender, EventArgs e)
        {
            reply = enuPlyrAttackInterfaceResults.confirmNormalAttack;
            this.Close();
        }

        private void btnCharge_Click(object sender, EventArgs e)
        {
            reply = enuPlyrAttackInterfaceResults.confirmCharge;
            this.Close();
        }

        private void btnBarrage_Click(object sender, EventArgs e)
        {
            reply = enuPlyrAttackInterfaceResults.confirmBarrageAttack;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            reply = enuPlyrAttackInterfaceResults.cancelAttack;
            this.Close();
        }

        private string getUnitStats(classBattleUnit thisUnit)
        {
            // A unit's rank name with underscores, such as A_B, is shown as "A B" after its type
            // and size on a tabbed new line.
            string str_temp = Environment.NewLine + "\t" + thisUnit.myType.ToString() + "(" + thisUnit.intSize.ToString() + "),"
                + " commanded by " + thisUnit.myRank.ToString().Replace("_", " ");

            return str_temp;
        }
    }
}
