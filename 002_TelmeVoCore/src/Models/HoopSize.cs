/*
 * Holds a width and height as a value type, and compares sizes with each other or with raw numbers
 * using exact floating-point equality.
 */
using System;

namespace TelmeVo.Core.Models
{
    public struct HoopSize
    {
        public double Width; //宽度
        public double Height;//高度

        public override bool Equals(object obj)
        {
            if (obj is HoopSize)
            {
                var other = (HoopSize)obj;
                return other.Width == this.Width && other.Height == this.Height;
            }
            // Any object that is not a HoopSize, including null, is passed to ValueType.Equals.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Compares the two numbers exactly, with no tolerance.
        /// </summary>
        public bool EqualsVaule(double w, double h)
        {
            return w == this.Width && h == this.Height;
        }
    }
}
