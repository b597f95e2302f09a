/*
 * A plain mutable x,y pair from which every geometry is built.
 */
namespace DallaTix.Geo
{
	public class SpatialPoint
	{
		public double x;
		public double y;
	}
}
