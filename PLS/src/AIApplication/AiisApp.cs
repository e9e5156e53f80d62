namespace PLS.AIApplication
{
    /// <summary>
    /// The AI inspection application that PLS hands the model, the Rensaren cycle and the VIN to.
    /// That application is not part of these sources: this keeps what PLS hands over.
    /// </summary>
    public class AiisApp
    {
        /// <summary>The application's settings, such as the model it inspects.</summary>
        public static AiisApp Application { get; } = new AiisApp();

        /// <summary>The running inspection: cycle, VIN and modification flag.</summary>
        public static AiisApp Instance { get; } = new AiisApp();

        public string ModelId { get; set; }
        public string SetPointCycle { get; set; }
        public string VinNumber { get; set; }
        public bool SetModFlag { get; set; }
    }

    /// <summary>
    /// The gauging state kept for the model being inspected.
    /// </summary>
    public static class ModelInteractions
    {
        /// <summary>The bubble angle read with an imported vehicle.</summary>
        public static double importBubbleAngle;

        /// <summary>Ends the gauging under way: the state of the last vehicle is cleared.</summary>
        public static void ResetGaging()
        {
            importBubbleAngle = 0;
        }
    }
}
