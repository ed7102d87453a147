/*
 * Checks the filter through the CSV that the program's entry point writes, and by driving the
 * filter directly with sine and step inputs.
 */
using System;
using System.IO;
using System.Linq;
using Valrovo.RipVent.Common;
using Xunit;

public class FilterTests
{
    static double[] Row(string line) => line.Split(',').Select(double.Parse).ToArray();

    [Fact]
    public void ProgramWritesButterworthResponse()
    {
        // Runs the entry point of the filter's assembly with no arguments; the test expects it to
        // create TestApp.Filter.csv.
        typeof(LowpassButterworthFilter).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
        var lines = File.ReadAllLines("TestApp.Filter.csv");
        Assert.Equal("F,O2,O4,O6,O8", lines[0]);
        // A header plus 101 rows; row 51 is the 5.0 point, where every order must reach 0.7071,
        // the −3 dB gain.
        Assert.Equal(102, lines.Length);
        var first = Row(lines[1]);
        var cutoff = Row(lines[51]);
        var last = Row(lines[101]);
        Assert.Equal(5.0, cutoff[0], 6);
        for (int o = 1; o <= 4; o++)
        {
            Assert.Equal(1.0, first[o], 3);
            Assert.Equal(0.7071, cutoff[o], 3);
            Assert.True(last[o] < last[o - 1] / 10);
        }
        var odd = new LowpassButterworthFilter(0.025, 3);
        // A sine with a period of 40 samples sits at the 0.025 cutoff, so after 2000 settling
        // samples the third-order peak must be about 0.707.
        Assert.InRange(Enumerable.Range(0, 4000).Select(j => odd.Process(Math.Sin(Math.PI * j / 20))).ToArray().Skip(2000).Max(), 0.70, 0.71);
    }

    [Fact]
    public void ResetStartsTheFilterAgainAsNew()
    {
        var used = new LowpassButterworthFilter(0.025, 4);
        var fresh = new LowpassButterworthFilter(0.025, 4);
        for (int j = 0; j < 100; j++)
        {
            used.Process(1.0);
        }
        used.Reset();
        for (int j = 0; j < 100; j++)
        {
            // Exact equality, so after Reset the used filter must match a new one bit for bit.
            Assert.Equal(fresh.Process(Math.Sin(j)), used.Process(Math.Sin(j)));
        }
    }
}
