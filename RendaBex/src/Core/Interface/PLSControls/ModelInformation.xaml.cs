/*
 * Sets only Description, so DisplayName stays null and Image keeps the base warning bitmap. Name
 * still resolves to "Model Information" through ToString.
 */
using System.Windows.Controls;
namespace RendaBex.Core.Interface.PLSControls
{
    public class ModelInformation : PlsControls
    {
        public ModelInformation() : base()
        {
            Description = "OBSOLETE, Displays the current model and the data used to come up with the percentages shown in failgraph, as well as a failgraph";
        }

        public override string ToString()
        {
            return "Model Information";
        }
    }
}
