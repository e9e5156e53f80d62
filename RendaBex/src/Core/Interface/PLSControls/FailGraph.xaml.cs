using System.Windows.Controls;
namespace RendaBex.Core.Interface.PLSControls
{
    public class FailGraph : PlsControls
    {
        /// <summary>
        /// Creates a Control which shows the pass and fail rates of all vehicles of the current model
        /// </summary>
        public FailGraph() : base()
        {
            Description = " OBSOLETE - Show The Pass And Fail Rates Of Vehicles Of The Current Model In A Pie Graph.  Replaced By GlobalPieControl";
        }

        /// <summary>
        /// gets the string of this control
        /// </summary>
        /// <returns>returns string of the name of control</returns>
        public override string ToString()
        {
            return "Fail Graph";
        }
    }
}
