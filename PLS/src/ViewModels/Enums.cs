namespace PLS.ViewModels
{
    public static class Enums
    {
        /// <summary>
        /// How imported values are shown: Stem shows a failing value as the limit it crossed.
        /// </summary>
        public enum ApplicationMode
        {
            Default,
            Stem
        }
    }
}
