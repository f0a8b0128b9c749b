/*
 * Animates one ranged shot as a picture box that flies in a straight line from the centre of the
 * attacker's bitmap to the centre of the unit it is attacking, then applies the damage. The
 * constructor fixes both end points, the size range, the length and the heading once. go starts a
 * UI timer, and each tick moves the shot along the line and swells it toward the middle of its
 * path. On arrival it applies the attacker's ranged damage to the target, hands the attacker to
 * the battlefield's attack animation and disposes itself.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace battle
{
    public class classBarrage : PictureBox
    {
        private classBattle.classMaxMin udrMaxMinSize = new classBattle.classMaxMin();
        private double dblLength;
        private double dblTheta;
        private Point udrStart;
        private Point udrEnd;
        private classBattleField battlefield;
        private classBattleUnit attacker;
        private int intDamage;
        private double dblDistanceFromStart = 0d;
        /// <summary>
        /// Fraction of dblLength moved per tick at the two ends of the path; near the apex the step
        /// shrinks to half of this.
        /// </summary>
        private double dblBaseDistanceTravel = .1;
        private System.Windows.Forms.Timer tmrAnimate = new System.Windows.Forms.Timer();
        
        public classBarrage(classBattleField battlefield_local, classBattleUnit attacker_local)
        {
            battlefield = battlefield_local;
            attacker = attacker_local;
            udrStart.X = attacker.ptLoc.X + attacker.myBitMap.Width / 2;
            udrStart.Y = attacker.ptLoc.Y + attacker.myBitMap.Height / 2;
            udrEnd.X = attacker.unitIAmAttacking.ptLoc.X + attacker.unitIAmAttacking.myBitMap.Width / 2;
            udrEnd.Y = attacker.unitIAmAttacking.ptLoc.Y + attacker.unitIAmAttacking.myBitMap.Height / 2;
            // For a 50-pixel-wide attacker bitmap, the shot is 5 pixels at launch and landing and
            // 10 pixels at the apex.
            udrMaxMinSize.Min = attacker.myBitMap.Width * 0.1;
            udrMaxMinSize.Max = attacker.myBitMap.Width * 0.2;
            Image = Battlefield_Simulator_2019.Resources.barrage;
            SizeMode = PictureBoxSizeMode.StretchImage;
            this.Height = this.Width = (int)udrMaxMinSize.Min;
            // The tick feeds dblTheta to Cos and Sin, so it is treated as the heading in radians
            // from start to end.
            dblLength = Math.Sqrt((Math.Pow(udrEnd.X - udrStart.X, 2) + Math.Pow(udrEnd.Y - udrStart.Y, 2)));
            dblTheta = battlefield.cLibBattle.arcTan(udrEnd.X - udrStart.X, udrEnd.Y - udrStart.Y);
            // Stays hidden until the first tick has sized and placed it.
            this.Visible = false;
        }
        //***********************************************************************************
        //***********************************************************************************
        //***********************************************************************************
        //***********************************************************************************
        public void go()
        {
            tmrAnimate.Tick += new System.EventHandler(tmrAnimate_Tick);
            tmrAnimate.Interval = classBattleField.intInterval;
            // If the battle is already being killed, the timer never starts, so the shot stays
            // hidden and deals no damage.
            if (!battlefield.bolKillBattle) tmrAnimate.Enabled = true;
        }
        //***********************************************************************************
        //***********************************************************************************
        //***********************************************************************************
        //***********************************************************************************
        private void tmrAnimate_Tick(object sender, EventArgs e)
        {
            // the trajectory is plotted in this form:
            //
            //      a pseudo-parabola with a theta value of pi, and a length of dblLength
            //

            tmrAnimate.Enabled = false;
            // The timer was stopped above so ticks cannot pile up while this one runs, and the
            // interval is re-read so a change to the shared value applies from the next tick.
            tmrAnimate.Interval = classBattleField.intInterval;
            double dblPhase = (dblDistanceFromStart / dblLength) * Math.PI;
            // The phase runs from 0 at launch to pi at landing. With dblLength 200, the first step
            // is (1+1)*200*0.1*0.5 = 20 pixels, and at the midpoint cos is 0, so the step drops to
            // 10 and the shot slows at its apex.
            double dblTravel = ((Math.Abs(Math.Cos(dblPhase)) + 1f) * (dblLength * dblBaseDistanceTravel * .5));
            dblDistanceFromStart += dblTravel;
            // Clamping makes the last position exactly dblLength, which the equality test below
            // relies on to detect arrival.
            if (dblDistanceFromStart > dblLength) dblDistanceFromStart = dblLength;

            // This uses the phase from before the step, so sin goes from 0 at launch to 1 halfway
            // and back, growing the shot from Min to Max and shrinking it again.
            double dblSizeMultiplier = Math.Sin(dblPhase);
            this.Visible = false;
            this.Width = this.Height = (int)(udrMaxMinSize.Min + ((udrMaxMinSize.Max - udrMaxMinSize.Min) * dblSizeMultiplier));

            Point newLoc = new Point();
            newLoc.X = (int)(udrStart.X + (dblDistanceFromStart * Math.Cos(dblTheta)));
            newLoc.Y = (int)(udrStart.Y + (dblDistanceFromStart * Math.Sin(dblTheta)));
            // Offsetting by half the size centres the shot on the point on the line.
            this.Left = newLoc.X - this.Width / 2;
            this.Top = newLoc.Y - this.Height / 2;

            if (dblDistanceFromStart != dblLength)
            {
                if (!battlefield.bolKillBattle)
                    this.Visible = tmrAnimate.Enabled = true;
                this.BringToFront();
            }
            else
            {
                // Arrival: damage comes from the attacker's ranged damage against the target's
                // ranged defence, with the timer left stopped so no further tick runs.
                intDamage = attacker.getDamage(attacker.udrRangeDamage, attacker.unitIAmAttacking.dblRangeDefense);
                attacker.unitIAmAttacking.hit(intDamage);

                battlefield.unit_Animated = attacker;
                battlefield.launchAnimateAttackTimer();

                Dispose();
            }
        }
    }
}
