namespace RendaBex.Core.Tolerance
{
    /// <summary>
    /// The limits of one door for one vehicle age: upper tolerance, upper warning, lower warning
    /// and lower tolerance, as the editor shows them (text).
    /// </summary>
    public class NewToleranceSet
    {
        public string Age { get; set; }
        public string UT { get; set; }
        public string UW { get; set; }
        public string LW { get; set; }
        public string LT { get; set; }

        public NewToleranceSet(string age, string ut, string uw, string lw, string lt)
        {
            Age = age;
            UT = ut;
            UW = uw;
            LW = lw;
            LT = lt;
        }
    }
}
