/*
 * Computes the shape of one cable hanging between two end points, optionally on a sloping seabed,
 * and maps points on it back to 3D. The constructor picks a start end and moves the geometry into
 * one vertical plane. It then solves for the catenary's horizontal and vertical parameters with a
 * least-squares solver, whose starting guess is interpolated from tables. If the solved curve dips
 * below the seabed, it is replaced by one curve that touches down and continues along the seabed,
 * or by two such curves whose laid parts meet at a seabed midpoint. The position and tension
 * methods read the fields this leaves behind; when the constructor stops early with a problem,
 * positions fall back to the straight chord.
 */
using System;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Core;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>Calculates general cable profiles for a single cable</summary>
    public class SingleCableProfile : CableProfile
    {
        /// <summary>
        /// Submerged weight with its sign flipped by the constructor. It is the load for the whole
        /// single curve; in the double-curve case it is split between the two curves in proportion
        /// to their lengths.
        /// </summary>
        private double WWeight;

        /// <summary>
        /// Local start point, always the origin (0, 0) of the cable plane, because the curve is
        /// built from the Far end.
        /// </summary>
        private Vector2d WHv;
        /// <summary>
        /// Near end in the local plane: x holds the drop and y the horizontal span from the origin.
        /// </summary>
        private Vector2d WHvtemp;

        /// <summary>
        /// True once a catenary solution exists. While it is false, CalculateLocalPosition returns
        /// points on the straight chord instead of the curve.
        /// </summary>
        private bool WUserProfile;

        /// <summary>
        /// Set when end2 has the larger x. The curve is always built from the end with the larger
        /// x, so Position and the tension vectors swap ends back when this is true.
        /// </summary>
        private bool WUpsideDown;

        /// <summary>
        /// First (or only) curve as read by CalculateLocalPosition: WS1 is the suspended length,
        /// WS2 and WY1 the span and drop where it ends, WH1 the weight it carries, and WH, WV its
        /// horizontal and vertical parameters. Before any touchdown they describe the whole cable.
        /// </summary>
        private double WS1;
        private double WS2;
        private double WY1;
        private double WH1;
        private double WH;
        private double WV;
        /// <summary>
        /// Second-curve counterparts, filled only by CalculateDoubleCurveProfile: WT1 suspended
        /// length, WH2 weight, WT2 and WY2 span and drop, WH3 and WV3 the tension parameters. All
        /// are in a frame measured back from the near end.
        /// </summary>
        private double WT1;
        private double WT2;
        private double WY2;
        private double WH2;
        private double WH3;
        private double WV3;
        /// <summary>
        /// Selects the second-curve branch in CalculateLocalPosition and in FinishTensionVector,
        /// and makes NumCables report 2.
        /// </summary>
        private bool WDoubleCurve;
        /// <summary>
        /// Length of the first curve when the cable is split. It stays at its default of 0 when no
        /// split happens.
        /// </summary>
        private double WDcm;

        /// <summary>
        /// Seabed point where the two laid parts meet in the double-curve case.
        /// </summary>
        private Vector2d WMidPoint;

        /// <summary>Constructor</summary>
        /// <param name="end1">The first touchdown position.</param>
        /// <param name="end2">The second touchdown position.</param>
        /// <param name="weight">The effective submerged cable weight per meter.</param>
        /// <param name="length">The length of the cable.</param>
        /// <param name="seabed">True if there is a seabed, false if not.</param>
        /// <param name="seabedSlope">The seabed slope (constant over whole curve).</param>
        /// <param name="seabedDirection">The seabed direction (usually -minor).</param>
        /// <param name="heightAtZeroY">The water depth at position zero y.</param>
        public SingleCableProfile(Vector3d end1, Vector3d end2, double weight, double length,
            bool seabed, double seabedSlope, double seabedDirection, double heightAtZeroY)
        {
            #region Check out which end has the bigger X

            CableProfile.SlopingSeabedHeightAt(end1, seabedSlope, seabedDirection);
            CableProfile.SlopingSeabedHeightAt(end2, seabedSlope, seabedDirection);

            // Far is the end with the larger x, or end1 when the two are equal. Example: end1.x =
            // -80 and end2.x = -20 make end2 Far and set WUpsideDown.
            WUpsideDown = end2.x > end1.x;

            Vector3d Far  = WUpsideDown ? end2 : end1;
            Vector3d Near = WUpsideDown ? end1 : end2;

            #endregion

            // The weight is stored negated. The catenary formulas and FourParamProfile's table
            // choice (weight < 0) both rely on this sign.
            WWeight = weight * -1;
            _totalLength = length;
            _totalSpan = Math.Abs(Far.SpanTo(Near));
            _totalDrop = Near.DropTo(Far);
            _haveSeabed = seabed;
            _globalSeabedSlope = seabedSlope;
            _globalSeabedDirection = seabedDirection;
            // Position adds this origin after rotating, so the local (0, 0) maps onto Far.
            _cableOrigin = (Vector3d)Far.Clone();

            // The single-curve parameters start out as the full cable. The no-lift and
            // double-curve paths overwrite them with the suspended part only.
            WS1 = _totalLength;
            WS2 = _totalSpan;
            WY1 = _totalDrop;
            WH1 = WWeight;

            WH = 0;
            WV = 0;
            WT1 = 0;
            WT2 = 0;
            WY2 = 0;
            WH2 = 0;
            WH3 = 0;
            WV3 = 0;
            WDoubleCurve = false;

            _problem = ProfileProblem.None;

            Vector3d relativeEnd = Near - Far;
            // Angle of the vertical plane that holds both ends, taken about the x axis from y
            // toward z. Position and the tension vectors rotate local vectors by it.
            _cablePlaneAngle = Math.Atan2(relativeEnd.z, relativeEnd.y);
            if (_haveSeabed)
            {
                // Serves as heightAtZero throughout, so the local seabed line is x =
                // tan(_localSlope)·y - _localStartHeight. Without a seabed it keeps its default
                // value.
                _localStartHeight = Far.x - CableProfile.SlopingSeabedHeightAt(
                    Far, _globalSeabedSlope,
                    _globalSeabedDirection
                    ) + heightAtZeroY;
                // Seabed slope as seen along the cable plane. It is the full slope when the plane
                // points along seabedDirection, and zero when the plane is perpendicular, because
                // cos 90° = 0.
                _localSlope = Math.Atan(Math.Tan(seabedSlope) * Math.Cos(_cablePlaneAngle - seabedDirection));
            }
            WHv = new Vector2d(0, 0);
            WHvtemp = new Vector2d(_totalDrop, _totalSpan);

            WUserProfile = false;

            // Straight-line distance between the ends. A cable shorter than this cannot reach, so
            // the constructor stops with TooShort and leaves WUserProfile false, which gives chord
            // positions.
            double Span = Far.Distance(Near);

            if (_totalLength < Span)
            {
                _problem = ProfileProblem.TooShort;
                return;
            }

            // Stops when either end is more than 0.1 below the local seabed line. Without a seabed
            // UnderSeaBed always returns false.
            if (UnderSeaBed(WHv) || UnderSeaBed(WHvtemp))
            {
                _problem = ProfileProblem.EndBelowSeabed;
                return;
            }

            double Hmx;
            double Vrx;
            // Solves the free-hanging catenary for the whole cable. On failure the problem becomes
            // SolutionFailed and positions use the chord.
            WUserProfile = CalculateProfileParams(
                WH1, WS1, WS2, WY1,
                out Hmx,
                out Vrx
                );
            WH = Hmx;
            WV = Vrx;

            if (!WUserProfile)
            {
                _problem = ProfileProblem.SolutionFailed;
                return;
            }

            // Samples the solved curve. If no sample is more than 0.1 under the seabed, the
            // free-hanging curve is kept.
            bool ExceedsSeabed = ProfileExceedsSeabed();
            if (!ExceedsSeabed)
            {
                _problem = ProfileProblem.None;
                return;
            }

            // If the near end already rests on the seabed (within 0.1), one touchdown curve plus a
            // laid segment fits. Otherwise the near end is lifted, and the cable is split where
            // the catenary is level, giving two curves.
            if (ExceedsSeabed && OnSeabed(WHvtemp))
            {
                CalculateNoLiftProfile();
            }
            else
            {
                CalculateDoubleCurveProfile(Hmx, Vrx);
            }
        }

        #region Properties

        /// <summary>Gets the weight.</summary>
        public double Weight
        {
            // Returns the negated value stored by the constructor, not the weight argument as it
            // was passed.
            get { return WWeight; }
        }

        /// <summary>Gets the number of cables</summary>
        public override int NumCables
        {
            get
            {
                if (!WDoubleCurve)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
        }

        /// <summary>Gets the double curve mid-point distance.</summary>
        public double DoubleCurveMidPointDistance
        {
            get { return WDcm; }
        }

        #endregion

        /// <summary>
        /// Runs the touchdown search on the whole cable, from the origin to the near end. It writes
        /// the result straight into the single-curve fields, WUserProfile and _problem.
        /// </summary>
        private void CalculateNoLiftProfile()
        {
            CalculateNoLiftProfile(
                WHv, WHvtemp, _localStartHeight,
                WWeight, _totalLength, _localSlope,
                out this.WS1, out this.WH1, out this.WS2,
                out this.WY1, out this.WH, out this.WV,
                out this.WUserProfile, out this._problem
                );
        }

        /// <summary>
        /// Finds how much cable to lay on the seabed so that one catenary from LocStart meets the
        /// bed. Each trial lays a fraction of MinLength, moving the end toward the seabed point
        /// below the start, and solves the remaining length as a catenary. The fraction is raised
        /// if that curve cuts the seabed, and the search stops if the point at 99 % of the
        /// suspended length is on the bed. Otherwise the fraction is lowered.
        /// </summary>
        private static void CalculateNoLiftProfile(
            Vector2d LocStart,
            Vector2d LocEnd,
            double startheight, double weight,
            double length, double slope,
            out double ns1, out double nh1, out double ns2,
            out double ny1, out double nhm, out double nv1,
            out bool userprofile, out ProfileProblem problem)
        {
            // MinLength = length - r, where r makes the gap between the ends plus (length - r)
            // laid along the slope exactly r long. This caps how much cable a trial may lay.
            double ShipLength = MinimalLengthForStretch((Vector3d)LocStart, (Vector3d)LocEnd, length, slope);
            double MinLength = length - ShipLength;

            double SPAN = Math.Abs(LocStart.SpanTo(LocEnd));
            double DROP = LocEnd.DropTo(LocStart);

            // LmxBestGuess is the fraction of MinLength laid on the seabed and starts at one half.
            // WW is the search step and is halved before each trial.
            double LmxBestGuess = 0.5;
            double WW = 0.5;
            int n = 0;
            // Seabed point at span 0 below the start, since CalculateX at y = 0 gives
            // -startheight.
            Vector2d Target = new Vector2d(startheight * -1, 0);
            ns1 = nh1 = ns2 = ny1 = nhm = nv1 = 0.0;
            userprofile = false;
            // These values are returned if the first trial fails to solve.
            problem = ProfileProblem.SolutionFailed;

            // Repeat until the pulled-in end neither exceeds nor lifts off the seabed
            bool Proceed = true;
            // WW takes the values 0.25, 0.125 and 0.0625 on successive passes and then fails the >
            // 0.1 test, so at most three trials run. Example fractions: 0.5, then 0.75 or 0.25,
            // then one more step of 0.125.
            while (Proceed && WW > 0.1)
            {
                if (n > 200)
                {
                    problem = ProfileProblem.SolutionFailed;
                    return;
                }
                WW *= 0.5;
                double TrialMinLength = MinLength * LmxBestGuess;

                // pull the end in towards the seabed point below the start
                Vector3d NewEnd3d = (Vector3d)LocEnd.PointTowards(Target, TrialMinLength);
                // The suspended length is the part that is not laid.
                ns1 = length - TrialMinLength;

                // The moved end becomes the touchdown point: its y is the suspended span and its x
                // the suspended drop.
                ns2 = NewEnd3d.y;
                ny1 = NewEnd3d.x;

                // the weight scales with the remaining suspended length
                nh1 = weight / length * ns1;

                // Solves again for the shorter suspended part. A failure ends the search with
                // SolutionFailed, and the outputs keep this trial's values.
                userprofile = CalculateProfileParams(
                    nh1, ns1, ns2, ny1,
                    out nhm, out nv1
                    );

                if (!userprofile)
                {
                    problem = ProfileProblem.SolutionFailed;
                    return;
                }

                // The curve cuts the seabed, so more cable is laid. Example: fraction 0.5 with WW
                // 0.25 becomes 0.75.
                if (ProfileExceedsSeabed(length, DROP, SPAN, slope, startheight,
                    ns1, nhm, nv1, nh1, ny1, ns2, userprofile))
                {
                    LmxBestGuess += WW;
                }
                else if (OnSeabed(CalculateLocalPosition(ns1 * 0.99, length, DROP, SPAN, slope,
                    ns1, nhm, nv1, nh1, ny1, ns2, userprofile), slope, startheight))
                {
                    // A point just short of touchdown lies within 0.1 of the seabed, so the curve
                    // meets the bed there.
                    Proceed = false;
                }
                else
                {
                    // The curve stays clear of the bed before its end, so less cable is laid.
                    LmxBestGuess -= WW;
                }
                n++;
            }

            // Reached after a stop or after the step shrinks. Both report success with the last
            // trial's values.
            problem = ProfileProblem.None;
            userprofile = true;
        }

        /// <summary>
        /// Splits the cable where the free curve is level and fits a touchdown curve on each side.
        /// The two laid parts meet at a shared seabed midpoint.
        /// </summary>
        private void CalculateDoubleCurveProfile(double HM, double V)
        {
            // Gives V·L/W, the distance at which V - W·s/L in CalculateSpan and CalculateDrop
            // reaches zero, where the curve is level. Example: V = -30, L = 100, W = -120 gives
            // 25.
            double cablefailn1 = MinimalLength(V, _totalLength, WWeight);

            // Span of the solved free curve at the split distance.
            double mx = CalculateSpan(HM, V, _totalLength, cablefailn1, WWeight);

            // Seabed points below the near end's span and below the split span. WMidPoint is where
            // the two laid parts meet.
            Vector2d positionend = new Vector2d(CalculateX(new Vector2d(0, _totalSpan)), _totalSpan);
            WMidPoint = new Vector2d(CalculateX(new Vector2d(0, mx)), mx);

            double newS1 = cablefailn1;
            double newS2 = _totalLength - newS1;
            // The weight is divided in proportion to length. Example: newS1 = 25 of 100 with
            // weight -120 gives -30 and -90.
            double newW1 = newS1 / _totalLength * WWeight;
            double newW2 = WWeight - newW1;

            WDcm = newS1;

            bool userProfile1, userProfile2;
            ProfileProblem problem1, problem2;

            // First curve runs from the origin to the midpoint and starts at the original height
            // above the seabed.
            CalculateNoLiftProfile(WHv, WMidPoint, _localStartHeight, newW1, newS1, _localSlope,
                out WS1, out WH1, out WS2, out WY1, out WH, out WV,
                out userProfile1, out problem1);

            // Second curve, in a frame placed at the near end with span measured back toward the
            // start. The start height is the near end's x minus the seabed x below it. The slope
            // is negated because the span now runs the other way, and CalculateLocalPosition maps
            // the result back by offsetting from drop and span.
            CalculateNoLiftProfile(
                new Vector2d(0, 0),
                new Vector2d(WMidPoint.x - WHvtemp.x, WHvtemp.y - WMidPoint.y),
                WHvtemp.x - positionend.x, newW2, newS2, _localSlope * -1,
                out WT1, out WH2, out WT2, out WY2, out WH3, out WV3,
                out userProfile2, out problem2);

            // The first curve's problem takes precedence. Success needs both curves to succeed.
            if (problem1 != ProfileProblem.None)
                _problem = problem1;
            else if (problem2 != ProfileProblem.None)
                _problem = problem2;
            else
                _problem = ProfileProblem.None;

            WUserProfile = userProfile1 && userProfile2;
            WDoubleCurve = true;
        }

        /// <summary>
        /// Positive when the point lies below the seabed line, negative when it lies above.
        /// </summary>
        private double SeabedHeightAt(Vector2d position)
        {
            return SeabedHeightAt(position, _localSlope, _localStartHeight);
        }

        private static double SeabedHeightAt(Vector2d position, double seabedSlope, double heightAtZero)
        {
            return CalculateX(position, seabedSlope, heightAtZero) - position.x;
        }

        private bool OnSeabed(Vector2d position)
        {
            return OnSeabed(position, _localSlope, _localStartHeight);
        }

        /// <summary>
        /// Example: seabed x = -50 at the point's span. A point at x = -50.05 is on the seabed,
        /// while one at -50.2 is not on it but is under it.
        /// </summary>
        private static bool OnSeabed(Vector2d position, double seabedSlope, double heightAtZero)
        {
            return Math.Abs(SeabedHeightAt(position, seabedSlope, heightAtZero)) < 0.1;
        }

        /// <summary>
        /// Throws when no solution exists. Always returns false without a seabed.
        /// </summary>
        private bool ProfileExceedsSeabed()
        {
            if (!WUserProfile)
                throw new InvalidOperationException();

            if (!_haveSeabed)
                return false;

            return ProfileExceedsSeabed(_totalLength, _totalDrop, _totalSpan,
                _localSlope, _localStartHeight, WS1, WH, WV, WH1, WY1, WS2,
                WT1, WH3, WV3, WH2, WDoubleCurve, WUserProfile);
        }

        /// <summary>
        /// Single-curve form: passes zeros for the second curve and clears doubleCurve.
        /// </summary>
        private static bool ProfileExceedsSeabed(double length, double drop, double span, double slope, double zero,
            double s1, double h1, double v1, double weight1, double y1, double span1, bool userprofile)
        {
            return ProfileExceedsSeabed(length, drop, span, slope, zero, s1, h1, v1, weight1, y1, span1,
                0, 0, 0, 0, false, userprofile);
        }

        /// <summary>
        /// Samples 100 distances from s1 down to 0 in steps of s1/99 (example s1 = 99: 99, 98, …,
        /// 0). It returns true at the first sample more than 0.1 under the seabed. Distances beyond
        /// s1 are not sampled.
        /// </summary>
        private static bool ProfileExceedsSeabed(double length, double drop, double span, double slope, double zero,
            double s1, double h1, double v1, double weight1, double y1, double span1,
            double s2, double h2, double v2, double weight2, bool doubleCurve, bool userprofile)
        {
            const int numsteps = 100;

            for (int i = 0; i < numsteps; i++)
            {
                double Q = (numsteps - 1 - i) * (s1 / (numsteps - 1));

                Vector2d Answer = CalculateLocalPosition(Q, length, drop, span, slope,
                    s1, h1, v1, weight1, y1, span1, s2, h2, v2, weight2, doubleCurve, userprofile);

                if (UnderSeaBed(Answer, slope, zero))
                    return true;
            }
            return false;
        }

        private bool UnderSeaBed(Vector2d position)
        {
            if (!_haveSeabed)
                return false;
            return UnderSeaBed(position, _localSlope, _localStartHeight);
        }

        /// <summary>
        /// A point counts as under only when it is more than 0.1 below the seabed line. Small
        /// numerical dips therefore do not trigger touchdown handling.
        /// </summary>
        private static bool UnderSeaBed(Vector2d position, double seabedSlope, double heightAtZero)
        {
            return position.x < CalculateX(position, seabedSlope, heightAtZero) - 0.1;
        }

        private double CalculateX(Vector2d position)
        {
            return CalculateX(position, _localSlope, _localStartHeight);
        }

        /// <summary>
        /// Seabed x at the point's span, tan(slope)·y - heightAtZero; the point's own x is ignored.
        /// Example: slope 0 and height 40 give -40 at any span.
        /// </summary>
        private static double CalculateX(Vector2d position, double seabedSlope, double heightAtZero)
        {
            return Math.Tan(seabedSlope) * position.y - heightAtZero;
        }

        /// <summary>Calculates the position in global coordinates.</summary>
        public override Vector3d Position(double Distance)
        {
            // The local curve starts at Far, so when Far is end2 the distance is mirrored.
            // Example: 30 on a 100 cable becomes 70.
            Vector3d position =
                (Vector3d)this.LocalPosition(WUpsideDown ? _totalLength - Distance : Distance);
            // Rotates the vertical plane into place, then shifts it so the origin lands on Far.
            position = AxisSystem.Global.RotateX(position, Vector3d.Origin, _cablePlaneAngle);
            position += _cableOrigin;
            return position;
        }

        /// <summary>Calculates the position in local coordinates. Distance is local to the curve.</summary>
        protected override Vector2d LocalPosition(double distance)
        {
            // Feeds the current fields into the static evaluator, in the order the double-curve
            // overload expects.
            return CalculateLocalPosition(distance, _totalLength, _totalDrop, _totalSpan, _localSlope,
                WS1, WH, WV, WH1, WY1, WS2, WT1, WH3, WV3, WH2,
                WDoubleCurve, WUserProfile);
        }

        /// <summary>
        /// Single-curve form: passes zeros for the second curve and clears doubleCurve.
        /// </summary>
        private static Vector2d CalculateLocalPosition(
            double distance,
            double length,
            double drop,
            double span,
            double slope,
            double s1,
            double h1,
            double v1,
            double weight1,
            double y1,
            double span1,
            bool userProfile)
        {
            return CalculateLocalPosition(distance, length, drop, span, slope,
                s1, h1, v1, weight1, y1, span1, 0, 0, 0, 0, false, userProfile);
        }

        private static Vector2d CalculateLocalPosition(
            double distance,
            double length,
            double drop,
            double span,
            double slope,
            double s1,
            double h1,
            double v1,
            double weight1,
            double y1,
            double span1,
            double s2,
            double h2,
            double v2,
            double weight2,
            bool doubleCurve,
            bool userProfile)
        {
            double x;
            double y;

            // The exact ends are pinned: distance 0 gives the origin and distance equal to length
            // gives (drop, span), whatever the solution state.
            if (BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(distance, 0))
            {
                x = 0;
                y = 0;
            }
            else if (BRANELOR.Cyrarex.Util.DoubleComparer.AlmostEquals(distance, length))
            {
                x = drop;
                y = span;
            }
            else if (!userProfile)
            {
                // Without a solution the point is placed on the chord by linear interpolation.
                // Example: length 100, chord 80, distance 25 gives the point 20 along the chord.
                Vector2d zero = new Vector2d(0, 0);
                Vector2d far = new Vector2d(drop, span);
                double totalDist = zero.Distance(far);
                Vector2d pos = zero.PointTowards(far, totalDist * (distance / length));
                x = pos.x;
                y = pos.y;
            }
            else if (distance < s1) // First curve
            {
                // Catenary over the suspended length s1, carrying load weight1.
                x = CalculateDrop(h1, v1, s1, distance, weight1);
                y = CalculateSpan(h1, v1, s1, distance, weight1);
            }
            else if (doubleCurve && distance > length - s2) // Second curve
            {
                // The second curve is measured from the near end, so its drop offset is added to
                // drop and its span offset is taken from span.
                x = drop + CalculateDrop(h2, v2, s2, length - distance, weight2);
                y = span - CalculateSpan(h2, v2, s2, length - distance, weight2);
            }
            else
            {
                // Laid part: runs straight along the seabed slope from the first curve's touchdown
                // at (y1, span1).
                x = y1 + Math.Sin(slope) * (distance - s1);
                y = span1 + Math.Cos(slope) * (distance - s1);
            }

            return new Vector2d(x, y);
        }

        /// <summary>
        /// Horizontal distance covered by the first distance units of a catenary of the given
        /// length, with its weight spread evenly along it. h is the horizontal parameter; v is the
        /// vertical one at the start and drops by weight·distance/length along the cable.
        /// </summary>
        private static double CalculateSpan(double h, double v, double length, double distance, double weight)
        {
            return h * length / weight * (CalculateU(v / h) - CalculateU((v - weight * distance / length) / h));
        }

        /// <summary>
        /// Vertical counterpart of CalculateSpan: the difference of sqrt(1 + (v/h)²) at the start
        /// and at distance, scaled by h·length/weight. At distance 0 both terms match and the drop
        /// is 0.
        /// </summary>
        private static double CalculateDrop(double h, double v, double length, double distance, double weight)
        {
            return h * length / weight * (Math.Sqrt(1 + Math.Pow(v / h, 2)) - Math.Sqrt(1 +
                Math.Pow((v - weight * distance / length) / h, 2)));
        }

        /// <summary>
        /// Inverse hyperbolic sine, ln(q + sqrt(1 + q²)). CalculateU(0) = 0 and CalculateU(-q) =
        /// -CalculateU(q).
        /// </summary>
        private static double CalculateU(double qa)
        {
            double qlim = Math.Sqrt(1 + qa * qa);
            return Math.Log(qa + qlim);
        }

        /// <summary>Returns the structural tension vector (local coordinate system) 
        /// at the starting point of the cable
        /// </summary>
        public Vector3d StartTensionVector()
        {
            // Uses whichever local end is end1 in the caller's order, then rotates the local 2D
            // vector into the cable plane.
            Vector3d v = (Vector3d)(WUpsideDown ? FinishTensionVector() : InitialTensionVector());
            return AxisSystem.Global.RotateX(v, Vector3d.Origin, _cablePlaneAngle);
        }

        /// <summary> Returns the structural tension vector (local coordinate system) 
        /// at the end point of the cable
        /// </summary>
        public Vector3d EndTensionVector()
        {
            Vector3d v = (Vector3d)(WUpsideDown ? InitialTensionVector() : FinishTensionVector());
            return AxisSystem.Global.RotateX(v, Vector3d.Origin, _cablePlaneAngle);
        }

        private Vector2d InitialTensionVector()
        {
            // Vertical component first (x) and horizontal second (y), matching the local frame.
            return new Vector2d(WV, WH);
        }

        private Vector2d FinishTensionVector()
        {
            // Double curve: the second curve's start parameters, which sit at the near end, with
            // the horizontal sign flipped. Single curve: the vertical term v - weight at the end
            // appears as weight - v, and the horizontal is negated.
            if (WDoubleCurve)
                return new Vector2d(WV3, -1 * WH3);
            else
                return new Vector2d(WH1 - WV, -1 * WH);
        }

        private static double MinimalLength(double heightat1, double length1, double originalweight)
        {
            return length1 * heightat1 / originalweight;
        }

        /// <summary>
        /// Returns r = |p|² / (2·p·u), with u = (sin slope, cos slope) and p = loc1 - loc2 +
        /// minweight·u. This is the r for which |loc1 - loc2 + (minweight - r)·u| equals r.
        /// </summary>
        private static double MinimalLengthForStretch(Vector3d loc1, Vector3d loc2,
            double minweight, double stretchslope)
        {
            double dx = loc1.x - loc2.x + minweight * Math.Sin(stretchslope);
            double dy = loc1.y - loc2.y + minweight * Math.Cos(stretchslope);

            return (Math.Pow(dx, 2) + Math.Pow(dy, 2)) /
                (2 * (dx * Math.Sin(stretchslope) + dy * Math.Cos(stretchslope)));
        }

        /// <summary>
        /// Interpolates within one grid cell whose corners may be NaN: value1 at (rowLow,
        /// columnLow), value2 at (rowHigh, columnLow), value3 at (rowLow, columnHigh), value4 at
        /// (rowHigh, columnHigh). A NaN value1 gives NaN. Other missing corners reduce it to a
        /// one-axis interpolation, or, when only value4 is missing, replace it with the mean of
        /// value2 and value3.
        /// </summary>
        private static double GetSingular(double row, double column,
            double rowLow, double rowHigh, double columnLow, double columnHigh,
            double value1, double value2, double value3, double value4)
        {
            bool IsValue1 = double.IsNaN(value1);
            bool IsValue2 = double.IsNaN(value2);
            bool IsValue3 = double.IsNaN(value3);
            bool IsValue4 = double.IsNaN(value4);

            if (IsValue1)
                return double.NaN;

            // Only value1 is known, so it is returned unchanged.
            if (IsValue2 && IsValue3 && IsValue4)
                return value1;

            // only the first row pair is available
            if (IsValue3 && IsValue4)
            {
                return Interpolator.Interpolate(row, rowLow, rowHigh,
                    value1, value2);
            }

            // only the first column pair is available
            if (IsValue2 && IsValue4)
            {
                return Interpolator.Interpolate(column, columnLow, columnHigh,
                    value1, value3);
            }

            // last corner is NAN
            if (IsValue4)
            {
                return Interpolator.Interpolate2D(
                    row, column, rowLow, rowHigh, columnLow, columnHigh,
                    value1, value2, value3, (value2 + value3) / 2);
            }

            return Interpolator.Interpolate2D(
                row, column, rowLow, rowHigh, columnLow, columnHigh,
                value1, value2, value3, value4);
        }

        /// <summary>
        /// Gives a starting H and V from tables indexed by drop/length (rows) and span/length
        /// (columns) on a 0.1 grid. The interpolated values are scaled by weight. If either value
        /// is NaN, the defaults H = 1 and V = -|weight|/2 are kept.
        /// </summary>
        private static void FourParamProfile(double weight, double length, double span, double drop,
            out double heuristic_probable_h, out double heuristic_probable_v)
        {
            #region DATA

            double dRelativesDistance = 0.1;

            double[,] ldata_1 = new double[,]
	    	{ 
		    	{-4.85e-007	,-1.11E-002	,-2.79E-002	,-5.00E-002	,-7.83E-002	,-1.15E-001	,-1.63E-001	,-2.31E-001	,-3.38E-001	,-5.60E-001	,Double.NaN},
		    	{-9.36e-009	,-1.11E-002	,-2.80E-002	,-5.02E-002	,-7.86E-002	,-1.15E-001	,-1.64E-001	,-2.33E-001	,-3.42E-001	,-5.74E-001	,Double.NaN},
		    	{-2.65e-006	,-1.12E-002	,-2.82E-002	,-5.06E-002	,-7.94E-002	,-1.17E-001	,-1.67E-001	,-2.38E-001	,-3.56E-001	,-6.25E-001	,Double.NaN},
		    	{-7.2e-008	,-1.13E-002	,-2.85E-002	,-5.13E-002	,-8.08E-002	,-1.19E-001	,-1.72E-001	,-2.49E-001	,-3.83E-001	,-7.57E-001	,Double.NaN},
		    	{-4.71e-008	,-1.14E-002	,-2.89E-002	,-5.23E-002	,-8.30E-002	,-1.24E-001	,-1.81E-001	,-2.68E-001	,-4.37E-001	,-1.36E+000	,Double.NaN},
		    	{-4.02e-008	,-1.16E-002	,-2.96E-002	,-5.40E-002	,-8.64E-002	,-1.31E-001	,-1.95E-001	,-3.03E-001	,-5.75E-001	,-1.87E+002	,Double.NaN},
		    	{-5.11e-008	,-1.19E-002	,-3.06E-002	,-5.65E-002	,-9.19E-002	,-1.42E-001	,-2.22E-001	,-3.86E-001	,-3.12E+002	,-2.53E+002	,Double.NaN},
		    	{-1.43e-008	,-1.23E-002	,-3.23E-002	,-6.07E-002	,-1.01E-001	,-1.65E-001	,-2.88E-001	,-1.01E+000	,-6.38E+002	,-3.55E+002	,Double.NaN},
		    	{-2.29e-009	,-1.31E-002	,-3.52E-002	,-6.89E-002	,-1.23E-001	,-2.35E-001	,-1.23E+002	,-1.09E+004	,-1.64E+002	,-1.90E+002	,Double.NaN},
		    	{Double.NaN	,-1.48E-002	,-4.30E-002	,-9.66E-002	,-2.76E-001	,-1.95E+002	,-1.47E+002	,-1.74E+002	,-2.56E+002	,-1.05E+002	,Double.NaN},
		    	{Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN}
	    	};

            double[,] ldata_2 = new double[,]
	    	{
		    	{5.0E-001	,5.00E-001	,5.00E-001	,5.00E-001	,5.00E-001	,5.00E-001	,5.00E-001	,5.00E-001	,5.00E-001	,5.00E-001	,Double.NaN},
		    	{4.5E-001	,4.50E-001	,4.50E-001	,4.50E-001	,4.49E-001	,4.49E-001	,4.47E-001	,4.45E-001	,4.39E-001	,4.24E-001	,Double.NaN},
		    	{4.0E-001	,4.00E-001	,4.00E-001	,3.99E-001	,3.99E-001	,3.97E-001	,3.94E-001	,3.89E-001	,3.76E-001	,3.38E-001	,Double.NaN},
		    	{3.5E-001	,3.50E-001	,3.50E-001	,3.49E-001	,3.48E-001	,3.45E-001	,3.41E-001	,3.31E-001	,3.08E-001	,2.19E-001	,Double.NaN},
		    	{3.0E-001	,3.00E-001	,3.00E-001	,2.99E-001	,2.97E-001	,2.93E-001	,2.85E-001	,2.68E-001	,2.24E-001	,-1.26E-001	,Double.NaN},
		    	{2.5E-001	,2.50E-001	,2.49E-001	,2.48E-001	,2.45E-001	,2.39E-001	,2.26E-001	,1.95E-001	,8.43E-002	,-1.03E+002	,Double.NaN},
		    	{2.0E-001	,2.00E-001	,1.99E-001	,1.97E-001	,1.92E-001	,1.82E-001	,1.57E-001	,8.32E-002	,-2.33E+002	,-1.68E+002	,Double.NaN},
		    	{1.5E-001	,1.50E-001	,1.49E-001	,1.45E-001	,1.36E-001	,1.14E-001	,5.00E-002	,-5.48E-001	,-5.58E+002	,-2.75E+002	,Double.NaN},
		    	{1.0E-001	,9.96E-002	,9.73E-002	,8.96E-002	,6.75E-002	,-7.92E-003	,-1.63E+002	,-1.24E+004	,-1.64E+002	,-1.69E+002	,Double.NaN},
		    	{Double.NaN	,4.90E-002	,4.13E-002	,7.76E-003	,-2.26E-001	,-3.51E+002	,-2.20E+002	,-2.23E+002	,-2.87E+002	,-1.04E+002	,Double.NaN},
		    	{Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN}
		    };

            double[,] ldata_3 = new double[,]
	    	{
		    	{Double.NaN	,1.11E-002	,2.79E-002	,5.00E-002	,7.83E-002	,1.15E-001	,1.63E-001	,2.31E-001	,3.38E-001	,5.60E-001	,Double.NaN},
		    	{3.34e-006	,1.11E-002	,2.80E-002	,5.02E-002	,7.86E-002	,1.15E-001	,1.64E-001	,2.33E-001	,3.42E-001	,5.74E-001	,Double.NaN},
		    	{1.85e-006	,1.12E-002	,2.82E-002	,5.06E-002	,7.94E-002	,1.17E-001	,1.67E-001	,2.38E-001	,3.56E-001	,6.25E-001	,Double.NaN},
		    	{9.71e-007	,1.13E-002	,2.85E-002	,5.13E-002	,8.08E-002	,1.19E-001	,1.72E-001	,2.49E-001	,3.83E-001	,7.57E-001	,Double.NaN},
		    	{2.84e-006	,1.14E-002	,2.89E-002	,5.23E-002	,8.30E-002	,1.24E-001	,1.81E-001	,2.68E-001	,4.37E-001	,1.36E+000	,Double.NaN},
		    	{2.03e-006	,1.16E-002	,2.96E-002	,5.40E-002	,8.64E-002	,1.31E-001	,1.95E-001	,3.03E-001	,5.75E-001	,1.96E+002	,Double.NaN},
		    	{8.06e-007	,1.19E-002	,3.06E-002	,5.65E-002	,9.19E-002	,1.42E-001	,2.22E-001	,3.86E-001	,2.82E+002	,2.33E+002	,Double.NaN},
		    	{2.33e-006	,1.23E-002	,3.23E-002	,6.07E-002	,1.01E-001	,1.65E-001	,2.88E-001	,1.01E+000	,2.43E+002	,2.95E+002	,Double.NaN},
		    	{4.55e-007	,1.31E-002	,3.52E-002	,6.89E-002	,1.23E-001	,2.35E-001	,2.07E+002	,3.49E+002	,2.11E+002	,2.85E+002	,Double.NaN},
		    	{4.25e-008	,1.48E-002	,4.30E-002	,9.66E-002	,2.76E-001	,5.01E+001	,1.40E+002	,1.74E+002	,2.44E+002	,2.56E+002	,Double.NaN},
		    	{Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN}
		    };

            double[,] ldata_4 = new double[,]
	    	{
		    	{5.0E-001	,5.00E-001	,5.00E-001	,5.00E-001	,5.00E-001	,5.00E-001	,5.00E-001	,5.00E-001	,5.00E-001	,5.00E-001	,Double.NaN},
		    	{5.5E-001	,5.50E-001	,5.50E-001	,5.50E-001	,5.51E-001	,5.51E-001	,5.53E-001	,5.55E-001	,5.61E-001	,5.76E-001	,Double.NaN},
		    	{6.0E-001	,6.00E-001	,6.00E-001	,6.01E-001	,6.01E-001	,6.03E-001	,6.06E-001	,6.11E-001	,6.24E-001	,6.62E-001	,Double.NaN},
		    	{6.5E-001	,6.50E-001	,6.50E-001	,6.51E-001	,6.52E-001	,6.55E-001	,6.59E-001	,6.69E-001	,6.92E-001	,7.81E-001	,Double.NaN},
		    	{7.0E-001	,7.00E-001	,7.00E-001	,7.01E-001	,7.03E-001	,7.07E-001	,7.15E-001	,7.32E-001	,7.76E-001	,1.13E+000	,Double.NaN},
		    	{7.5E-001	,7.50E-001	,7.51E-001	,7.52E-001	,7.55E-001	,7.61E-001	,7.74E-001	,8.05E-001	,9.16E-001	,1.09E+002	,Double.NaN},
		    	{8.0E-001	,8.00E-001	,8.01E-001	,8.03E-001	,8.08E-001	,8.18E-001	,8.43E-001	,9.17E-001	,2.12E+002	,1.56E+002	,Double.NaN},
		    	{8.5E-001	,8.50E-001	,8.51E-001	,8.55E-001	,8.64E-001	,8.86E-001	,9.50E-001	,1.55E+000	,2.13E+002	,2.30E+002	,Double.NaN},
		    	{9.0E-001	,9.00E-001	,9.03E-001	,9.10E-001	,9.32E-001	,1.01E+000	,2.76E+002	,3.99E+002	,2.12E+002	,2.54E+002	,Double.NaN},
		    	{9.5E-001	,9.51E-001	,9.59E-001	,9.92E-001	,1.23E+000	,9.07E+001	,2.10E+002	,2.24E+002	,2.75E+002	,2.57E+002	,Double.NaN},
		    	{Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN	,Double.NaN}
		    };

            #endregion

            heuristic_probable_h = 1;
            heuristic_probable_v = Math.Abs(weight) / -2.0;
            // A negative weight, the sign the constructor stores, selects the third and fourth
            // tables; otherwise the first and second are used.
            double[,] values1 = weight < 0 ? ldata_3 : ldata_1;
            double[,] values2 = weight < 0 ? ldata_4 : ldata_2;

            double meanRelativesSpan = Math.Abs(span / length);
            double meanRelativesDrop = Math.Abs(drop / length);

            // Truncation gives the lower grid index. Example: span/length 0.35 and drop/length
            // 0.12 give column 3 and row 1, so the cell between 0.3–0.4 and 0.1–0.2 is used. A
            // ratio of 1.0 or more indexes past the 11×11 tables; the resulting exception is
            // caught in CalculateProfileParams.
            int numer1 = (int)(meanRelativesSpan / dRelativesDistance);
            int numer2 = (int)(meanRelativesDrop / dRelativesDistance);
            double interpol1 = GetSingular(meanRelativesDrop, meanRelativesSpan,
                dRelativesDistance * numer2, dRelativesDistance * (numer2 + 1),
                dRelativesDistance * numer1, dRelativesDistance * (numer1 + 1),
                values1[numer2, numer1], values1[numer2 + 1, numer1],
                values1[numer2, numer1 + 1], values1[numer2 + 1, numer1 + 1]);

            double interpol2 = GetSingular(meanRelativesDrop, meanRelativesSpan,
                dRelativesDistance * numer2, dRelativesDistance * (numer2 + 1),
                dRelativesDistance * numer1, dRelativesDistance * (numer1 + 1),
                values2[numer2, numer1], values2[numer2 + 1, numer1],
                values2[numer2, numer1 + 1], values2[numer2 + 1, numer1 + 1]);

            if (double.IsNaN(interpol1) || double.IsNaN(interpol2))
                return;

            // Table values are per unit weight: H = -interpol1·weight and V = interpol2·weight.
            heuristic_probable_h = interpol1 * weight * -1;
            heuristic_probable_v = interpol2 * weight;
        }

        /// <summary>Calculates the profile parameters. Returns true if successful.</summary>
        public static bool CalculateProfileParams(double Weight, double Length, double Span, double Drop, out double H, out double V)
        {
            // Solver settings: 3 residuals for 2 unknowns (H, V), and a Jacobian stored column by
            // column with leading dimension 3. Mode 1 takes scaling from the Jacobian's column
            // norms, and no progress is printed. The trust radius starts at 0.1 times the scaled
            // start point, with at most 3000 residual evaluations.
            int FunctionEvaluations = 0;
            int LeadingDimension = 3;
            int Mode = 1;
            int PrintInterval = 0;
            int Info = 0;
            double FunctionTolerance = 1E-15;
            double StepTolerance = 1E-15;
            double GradientTolerance = 1E-15;
            double DifferenceEpsilon = 1E-15;
            double StepBound = 0.1;
            int MaximumFunctionEvaluations = 3000;
            double[] x = new double[2];
            double[] fvec = new double[3];
            double[] diag = new double[2];
            double[] fjac = new double[6];
            double[] qtf = new double[2];
            double[] wa1 = new double[2];
            double[] wa2 = new double[2];
            double[] wa3 = new double[2];
            double[] wa4 = new double[3];
            int[] ipvt = new int[2];

            // A zero weight would divide by zero in the catenary formulas. It is replaced by 1 %
            // of the length, for example 2 for a length of 200.
            if (Weight == 0)
            {
                Weight = Length * 0.01;
            }

            H = V = 0;

            double GuessH, GuessV;
            try
            {
                FourParamProfile(Weight, Length, Span, Drop, out GuessH, out GuessV);
                x[0] = GuessH;
                x[1] = GuessV;
                // Info 1 to 4 mean convergence. Info 5 means the evaluation limit was hit and
                // earns one retry from H·1.01. Any other code, or a second failure, returns false
                // with H and V holding the last iterate.
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    Solution(
                        3, 2, x, fvec, FunctionTolerance, StepTolerance, GradientTolerance,
                        MaximumFunctionEvaluations, DifferenceEpsilon, diag, Mode, StepBound, PrintInterval,
                        ref Info, ref FunctionEvaluations, fjac, LeadingDimension, ipvt, qtf,
                        wa1, wa2, wa3, wa4, Weight, Length, Span, Drop
                        );
                    H = x[0];
                    V = x[1];
                    if (Info > 0 && Info < 5)
                    {
                        return true;
                    }

                    if (Info != 5 || attempt != 0) break;

                    // retry once from a slightly modified starting point
                    x[0] = GuessH * 1.01;
                    x[1] = GuessV;
                }
            }
            catch
            {
                // Any exception, including one from the table lookup, yields H = V = 0 and false.
                H = 0;
                V = 0;
            }

            return false;
        }

        /// <summary>Levenberg-Marquardt least squares solution with a forward difference Jacobian.</summary>
        private static void Solution(
            int m,
            int n,
            double[] x,
            double[] fvec,
            double ftol,
            double xtol,
            double gtol,
            int maxfev,
            double epsfcn,
            double[] diag,
            int mode,
            double factor,
            int nprint,
            ref int info,
            ref int nfev,
            double[] fjac,
            int ldfjac,
            int[] ipvt,
            double[] qtf,
            double[] wa1,
            double[] wa2,
            double[] wa3,
            double[] wa4,
            double weight,
            double length,
            double span,
            double drop)
        {
            // Machine precision used by the stopping tests 6 to 8.
            const double epsmch = 1.2E-16;
            int iflag = 0;
            double delta = 0;
            double xnorm = 0;
            info = 0;
            nfev = 0;

            // Checks the input. With invalid input nothing runs and info stays 0.
            bool valid = n > 0 && m >= n && ldfjac >= m && ftol >= 0 && xtol >= 0 &&
                gtol >= 0 && maxfev > 0 && factor > 0;

            if (valid && mode == 2)
            {
                for (int j = 0; j < n; j++)
                {
                    if (diag[j] <= 0)
                        valid = false;
                }
            }

            if (valid)
            {
                iflag = 1;
                // Residuals at the start point. A negative iflag, which ProfileResiduals sets for
                // a wrong shape, skips the iteration.
                ProfileResiduals(m, n, x, fvec, ref iflag, weight, length, span, drop);
                nfev = 1;

                if (iflag >= 0)
                {
                    double fnorm = EuclideanNorm(m, 0, fvec);
                    double par = 0;
                    int iter = 1;

                    bool iterate = true;
                    while (iterate)
                    {
                        iterate = false;

                        iflag = 2;
                        // Outer loop: one Jacobian per accepted step, costing n extra residual
                        // evaluations.
                        ForwardDifferenceJacobian(m, n, x, fvec, fjac, ldfjac, ref iflag, epsfcn, wa4,
                            weight, length, span, drop);
                        nfev += n;
                        if (iflag < 0) break;

                        // Printing hook. With nprint > 0, residuals are reevaluated every nprint
                        // iterations with iflag 0; CalculateProfileParams passes 0.
                        if (nprint > 0)
                        {
                            iflag = 0;
                            if ((iter - 1) % nprint == 0)
                            {
                                ProfileResiduals(m, n, x, fvec, ref iflag, weight, length, span, drop);
                                if (iflag < 0) break;
                            }
                        }

                        // Householder QR of the Jacobian with column pivoting. wa1 receives R's
                        // diagonal, wa2 the column norms and ipvt the column order.
                        QRFactorization(m, n, fjac, ldfjac, 1, ipvt, n, wa1, wa2, wa3);

                        // First iteration only: each variable is scaled by its Jacobian column
                        // norm (1 for a zero column), and the trust radius is set to
                        // factor·||D·x||, or to factor when that is zero. Example: factor 0.1 and
                        // ||D·x|| = 50 give 5.
                        if (iter == 1)
                        {
                            if (mode != 2)
                            {
                                for (int j = 0; j < n; j++)
                                {
                                    diag[j] = wa2[j];
                                    if (wa2[j] == 0)
                                        diag[j] = 1;
                                }
                            }

                            for (int j = 0; j < n; j++)
                            {
                                wa3[j] = diag[j] * x[j];
                            }

                            xnorm = EuclideanNorm(n, 0, wa3);
                            delta = factor * xnorm;
                            if (delta == 0)
                                delta = factor;
                        }

                        // Forms Qᵀ·fvec by applying each stored Householder vector to a copy of
                        // the residuals. The first n entries go to qtf, and R's diagonal is
                        // written back over each vector's pivot entry.
                        for (int i = 0; i < m; i++)
                            wa4[i] = fvec[i];

                        int jj = 0;
                        for (int j = 0; j < n; j++)
                        {
                            double temp2 = fjac[jj];
                            if (temp2 != 0)
                            {
                                double sum = 0;
                                int ij = jj;
                                for (int i = j; i < m; i++)
                                {
                                    sum += fjac[ij] * wa4[i];
                                    ij++;
                                }
                                double temp = -sum / temp2;
                                ij = jj;
                                for (int i = j; i < m; i++)
                                {
                                    wa4[i] += fjac[ij] * temp;
                                    ij++;
                                }
                            }
                            fjac[jj] = wa1[j];
                            jj += m + 1;
                            qtf[j] = wa4[j];
                        }

                        // Largest cosine between the residual and a scaled Jacobian column. A
                        // value at or below gtol means no direction reduces the residual, and the
                        // solve stops with info 4.
                        double gnorm = 0;
                        if (fnorm != 0)
                        {
                            jj = 0;
                            for (int j = 0; j < n; j++)
                            {
                                int l = ipvt[j];
                                if (wa2[l] != 0)
                                {
                                    double sum = 0;
                                    int ij = jj;
                                    for (int i = 0; i <= j; i++)
                                    {
                                        sum += fjac[ij] * (qtf[i] / fnorm);
                                        ij++;
                                    }
                                    gnorm = Math.Max(gnorm, Math.Abs(sum / wa2[l]));
                                }
                                jj += m;
                            }
                        }

                        if (gnorm <= gtol)
                            info = 4;

                        if (info != 0) break;

                        // The scaling only grows, keeping the largest column norm seen for each
                        // variable.
                        if (mode != 2)
                        {
                            for (int j = 0; j < n; j++)
                            {
                                diag[j] = Math.Max(diag[j], wa2[j]);
                            }
                        }

                        // Inner loop: computes a step for the current trust radius and tries it.
                        // It repeats with a smaller radius until a step gives enough reduction or
                        // a stopping test fires.
                        while (true)
                        {
                            LevenbergMarquardtParameter(n, fjac, ldfjac, ipvt, diag, qtf, delta, ref par,
                                wa1, wa2, wa3, wa4);

                            // The step is negated into a descent direction. wa2 is the trial point
                            // and wa3 the scaled step.
                            for (int j = 0; j < n; j++)
                            {
                                wa1[j] = -wa1[j];
                                wa2[j] = x[j] + wa1[j];
                                wa3[j] = diag[j] * wa1[j];
                            }

                            double pnorm = EuclideanNorm(n, 0, wa3);
                            // On the first pass the radius is cut to the first step's length.
                            if (iter == 1)
                                delta = Math.Min(delta, pnorm);

                            iflag = 1;
                            ProfileResiduals(m, n, wa2, wa4, ref iflag, weight, length, span, drop);
                            nfev++;
                            if (iflag < 0) break;

                            double fnorm1 = EuclideanNorm(m, 0, wa4);

                            // Actual relative reduction 1 - (fnorm1/fnorm)², or -1 when the trial
                            // residual is ten or more times the current one. Example: fnorm 1 and
                            // fnorm1 0.5 give 0.75.
                            double actred = -1;
                            if (0.1 * fnorm1 < fnorm)
                            {
                                double scaled = fnorm1 / fnorm;
                                actred = 1 - scaled * scaled;
                            }

                            // wa3 = R times the pivoted step, the linearised change in residual
                            // used for the predicted reduction.
                            jj = 0;
                            for (int j = 0; j < n; j++)
                            {
                                wa3[j] = 0;
                                int l = ipvt[j];
                                double temp = wa1[l];
                                int ij = jj;
                                for (int i = 0; i <= j; i++)
                                {
                                    wa3[i] += fjac[ij] * temp;
                                    ij++;
                                }
                                jj += m;
                            }

                            double temp1 = EuclideanNorm(n, 0, wa3) / fnorm;
                            double temp3 = Math.Sqrt(par) * pnorm / fnorm;
                            double prered = temp1 * temp1 + temp3 * temp3 / 0.5;
                            double dirder = -(temp1 * temp1 + temp3 * temp3);

                            double ratio = 0;
                            if (prered != 0)
                                ratio = actred / prered;

                            // Poor agreement (ratio ≤ 0.25) shrinks delta by a factor between 0.1
                            // and 0.5, taken from the directional derivative when the residual
                            // grew, and raises par. Good agreement (ratio ≥ 0.75), or an undamped
                            // step, sets delta to twice the step length and halves par.
                            if (ratio <= 0.25)
                            {
                                double shrink;
                                if (actred >= 0)
                                    shrink = 0.5;
                                else
                                    shrink = 0.5 * dirder / (dirder + 0.5 * actred);

                                if (0.1 * fnorm1 >= fnorm || shrink < 0.1)
                                    shrink = 0.1;

                                delta = shrink * Math.Min(delta, pnorm / 0.1);
                                par /= shrink;
                            }
                            else if (par == 0 || ratio >= 0.75)
                            {
                                delta = pnorm / 0.5;
                                par = 0.5 * par;
                            }

                            // The trial point is accepted only with a ratio of at least 1e-4.
                            // Otherwise x and fvec stay as they are, and the inner loop retries
                            // with the smaller radius.
                            if (ratio >= 1E-4)
                            {
                                for (int j = 0; j < n; j++)
                                {
                                    x[j] = wa2[j];
                                    wa2[j] = diag[j] * x[j];
                                }
                                for (int i = 0; i < m; i++)
                                {
                                    fvec[i] = wa4[i];
                                }

                                xnorm = EuclideanNorm(n, 0, wa2);
                                fnorm = fnorm1;
                                iter++;
                            }

                            // Convergence: info 1 when actual and predicted reductions are both
                            // within ftol, 2 when the radius is within xtol of the scaled x norm,
                            // and 3 when both hold.
                            if (Math.Abs(actred) <= ftol && prered <= ftol && 0.5 * ratio <= 1)
                                info = 1;
                            if (delta <= xtol * xnorm)
                                info = 2;
                            if (Math.Abs(actred) <= ftol && prered <= ftol && 0.5 * ratio <= 1 && info == 2)
                                info = 3;
                            if (info != 0) break;

                            // Failure codes: 5 for the evaluation limit, and 6 to 8 when
                            // reductions, radius or gradient fall to machine precision, so the
                            // tolerances cannot be met.
                            if (nfev >= maxfev)
                                info = 5;
                            if (Math.Abs(actred) <= epsmch && prered <= epsmch && 0.5 * ratio <= 1)
                                info = 6;
                            if (delta <= epsmch * xnorm)
                                info = 7;
                            if (gnorm <= epsmch)
                                info = 8;
                            if (info != 0) break;

                            // An accepted step returns to the outer loop for a new Jacobian.
                            if (!(ratio < 1E-4))
                            {
                                iterate = true;
                                break;
                            }
                        }
                    }
                }
            }

            // A negative iflag from the residual function is reported through info.
            if (iflag < 0)
                info = iflag;
            iflag = 0;
            if (nprint > 0)
            {
                ProfileResiduals(m, n, x, fvec, ref iflag, weight, length, span, drop);
            }
        }

        /// <summary>
        /// Finds par ≥ 0 so that the scaled step D·x of the damped least-squares system has a
        /// length within 10 % of delta, or par = 0 when the Gauss–Newton step already fits. r holds
        /// the pivoted R from QRFactorization, qtb holds Qᵀ·f, and x and sdiag are outputs.
        /// </summary>
        private static void LevenbergMarquardtParameter(int n, double[] r, int ldr, int[] ipvt, double[] diag,
            double[] qtb, double delta, ref double par, double[] x, double[] sdiag, double[] wa1, double[] wa2)
        {
            const double dwarf = 1E-38;
            int iter = 0;

            // Gauss-Newton direction
            int nsing = n;
            // Gauss–Newton step by back substitution. From the first zero diagonal of R onward,
            // components are set to 0, so a singular R still yields a least-squares step.
            int jj = 0;
            for (int j = 0; j < n; j++)
            {
                wa1[j] = qtb[j];
                if (r[jj] == 0 && nsing == n)
                    nsing = j;
                if (nsing < n)
                    wa1[j] = 0;
                jj += ldr + 1;
            }

            for (int k = 0; k < nsing; k++)
            {
                int j = nsing - k - 1;
                wa1[j] = wa1[j] / r[j + ldr * j];
                double temp = wa1[j];
                int ij = ldr * j;
                for (int i = 0; i < j; i++)
                {
                    wa1[i] -= r[ij] * temp;
                    ij++;
                }
            }

            // Undoes the column pivoting so x is in the original variable order.
            for (int j = 0; j < n; j++)
            {
                x[ipvt[j]] = wa1[j];
            }

            for (int j = 0; j < n; j++)
            {
                wa2[j] = diag[j] * x[j];
            }

            double dxnorm = EuclideanNorm(n, 0, wa2);
            double fp = dxnorm - delta;

            // Only a step longer than 1.1·delta needs damping. Example: delta 5 and dxnorm 5.4
            // give fp 0.4 ≤ 0.5, so par stays 0.
            if (!(fp <= 0.1 * delta))
            {
                double parl = 0;
                // Lower bound parl from one Newton step on fp, available only when R is
                // nonsingular; otherwise it is 0.
                if (nsing >= n)
                {
                    for (int j = 0; j < n; j++)
                    {
                        int l = ipvt[j];
                        wa1[j] = diag[l] * (wa2[l] / dxnorm);
                    }

                    jj = 0;
                    for (int j = 0; j < n; j++)
                    {
                        double sum = 0;
                        int ij = jj;
                        for (int i = 0; i < j; i++)
                        {
                            sum += r[ij] * wa1[i];
                            ij++;
                        }
                        wa1[j] = (wa1[j] - sum) / r[j + ldr * j];
                        jj += ldr;
                    }

                    double norm = EuclideanNorm(n, 0, wa1);
                    parl = fp / delta / norm / norm;
                }

                // Upper bound paru = ||(Rᵀ·Qᵀf)/D|| / delta. If this is zero, a tiny positive
                // bound is used.
                jj = 0;
                for (int j = 0; j < n; j++)
                {
                    double sum = 0;
                    int ij = jj;
                    for (int i = 0; i <= j; i++)
                    {
                        sum += r[ij] * qtb[i];
                        ij++;
                    }
                    wa1[j] = sum / diag[ipvt[j]];
                    jj += ldr;
                }

                double gnorm = EuclideanNorm(n, 0, wa1);
                double paru = gnorm / delta;
                if (paru == 0)
                    paru = dwarf / Math.Min(delta, 0.1);

                // par starts clamped into [parl, paru], or at gnorm/dxnorm when that leaves 0.
                par = Math.Max(par, parl);
                par = Math.Min(par, paru);
                if (par == 0)
                    par = gnorm / dxnorm;

                // Runs at most 10 passes. Each solves the damped system with sqrt(par)·D and
                // measures the step. It stops within 10 % of delta, or when fp is negative and
                // shrinking with no lower bound.
                while (true)
                {
                    iter++;

                    if (par == 0)
                        par = Math.Max(dwarf, 0.001 * paru);

                    double temp = Math.Sqrt(par);
                    for (int j = 0; j < n; j++)
                    {
                        wa1[j] = temp * diag[j];
                    }

                    QRSolve(n, r, ldr, ipvt, wa1, qtb, x, sdiag, wa2);

                    for (int j = 0; j < n; j++)
                    {
                        wa2[j] = diag[j] * x[j];
                    }

                    dxnorm = EuclideanNorm(n, 0, wa2);
                    temp = fp;
                    fp = dxnorm - delta;

                    if (Math.Abs(fp) <= 0.1 * delta || (parl == 0 && fp <= temp && temp < 0) || iter == 10)
                        break;

                    // Newton correction
                    for (int j = 0; j < n; j++)
                    {
                        // Newton correction parc from the derivative of the step length with
                        // respect to par, using sdiag from QRSolve. Afterwards the bound on the
                        // side indicated by fp's sign is tightened.
                        int l = ipvt[j];
                        wa1[j] = diag[l] * (wa2[l] / dxnorm);
                    }

                    jj = 0;
                    for (int j = 0; j < n; j++)
                    {
                        wa1[j] = wa1[j] / sdiag[j];
                        temp = wa1[j];
                        int ij = j + 1 + jj;
                        for (int i = j + 1; i < n; i++)
                        {
                            wa1[i] -= r[ij] * temp;
                            ij++;
                        }
                        jj += ldr;
                    }

                    temp = EuclideanNorm(n, 0, wa1);
                    double parc = fp / delta / temp / temp;

                    if (fp > 0)
                        parl = Math.Max(parl, par);
                    if (fp < 0)
                        paru = Math.Min(paru, par);

                    par = Math.Max(parl, par + parc);
                }
            }

            // No damping pass ran, so the Gauss–Newton step is used with par 0.
            if (iter == 0)
                par = 0;
        }

        /// <summary>
        /// Householder QR of the m×n column-major matrix a, with optional column pivoting.
        /// Afterwards a holds R above the diagonal and the Householder vectors from the diagonal
        /// down. rdiag holds R's diagonal, acnorm the original column norms and ipvt the column
        /// order.
        /// </summary>
        private static void QRFactorization(int m, int n, double[] a, int lda, int pivot, int[] ipvt, int lipvt,
            double[] rdiag, double[] acnorm, double[] wa)
        {
            int ij = 0;
            for (int j = 0; j < n; j++)
            {
                acnorm[j] = EuclideanNorm(m, ij, a);
                rdiag[j] = acnorm[j];
                wa[j] = rdiag[j];
                if (pivot != 0)
                    ipvt[j] = j;
                ij += m;
            }

            int minmn = Math.Min(m, n);
            // With pivoting, the remaining column with the largest updated norm is swapped into
            // position j.
            for (int j = 0; j < minmn; j++)
            {
                if (pivot != 0)
                {
                    // bring the column of largest norm into the pivot position
                    int kmax = j;
                    for (int k = j; k < n; k++)
                    {
                        if (rdiag[k] > rdiag[kmax])
                            kmax = k;
                    }

                    if (kmax != j)
                    {
                        ij = m * j;
                        int jj = m * kmax;
                        for (int i = 0; i < m; i++)
                        {
                            double swap = a[ij];
                            a[ij] = a[jj];
                            a[jj] = swap;
                            ij++;
                            jj++;
                        }
                        rdiag[kmax] = rdiag[j];
                        wa[kmax] = wa[j];
                        int index = ipvt[j];
                        ipvt[j] = ipvt[kmax];
                        ipvt[kmax] = index;
                    }
                }

                // Householder vector for column j: the column is divided by its norm, signed like
                // the diagonal element, and then 1 is added to its pivot entry.
                int diagIndex = j + m * j;
                double ajnorm = EuclideanNorm(m - j, diagIndex, a);
                if (ajnorm != 0)
                {
                    if (a[diagIndex] < 0)
                        ajnorm = -ajnorm;

                    for (int i = j; i < m; i++)
                    {
                        a[i + m * j] /= ajnorm;
                    }
                    a[diagIndex] += 1;

                    // Applies the reflection to the later columns and downdates their norms. When
                    // cancellation makes a downdated norm unreliable, it is recomputed directly.
                    for (int k = j + 1; k < n; k++)
                    {
                        double sum = 0;
                        for (int i = j; i < m; i++)
                        {
                            sum += a[i + m * j] * a[i + m * k];
                        }

                        double temp = sum / a[diagIndex];
                        for (int i = j; i < m; i++)
                        {
                            a[i + m * k] -= temp * a[i + m * j];
                        }

                        if (pivot != 0 && rdiag[k] != 0)
                        {
                            temp = a[j + m * k] / rdiag[k];
                            temp = Math.Max(0, 1 - temp * temp);
                            rdiag[k] *= Math.Sqrt(temp);
                            temp = rdiag[k] / wa[k];
                            if (0.05 * temp * temp <= 1.2E-16)
                            {
                                rdiag[k] = EuclideanNorm(m - j - 1, j + 1 + m * k, a);
                                wa[k] = rdiag[k];
                            }
                        }
                    }
                }
                // The diagonal of R is minus the signed column norm.
                rdiag[j] = -ajnorm;
            }
        }

        /// <summary>
        /// Solves the least-squares problem [R; D]·z ≈ [Qᵀb; 0] for the pivoted R. R's upper
        /// triangle and diagonal are kept, while the strict lower triangle is overwritten with the
        /// new triangular factor S, whose diagonal goes to sdiag. x receives the solution in the
        /// original variable order.
        /// </summary>
        private static void QRSolve(int n, double[] r, int ldr, int[] ipvt, double[] diag, double[] qtb,
            double[] x, double[] sdiag, double[] wa)
        {
            // copy R and Q'b, save the diagonal of R in x
            for (int j = 0; j < n; j++)
            {
                for (int i = j; i < n; i++)
                {
                    r[i + ldr * j] = r[j + ldr * i];
                }
                x[j] = r[j + ldr * j];
                wa[j] = qtb[j];
            }

            // eliminate the diagonal matrix using Givens rotations
            for (int j = 0; j < n; j++)
            {
                int l = ipvt[j];
                if (diag[l] != 0)
                {
                    for (int k = j; k < n; k++)
                    {
                        sdiag[k] = 0;
                    }
                    sdiag[j] = diag[l];

                    double qtbpj = 0;
                    for (int k = j; k < n; k++)
                    {
                        if (sdiag[k] == 0)
                            continue;

                        int kk = k + ldr * k;
                        double sine, cosine;
                        // Givens rotation in cotangent or tangent form, chosen by magnitude so the
                        // ratio never exceeds 1. Both forms give sine² + cosine² = 1.
                        if (Math.Abs(r[kk]) < Math.Abs(sdiag[k]))
                        {
                            double cotan = r[kk] / sdiag[k];
                            sine = 0.5 / Math.Sqrt(0.25 + 0.25 * cotan * cotan);
                            cosine = sine * cotan;
                        }
                        else
                        {
                            double tan = sdiag[k] / r[kk];
                            cosine = 0.5 / Math.Sqrt(0.25 + 0.25 * tan * tan);
                            sine = cosine * tan;
                        }

                        r[kk] = cosine * r[kk] + sine * sdiag[k];
                        double temp = cosine * wa[k] + sine * qtbpj;
                        qtbpj = -sine * wa[k] + cosine * qtbpj;
                        wa[k] = temp;

                        for (int i = k + 1; i < n; i++)
                        {
                            int ik = i + ldr * k;
                            temp = cosine * r[ik] + sine * sdiag[i];
                            sdiag[i] = -sine * r[ik] + cosine * sdiag[i];
                            r[ik] = temp;
                        }
                    }
                }

                // Keeps S's diagonal in sdiag and restores R's diagonal from x.
                int jj = j + ldr * j;
                sdiag[j] = r[jj];
                r[jj] = x[j];
            }

            // solve the triangular system; a singular system gives a least squares solution
            int nsing = n;
            // From the first zero in S's diagonal onward, components are set to zero, giving a
            // least-squares solution.
            for (int j = 0; j < n; j++)
            {
                if (sdiag[j] == 0 && nsing == n)
                    nsing = j;
                if (nsing < n)
                    wa[j] = 0;
            }

            for (int k = 0; k < nsing; k++)
            {
                int j = nsing - k - 1;
                double sum = 0;
                for (int i = j + 1; i < nsing; i++)
                {
                    sum += r[i + ldr * j] * wa[i];
                }
                wa[j] = (wa[j] - sum) / sdiag[j];
            }

            for (int j = 0; j < n; j++)
            {
                x[ipvt[j]] = wa[j];
            }
        }

        /// <summary>
        /// Norm of the n entries starting at offset, summed in three groups to avoid overflow and
        /// underflow. Small entries (at most rdwarf) and large ones (at least rgiant/n) are
        /// accumulated scaled by their group's maximum; the rest are squared directly.
        /// </summary>
        private static double EuclideanNorm(int n, int offset, double[] x)
        {
            const double rdwarf = 3.834E-20;
            const double rgiant = 1.304E+19;
            double s1 = 0;
            double s2 = 0;
            double s3 = 0;
            double x1max = 0;
            double x3max = 0;
            double agiant = rgiant / n;

            for (int i = 0; i < n; i++)
            {
                double xabs = Math.Abs(x[i + offset]);
                if (xabs > rdwarf && xabs < agiant)
                {
                    // intermediate components
                    s2 += xabs * xabs;
                }
                else if (xabs > rdwarf)
                {
                    // large components
                    if (xabs > x1max)
                    {
                        double temp = x1max / xabs;
                        s1 = 1 + s1 * temp * temp;
                        x1max = xabs;
                    }
                    else
                    {
                        double temp = xabs / x1max;
                        s1 += temp * temp;
                    }
                }
                else if (xabs > x3max)
                {
                    // small components
                    double temp = x3max / xabs;
                    s3 = 1 + s3 * temp * temp;
                    x3max = xabs;
                }
                else if (xabs != 0)
                {
                    double temp = xabs / x3max;
                    s3 += temp * temp;
                }
            }

            // Any large entry dominates, and the small entries are then ignored.
            if (s1 != 0)
                return x1max * Math.Sqrt(s1 + s2 / x1max / x1max);

            // Mid-range and small entries are combined using the small group's scale.
            if (s2 != 0)
            {
                if (s2 >= x3max)
                    return Math.Sqrt(s2 * (1 + x3max / s2 * (x3max * s3)));
                return Math.Sqrt(x3max * (s2 / x3max + x3max * s3));
            }

            // Only small entries remain, or none at all, in which case n = 0 gives 0.
            return x3max * Math.Sqrt(s3);
        }

        /// <summary>
        /// Column j is (f(x + h·e_j) - f(x))/h, with h = sqrt(max(epsfcn, 1.2e-16))·|x_j|, or that
        /// root alone when x_j is 0. With epsfcn 1e-15, x_j = 1000 gives h ≈ 3.2e-5.
        /// </summary>
        private static void ForwardDifferenceJacobian(int m, int n, double[] x, double[] fvec, double[] fjac,
            int ldfjac, ref int iflag, double epsfcn, double[] wa,
            double weight, double length, double span, double drop)
        {
            double eps = Math.Sqrt(Math.Max(epsfcn, 1.2E-16));
            int ij = 0;
            for (int j = 0; j < n; j++)
            {
                double temp = x[j];
                double h = eps * Math.Abs(temp);
                if (h == 0)
                    h = eps;

                x[j] = temp + h;
                ProfileResiduals(m, n, x, wa, ref iflag, weight, length, span, drop);
                if (iflag < 0)
                    return;
                // Restores the variable before the next column is perturbed.
                x[j] = temp;

                for (int i = 0; i < m; i++)
                {
                    fjac[ij] = (wa[i] - fvec[i]) / h;
                    ij++;
                }
            }
        }

        /// <summary>
        /// Residuals for the unknowns x = (H, V) over the whole cable: the span and drop mismatches
        /// at distance = length, plus a sign penalty.
        /// </summary>
        private static void ProfileResiduals(int m, int n, double[] x, double[] fvec, ref int iflag,
            double weight, double length, double span, double drop)
        {
            // Only the 3×2 shape is supported. Any other shape reports iflag -1, which aborts
            // Solution.
            if (m != 3 || n != 2)
            {
                iflag = -1;
                return;
            }

            // The penalty fvec[2] is zero for H ≥ 0 and -2e10·|H| otherwise. Example: H = -0.001
            // gives -2e7, so a negative H dominates the squared sum.
            fvec[0] = CalculateSpan(x[0], x[1], length, length, weight) - span;
            fvec[1] = CalculateDrop(x[0], x[1], length, length, weight) - drop;
            // penalty on a negative horizontal tension
            fvec[2] = 1E+10 * (x[0] - Math.Abs(x[0]));
        }
    }
}
