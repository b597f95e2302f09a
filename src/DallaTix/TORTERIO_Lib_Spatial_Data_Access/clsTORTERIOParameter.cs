/*
 * Holds a named value for a statement and turns it into a SQL Server or Oracle parameter. Geometry
 * values are converted through TORTERIOSpatialGeom.SDOGeom.
 */
using System.Data.SqlClient;
using System.Diagnostics;
using Microsoft.SqlServer.Types;
using Oracle.DataAccess.Client;

namespace DallaTix
{
	public class TORTERIOParameter
	{
		public string Name;
		public object Value;

		/// <summary>
		/// Set only by the list constructor, which leaves Value null, so the converters below then
		/// bind a null value.
		/// </summary>
		public System.Collections.Generic.List<object> values = null;

		public TORTERIOParameter(string _name, object _value)
		{
			values = null;

			Name = _name;
			Value = _value;

			values = null;

		}

		public TORTERIOParameter(string _name, System.Collections.Generic.List<object> _values)
		{
			values = null;

			Name = _name;
			values = _values;
			Value = null;
		}


		public SqlParameter SQLParameter {
			get {
				var par = new SqlParameter();
				// SQL Server parameters get the "@" prefix; the Oracle form uses Name as is.
				par.ParameterName = "@" + Name;
				if (Value is DallaTix.Geo.TORTERIOSpatialGeom) {
					par.UdtTypeName = "geometry";
					par.Value = ((DallaTix.Geo.TORTERIOSpatialGeom)Value).SDOGeom;
					if (par.Value != null) {
						// An invalid geometry is still bound; only its validity details are
						// printed.
						if (((SqlGeometry)par.Value).STIsValid().IsFalse) {
							Debug.Print(((SqlGeometry)par.Value).IsValidDetailed());
						}
					} else {
						// When the geometry cannot be built, no parameter is returned at all, so
						// callers receive null.
						return null;
					}
				} else {
					par.Value = Value;
				}
				return par;
			}

		}

		/// <summary>
		/// Builds exactly the same parameter as SQLParameter.
		/// </summary>
		public SqlParameter SQLParameters {
			get {
				var par = new SqlParameter();
				par.ParameterName = "@" + Name;
				if (Value is DallaTix.Geo.TORTERIOSpatialGeom) {
					par.UdtTypeName = "geometry";
					par.Value = ((DallaTix.Geo.TORTERIOSpatialGeom)Value).SDOGeom;
					if (par.Value != null) {
						if (((SqlGeometry)par.Value).STIsValid().IsFalse) {
							Debug.Print(((SqlGeometry)par.Value).IsValidDetailed());
						}
					} else {
						return null;
					}
				} else {
					par.Value = Value;
				}
				return par;
			}

		}


		public object oraParameter {
			get {
				var par = new Oracle.DataAccess.Client.OracleParameter();
				par.ParameterName = Name;
				if (Value is DallaTix.Geo.TORTERIOSpatialGeom) {
					// Geometry values are bound as an object parameter of type MDSYS.SDO_GEOMETRY;
					// other values are passed unchanged.
					par.OracleDbType = OracleDbType.Object;
					par.UdtTypeName = "MDSYS.SDO_GEOMETRY";
					par.Value = ((DallaTix.Geo.TORTERIOSpatialGeom)Value).SDOGeom;
				} else {
					par.Value = Value;
				}

				return par;
			}

		}


	}
}
