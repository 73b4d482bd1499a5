/*
 * Adds or multiplies doubles, clamping to double.MaxValue instead of overflowing to infinity.
 */
using System;

public class SafeDouble
{
    public SafeDouble()
    {
    }

    public static double Summ(double c1, double c2)
    {
        if ((Double.MaxValue - c2) < c1)
        {
            c1 = double.MaxValue;
        } else
        {
            c1 = c1 + c2;
        }
        return c1;
    }

    public static double Mul(double c1, double c2)
    {
        // E.g. Mul(1e200, 1e200): MaxValue/1e200 is about 1.8e108, which is below 1e200, so
        // MaxValue is returned.
        if ((Double.MaxValue / c2) < c1)
        {
            c1 = double.MaxValue;
        }
        else
        {
            c1 = c1 * c2;
        }
        return c1;
    }
}
