/*
 * Chains three conversion interfaces so that a value convertible to long also exposes float and
 * double forms.
 */
namespace alviRa.winML
{
    interface IImplicitConversionToDouble
    {
        double doubleValue { get; }
    }
    interface IImplicitConversionToFloat : IImplicitConversionToDouble
    {
        float floatValue { get; }
    }
    interface IImplicitConversionToLong : IImplicitConversionToFloat
    {
        long longValue { get; }
    }
}
