/*
 * Shift chart entry that sets a description and display name. No image is assigned, so the base
 * warning bitmap stays as its icon.
 */
using System.Windows.Controls;
namespace RendaBex.Core.Interface.PLSControls
{
    public class ShiftBarControl : PlsControls
    {
        public ShiftBarControl () : base()
        {
            Description = "Chart used to manage vehicles processed during different shifts which have been preestablished ahead of time.";
            DisplayName = "Shift Bar";
        }

        public override string ToString()
        {
            return "Shift Bar Control";
        }

        
    }
}
