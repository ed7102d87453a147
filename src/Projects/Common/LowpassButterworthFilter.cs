/*
 * Implements a Butterworth low-pass filter as a chain of sections built by the bilinear transform.
 * Each section runs in transposed direct form II and keeps its own two state values between
 * samples. The constructor fixes the coefficients once, Process filters one sample at a time, and
 * Reset zeroes only the state.
 */
using System;

namespace Valrovo.RipVent.Common
{
    public class LowpassButterworthFilter
    {
        readonly double[] b0;
        readonly double[] a1;
        readonly double[] a2;
        readonly double[] b2;
        readonly double[] s1;
        readonly double[] s2;

        public LowpassButterworthFilter(double cutoff, int order)
        {
            // There is one section per pole pair plus one for an odd pole, so order 3 gives 2
            // sections and the second is first-order.
            var n = (order + 1) / 2;
            b0 = new double[n];
            a1 = new double[n];
            a2 = new double[n];
            b2 = new double[n];
            s1 = new double[n];
            s2 = new double[n];

            // Cutoff is a fraction of the sample rate and tan prewarps it, so it must stay below
            // 0.5.
            var k = Math.Tan(Math.PI * cutoff);
            for (int i = 0; i < order / 2; i++)
            {
                // This is the damping of pole pair i; for order 2, d = 2 sin(pi/4) ≈ 1.414.
                var d = 2.0 * Math.Sin(Math.PI * (2 * i + 1) / (2 * order));
                var norm = 1.0 + d * k + k * k;
                b0[i] = k * k / norm;
                a1[i] = 2.0 * (k * k - 1.0) / norm;
                a2[i] = (1.0 - d * k + k * k) / norm;
                b2[i] = b0[i];
            }
            if (order % 2 == 1)
            {
                b0[n - 1] = k / (1.0 + k);
                a1[n - 1] = (k - 1.0) / (1.0 + k);
            }
        }

        public double Process(double x)
        {
            for (int i = 0; i < b0.Length; i++)
            {
                var y = b0[i] * x + s1[i];
                // The numerator's middle term is b0+b2, which gives the 1,2,1 shape for pole
                // pairs; first-order sections keep b2 and a2 at zero.
                s1[i] = (b0[i] + b2[i]) * x - a1[i] * y + s2[i];
                s2[i] = b2[i] * x - a2[i] * y;
                x = y;
            }
            return x;
        }

        public void Reset()
        {
            Array.Clear(s1);
            Array.Clear(s2);
        }
    }
}
