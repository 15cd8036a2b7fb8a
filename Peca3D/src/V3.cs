/*
 * Immutable 3D vector of doubles, used both as a point and as a direction; the other classes build
 * planes, projections and rays from its operators, Escalar (dot product) and Vetorial (cross
 * product).
 */
using System;

namespace Peca3D
{
    /// <summary>Um ponto ou vetor no espaço.</summary>
    public struct V3
    {
        public readonly double X;
        public readonly double Y;
        public readonly double Z;

        public V3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Reads only the first three entries; a shorter array throws IndexOutOfRangeException.
        /// </summary>
        public static V3 De(double[] v) { return new V3(v[0], v[1], v[2]); }

        public double Comprimento { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }

        /// <summary>O vetor de comprimento 1 na mesma direção; zero se o vetor for nulo.</summary>
        public V3 Unitario()
        {
            double c = Comprimento;
            // Lengths at or below 1e-12 give the zero vector. EspessuraPeca.Medir detects this by
            // checking Comprimento < 0.5 on the result.
            return c > 1e-12 ? new V3(X / c, Y / c, Z / c) : new V3(0, 0, 0);
        }

        public static V3 operator +(V3 a, V3 b) { return new V3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static V3 operator -(V3 a, V3 b) { return new V3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        /// <summary>
        /// There is only vector times scalar, so callers negate with v * -1.0.
        /// </summary>
        public static V3 operator *(V3 a, double k) { return new V3(a.X * k, a.Y * k, a.Z * k); }

        public static double Escalar(V3 a, V3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

        public static V3 Vetorial(V3 a, V3 b)
        {
            // Right-handed: Vetorial((1,0,0),(0,1,0)) = (0,0,1). CortePeca.Cortar takes the plane
            // normal from this.
            return new V3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }
    }
}
