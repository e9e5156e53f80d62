/*
 * Holds a progress pair, Current of Total; neither value is checked against the other.
 */
namespace PLS.Data.Events
{
    public class ProgressUpdateEvent
    {
        public ProgressUpdateEvent(int current, int total)
        {
            Current = current;
            Total = total;
        }

        public int Current { get; set; }
        public int Total { get; set; }
    }
}
