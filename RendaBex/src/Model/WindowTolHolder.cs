using System.Collections.Generic;

namespace RendaBex.Model
{
    /// <summary>
    /// The window tolerance points (x, y) of one age of one door; the age stays text as the
    /// editor shows it.
    /// </summary>
    public class WindowTolHolder
    {
        public string Age { get; set; }
        public List<WindowTolItem> TolItemList { get; set; } = new List<WindowTolItem>();

        public WindowTolHolder(string age)
        {
            Age = age;
        }

        public void AddTolItem(WindowTolItem item)
        {
            TolItemList.Add(item);
        }
    }

    public class WindowTolItem
    {
        public string X { get; set; }
        public string Y { get; set; }

        public WindowTolItem(string x, string y)
        {
            X = x;
            Y = y;
        }
    }
}
