/*
 * Four weight categories, Underweight to Obese, with the default values 0 to 3.
 */
namespace BelroVik
{
    public enum WeightEnum
    {
        Underweight,
        Normal,
        Overweight,
        Obese
    }
}
