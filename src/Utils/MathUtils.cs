/*
 * Maps x linearly from [min, max] onto [a, b]; for example, a=0, b=100, min=10, max=20 and x=15
 * gives 50.
 */
namespace BRIBEVEL.Kart.Utils
{
    public static class MathUtils
    {
        public static int NormalizeFromRange(int a, int b, int min, int max, int x)
        {
            // Integer math multiplies before it divides and truncates the result, and min == max
            // throws DivideByZeroException.
            return (b - a) * (x - min) / (max - min) + a;
        }

        public static float NormalizeFromRange(float a, float b, float min, float max, float x)
        {
            // With min == max the float division gives infinity or NaN instead of throwing.
            return (b - a) * (x - min) / (max - min) + a;
        }
    }
}
