using System;
using System.Windows.Controls;
namespace RendaBex.Core.Interface.PLSControls
{/// <summary>
/// interface for creating or selecting a control to use in the visual layout of the UI
/// </summary>
    public class DemoControls : PlsControls
    {
        public DemoControls() : base()
        {
            Description = "On startup, will load a new window with fake device and fake scanner";
            DisplayName = "Demo Controls";
            // The prompts and defaults are filled in even though HasAdditional1 and HasAdditional2
            // are false.
            HasAdditional1 = false;
            AddDes1 = "Visibile on startup? Type 'Show' or 'Hide' : ";
            // The default matches one of the two answers the prompt asks for, Show or Hide.
            Additional1 = "Show";
            HasAdditional2 = false;
            Adddes2 = "Enter a title for your Demo Controls  : ";
            Additional2 = "Demo Controls";
        }
        /// <summary>
        /// returns the name of the element
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Demo Controls";
        }

       

       
    }
}
