/*
 * Oracle back end built on ODP.NET. The constructor stores the TNS name and credentials and opens
 * the connection at once. The query methods reopen a closed connection, write errors to Trace, and
 * report failure as null or false. SaveGeom binds TORTERIOParameter values through oraParameter
 * and lets exceptions reach the caller.
 */
using Microsoft.Win32;
using Oracle.DataAccess.Client;
using System;
using System.Data;
using System.Diagnostics;
using System.Text.RegularExpressions;
namespace DallaTix
{
	public class TORTERIOOraDB : TORTERIOSpatialDB
	{

		#region variables
		public string TNSName;
		/// <summary>
		/// These hide the base Username and Password; init reads these fields, so values assigned
		/// through a TORTERIOSpatialDB reference are not used for the connection.
		/// </summary>
		public new string Username;
		public new string Password;
		public OracleConnection con;
		#endregion



		/// <summary>
		/// Only tests whether the ODP.NET registry key exists under HKLM.
		/// </summary>
		public static bool ODPInstalled()
		{
			if (Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Oracle\ODP.NET") == null)
			{
				return false;
			}

			return true;

		}


		public TORTERIOOraDB(string tTNSName, string tUserName, string tPassword)
		{
			TNSName = tTNSName;
			Username = tUserName;
			Password = tPassword;
			// init does not catch, so a failed login throws out of the constructor.
			init(false);
		}

		public override bool init(bool showMsg = true)
		{

			// A fresh connection object replaces the old one only when there is none or it is not
			// open.
			if (con == null || !(con.State == ConnectionState.Open)) {
				con = new OracleConnection("user id=" + Username + " ;password=" + Password + ";data source=" + TNSName);
				con.Open();
			}
			// Always true; failure surfaces as an exception from Open.
			return true;
		}

		public override void close()
		{
			// Errors on close are swallowed, including a null connection.
			try {
				con.Close();
			} catch (Exception ex) { }
		}

		public override bool Connected {
			get {
				if ((con != null) && con.State == ConnectionState.Open) {
					return true;
				} else {
					return false;
				}
			}
		}




		public override System.Data.DataTable RunQuery(string SQLStr)
		{

			DataTable dt = null;

			try {

				// With no connection the method returns null, the same as on error.
				if (con != null) {
					if (!(con.State == ConnectionState.Open))
						con.Open();

					using (var Cmd = new OracleCommand()) {
						Cmd.Connection = con;
						Cmd.CommandText = SQLStr;
						dt = new System.Data.DataTable();
						dt.Load(Cmd.ExecuteReader());
					}




				}
			} catch (Exception ex) {
				Trace.WriteLine("Error in RunQuery: " + ex.Message);
				return null;
			}
			return dt;

		}

		/// <summary>
		/// Fuehre ein Query aus und es gibt genau einen Wert als Ergebnis zurück
		/// </summary>
		/// <param name="SQLStr">der Sql-String, fuer die Datenbankabfrage</param>
		/// <returns>ein Object</returns>
		public override object RunQuerySkalar(string SQLStr)
		{
			object functionReturnValue = null;
			try {


				// Returns null when there is no connection, on error, or when the query yields no
				// rows; a database NULL comes back as DBNull.
				if (con != null) {
					if (!(con.State == ConnectionState.Open))
						con.Open();
					using (var cmd = new OracleCommand()) {
						cmd.CommandText = SQLStr;
						cmd.Connection = con;
						functionReturnValue = cmd.ExecuteScalar();
					}
				}
			} catch (Exception ex) {
				Trace.WriteLine("Error in RunQuerySkalar: " + ex.Message);
				return null;
			}
			return functionReturnValue;

		}


		/// <summary>
		/// Fuehre ein SQL statememnt aus, welches keine Datensets erwartet
		/// zb: Insert, Update, create etc
		/// </summary>
		/// <param name="SQLStr"></param>
		/// <returns></returns>
		public override bool RunNonQuery(string SQLStr)
		{

			bool functionReturnValue = true;
			try {

				if (con != null) {
					if (!(con.State == ConnectionState.Open))
						con.Open();

					using (var cmd = new OracleCommand()) {
						cmd.Connection = con;
						cmd.CommandType = CommandType.Text;
						cmd.CommandText = SQLStr;
						cmd.Parameters.Clear();
						cmd.ExecuteNonQuery();
					}

				} else {
					// Without a connection the statement is not run and false is returned.
					functionReturnValue = false;
				}
			} catch (Exception ex) {
				Trace.WriteLine("Error in RunNonQuery: " + ex.Message);
				return false;
			}
			return functionReturnValue;

		}


		/// <summary>
		/// Test ob ein Feldname exisitiety
		/// </summary>
		/// <param name="Fieldname">der Feldname</param>
		/// <returns></returns>
		public override bool CheckField(string Fieldname)
		{
			try {
				// Accepts one identifier or a dotted pair such as "A.B" before it is concatenated
				// into SQL; "A B" or "A;B" returns false.
				if (!Regex.IsMatch(Fieldname ?? "", @"^[A-Za-z_][A-Za-z0-9_$#]*(\.[A-Za-z_][A-Za-z0-9_$#]*)?$")) {
					return false;
				}
				// Probes the DARSTELLUNG table with at most one row; an unknown column makes
				// RunQuery return null, so the result is false.
				string SQLStr = "SELECT " + Fieldname + " FROM DARSTELLUNG where rownum<2";
				var dt = RunQuery(SQLStr);
				if (dt == null) {
					return false;
				}
				return true;
			} catch (Exception ex) {
				return false;
			}
		}


		public override void SaveGeom(string SQL, System.Collections.Generic.List<TORTERIOParameter> parameter)
		{
			// Unlike the query methods, there is no null check or catch here; a null connection or
			// SQL error propagates to the caller.
			if (!(con.State == ConnectionState.Open))
				con.Open();
			using (var Cmd = new OracleCommand()) {
				Cmd.Connection = con;
				Cmd.CommandType = CommandType.Text;
				Cmd.CommandText = SQL;

				Cmd.Parameters.Clear();
				foreach (var par in parameter) {
					// Each parameter is converted through oraParameter, which uses the bare name
					// without a prefix.
					Cmd.Parameters.Add(par.oraParameter);
				}

				Cmd.ExecuteNonQuery();
			}
		}



		public override eDBType GetDBType {
			get { return eDBType.Oracle; }
		}

	}
}
