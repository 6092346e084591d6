// Stand-in for Xamarin.Mac's nfloat and CoreGraphics geometry types (plain values).
using System;

#pragma warning disable CS8981
namespace System
{
    public readonly struct nfloat : IComparable<nfloat>
    {
        readonly double v;

        public nfloat(double value)
        {
            v = value;
        }

        public static readonly nfloat MaxValue = new nfloat(double.MaxValue);

        public static implicit operator nfloat(double d) => new nfloat(d);
        public static implicit operator double(nfloat n) => n.v;
        public static explicit operator float(nfloat n) => (float)n.v;
        public static explicit operator int(nfloat n) => (int)n.v;

        public static nfloat operator +(nfloat a, nfloat b) => a.v + b.v;
        public static nfloat operator -(nfloat a, nfloat b) => a.v - b.v;
        public static nfloat operator -(nfloat a) => -a.v;
        public static nfloat operator *(nfloat a, nfloat b) => a.v * b.v;
        public static nfloat operator /(nfloat a, nfloat b) => a.v / b.v;
        public static bool operator <(nfloat a, nfloat b) => a.v < b.v;
        public static bool operator >(nfloat a, nfloat b) => a.v > b.v;
        public static bool operator <=(nfloat a, nfloat b) => a.v <= b.v;
        public static bool operator >=(nfloat a, nfloat b) => a.v >= b.v;
        public static bool operator ==(nfloat a, nfloat b) => a.v == b.v;
        public static bool operator !=(nfloat a, nfloat b) => a.v != b.v;

        public int CompareTo(nfloat other) => v.CompareTo(other.v);
        public override bool Equals(object obj) => obj is nfloat n && n.v == v;
        public override int GetHashCode() => v.GetHashCode();
        public override string ToString() => v.ToString();
    }
}

namespace CoreGraphics
{
    public struct CGSize
    {
        public CGSize(nfloat width, nfloat height)
        {
            Width = width;
            Height = height;
        }

        public nfloat Width;
        public nfloat Height;
    }

    public struct CGPoint
    {
        public CGPoint(nfloat x, nfloat y)
        {
            X = x;
            Y = y;
        }

        public nfloat X;
        public nfloat Y;
    }

    public struct CGRect
    {
        public CGRect(nfloat x, nfloat y, nfloat width, nfloat height)
        {
            Location = new CGPoint(x, y);
            Size = new CGSize(width, height);
        }

        public CGRect(CGPoint location, CGSize size)
        {
            Location = location;
            Size = size;
        }

        public CGPoint Location;
        public CGSize Size;

        /// <summary>
        /// X, Y, Width and Height are read-only here, while Xamarin.Mac's CGRect lets them be set,
        /// so change a rectangle through Location and Size instead.
        /// </summary>
        public nfloat X => Location.X;
        public nfloat Y => Location.Y;
        public nfloat Width => Size.Width;
        public nfloat Height => Size.Height;
    }

    public class CGColor
    {
        public CGColor(double red, double green, double blue, double alpha)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = alpha;
        }

        public double Red { get; }
        public double Green { get; }
        public double Blue { get; }
        public double Alpha { get; }
    }
}
