// Stand-in for Microsoft.SqlServer.Types.SqlGeometry, whose native library is Windows-only: hands on to NetTopologySuite.
using System.Data.SqlTypes;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using NetTopologySuite.Operation.Valid;

namespace Microsoft.SqlServer.Types
{
	public class SqlGeometry
	{
		private readonly Geometry geometry;

		private SqlGeometry(Geometry g)
		{
			geometry = g;
		}

		public static SqlGeometry STGeomFromText(SqlChars geometryTaggedText, int srid)
		{
			var g = new WKTReader().Read(new string(geometryTaggedText.Value));
			g.SRID = srid;
			return new SqlGeometry(g);
		}

		public SqlInt32 STSrid {
			get { return geometry.SRID; }
		}

		public SqlBoolean STIsValid()
		{
			return geometry.IsValid;
		}

		/// <summary>
		/// For an invalid shape this returns NetTopologySuite's error text, not the numbered
		/// message that SQL Server gives.
		/// </summary>
		public string IsValidDetailed()
		{
			var error = new IsValidOp(geometry).ValidationError;
			return error == null ? "24400: Valid" : error.ToString();
		}

		public SqlBytes STAsBinary()
		{
			return new SqlBytes(geometry.AsBinary());
		}

		public override string ToString()
		{
			return geometry.AsText();
		}
	}
}
