/*
 * Sets only Description, so DisplayName stays null, the icon is the base warning bitmap, and Name
 * falls back to the ToString text.
 */
using System.Windows.Controls;

namespace RendaBex.Core.Interface.PLSControls
{
    public class YoutubeControl : PlsControls
    {
        public YoutubeControl() : base()
        {
            Description = "Never Going To Give You Up! Never Going to Let You Downnnn.  Never Going To Run Around And HURT YOU";
        }

        public override string ToString()
        {
            return "Youtube Control";
        }


    }

}
