/*
 * Turns a list of 2D points into a SQL Server SqlGeometry by building well-known text for a point,
 * line string or polygon, chosen by SDO_gtype. Callers set SDO_gtype, usually through the
 * constructor, and fill pnts before reading SDOGeom. For polygons they may also fill ChildPnts
 * with inner rings. The text is rebuilt on every read. Any exception is logged and turns the
 * result into null.
 */
using Microsoft.SqlServer.Types;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.IO;
namespace DallaTix.Geo
{
	public class TORTERIOSpatialGeom
	{

		#region Variables
		/// <summary>
		/// Selects the shape built by SDOGeom: 2001 point, 2002 line string, 2003 polygon; any
		/// other value yields null.
		/// </summary>
		public int SDO_gtype;
		public decimal[] ElemArray;
		public decimal[] OrdinatesArray;
		private readonly string _SDOGeom;
		public List<SpatialPoint> pnts;
		public List<List<SpatialPoint>> ChildPnts;
		#endregion
		public TORTERIOSpatialGeom(int Gtype)
		{
			SDO_gtype = Gtype;
		}

		public TORTERIOSpatialGeom()
		{
		}

		public SqlGeometry SDOGeom {
			get {
				SqlGeometry g = null;
				try {
					switch (SDO_gtype) {
						case 2002:
							//Geometry Typ LINEAR_STRING
							if (pnts.Count > 1) {
								string wkg = "LINESTRING(";
								foreach (SpatialPoint conp in pnts) {
									// Decimal commas are replaced by dots so cultures that format
									// 1.5 as "1,5" still produce valid well-known text.
									wkg = (wkg + conp.x.ToString().Replace(",", ".") + " " + conp.y.ToString().Replace(",", ".") + ",");
								}
								// Drops the trailing comma left by the loop.
								wkg = wkg.Substring(0, wkg.Length - 1);
								wkg = wkg + ")";
								// SRID 0 is used for every shape built here.
								g = SqlGeometry.STGeomFromText(new SqlChars(wkg), 0);
							} else {
								g = null;
							}
							break;
						case 2003:
							//Geometry Typ POLYGON
							if (pnts.Count >= 4) {
								string wkg = "POLYGON((";
								foreach (SpatialPoint conp in pnts) {
									wkg = (wkg + conp.x.ToString().Replace(",", ".") + " " + conp.y.ToString().Replace(",", ".") + ",");
								}
								// Closes the outer ring by repeating the first point when the last
								// one differs. For example, (0 0),(1 0),(1 1),(0 1) gets ",0 0"
								// appended.
								if (Math.Abs(pnts[0].x - pnts[pnts.Count - 1].x) > 0 || Math.Abs(pnts[0].y - pnts[pnts.Count - 1].y) > 0) {
									wkg = (wkg + pnts[0].x.ToString().Replace(",", ".") + " " + pnts[0].y.ToString().Replace(",", ".") + ",");
								}

								wkg = wkg.Substring(0, wkg.Length - 1);
								wkg = wkg + ")";
								if (ChildPnts != null && ChildPnts.Count > 0) {
									foreach (var chp in ChildPnts) {
										// Inner rings with fewer than three points are skipped
										// without notice.
										if (chp.Count > 2) {
											wkg += ",(";
											foreach (SpatialPoint conp in chp) {
												wkg = (wkg + conp.x.ToString().Replace(",", ".") + " " + conp.y.ToString().Replace(",", ".") + ",");
											}
											if (Math.Abs(chp[0].x - chp[chp.Count - 1].x) > 0 || Math.Abs(chp[0].y - chp[chp.Count - 1].y) > 0) {
												wkg = (wkg + chp[0].x.ToString().Replace(",", ".") + " " + chp[0].y.ToString().Replace(",", ".") + ",");
											}

											wkg = wkg.Substring(0, wkg.Length - 1);
											wkg = wkg + ")";
										}
									}
								}
								// Removes the ring's closing parenthesis just added, so the "))"
								// that follows closes both the last ring and the polygon, e.g.
								// "POLYGON((0 0,1 0,1 1,0 0))".
								wkg = wkg.Substring(0, wkg.Length - 1);
								wkg = wkg + "))";
								g = SqlGeometry.STGeomFromText(new SqlChars(wkg), 0);
								// An invalid polygon is still returned; validity is only checked
								// here.
								if (!g.STIsValid())
									Debug.Print("");
							} else {
								g = null;
							}
							break;
						case 2001:
							string wkp = "POINT(";
							// Only the first point is used; an empty or null list throws, and the
							// catch turns that into null.
							wkp = (wkp + pnts[0].x.ToString().Replace(",", ".") + " " + pnts[0].y.ToString().Replace(",", "."));
							wkp = wkp + ")";
							g = SqlGeometry.STGeomFromText(new SqlChars(wkp), 0);
							break;
						default:
							break;
					}
				} catch (Exception ex) {
					Debug.Print("Error in Get SDOGeom: " + ex.Message);
					// Appends the message to SQL_Log.text in the assembly's directory.
					File.AppendAllText(Path.Combine(new Microsoft.VisualBasic.ApplicationServices.AssemblyInfo(typeof(TORTERIOSpatialGeom).Assembly).DirectoryPath, "SQL_Log.text"), "Error in Get SDOGeom: " + ex.Message);
					g = null;
				}
				return g;
			}
		}
	}
}
