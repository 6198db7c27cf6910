using System;

namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// Numeric routines for interpolating on a curve of points
    /// </summary>
    public static class MathLib
    {
        /// <summary>
        /// Find value of the dependent variable, y, that corresponds to a independent variable value, x, which 
        /// corresponds or lies on a pre-defined curve (also called spline)
        /// </summary>
        /// <param name="xArray"> Array of independent variable values</param>
        /// <param name="yArray"> Array of dependent variable values</param>
        /// <param name="nCount">Number of points in the arrays</param>
        /// <param name="dX">Independent variable whose corresponding dependent variable value is to be obtained</param>
        /// <param name="dY">The interpolated or extrapolated dependent variable value at dX</param>
        /// <param name="dYbydX">The slope of the fitted curve at dX</param>
        /// <returns>The outcome of the interpolation</returns>
        public static InterpolationResult Interpolate(double[] xArray, double[] yArray, int nCount, double dX, out double dY, out double dYbydX)
        {
            //Tolerance for being "equal".
            double TOL = 1.0E-04;

            // `a` holds a 4×4 matrix and `b` a 3×3 one, both column-major. `z` receives the
            // polynomial coefficients, and LL and MM are pivot workspace for DMINV.
            double[] a = new double[16];
            double[] b = new double[9];
            double[] z = new double[4];
            int[] LL = new int[4];
            int[] MM = new int[4];
            // Zeroed first, so every early return leaves both outputs at 0.
            dY = dYbydX = 0;

            int i; // index of run through for loop
            bool bFound; // flag for point to the right of dx is found
            int iLeft; // index of the point to the left of dx
            int iRight; // index of the point to the right of dx
            int iCount; // number of points uses once x values of 1.E+30 are excluded
            double dTemp; // a temporary double
            double xVal; // temporary x value that is being tested
            double dMean; // a mean of x coordinates
            double dDet; // a temporary determinant
            int nStart; // index which begins a set of points that is a subset of all points

            //Check for case of point being received.
            if (nCount == 0)
                return InterpolationResult.NoPoints;
            if (nCount == 1)
                return InterpolationResult.OnlyOnePoint;

            //Check to see if arrays have points on the end which are flagged as 1.e+30.  If
            //so change the count to the index of that point which indicates not to include that point and all remaining
            //points after it
            iCount = nCount;
            for (i = 0; i < nCount; i++)
            {
                // A point ends the curve only when both x and y are at least 1e30. That point and
                // all later ones are ignored.
                if (xArray[i] >= 1.0E+30 && yArray[i] >= 1.0E+30)
                {
                    iCount = i;
                    break;
                }
            }
            // A sentinel in the first slot gives Failed rather than NoPoints.
            if (iCount == 0)
                return InterpolationResult.Failed;
            if (iCount == 1)
                return InterpolationResult.OnlyOnePoint;

            //  Check to see if the x array is descending; if so, invert the points
            if (xArray[1] < xArray[0])
            {
                //  Invert curve points
                int nMax = iCount / 2;
                // Reverses the first iCount points in place, so the caller's arrays stay reversed
                // afterward. Only the first two x values decide whether this happens. With 5
                // points it swaps 0↔4 and 1↔3; the middle point stays.
                for (i = 0; i < nMax; i++)
                {
                    double xTemp = xArray[i];
                    double yTemp = yArray[i];
                    xArray[i] = xArray[iCount - 1 - i];
                    yArray[i] = yArray[iCount - 1 - i];
                    xArray[iCount - 1 - i] = xTemp;
                    yArray[iCount - 1 - i] = yTemp;
                }
            }

            // If user has specified a non-zero value for x then 
            // set x TOL to the internal tolerance level of dX*1.E-04
            if (dX != 0.0)
                TOL = Math.Abs(dX) * 1.0E-04;

            // Search thru all x array to find points near or bracketing given x
            // Start with flags that neither points to left or right are found
            // look to find the first point that is greater than x value 
            // plus Tol then exit loop
            bFound = false;
            iRight = 0;
            iLeft = 0;
            // TOL is 1e-4 × |dX|, or 1e-4 when dX is 0; dX = 250 gives 0.025. iRight is the first
            // x greater than dX + TOL, so a point within TOL of dX is not counted as lying to its
            // right.
            for (i = 0; i < iCount; i++)
            {
                if (xArray[i] - TOL > dX)
                {
                    bFound = true;
                    iRight = i;
                    iLeft = i - 1;
                    break;
                }
            }

            // If point to the right of dx is not found then
            // Find the point that dx is to the right of. 
            // This point is in fact either the last x value or it is the 
            // last x value in the array less one
            if (!bFound)
            {
                // When the last x is within TOL of dX, the last segment is used. Otherwise iRight
                // = iCount marks extrapolation to the right.
                iRight = iCount;
                if (xArray[iCount - 1] + TOL > dX)
                    iRight = iCount - 1;
                iLeft = iRight - 1;
            }

            // Check if iLeft is < 0 but points to the right are found
            // if this case arises then the x coordinate given is to the left 
            // of the tabulated range.  So extrapolate on the left using
            // the second and first array points
            if (iLeft < 0)
            {
                // Line through the first two points; their x values must differ. Points (1,10) and
                // (2,20) with dX = 0 give slope 10 and dY = 20 + (0−2)/1 × 10 = 0.
                dYbydX = (yArray[1] - yArray[0]) / (xArray[1] - xArray[0]);
                dY = yArray[1] + (dX - xArray[1]) / (xArray[1] - xArray[0]) * (yArray[1] - yArray[0]);
                return InterpolationResult.ExtrapolateLeft;
            }

            // check if iRight >= iCount.  iRight can only be >= iCount if 
            // a point to the right of the x value given was not found
            // in previous search  This means that dX is to the right of the 
            // tabulated range and need to extrapolate using last and second to last points
            if (iRight >= iCount)
            {
                // Line through the last two points. Points (4,40) and (5,50) with dX = 7 give
                // slope 10 and dY = 40 + (7−4)/(4−5) × (40−50) = 70.
                dYbydX = (yArray[iCount - 2] - yArray[iCount - 1]) / (xArray[iCount - 2] - xArray[iCount - 1]);
                dY = yArray[iCount - 2] + (dX - xArray[iCount - 2]) / (xArray[iCount - 2] - xArray[iCount - 1]) * (yArray[iCount - 2] - yArray[iCount - 1]);
                return InterpolationResult.ExtrapolateRight;
            }

            // Initialize a starting point
            nStart = 0;

            // Check for at least 4 points.  Can only get cubic if 4 points are present
            if (iCount >= 4)
            {
                // Calculate a first point to start the subset  This point would be
                // the second to the left of the point which was determined to 
                // be less than dX.   Must not allow starting point to be less than
                // zero of iCount - 1 since this is not possible
                nStart = iLeft - 1;

                // Do not allow nStart < 0 as this is impossible
                if (nStart < 0)
                    nStart = 0;

                // Do not allow nStart to be > iCount - 4 since this would
                // not give 4 points and there are to be at least 4 points 
                // in this cubic determination (since there are at least 4
                // points in the x array.
                if (nStart + 3 > iCount - 1)
                    nStart = iCount - 4;

                //**********************************
                // Calc the mean of this subset of 4 
                dMean = 0;
                // The window is four points starting at iLeft−1, clamped to 0..iCount−4. With
                // iCount = 6 and iLeft = 4 it starts at 3, clamped to 2, so points 2..5 are used.
                for (i = 0; i < 4; i++)
                    dMean += xArray[nStart + i];
                dMean /= 4;

                // Then prepare the LS matrices
                for (i = 0; i < 4; i++)
                {
                    // Column k holds (x − mean)^k. Centering keeps the powers small. With four
                    // points and four unknowns, the cubic passes through all four points.
                    a[i] = 1;
                    a[i + 4] = xArray[nStart + i] - dMean;
                    a[i + 8] = a[i + 4] * a[i + 4];
                    a[i + 12] = a[i + 8] * a[i + 4];
                }
                DMINV(a, 4, out dDet, LL, MM);
                // The cubic is skipped, and the quadratics tried, unless the determinant exceeds
                // 1e-8.
                if (dDet > 1.0E-08)
                {
                    for (i = 0; i < 4; i++)
                    {
                        dTemp = 0;
                        for (int j = 0; j < 4; j++)
                            dTemp += yArray[nStart + j] * a[4 * j + i];
                        z[i] = dTemp;
                    }

                    // Cubic version
                    // If value of z[3] is not essentially zero
                    // solve for the turning points of the cubic and check if either is 
                    // between the points to the left and right.  If neither is, use the cubic
                    // and return.  If a turning point is in range of x points then continue
                    // on with the lower order fits
                    if (Math.Abs(z[3]) > 1.0E-08)
                    {
                        // The slope z1 + 2·z2·t + 3·z3·t² has real zeros only when z2² − 3·z1·z3 ≥
                        // 0. When it is negative, the cubic has no turning point and is used as
                        // is.
                        dTemp = z[2] * z[2] - 3 * z[1] * z[3];
                        bool useCubic = dTemp < 0;
                        if (!useCubic)
                        {
                            dTemp = Math.Sqrt(dTemp);

                            // Now have real root portion of cubic (if root portion is imaginary
                            // then don't even check root values.
                            // Determine the minimum and maximum x values most outside the range 
                            // and apply those values in the checking for roots
                            double dRootPt1 = (-z[2] + dTemp) / 3 / z[3] + dMean;
                            // Zeros of the slope in centered x, shifted back by dMean.
                            double dRootPt2 = (-z[2] - dTemp) / 3 / z[3] + dMean;
                            double dTempLeft = xArray[iLeft];
                            double dTempRight = xArray[iRight];

                            // The range is widened to include dX, so a turning point between dX
                            // and the bracketing point also rejects the cubic.
                            if (dX < dTempLeft)
                            {
                                dTempLeft = dX;
                            }
                            if (dX > dTempRight)
                            {
                                dTempRight = dX;
                            }

                            if ((dRootPt1 < dTempLeft || dRootPt1 > dTempRight) && (dRootPt2 < dTempLeft || dRootPt2 > dTempRight))
                            {
                                // Neither root is within range so use the cubic
                                useCubic = true;
                            }
                        }

                        if (useCubic)
                        {
                            // No turning point in range.  Evaluate the cubic and its slope.
                            xVal = dX - dMean;
                            // Evaluated in centered x, the same frame the coefficients were solved
                            // in.
                            dY = z[0] + z[1] * xVal + z[2] * xVal * xVal + z[3] * xVal * xVal * xVal;
                            dYbydX = z[1] + 2 * z[2] * xVal + 3 * z[3] * xVal * xVal;
                            return InterpolationResult.NoError;
                        }
                    }
                }
            }

            // Next Check if we can do a quadratic.  Once again if there are at least 3 fo the x array
            // points then there is no need to check if there are 2 or more.

            // Determine number of quadratics
            if (iCount >= 3)
            {
                // Two windows are tried, starting at iLeft−1 and at iLeft. With iLeft = 2 these
                // are points 1..3 and 2..4. Three points allow only one window.
                int iQuads = 2;
                if (iCount == 3)
                    iQuads = 1;
                for (int k = 0; k < iQuads; k++)
                {
                    // Find start point which should be one less than left or the
                    // left point depending upon the length of the array

                    nStart = iLeft - 1 + k;
                    if (nStart < 0)
                        nStart = 0;

                    // Must not allow 3 point sequence to extend beyone the end so 
                    // make nStart 1 less than count (iCount - 1) and less 2 after that resulting
                    // in iCount-3
                    if (nStart + 2 > iCount - 1)
                        nStart = iCount - 3;

                    //**********************************
                    // Calc the mean of this subset of 3
                    dMean = (xArray[nStart] + xArray[nStart + 1] + xArray[nStart + 2]) / 3;

                    // Now prepare the LS matrices
                    for (i = 0; i < 3; i++)
                    {
                        // Same column-major layout as the cubic, with three points and powers
                        // 0..2.
                        b[i] = 1;
                        b[i + 3] = xArray[nStart + i] - dMean;
                        b[i + 6] = b[i + 3] * b[i + 3];
                    }
                    DMINV(b, 3, out dDet, LL, MM);
                    if (dDet > 1.0E-08)
                    {
                        for (i = 0; i < 3; i++)
                        {
                            dTemp = 0;
                            for (int j = 0; j < 3; j++)
                                dTemp += yArray[nStart + j] * b[3 * j + i];
                            z[i] = dTemp;
                        }

                        // Quadratic version
                        // If value of z[2] is not essentially zero
                        // solve for the turning point of the quadratic and check if it is 
                        // between the points to the left and right.  If it is not, use the quadratic
                        // and return.  If the turning point is in range of x points then continue
                        // on with the linear calculation

                        bool useQuadratic = Math.Abs(z[2]) > 1.0E-08;
                        if (useQuadratic)
                        {
                            // Vertex of the parabola, where the slope z1 + 2·z2·t is zero.
                            double xRoot = -z[1] / 2 / z[2] + dMean;
                            double xTempLeft = xArray[iLeft];
                            double xTempRight = xArray[iRight];

                            if (dX < xTempLeft)
                                xTempLeft = dX;
                            if (dX > xTempRight)
                                xTempRight = dX;

                            // if the root falls to the left or to the right of the segment in question then 
                            // use the quadratic, if however the root falls in the segment of curve being analyzed then
                            // do not use the quadratic
                            if (xRoot >= xTempLeft && xRoot <= xTempRight)
                                useQuadratic = false; // root was found
                        }
                        if (useQuadratic)
                        {
                            // Evaluate the parabola, determine derivative and determine
                            // value of derivative at x coordinate to determine 
                            // slope information for later use
                            xVal = dX - dMean;
                            dY = z[0] + z[1] * xVal + z[2] * xVal * xVal;
                            dYbydX = z[1] + 2 * z[2] * xVal;
                            return InterpolationResult.NoError;
                        }
                    }
                }
            }

            // 'It has not been possible to find cubic or quad 
            // fit ot try and use linear fit to x coordinate
            if (iCount >= 2)
            {
                // iLeft and iLeft+1 bracket dX here. Two x values closer than 1e-8 give the left y
                // and a zero slope.
                dTemp = xArray[iLeft + 1] - xArray[iLeft];
                if (Math.Abs(dTemp) < 1.0E-08)
                {
                    // Value will be exactly y coordinate received
                    dY = yArray[iLeft];
                    dYbydX = 0;
                }
                else
                {
                    // a line will be tried and that is determined here
                    dYbydX = (yArray[iLeft + 1] - yArray[iLeft]) / dTemp;
                    dY = yArray[iLeft] + dYbydX * (dX - xArray[iLeft]);
                }
                return InterpolationResult.NoError;
            }

            return InterpolationResult.Failed;
        }

        /// <summary>
        /// Gauss-Jordan inversion in place with full pivoting. Element (i,j), 1-based, sits at
        /// A[(j−1)·N + i − 1]; the −1 on every index maps the 1-based counters to C# arrays. L and
        /// M need at least N entries. D ends as the determinant.
        /// </summary>
        private static void DMINV(double[] A, int N, out double D, int[] L, int[] M)
        {
            // PURPOSE            - MATRIX INVERSION OF A GENERAL MATRIX
            //
            // ARGUMENTS    A     - INPUT DOUBLE PRECISION N BY N MATRIX
            //                        TO BE INVERTED. (DESTROYED)
            //                        OUTPUT DOUBLE PRECISION INVERTED MATRIX.
            //              N     - INPUT THE ORDER OF THE MATRIX A.
            //              D     - OUTPUT DOUBLE PRECISION RESULTANT DETERMINANT
            //              L     - WORK INTEGER VECTOR OF LENGTH N.
            //                        I-TH COMPONENT OF INTERCHANGE ROW IN
            //                        STEP I
            //              M     - WORK INTEGER VECTOR OF LENGTH N.
            //                        I-TH COMPONENT OF INTERCHANGE COLUMN IN
            //                        STEP I
            //
            // SPECIAL CONDITIONS - MATRIX A MUST BE A GENERAL MATRIX
            //
            // PRECISION          - DOUBLE
            //
            D = 1.0;
            double BIGA;
            double HOLD;
            int KI, JI, IJ, JK, KJ, KK, IK, IJK, JI1, I, J, JQ, JR;
            int NK = -N;
            int K = 1;
            while (K <= N)
            {
                NK += N;
                L[K - 1] = K;
                M[K - 1] = K;
                KK = NK + K;
                BIGA = A[KK - 1];
                KI = K;
                while (KI <= N)
                {
                    IK = N * (KI - 1);
                    IJ = K;
                    while (IJ <= N)
                    {
                        IJK = IK + IJ;
                        // Pivot search over the remaining lower-right block for the largest
                        // absolute value.
                        if (Math.Abs(BIGA) < Math.Abs(A[IJK - 1]))
                        {
                            BIGA = A[IJK - 1];
                            L[K - 1] = IJ;
                            M[K - 1] = KI;
                        }
                        IJ += 1;
                    }
                    KI += 1;
                }
                KI = L[K - 1];
                if (KI > K)
                {
                    JK = K - N;
                    JI = 1;
                    while (JI <= N)
                    {
                        JK += N;
                        JI1 = JK - K + KI;
                        // One side of each swap is negated, which keeps D's sign right without a
                        // separate counter.
                        HOLD = -A[JK - 1];
                        A[JK - 1] = A[JI1 - 1];
                        A[JI1 - 1] = HOLD;
                        JI += 1;
                    }
                }
                JI = M[K - 1];
                if (JI > K)
                {
                    IK = N * (JI - 1);
                    KI = 1;
                    while (KI <= N)
                    {
                        JK = NK + KI;
                        IJ = IK + KI;
                        HOLD = -A[JK - 1];
                        A[JK - 1] = A[IJ - 1];
                        A[IJ - 1] = HOLD;
                        KI += 1;
                    }
                }
                // Only an exact zero pivot stops. D is then 0 and A is left partly transformed.
                if (BIGA == 0.0)
                {
                    D = 0.0;
                    return;
                }
                JI = 1;
                while (JI <= N)
                {
                    if (JI != K)
                    {
                        JK = NK + JI;
                        A[JK - 1] /= -BIGA;
                    }
                    JI += 1;
                }
                JI = 1;
                while (JI <= N)
                {
                    JK = NK + JI;
                    HOLD = A[JK - 1];
                    IJ = JI - N;
                    KI = 1;
                    while (KI <= N)
                    {
                        IJ += N;
                        if (JI != K)
                        {
                            if (KI != K)
                            {
                                KJ = IJ - JI + K;
                                A[IJ - 1] = HOLD * A[KJ - 1] + A[IJ - 1];
                            }
                        }
                        KI += 1;
                    }
                    JI += 1;
                }
                KJ = K - N;
                KI = 1;
                while (KI <= N)
                {
                    KJ += N;
                    if (KI != K)
                        A[KJ - 1] /= BIGA;
                    KI += 1;
                }
                // D accumulates the product of the pivots.
                D *= BIGA;
                A[KK - 1] = 1.0 / BIGA;
                K += 1;
            }
            // Interchanges are undone in reverse order. Step N had only one element to choose
            // from, so it never swapped and the loop begins at N−1.
            K = N;
            while (true)
            {
                K--;
                if (K <= 0)
                    break;
                I = L[K - 1];
                if (I > K)
                {
                    JQ = N * (K - 1);
                    JR = N * (I - 1);
                    J = 1;
                    while (J <= N)
                    {
                        JK = JQ + J;
                        HOLD = A[JK - 1];
                        JI = JR + J;
                        A[JK - 1] = -A[JI - 1];
                        A[JI - 1] = HOLD;
                        J += 1;
                    }
                }
                J = M[K - 1];
                if (J > K)
                {
                    KI = K - N;
                    I = 1;
                    while (I <= N)
                    {
                        KI += N;
                        HOLD = A[KI - 1];
                        JI = KI - K + J;
                        A[KI - 1] = -A[JI - 1];
                        A[JI - 1] = HOLD;
                        I += 1;
                    }
                }
            }
        }
    }
}
