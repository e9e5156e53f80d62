/*
 * Registers the door trend graph entry with text only, so its Image stays the base class's warning
 * bitmap.
 */
namespace RendaBex.Core.Interface.PLSControls
{
    public class DoorTrendControl : PlsControls
    {
        public DoorTrendControl() : base()
        {
            Description = "Graphs Measurements on a specific door of the users choosing at setup";
            DisplayName = "Door Trend";
        }

        public override string ToString()
        {
            return "Door Trend Control";
        }
    }
}
