namespace CalvoMex.EZAnything.Data.Models
{
    // Named only by the database contexts, which keep them out of the EF model.

    public class CurveData
    {
    }

    public class VehicleClassShort
    {
    }

    public class CompleteMeasurement
    {
    }
}
