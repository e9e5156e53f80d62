/*
 * Only Description is set, so DisplayName stays null, while Name falls back to "Model Statistics".
 */
namespace RendaBex.Core.Interface.PLSControls
{
    public class ModelStatistics : PlsControls
    {
        public ModelStatistics() : base()
        {
            Description = "UKNOWN";
        }

        public override string ToString()
        {
            return "Model Statistics";
        }
    }
}
