using System.Windows.Forms;

namespace battle
{
	//Support Class used when drawing initial launch locations for red or blue
    public class classInitLaunchDisplayLabel : Label
    {
        /// <summary>
        /// Holds an image, presumably so it can be put back when launch labels are erased.
        /// </summary>
        public System.Drawing.Image oldImage;
        public classInitLaunchDisplayLabel() : base()
        {
        }
    }
}
