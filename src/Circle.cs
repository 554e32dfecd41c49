/// <summary>
/// Holds a center and radius and answers geometric queries against Vector segments by passing its
/// center to Calc helpers, subtracting the radius from distances or offsetting the snapped line by
/// it. Constructors take a Coord or raw coordinates, or copy an existing circle with only the
/// center or only the radius replaced. Recenter returns such a copy through IShape, while
/// RecenterSelf changes this value in place.
/// </summary>
public struct Circle : IShape {
	private Coord center;
	private double radius;

	public Circle(Coord center, double radius) {
		this.center = center;
		this.radius = radius;
	}

	public Circle(double x, double y, double radius) {
		this.center = new Coord(x, y);
		this.radius = radius;
	}

	public Circle(Circle circle, Coord newcenter) {
		this.center = newcenter;
		this.radius = circle.radius;
	}

	public Circle(Circle circle, double newradius) {
		this.center = circle.center;
		this.radius = newradius;
	}

	public double Radius { get { return radius; } }

	public double Diameter { get { return radius * 2; } }

	public Rectangle Bounds { get { return new Rectangle(center, radius * 2, radius * 2); } }

	public Coord Center { get { return center; } }

	public IShape Recenter(Coord c) {
		return new Circle(this, c);
	}

	/// <summary>
	/// Because this is a struct, calling this on a copy, such as a value read from a property,
	/// leaves the original unchanged.
	/// </summary>
	public void RecenterSelf(Coord c) {
		center = c;
	}

	// Nothing creates a Circle (hitboxes are Rectangles), so it has no collision tests.
	public bool VectorCollide(Vector v, double epsilon = 0d) {
		throw new System.NotSupportedException();
	}

	public double VectorSweep(Vector v, Coord delta, bool segment = true, double epsilon = 0d) {
		throw new System.NotSupportedException();
	}

	/// <summary>
	/// For a point-like edge, the point is widened along Nonzero into a short segment, and the
	/// radius is subtracted, as it is for a real segment.
	/// </summary>
	public double DistanceOverVector(Vector v) {
		if(v.IsPoint) {
			return Calc.PointSurface(center, v.Start - v.Nonzero, v.End + v.Nonzero) - radius;
		}
		return Calc.PointSurface(Center, v.Start, v.End) - radius;
	}

	/// <summary>
	/// A point-like vector has no span to project onto, so the position is fixed at 0.
	/// </summary>
	public double PositionOnVector(Vector v) {
		if(v.IsPoint) {
			return 0;
		}
		return Calc.PointProject(center, v.Start, v.End);
	}

	/// <summary>
	/// For a point-like vector, this projects onto the segment from Start one Normalized step ahead
	/// and skips scaling; otherwise the projection is multiplied by Length.
	/// </summary>
	public double DistancePastHead(Vector v) {
		if(v.IsPoint) {
			return Calc.PointProject(center, v.Start, v.Start + v.Normalized);
		}
		return Calc.PointProject(center, v.Start, v.End) * v.Length;
	}

	/// <summary>
	/// Same as DistancePastHead, but measured from End back toward Start.
	/// </summary>
	public double DistancePastTail(Vector v) {
		if(v.IsPoint) {
			return Calc.PointProject(center, v.End, v.End - v.Normalized);
		}
		return Calc.PointProject(center, v.End, v.Start) * v.Length;
	}

	public Coord SnapCenterTo(Vector v) {
		return SnapCenterTo(v, Center);
	}

	public Coord SnapCenterTo(Vector v, Coord point) {
		// The target segment is shifted by radius along the left turn of the vector's angle, so
		// the point snaps onto that offset line.
		Coord adjust = new Coord(v.Angle.TurnLeft) * radius;
		if(v.IsPoint) {
			return Calc.PointSnapped(point, v.Start - v.Nonzero + adjust, v.End + v.Nonzero + adjust);
		}
		return Calc.PointSnapped(point, v.Start + adjust, v.End + adjust);
	}
}
