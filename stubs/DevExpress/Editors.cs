// Stand-in for DevExpress.Xpf.Editors, .Editors.Flyout, .Editors.Settings, .Editors.Automation and
// .Grid.LookUp (DevExpress 22.1): the editors the project uses, as the WPF controls nearest to them
// (TextEdit a TextBox, ComboBoxEdit a ComboBox, ListBoxEdit a ListBox, FlyoutControl a Popup). The
// edited value is EditValue; each change of it raises EditValueChanged. Masks are kept, not applied.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// EditValue and the control's own state follow each other. TextEdit turns typed text into
    /// EditValue through ParseText and a new EditValue into text through FormatValue, and the
    /// syncing flag stops each update from echoing back. ComboBoxEdit selects a new EditValue only
    /// when it is null or one of Items, and each change of selection sets EditValue. Text that a
    /// SpinEdit or DateEdit cannot parse sets EditValue to null and leaves the text as typed.
    /// </summary>
    public interface IBaseEdit
    {
    }

    public enum MaskType
    {
        None,
        RegEx
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }
    }

    /// <summary>A text editor: EditValue and Text follow each other.</summary>
    public class TextEdit : TextBox, IBaseEdit
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            "EditValue", typeof(object), typeof(TextEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(
            "EditValueChanged", RoutingStrategy.Direct, typeof(EditValueChangedEventHandler), typeof(TextEdit));

        private bool syncing;

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public event EditValueChangedEventHandler EditValueChanged
        {
            add { AddHandler(EditValueChangedEvent, value); }
            remove { RemoveHandler(EditValueChangedEvent, value); }
        }

        public MaskType MaskType { get; set; }
        public string Mask { get; set; }
        public bool MaskUseAsDisplayFormat { get; set; }
        public CultureInfo MaskCulture { get; set; }

        protected CultureInfo Culture => MaskCulture ?? CultureInfo.CurrentCulture;

        /// <summary>The value the typed text stands for.</summary>
        protected virtual object ParseText(string text)
        {
            return text;
        }

        /// <summary>The text that shows the value.</summary>
        protected virtual string FormatValue(object value)
        {
            return Convert.ToString(value, Culture);
        }

        private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (TextEdit)d;
            if (!edit.syncing)
            {
                edit.syncing = true;
                edit.Text = edit.FormatValue(e.NewValue);
                edit.syncing = false;
            }
            edit.RaiseEvent(new EditValueChangedEventArgs(EditValueChangedEvent));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (syncing)
                return;
            syncing = true;
            EditValue = ParseText(Text);
            syncing = false;
        }
    }

    /// <summary>A number editor: EditValue is the decimal Value.</summary>
    public class SpinEdit : TextEdit
    {
        /// <summary>
        /// IsFloatValue is kept but not applied here: any decimal the text parses to is taken as it
        /// is, whereas a DevExpress SpinEdit with IsFloatValue false keeps whole numbers only.
        /// </summary>
        public bool IsFloatValue { get; set; } = true;

        public decimal Value
        {
            get { return EditValue == null ? 0m : Convert.ToDecimal(EditValue, Culture); }
            set { EditValue = value; }
        }

        protected override object ParseText(string text)
        {
            return decimal.TryParse(text, NumberStyles.Number, Culture, out decimal value) ? (object)value : null;
        }
    }

    /// <summary>A date editor: EditValue is the DateTime.</summary>
    public class DateEdit : TextEdit
    {
        public DateTime DateTime
        {
            get { return EditValue is DateTime value ? value : DateTime.MinValue; }
            set { EditValue = value; }
        }

        protected override object ParseText(string text)
        {
            return DateTime.TryParse(text, Culture, DateTimeStyles.None, out DateTime value) ? (object)value : null;
        }
    }

    public class DateTimePicker : DateEdit
    {
    }

    public class ComboBoxEditItem : ComboBoxItem
    {
    }

    /// <summary>A drop-down editor: EditValue is the selected item.</summary>
    public class ComboBoxEdit : ComboBox, IBaseEdit
    {
        public static readonly DependencyProperty EditValueProperty = TextEdit.EditValueProperty.AddOwner(
            typeof(ComboBoxEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));

        public static readonly RoutedEvent EditValueChangedEvent = TextEdit.EditValueChangedEvent.AddOwner(typeof(ComboBoxEdit));

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        public event EditValueChangedEventHandler EditValueChanged
        {
            add { AddHandler(EditValueChangedEvent, value); }
            remove { RemoveHandler(EditValueChangedEvent, value); }
        }

        public bool IsTextEditable
        {
            get { return IsEditable; }
            set { IsEditable = value; }
        }

        public string NullText { get; set; }

        public UIElement EditCore => GetTemplateChild("PART_EditableTextBox") as UIElement;

        public void UnselectAllItems()
        {
            SelectedIndex = -1;
        }

        protected virtual BaseEditSettings CreateEditorSettings()
        {
            return new BaseEditSettings();
        }

        private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (ComboBoxEdit)d;
            if (e.NewValue == null || edit.Items.Contains(e.NewValue))
                edit.SelectedItem = e.NewValue;
            edit.RaiseEvent(new EditValueChangedEventArgs(EditValueChangedEvent));
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            EditValue = SelectedItem;
        }
    }

    public class ListBoxEdit : ListBox
    {
        public bool ShowBorder { get; set; } = true;
    }

    /// <summary>The light editor of a grid cell.</summary>
    public class InplaceBaseEdit : Control, IBaseEdit
    {
    }
}

namespace DevExpress.Xpf.Editors.Flyout
{
    public enum FlyoutPlacement
    {
        Left,
        Top,
        Right,
        Bottom
    }

    public class FlyoutSettings
    {
        public FlyoutPlacement Placement { get; set; } = FlyoutPlacement.Bottom;
    }

    /// <summary>A pop-up beside its PlacementTarget, on the side its Settings name.</summary>
    public class FlyoutControl : Popup
    {
        private FlyoutSettings settings;

        public FlyoutSettings Settings
        {
            get { return settings; }
            set
            {
                settings = value;
                Placement = value == null ? PlacementMode.Bottom : (PlacementMode)Enum.Parse(typeof(PlacementMode), value.Placement.ToString());
            }
        }
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    public class BaseEditSettings
    {
    }

    /// <summary>Keeps the editors registered for each kind of editor settings.</summary>
    public class EditorSettingsProvider
    {
        public static EditorSettingsProvider Default { get; } = new EditorSettingsProvider();

        private readonly Dictionary<Type, Tuple<Type, Func<bool, IBaseEdit>, Func<BaseEditSettings>>> editors =
            new Dictionary<Type, Tuple<Type, Func<bool, IBaseEdit>, Func<BaseEditSettings>>>();

        /// <summary>
        /// The editor is only recorded in this stub, and no grid cell is ever built from it, unlike
        /// DevExpress, which creates the registered editor for columns that use those settings.
        /// </summary>
        public void RegisterUserEditor2(Type editorType, Type editorSettingsType, Func<bool, IBaseEdit> createEditor, Func<BaseEditSettings> createEditorSettings)
        {
            editors[editorSettingsType] = Tuple.Create(editorType, createEditor, createEditorSettings);
        }
    }
}

namespace DevExpress.Xpf.Editors.Automation
{
    public class ComboBoxEditAutomationPeer : ComboBoxAutomationPeer
    {
        public ComboBoxEditAutomationPeer(ComboBoxEdit owner)
            : base(owner)
        {
        }

        protected ComboBoxEdit Editor => (ComboBoxEdit)Owner;
    }
}

namespace DevExpress.Xpf.Grid.LookUp
{
    public class LookUpEditSettings : BaseEditSettings
    {
    }
}
