/*
 * Describes the dynamic chart entry; it sets no Image and instead enables two extra settings, each
 * with a prompt and a default value.
 */
namespace RendaBex.Core.Interface.PLSControls
{
    public class DynamicChartWindow : PlsControls
    {
        public DynamicChartWindow()
        {
            Description = "Loads a dynmaic window based on a dynamic window file.";
            DisplayName = "Dynamic Chart";
            // Defaults: visible on startup ("Show") and titled "Dynamic Window".
            HasAdditional1 = true;
            AddDes1 = "Visibile on startup? Type 'Show' or 'Hide' : ";
            Additional1 = "Show";
            HasAdditional2 = true;
            Adddes2 = "Enter a title for your dynamic window : ";
            Additional2 = "Dynamic Window";
        }
        public override string ToString()
        {
            return "Dynamic Chart";
        }
    }
}
