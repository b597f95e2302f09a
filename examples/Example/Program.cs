/*
 * Creates the DARSTELLUNG table if it is missing and stores one square with a triangular hole
 * under the next free ID. It then prints every row with its geometry as text, along with whether
 * NAME passes CheckField, and closes the connection at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DallaTix.Geo;

namespace DallaTix.Example
{
	static class Program
	{
		static SpatialPoint P(double x, double y)
		{
			return new SpatialPoint { x = x, y = y };
		}

		static void Main()
		{
			var db = new TORTERIOOraDB("localhost/dallatix", "dallatix", "dallatix");
			db.RunNonQuery("CREATE TABLE IF NOT EXISTS DARSTELLUNG (ID NUMBER(10), NAME VARCHAR2(50), GEOM GEOMETRY)");
			// Type 2003 is a polygon: pnts holds the outer ring and each ChildPnts list holds an
			// inner ring, given without repeating the first point.
			var flaeche = new TORTERIOSpatialGeom(2003) {
				pnts = new List<SpatialPoint> { P(0, 0), P(10, 0), P(10, 10), P(0, 10) },
				ChildPnts = new List<List<SpatialPoint>> { new List<SpatialPoint> { P(2, 2), P(4, 2), P(4, 4) } }
			};
			// NVL turns an empty table's NULL maximum into 0, so the first ID is 1; with IDs 1 and
			// 3 stored the next is 4.
			var id = Convert.ToInt32(db.RunQuerySkalar("SELECT NVL(MAX(ID), 0) FROM DARSTELLUNG")) + 1;
			db.SaveGeom("INSERT INTO DARSTELLUNG (ID, NAME, GEOM) VALUES (:ID, :NAME, :GEOM)", new List<TORTERIOParameter> {
				new TORTERIOParameter("ID", id),
				new TORTERIOParameter("NAME", "Platz mit Brunnen"),
				new TORTERIOParameter("GEOM", flaeche)
			});
			foreach (DataRow row in db.RunQuery("SELECT ID, NAME, ST_AsText(GEOM) FROM DARSTELLUNG").Rows) {
				Console.WriteLine(string.Join(" | ", row.ItemArray));
			}
			Console.WriteLine("CheckField(NAME): " + db.CheckField("NAME"));
			db.close();
		}
	}
}
