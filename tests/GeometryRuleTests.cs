using System;
using Xunit;

/// <summary>
/// Rules of the geometry core (Calc, Angle) that the contact solver in PhysicsObject relies on.
/// A box is 16 wide and 64 tall, like the default hitbox; y points up.
/// </summary>
public class GeometryRuleTests
{
    private static Vector Segment(double x1, double y1, double x2, double y2)
    {
        return new Vector.VectorManager().Add(x1, y1, x2, y2);
    }

    private static Rectangle Box(double x, double y)
    {
        return new Rectangle(new Coord(x, y), 16, 64);
    }

    [Theory]
    [InlineData(0, 64, 0, -64, -100, 0, 100, 0, 0.5)]        // falling onto a flat floor
    [InlineData(50, 100, 0, -20, 0, 0, 100, 100, 0.5)]       // onto a 45° slope, bottom-right corner first
    [InlineData(80, 0, 24, 0, 100, -100, 100, 100, 0.5)]     // into a wall on the right
    [InlineData(0, 48, 0, 40, 100, 100, -100, 100, 0.5)]     // up into a ceiling
    [InlineData(0, 32, 0, -10, -100, 0, 100, 0, 0.0)]        // starting in contact
    [InlineData(0, 64, 0, 10, -100, 0, 100, 0, -1.0)]        // moving away
    public void SweepGivesTheFractionOfDeltaAtWhichTheBoxTouchesAndAgreesWithTheSnap(double x, double y, double dx, double dy, double x1, double y1, double x2, double y2, double expected)
    {
        Vector v = Segment(x1, y1, x2, y2);
        Rectangle box = Box(x, y);
        Coord delta = new Coord(dx, dy);

        double t = Calc.Sweep(box, delta, v, true, 0.0);

        Assert.Equal(expected, t, 9);
        if (t >= 0)
        {
            Coord touching = box.Center + delta * t;
            Coord snapped = (box + delta * t).SnapCenterTo(v);
            Assert.Equal(touching.x, snapped.x, 9);
            Assert.Equal(touching.y, snapped.y, 9);
        }
    }

    [Theory]
    [InlineData(108.0, true, 0.5)]     // the box's bottom edge reaches the floor's end exactly
    [InlineData(108.5, true, -1.0)]    // just past the end
    [InlineData(108.5, false, 0.5)]    // the same, against the infinite line
    public void SegmentFlagLimitsTheTouchToTheSegmentsEnds(double x, bool segment, double expected)
    {
        Vector floor = Segment(0, 0, 100, 0);

        Assert.Equal(expected, Calc.Sweep(Box(x, 64), new Coord(0, -64), floor, segment, 0.0), 9);
    }

    [Fact]
    public void SweepOntoAPointUsesTheFlatEdgeFacingIt()
    {
        // A peak: its filler point has angle 0 and is met by the box's bottom edge.
        Vector.VectorManager manager = new Vector.VectorManager();
        Vector up = manager.Add(0, 0, 32, 32);
        manager.Add(32, 32, 64, 0);
        Vector peak = up.Tail;

        Assert.True(peak.IsPoint);
        Assert.Equal(0.5, Calc.Sweep(Box(30, 96), new Coord(0, -64), peak, true, 0.0), 9);
        Assert.Equal(-1.0, Calc.Sweep(Box(41, 96), new Coord(0, -64), peak, true, 0.0));
    }

    [Fact]
    public void CircleDistanceOverAnEdgeIsFromItsSurface()
    {
        Assert.Equal(7, new Circle(5, 10, 3).DistanceOverVector(Segment(0, 0, 100, 0)), 9);
    }

    [Fact]
    public void ASegmentDrawnBackOverTheLastMergesToAPointAndTheNullHandleHashes()
    {
        // The two segments link both ways round, and their merge has no length.
        Vector.VectorManager manager = new Vector.VectorManager();
        manager.Add(0, 0, 64, 0);
        Vector back = manager.Add(64, 0, 0, 0);

        Assert.True(back.IsPoint);
        Assert.Equal(new Coord(64, 0), back.Start);
        Assert.Contains(Vector.Null, new System.Collections.Generic.HashSet<Vector> { Vector.Null });
    }

    [Theory]
    [InlineData(5, 5, 10, 0, 0.0)]       // starts inside
    [InlineData(-10, 5, 40, 0, 0.25)]    // enters a quarter of the way
    [InlineData(-10, 20, 40, 0, double.PositiveInfinity)]   // passes above
    [InlineData(20, 5, 10, 0, double.PositiveInfinity)]     // box behind
    public void PointSweepIsZeroInsideAndAtLeastOneOnAMiss(double x, double y, double dx, double dy, double expected)
    {
        Rectangle box = new Rectangle(0, 0, 10, 10);

        Assert.Equal(expected, Calc.Sweep(new Coord(x, y), new Coord(dx, dy), box), 9);
    }

    [Theory]
    [InlineData(0, 0, 10, 10, 0, 10, 10, 0, false, true)]    // crossing
    [InlineData(0, 0, 10, 0, 10, 0, 10, 10, false, true)]    // touching at an end counts
    [InlineData(0, 0, 10, 0, 10, 0, 10, 10, true, false)]    // unless strict
    [InlineData(0, 0, 10, 0, 0, 1, 10, 1, false, false)]     // parallel
    [InlineData(0, 0, 10, 0, 5, 0, 15, 0, false, true)]      // collinear overlap
    [InlineData(0, 0, 10, 0, 11, 0, 15, 0, false, false)]    // collinear apart
    public void SegSeg(double ax1, double ay1, double ax2, double ay2, double bx1, double by1, double bx2, double by2, bool strict, bool expected)
    {
        Assert.Equal(expected, Calc.SegSeg(new Coord(ax1, ay1), new Coord(ax2, ay2), new Coord(bx1, by1), new Coord(bx2, by2), strict));
    }

    [Theory]
    [InlineData(-5, 5, 15, 5, true)]     // through
    [InlineData(2, 2, 3, 3, true)]       // inside
    [InlineData(-5, 15, 15, 15, false)]  // above
    [InlineData(-5, 5, 5, 15, true)]     // corner touched
    [InlineData(-5, 6, 5, 26, false)]    // passes by the corner
    public void SegBox(double x1, double y1, double x2, double y2, bool expected)
    {
        Assert.Equal(expected, Calc.SegBox(new Coord(x1, y1), new Coord(x2, y2), new Coord(0, 0), new Coord(10, 10)));
    }

    [Theory]
    [InlineData(5, 5, true, true)]
    [InlineData(10, 0, true, true)]      // edges touching
    [InlineData(10, 0, false, false)]
    [InlineData(11, 0, true, false)]
    public void BoxBox(double x, double y, bool inclusive, bool expected)
    {
        Assert.Equal(expected, Calc.BoxBox(new Coord(0, 0), new Coord(10, 10), new Coord(x, y), new Coord(x + 10, y + 10), inclusive));
    }

    [Fact]
    public void PointOfIntersectionMeetsLinesAndAssignsOnParallel()
    {
        Assert.True(Calc.PointOfIntersection(new Coord(0, 0), new Coord(1, 1), new Coord(4, 0), new Coord(4, 1), out Coord crossing));
        Assert.Equal(new Coord(4, 4), crossing);

        Assert.False(Calc.PointOfIntersection(new Coord(0, 0), new Coord(1, 0), new Coord(0, 2), new Coord(5, 2), out Coord parallel));
        Assert.Equal(new Coord(0, 0), parallel);
    }

    [Theory]
    [InlineData(5, 3, 3.0)]      // left of a->b (the air side of a floor)
    [InlineData(50, 0, 0.0)]     // on the line, past b
    public void PointSurfaceIsSignedDistancePositiveOnTheLeft(double x, double y, double expected)
    {
        Assert.Equal(expected, Calc.PointSurface(new Coord(x, y), new Coord(0, 0), new Coord(10, 0)), 9);
    }

    [Theory]
    [InlineData(360, 0)]
    [InlineData(190, -170)]
    [InlineData(-180, 180)]
    [InlineData(-190, 170)]
    public void AngleIsNormalisedToHalfOpenRange(double degrees, double expected)
    {
        Assert.Equal(expected, (double)new Angle(degrees));
    }

    [Theory]
    [InlineData(0, Angle.Q.Right)]
    [InlineData(90, Angle.Q.Up)]
    [InlineData(180, Angle.Q.Left)]
    [InlineData(-180, Angle.Q.Left)]
    [InlineData(-90, Angle.Q.Down)]
    [InlineData(0.001, Angle.Q.UpRight)]
    [InlineData(135, Angle.Q.UpLeft)]
    [InlineData(-135, Angle.Q.DownLeft)]
    [InlineData(-0.001, Angle.Q.DownRight)]
    public void QuadrantIsExactOnAxesAndDiagonalBetween(double degrees, Angle.Q expected)
    {
        Assert.Equal(expected, new Angle(degrees).Quadrant);
    }

    [Theory]
    [InlineData(16, 0, Angle.Q.Right)]
    [InlineData(-16, -0.0, Angle.Q.Left)]    // a negated delta keeps -0.0
    [InlineData(16, 16, Angle.Q.UpRight)]
    public void DirectionOfAnAxisVectorIsExact(double x, double y, Angle.Q expected)
    {
        Assert.Equal(expected, new Angle(new Coord(x, y)).Quadrant);
    }

    [Theory]
    [InlineData(-90, 0, -90)]    // floor then wall going down: a right turn
    [InlineData(170, -170, -20)]
    [InlineData(-170, 170, 20)]
    public void AngleDifferenceIsTheSignedTurn(double a, double b, double expected)
    {
        Assert.Equal(expected, (double)(new Angle(a) - new Angle(b)), 9);
    }
}
