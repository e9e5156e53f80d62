/*
 * Registers the stopwatch entry by setting a description and display name. With no image assigned
 * it keeps the warning bitmap, and ToString provides the default Name.
 */
using System.Windows.Controls;

namespace RendaBex.Core.Interface.PLSControls
{
    public class StopWatchControl : PlsControls
    {
        public StopWatchControl() : base()
        {
            Description = "Provides the user with a timer display and the buttons necessary to perform the functions of a stopwatch. Makes it easier to do timing tests on the lines";
            DisplayName = "Stop Watch";
        }

        public override string ToString()
        {
            return "Stop Watch Control";
        }

        
    }
}
