/*
 * Defines the database import entry. No image is assigned, so it keeps the warning bitmap that
 * PlsControls loads as its default icon.
 */
using System.Windows;
namespace RendaBex.Core.Interface.PLSControls
{
    public class DatabaseImportControl : PlsControls
    {
        public DatabaseImportControl() : base()
        {
            Description = "Lets user open a file path to a database of their choice for importing and obtaining data";
            DisplayName = "Database Import";
        }

        public override string ToString()
        {
            return "Database Import Control";
        }
    }
}
