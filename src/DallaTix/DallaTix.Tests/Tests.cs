/*
 * Tests the geometry and parameter wrappers without a database, and tests TORTERIOOraDB against a
 * live database at localhost/dallatix. GeomTests builds shapes from flat coordinate lists through
 * Pts, Geom and SquareWithHole, and OraDBTests reuses those helpers. xUnit runs the OraDBTests
 * constructor before each test, which recreates DARSTELLUNG, and runs Dispose after each test,
 * which closes the connection, so every test starts with an empty table.
 * ODPInstalledFollowsTheRegistryKey creates and then deletes a key under HKEY_LOCAL_MACHINE, so it
 * needs rights to change that hive.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using DallaTix.Geo;
using Microsoft.SqlServer.Types;
using Microsoft.Win32;
using Oracle.DataAccess.Client;
using Xunit;

namespace DallaTix.Tests
{
	public class GeomTests
	{
		/// <summary>
		/// Reads c as x,y pairs, so (1.5, 2) gives one point; an odd count reads past the end and
		/// throws IndexOutOfRangeException.
		/// </summary>
		internal static List<SpatialPoint> Pts(params double[] c)
		{
			var pts = new List<SpatialPoint>();
			for (int i = 0; i < c.Length; i += 2) {
				pts.Add(new SpatialPoint { x = c[i], y = c[i + 1] });
			}
			return pts;
		}

		internal static TORTERIOSpatialGeom Geom(int gtype, params double[] c)
		{
			return new TORTERIOSpatialGeom(gtype) { pnts = Pts(c) };
		}

		internal static TORTERIOSpatialGeom SquareWithHole()
		{
			var g = Geom(2003, 0, 0, 10, 0, 10, 10, 0, 10);
			g.ChildPnts = new List<List<SpatialPoint>> { Pts(2, 2, 4, 2, 4, 4) };
			return g;
		}

		[Fact]
		public void SDOGeomBuildsPointLineAndPolygonWithClosedRings()
		{
			Assert.Equal("POINT (1.5 2)", Geom(2001, 1.5, 2).SDOGeom.ToString());
			Assert.Equal("LINESTRING (0 0, 1 1)", Geom(2002, 0, 0, 1, 1).SDOGeom.ToString());
			// The expected text shows SDOGeom closing every ring, the hole included, by repeating
			// its first point.
			Assert.Equal("POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0), (2 2, 4 2, 4 4, 2 2))", SquareWithHole().SDOGeom.ToString());
		}

		[Fact]
		public void SDOGeomGivesNullForTooFewPointsOrAnotherType()
		{
			// One point is too few for a line, three given corners are too few for a polygon, and
			// gtype 2005 is none of the three built types; all of them give null.
			Assert.Null(Geom(2002, 0, 0).SDOGeom);
			Assert.Null(Geom(2003, 0, 0, 1, 0, 1, 1).SDOGeom);
			Assert.Null(Geom(2005, 0, 0).SDOGeom);
		}

		[Fact]
		public void SDOGeomLogsAFailureBesideTheAssembly()
		{
			// Deleting the log first, which does nothing if it is absent, means the check below
			// can only see this run's message.
			var log = Path.Combine(Path.GetDirectoryName(typeof(TORTERIOSpatialGeom).Assembly.Location), "SQL_Log.text");
			File.Delete(log);
			// A point with no coordinates makes SDOGeom fail, and it reports this by logging and
			// returning null rather than by throwing.
			Assert.Null(Geom(2001).SDOGeom);
			Assert.Contains("Error in Get SDOGeom", File.ReadAllText(log));
		}

		[Fact]
		public void SQLParameterAndItsTwinTakeValuesAndGeometries()
		{
			// SQLParameter and SQLParameters go through the same checks, so they must agree.
			foreach (var get in new Func<TORTERIOParameter, SqlParameter>[] { p => p.SQLParameter, p => p.SQLParameters }) {
				var plain = get(new TORTERIOParameter("ID", 7));
				// SQL Server names take an @ prefix, while the Oracle parameter below keeps the
				// bare name.
				Assert.Equal("@ID", plain.ParameterName);
				Assert.Equal(7, plain.Value);
				var geo = get(new TORTERIOParameter("GEOM", SquareWithHole()));
				Assert.Equal("geometry", geo.UdtTypeName);
				Assert.IsType<SqlGeometry>(geo.Value);
				// The geometry parameter itself is null, not a parameter holding a null value.
				Assert.Null(get(new TORTERIOParameter("GEOM", Geom(2002, 1, 2))));
			}
		}

		[Fact]
		public void OraParameterTakesValuesAndGeometries()
		{
			var plain = (OracleParameter)new TORTERIOParameter("ID", 7).oraParameter;
			Assert.Equal("ID", plain.ParameterName);
			Assert.Equal(7, plain.Value);
			var geo = (OracleParameter)new TORTERIOParameter("GEOM", SquareWithHole()).oraParameter;
			Assert.Equal(OracleDbType.Object, geo.OracleDbType);
			Assert.Equal("MDSYS.SDO_GEOMETRY", geo.UdtTypeName);
			// Even the Oracle parameter carries a SqlGeometry value, typed as the
			// MDSYS.SDO_GEOMETRY object.
			Assert.IsType<SqlGeometry>(geo.Value);
		}

		[Fact]
		public void DBTypeFromConnstrFindsOracle()
		{
			// A string naming the OraOLEDB provider is read as Oracle, and one with Server and
			// Database is read as SQL Server.
			Assert.Equal(TORTERIOSpatialDB.eDBType.Oracle, TORTERIOSpatialDB.DBTypeFromConnstr("Provider=OraOLEDB.Oracle;Data Source=db"));
			Assert.Equal(TORTERIOSpatialDB.eDBType.SQLServer, TORTERIOSpatialDB.DBTypeFromConnstr("Server=db;Database=geo"));
		}

		[Fact]
		public void ODPInstalledFollowsTheRegistryKey()
		{
			// This assumes the key is absent when the test starts.
			Assert.False(TORTERIOOraDB.ODPInstalled());
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Oracle\ODP.NET").Dispose();
			try {
				Assert.True(TORTERIOOraDB.ODPInstalled());
			} finally {
				Registry.LocalMachine.DeleteSubKey(@"SOFTWARE\Oracle\ODP.NET");
			}
		}
	}

	public class OraDBTests : IDisposable
	{
		private readonly TORTERIOOraDB db = new TORTERIOOraDB("localhost/dallatix", "dallatix", "dallatix");

		public OraDBTests()
		{
			// IF EXISTS keeps the very first run, when there is no table yet, from failing.
			db.RunNonQuery("DROP TABLE IF EXISTS DARSTELLUNG");
			Assert.True(db.RunNonQuery("CREATE TABLE DARSTELLUNG (ID NUMBER(10), NAME VARCHAR2(20), GEOM GEOMETRY)"));
		}

		public void Dispose()
		{
			db.close();
		}

		[Fact]
		public void ConstructorConnectsAndCloseDisconnects()
		{
			Assert.True(db.Connected);
			Assert.Equal(TORTERIOSpatialDB.eDBType.Oracle, db.GetDBType);
			// Closing here means Dispose closes a second time.
			db.close();
			Assert.False(db.Connected);
		}

		[Fact]
		public void QueriesGiveRowsAndValuesAndFailOnBadSql()
		{
			Assert.True(db.RunNonQuery("INSERT INTO DARSTELLUNG (ID, NAME) VALUES (1, 'eins')"));
			Assert.Equal("eins", db.RunQuery("SELECT NAME FROM DARSTELLUNG WHERE ID = 1").Rows[0]["NAME"]);
			Assert.Equal(1, Convert.ToInt32(db.RunQuerySkalar("SELECT COUNT(*) FROM DARSTELLUNG")));
			// Failures come back as false or null rather than as exceptions; NIRGENDS is never
			// created.
			Assert.False(db.RunNonQuery("INSERT INTO NIRGENDS VALUES (1)"));
			Assert.Null(db.RunQuery("SELECT * FROM NIRGENDS"));
			Assert.Null(db.RunQuerySkalar("SELECT * FROM NIRGENDS"));
		}

		[Fact]
		public void CheckFieldFindsOnlyColumnsOfDarstellung()
		{
			Assert.True(db.CheckField("NAME"));
			Assert.False(db.CheckField("FARBE"));
			// Text that begins with a column name but adds more must still give false.
			Assert.False(db.CheckField("NAME FROM DUAL --"));
		}

		[Fact]
		public void SaveGeomStoresIdAndPolygon()
		{
			db.SaveGeom("INSERT INTO DARSTELLUNG (ID, GEOM) VALUES (:ID, :GEOM)", new List<TORTERIOParameter> { new TORTERIOParameter("ID", 5), new TORTERIOParameter("GEOM", GeomTests.SquareWithHole()) });
			// The server's ST_AsText has no spaces after commas, unlike the SDOGeom text in
			// GeomTests.
			var row = db.RunQuery("SELECT ID, ST_AsText(GEOM) AS WKT FROM DARSTELLUNG").Rows[0];
			Assert.Equal(5, Convert.ToInt32(row["ID"]));
			Assert.Equal("POLYGON((0 0,10 0,10 10,0 10,0 0),(2 2,4 2,4 4,2 2))", row["WKT"]);
		}
	}
}
