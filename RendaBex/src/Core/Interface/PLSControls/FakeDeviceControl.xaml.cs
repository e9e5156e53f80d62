/*
 * Catalogue entry for the test device. It sets the description and display name and leaves the
 * base warning icon in place.
 */
namespace RendaBex.Core.Interface.PLSControls
{
    public class FakeDeviceControl : PlsControls
    {
        public FakeDeviceControl() : base()
        {
            Description = "Adds a fake device which can be used for testing purposes"; 
            DisplayName = "Fake Device";
        }

        public override string ToString()
        {
            return "Fake Device Control";
        }
    }
}
