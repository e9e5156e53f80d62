/*
 * Holds one door's measurement mode and unit choices for data binding, and raises PropertyChanged
 * on every property set. The mode decides which units fill DefaultUnits: setting SelectedMode
 * rebuilds that list and then picks its base unit. The force and speed lists are filled once in
 * the constructor. Selections are found by Name rather than by reference, because each rebuild
 * creates new SelectableUnits objects.
 */
using RendaBex.Core.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RendaBex.Core.Interface
{
    public class DoorMode : INotifyPropertyChanged
    {
        private string selectedmode;
        private SelectableUnits selecteddefaultUnit;
        private SelectableUnits selectedenergyforceunit;
        private SelectableUnits selectedenergyspeedunit;
        private string doorname;
        private List<string> modelist = new List<string>();
        private List<SelectableUnits> defaultunits = new List<SelectableUnits>();
        private List<SelectableUnits> energyforceunits = new List<SelectableUnits>();
        private List<SelectableUnits> energyspeedunits = new List<SelectableUnits>();

        /// <summary>
        /// The order of steps matters. PopulateUnitList first runs while SelectedMode is still
        /// null, so it fills the Energy list; setting SelectedMode then rebuilds the list for the
        /// real mode. The three name lookups run last and replace what SelectFirstUnit chose. A
        /// name with no match leaves that selection null, and a null unit argument throws because
        /// the lookup lists are never empty. For example, mode "Speed" with a default unit named
        /// "m/s" ends with the m/s entry selected.
        /// </summary>
        public DoorMode(string name, string mode, SelectableUnits defaultunit, SelectableUnits defaultefu, SelectableUnits defaultesu)
        {
            DoorName = name;
            PopulateModeList();
            PopulateUnitList();
            PopulateForceList();
            PopulateSpeedList();
            SelectedMode = mode;
            SelectedDefaultUnit = DefaultUnits.Where(x => x.Name == defaultunit.Name).FirstOrDefault();
            SelectedEnergyForceUnit = EnergyForceUnits.Where(x => x.Name == defaultefu.Name).FirstOrDefault();
            SelectedEnergySpeedUnit = EnergySpeedUnits.Where(x => x.Name == defaultesu.Name).FirstOrDefault();
        }
        public string SelectedMode
        {
            get { return selectedmode; }
            // The list is rebuilt before SelectFirstUnit because SelectFirstUnit searches the new
            // list. The notification is raised only after both steps.
            set { selectedmode = value;
                PopulateUnitList();
                SelectFirstUnit();
                OnPropertyChanged("SelectedMode"); }
        }
        public SelectableUnits SelectedDefaultUnit
        {
            get { return selecteddefaultUnit; }
            set { selecteddefaultUnit = value;
                OnPropertyChanged("SelectedDefaultUnit"); }
        }
        public SelectableUnits SelectedEnergyForceUnit
        {
            get { return selectedenergyforceunit; }
            set { selectedenergyforceunit = value;
                OnPropertyChanged("SelectedEnergyForceUnit"); }
        }
        public SelectableUnits SelectedEnergySpeedUnit
        {
            get { return selectedenergyspeedunit; }
            set { selectedenergyspeedunit = value;
                OnPropertyChanged("SelectedEnergySpeedUnit"); }
        }
        public string DoorName
        {
            get { return doorname; }
            set { doorname = value;
                OnPropertyChanged("DoorName"); }
        }
        /// <summary>
        /// These setters notify only when a whole list is replaced. Add and Clear on a
        /// List&lt;T&gt; raise no event, so bound views do not see in-place changes.
        /// </summary>
        public List<string> ModeList
        {
            get { return modelist; }
            set { modelist = value;
                OnPropertyChanged("ModeList"); }
        }
        public List<SelectableUnits> DefaultUnits
        {
            get { return defaultunits; }
            set { defaultunits = value;
                OnPropertyChanged("DefaultUnits"); }
        }
        public List<SelectableUnits> EnergyForceUnits
        {
            get { return energyforceunits; }
            set { energyforceunits = value;
                OnPropertyChanged("EnergyForceUnits"); }
        }
        public List<SelectableUnits> EnergySpeedUnits
        {
            get { return energyspeedunits; }
            set { energyspeedunits = value;
                OnPropertyChanged("EnergySpeedUnits"); }
        }
        /// <summary>
        /// Picks the base unit of the current mode by name: mm/s for "Speed" and J for "Energy".
        /// Any other mode leaves SelectedDefaultUnit unchanged.
        /// </summary>
        public void SelectFirstUnit()
        {
            if (SelectedMode == "Speed")
            {
                SelectedDefaultUnit = DefaultUnits.Where(x => x.Name == "mm/s").FirstOrDefault();
            }
            if (SelectedMode == "Energy")
            {
                SelectedDefaultUnit = DefaultUnits.Where(x => x.Name == "J").FirstOrDefault();
            }

        }
        /// <summary>
        /// Appends without clearing, so a second call would duplicate both entries.
        /// </summary>
        public void PopulateModeList()
        {
            ModeList.Add("Speed");
            ModeList.Add("Energy");
        }

        public void PopulateUnitList()
        {
            
            // Any mode other than exactly "Speed", including null, falls to the second branch with
            // "J" as its only unit. Each branch writes its message whatever the previous mode was.
            DefaultUnits.Clear();
            if (SelectedMode == "Speed")
            {
                Console.WriteLine("changed From Force To Speed");
                DefaultUnits.Add(new SelectableUnits("mm/s", 1));
                DefaultUnits.Add(new SelectableUnits("m/s", 2));
                DefaultUnits.Add(new SelectableUnits("feet/s", 3));
            }
            else
            {
                Console.WriteLine("Changed From Speed To Energy");
                DefaultUnits.Add(new SelectableUnits("J", 8));
                
            }
                
        }
        /// <summary>
        /// Like PopulateSpeedList, this appends without clearing and is called only from the
        /// constructor here, so each unit appears once.
        /// </summary>
        public void PopulateForceList()
        {
            
            EnergyForceUnits.Add(new SelectableUnits("N", 9));
            EnergyForceUnits.Add(new SelectableUnits("lbs", 10));
            EnergyForceUnits.Add(new SelectableUnits("kg", 11));
        }

        public void PopulateSpeedList()
        {
            EnergySpeedUnits.Add(new SelectableUnits("mm/s", 1));
            EnergySpeedUnits.Add(new SelectableUnits("m/s", 2));
            EnergySpeedUnits.Add(new SelectableUnits("feet/s", 3));
            EnergySpeedUnits.Add(new SelectableUnits("deg/s", 4));
            EnergySpeedUnits.Add(new SelectableUnits("J", 8));
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same value
            // if a subscriber detaches in between.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }
        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

    }
}
