/*
 * Builds one button per vehicle model and, on click, sends a randomly built VIN for that model to
 * the main view model. The constructor takes the MainViewModel from the main window and fills a
 * grid with buttons labeled by DisplayName. The click handler maps the label back to a model,
 * CreateRandomVin builds a string from its VinMask, and SendVin passes it to ImportFromImport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data.Interfaces;
using PLS.ViewModels;

namespace PLS.Controls.Summary
{
    public partial class VinByModelButtonsControl : UserControl, IExtensibleUI
    {
        /// <summary>
        /// Hides the inherited DataContext property inside this class, so every use here reads the
        /// main window's view model, not the element's own binding context.
        /// </summary>
        private MainViewModel DataContext;

        Random random = new Random();
        public VinByModelButtonsControl()
        {
            InitializeComponent();

            // The main window must exist and carry a MainViewModel when this control is
            // constructed, or these casts throw.
            var vm = (MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext;
            DataContext = vm;
            SetUpButtons(vm);
        }

        public void SetUpButtons(PLS.ViewModels.MainViewModel Context)
        {
            foreach (var model in Context.Models) 
            {  
                CreateButtonAndAdd(model.DisplayName);
            }
        }

        public void CreateButtonAndAdd(string name)
        {
            // Each button gets a new grid row and goes into the last one, so buttons stack in the
            // order of Models.
            RowDefinition r = new RowDefinition();

            Button b = new Button();
            TextBlock tb = new TextBlock();
            tb.Text = name;
            tb.FontSize = 30;
            b.Content = tb;
            b.Margin = new Thickness(5);
            b.Click += btnSendVin_Click;

            stackpanel.RowDefinitions.Add(r);
            Grid.SetRow(b, stackpanel.RowDefinitions.Count() - 1);
            stackpanel.Children.Add(b);
        }

        public void btnSendVin_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;

            //Find selected model
            string selectedModelName = "";
            // The label text is the only link back to the model; if two models share a
            // DisplayName, the later one in Models wins.
            if (button.Content is TextBlock contentTextBlock) selectedModelName = contentTextBlock.Text;
            Model Selectedmodel = null;
            foreach (Model model in DataContext.Models)
            {
                if (model.DisplayName == selectedModelName)  Selectedmodel = model;
            }

            string vinMask = "";

            // randomly change the alphanumerics of the model's vin mask

            if (Selectedmodel == null) return ;
            // An empty result, as from a null mask or one with no '-', sends nothing.
            vinMask = CreateRandomVin(Selectedmodel);
            if (vinMask != "") SendVin(vinMask, Selectedmodel);
        }

        /// <summary>
        /// Builds one character per '-' in VinMask. Piece i of the split mask fills position i: '?'
        /// or a single space keeps a random letter or digit, any other piece gives one of its own
        /// characters at random. For "AB-?-7-" the pieces are AB, ?, 7 and an empty tail, giving
        /// results such as "BK7".
        /// </summary>
        public string CreateRandomVin(Model selectedmodel) 
        {
            string ogVin = selectedmodel.VinMask ?? string.Empty; //Original Vin
            int count = ogVin.Split('-').Count() - 1;

            var parts = ogVin.Split('-').ToList();

            char[] chars = new char[count]; // Number of alphanumeric characters to generate per copy
            string validCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            for (int i = 0; i < count; i++)
            {
                chars[i] = validCharacters[random.Next(validCharacters.Length)];
            }
            string vinMask = new string(chars);

            int maskIndex = 20;
            char r = 'a';

            // parts has count + 1 entries, so stopping one short visits exactly the positions in
            // chars and skips the piece after the last '-'.
            for (int i = 0; i < parts.Count()-1; i++)
            {
                if (parts[i] != "?" && parts[i] != " ") 
                {
                    maskIndex = i;
                    string val = parts[i];
                    int randomIndex = random.Next(val.Length);
                    r = val[randomIndex];

                    var sb = new StringBuilder(vinMask);
                    sb[maskIndex] = r;
                    vinMask = sb.ToString();
                }
            }

            return vinMask;
        }

        public void SendVin(string vin, Model model)
        {
            DataContext.ImportFromImport(vin, false);
        }

        public void EmptyMeasurements()
        {
            
        }

        public void AddMeasurements(List<Measurement> measurements)
        {
            
        }

        public void SetCurrentModel(Model currentModel)
        {
            
        }

        public void SetCurrentLocation(Location currentLocation)
        {
            
        }

        public void ExtraDataHandler(string data)
        {
            
        }

        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            
        }

        public void DisableAllBoxes()
        {
            
        }

        public void SetCommandHandler(Action<string> command)
        {
            
        }

        public void HandleCommand(string command)
        {
            
        }

        public void DisableUselessButtons()
        {
            
        }


    }
}
