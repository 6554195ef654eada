using System;
using Havok.Graphics;

namespace LanroRen
{
    /// <summary>
    /// Turns the axis names of the settings and menus ("X", "Y", "Z", "-X", "-Y", "-Z") into
    /// vectors and back.
    /// </summary>
    public static class hkStringToMathTypeUtils
    {
        private static readonly string[] k_axisLetters = { "X", "Y", "Z" };

        /// <summary>
        /// The unit vector along the named axis; "-Y" gives (0, -1, 0).
        /// </summary>
        public static hkgVector3CLR GetUnitVector3FromAxisLetter(string axis)
        {
            bool negative = axis.StartsWith("-");
            int index = Array.IndexOf(k_axisLetters, negative ? axis.Substring(1) : axis);
            if (index < 0)
            {
                throw new ArgumentException("Not an axis: " + axis, "axis");
            }
            hkgVector3CLR vector = new hkgVector3CLR();
            vector[index] = negative ? -1.0f : 1.0f;
            return vector;
        }

        /// <summary>
        /// The name of the axis nearest the vector: that of its largest component in size (the
        /// first of equal ones), with "-" when that component is negative.
        /// </summary>
        public static string GetAxisLetterFromUnitVector3(hkgVector3CLR vector)
        {
            int index = vector.getMajorAxis();
            return ((vector[index] < 0) ? "-" : "") + k_axisLetters[index];
        }
    }
}
