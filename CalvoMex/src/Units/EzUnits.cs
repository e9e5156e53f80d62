/*
 * Six unit slots, numbered 0 to 5 by declaration order.
 */
namespace CalvoMex.Units
{
    public enum EzUnits
    {
        FirstUnit,
        SecondUnit,
        ThirdUnit,
        FourthUnit,
        FifthUnit,
        SixthUnit
    }
}
