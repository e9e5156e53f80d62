/*
 * Adds a combo box editor to the DevExpress editor system whose UI Automation peer takes its Text
 * and Scroll patterns from the editor's inner edit box. The static constructor of the settings
 * class registers the editor and settings pair with the editor settings provider. The editor
 * creates the extended settings and the extended peer, so grids and other settings-driven hosts
 * build the same type.
 */
using System.Windows.Automation.Peers;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Automation;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid.LookUp;

namespace PLS
{
    public class ComboBoxEditSettingsEx : LookUpEditSettings
    {
        /// <summary>
        /// Registration runs once, the first time the settings type is used; in optimized mode the
        /// provider gets a lightweight InplaceBaseEdit, otherwise a full ComboBoxEditEx.
        /// </summary>
        static ComboBoxEditSettingsEx()
        {
            EditorSettingsProvider.Default.RegisterUserEditor2(typeof(ComboBoxEditEx), typeof(ComboBoxEditSettingsEx),
                optimized =>
                {
                    if (!optimized)
                        return new ComboBoxEditEx();
                    return new InplaceBaseEdit();
                },
                () => new ComboBoxEditSettingsEx()
            );
        }

        public ComboBoxEditSettingsEx()
        {
        }
    }

    public class ComboBoxEditEx : ComboBoxEdit
    {
        public ComboBoxEditEx()
        {
        }

        /// <summary>
        ///     Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> objects for 
        ///     the <see cref="T:DevExpress.Xpf.Editors.ComboBoxEdit" /> inheritors.
        /// </summary>
        /// <returns>
        ///     The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer" />.
        /// </returns> 
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ComboBoxEditAutomationPeerEx(this);
        }

        /// <summary>
        /// Returning the extended settings keeps the editor matched with the type registered in the
        /// static constructor.
        /// </summary>
        protected override BaseEditSettings CreateEditorSettings()
        {
            return new ComboBoxEditSettingsEx();
        }
    }

    public class ComboBoxEditAutomationPeerEx : ComboBoxEditAutomationPeer
    {
        public ComboBoxEditAutomationPeerEx(ComboBoxEdit element)
            : base(element)
        {
        }

        /// <summary>
        /// Scroll and Text requests are answered from the inner edit box; every other pattern is
        /// handled by the base peer.
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.Scroll)
                return GetScrollInterface();
            if (patternInterface == PatternInterface.Text)
                return GetTextInterface();
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Walks from the editor to its EditCore, then to that element's automation peer, then to
        /// the requested pattern; the With chain stops and yields null as soon as a step yields
        /// null.
        /// </summary>
        object GetPatternFromEditBox(PatternInterface pi)
        {
            return Editor
                .With(x => x.EditCore)
                .With(UIElementAutomationPeer.CreatePeerForElement)
                .With(x => x.GetPattern(pi));
        }

        object GetTextInterface()
        {
            return GetPatternFromEditBox(PatternInterface.Text);
        }

        object GetScrollInterface()
        {
            return GetPatternFromEditBox(PatternInterface.Scroll);
        }
    }
}
