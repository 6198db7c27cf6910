using Xunit;

namespace Belnelia.SupplyChain.DotNet.Util.Tests
{
    /// <summary>
    /// Checks Interpolate through the facade. It covers inside and outside the points, descending
    /// input, entries flagged at 1E30 that end the curve, and a last segment where the curves
    /// through the last points turn.
    /// </summary>
    public class MathTests
    {
        /// <summary>
        /// Wraps the ref signature; the outputs are zeroed first because they are passed by ref.
        /// </summary>
        private static int Interpolate(double[] x, double[] y, int n, double at, out double dY, out double slope)
        {
            dY = slope = 0;
            return new DotNetUtil().Interpolate(ref x, ref y, n, at, ref dY, ref slope);
        }

        [Fact]
        public void InterpolatesOnTheCurveAndReportsWhereItCannot()
        {
            double[] x = { 0, 1, 2, 3, 4 };
            double[] y = { 0, 1, 4, 9, 16 };
            double dY, slope;

            // At 2.5 the expected 6.25 and slope 5 are exactly x*x and 2x, so the fit reproduces
            // the parabola between these points.
            Assert.Equal((int)InterpolationResult.NoError, Interpolate(x, y, 5, 2.5, out dY, out slope));
            Assert.Equal(6.25, dY, 6);
            Assert.Equal(5.0, slope, 6);

            // Beyond the right end, the last segment's line is extended: 16 + (16 - 9) * (5 - 4) =
            // 23.
            Assert.Equal((int)InterpolationResult.ExtrapolateRight, Interpolate(x, y, 5, 5, out dY, out slope));
            Assert.Equal(23.0, dY, 6);
            // Beyond the left end, the first segment's slope of 1 gives 0 - 1 = -1.
            Assert.Equal((int)InterpolationResult.ExtrapolateLeft, Interpolate(x, y, 5, -1, out dY, out slope));
            Assert.Equal(-1.0, dY, 6);

            // the ends of a curve at negative x lie on it
            double[] xNegative = { -4, -3, -2, -1, 0 };
            // x = -4 is the first point itself, so this is NoError, not extrapolation.
            Assert.Equal((int)InterpolationResult.NoError, Interpolate(xNegative, y, 5, -4, out dY, out slope));
            Assert.Equal(0.0, dY, 6);

            // nCount 0 and 1 give distinct results, NoPoints and OnlyOnePoint.
            Assert.Equal((int)InterpolationResult.NoPoints, Interpolate(x, y, 0, 1, out dY, out slope));
            Assert.Equal((int)InterpolationResult.OnlyOnePoint, Interpolate(x, y, 1, 1, out dY, out slope));
        }

        [Fact]
        public void DescendingPointsAreReadInAscendingOrder()
        {
            // Reversed points give the same value and slope as the ascending ones.
            double[] x = { 4, 3, 2, 1, 0 };
            double[] y = { 16, 9, 4, 1, 0 };
            double dY, slope;

            Assert.Equal((int)InterpolationResult.NoError, Interpolate(x, y, 5, 2.5, out dY, out slope));
            Assert.Equal(6.25, dY, 6);
            Assert.Equal(5.0, slope, 6);
        }

        [Fact]
        public void PointsFlaggedAt1E30EndTheCurve()
        {
            // The entry at 1E30 ends the curve, leaving (0, 1) and (2, 5) in use.
            double[] x = { 0, 2, 1.0E+30, 5 };
            double[] y = { 1, 5, 1.0E+30, 0 };
            double dY, slope;

            // two points left: the line through them
            Assert.Equal((int)InterpolationResult.NoError, Interpolate(x, y, 4, 1, out dY, out slope));
            // The line through them has slope (5 - 1) / 2 = 2, so at x = 1 the value is 1 + 2 = 3.
            Assert.Equal(3.0, dY, 6);
            Assert.Equal(2.0, slope, 6);

            // Flagging the second point leaves one usable point.
            x[1] = y[1] = 1.0E+30;
            Assert.Equal((int)InterpolationResult.OnlyOnePoint, Interpolate(x, y, 4, 3, out dY, out slope));

            // With the first point flagged nothing usable is left, which gives Failed rather than
            // NoPoints.
            x[0] = y[0] = 1.0E+30;
            Assert.Equal((int)InterpolationResult.Failed, Interpolate(x, y, 4, 1, out dY, out slope));
        }

        [Fact]
        public void LastSegmentWithTurningPointsFallsBackToItsOwnLine()
        {
            // the cubic and the quadratic through the last points both turn between x = 2 and x = 3
            double[] x = { 0, 1, 2, 3 };
            // The expected value is on the straight line from (2, 1) to (3, 0): at 2.5 it is 0.5,
            // with slope -1.
            double[] y = { 0, 0, 1, 0 };
            double dY, slope;

            Assert.Equal((int)InterpolationResult.NoError, Interpolate(x, y, 4, 2.5, out dY, out slope));
            Assert.Equal(0.5, dY, 6);
            Assert.Equal(-1.0, slope, 6);
        }
    }
}
