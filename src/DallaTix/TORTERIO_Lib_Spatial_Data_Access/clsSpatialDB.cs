/*
 * Common contract for the spatial database back ends: connection data, query and non-query
 * execution, geometry saving and a field check. It also maps a connection string to the database
 * kind.
 */
namespace DallaTix
{
	public abstract class TORTERIOSpatialDB
	{

		public enum eDBType : int
		{
			Oracle = 1,
			SQLServer = 2
		}

		public string Connectionstring;
		#region Variables
		public string Username;
		public string Password;
		#endregion
		public abstract bool RunNonQuery(string SQLStr);
		public abstract System.Data.DataTable RunQuery(string SQLStr);
		public abstract object RunQuerySkalar(string SQLStr);
		public abstract bool init(bool showMsg = true);
		public abstract void close();
		public abstract bool Connected { get; }
		public abstract void SaveGeom(string SQL, System.Collections.Generic.List<TORTERIOParameter> parameter);
		public abstract bool CheckField(string Fieldname);

		/// <summary>
		/// Any string containing "oracle" in any letter case counts as Oracle; everything else,
		/// including an empty string, counts as SQL Server, and null throws.
		/// </summary>
		public static eDBType DBTypeFromConnstr(string Connstr)
		{
			if (Connstr.ToLower().Contains("oracle")) {
				return eDBType.Oracle;
			} else {
				return eDBType.SQLServer;
			}
		}

		public abstract eDBType GetDBType { get; }

	}
}
