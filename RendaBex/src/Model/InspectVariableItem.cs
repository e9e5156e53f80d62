namespace RendaBex.Model
{
    /// <summary>
    /// A column of the PLS database offered as a variable of the Inspect string. In the string it
    /// stands as $$column$$, the token PLS replaces with the value; Example is what the preview
    /// shows in its place.
    /// </summary>
    public class InspectVariableItem
    {
        public string VariableName { get; set; }
        public bool IsViewed { get; set; }
        /// <summary>
        /// A default variable stays listed whichever way the list is flipped.
        /// </summary>
        public bool Default { get; set; }

        public InspectVariableItem(string variableName, bool isViewed, bool isDefault)
        {
            VariableName = variableName;
            IsViewed = isViewed;
            Default = isDefault;
        }

        public string Example
        {
            get
            {
                if (VariableName == "Vin") return "1HGCM82633A004352";
                if (VariableName.EndsWith("Average")) return "102.5";
                if (VariableName.EndsWith("Eval")) return "1";
                return VariableName;
            }
        }

        public override string ToString()
        {
            return "$$" + VariableName + "$$";
        }
    }
}
