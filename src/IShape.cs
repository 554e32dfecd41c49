/// <summary>
/// Contract for a shape with a center and bounding Rectangle that can be recentered, collided or
/// swept against a Vector, measured along it and snapped to it.
/// </summary>
public interface IShape {
	Coord Center   { get; }
	Rectangle Bounds { get; }
	IShape Recenter(Coord c);
	void RecenterSelf(Coord c);
	bool VectorCollide(Vector v, double epsilon = 0d);
	double VectorSweep(Vector v, Coord delta, bool segment = true, double epsilon = 0d);
	double PositionOnVector(Vector v);
	double DistancePastHead(Vector v);
	double DistancePastTail(Vector v);
	double DistanceOverVector(Vector v);
	Coord SnapCenterTo(Vector v, Coord point);
	Coord SnapCenterTo(Vector v);
}
