/*
 * Measures the steady-state peak output of lowpass Butterworth filters of orders 2, 4, 6 and 8 for
 * unit sine inputs swept in frequency, writing one CSV row per frequency. For each frequency,
 * every filter is reset, fed two million samples, and its largest late output is recorded.
 */
using Valrovo.RipVent.Common;
using System;
using System.IO;

namespace TestApp
{
    class Program
    {
        const int N = 100;
        const int Sr = 200;

        const double W = 10.0;
        const double Fc = 5.0;

        static void Main(string[] args)
        {
            // The cutoff is passed as a fraction of the sample rate: 5 / 200 = 0.025.
            var filter2 = new LowpassButterworthFilter(Fc / Sr, 2);
            var filter4 = new LowpassButterworthFilter(Fc / Sr, 4);
            var filter6 = new LowpassButterworthFilter(Fc / Sr, 6);
            var filter8 = new LowpassButterworthFilter(Fc / Sr, 8);

            var sw = new StreamWriter("TestApp.Filter.csv");

            sw.WriteLine("F,O2,O4,O6,O8");

            for (int i = 0; i <= N; i++)
            {
                double y2 = 0.0;
                double y4 = 0.0;
                double y6 = 0.0;
                double y8 = 0.0;

                // Each frequency starts from reset filters, so state from the previous sweep step
                // does not carry over.
                filter2.Reset();
                filter4.Reset();
                filter6.Reset();
                filter8.Reset();

                // Logarithmic sweep from Fc/W to Fc*W: i=0 gives 0.5, i=50 gives 5, i=100 gives
                // 50.
                double f = Fc * Math.Pow(W, (2.0 * i - N) / N);
                double ang = 2.0 * Math.PI / Sr * f;
                for (int j = 0; j < 2000000; ++j)
                {
                    double x = Math.Sin(ang * j);

                    double xy2 = filter2.Process(x);
                    double xy4 = filter4.Process(x);
                    double xy6 = filter6.Process(x);
                    double xy8 = filter8.Process(x);

                    // Skipping the first 200000 samples keeps the start-up transient out of the
                    // peak.
                    if (j > 200000)
                    {
                        if (y2 < xy2)
                        {
                            y2 = xy2;
                        }
                        if (y4 < xy4)
                        {
                            y4 = xy4;
                        }
                        if (y6 < xy6)
                        {
                            y6 = xy6;
                        }
                        if (y8 < xy8)
                        {
                            y8 = xy8;
                        }
                    }
                }

                sw.WriteLine($"{f},{y2},{y4},{y6},{y8}");
            }

            sw.Close();
        }
    }
}
