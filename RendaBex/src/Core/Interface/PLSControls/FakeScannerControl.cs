/*
 * Defines the fake scanner entry, which also configures a first additional attribute: a prompt, a
 * default value, and the flag that marks the attribute as present.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class FakeScannerControl : PlsControls
    {
        /// <summary>
        /// Contstructor for the FakeScannerControl class
        /// </summary>
        public FakeScannerControl () : base()
        {
            Description = "Quick and easy method for passing random vins into the software for testing.  Also works as a way to activate hidden debug commands, by entering EZ, before your message you can have it issue special commands.";
            DisplayName = "Fake Scanner";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/FakeScannerControl.png"));
            // AddDes1 is the prompt for the attribute, and Additional1 holds its editable value,
            // which starts as "Measurement".
            AddDes1 = "Change button text for sending measurment";
            Additional1 = "Measurement";
            // Set to true so the first additional attribute counts as present. Each of these
            // setters raises its own PropertyChanged.
            HasAdditional1 = true;
        }

        /// <summary>
        /// Returns the string of this class
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            return "Fake Scanner Control";
        }
    }
}
