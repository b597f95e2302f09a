// Stand-in for ODP.NET's Oracle.DataAccess.Client, which is Windows-only with no Oracle server here:
// hands each call on to MariaDB through MySqlConnector, with sql_mode ORACLE.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.Types;
using MySqlConnector;

namespace Oracle.DataAccess.Client
{
	/// <summary>
	/// Holds only Object, whereas ODP.NET's OracleDbType lists many database types.
	/// </summary>
	public enum OracleDbType
	{
		Object
	}

	public class OracleParameter
	{
		public string ParameterName { get; set; }
		public OracleDbType OracleDbType { get; set; }
		public string UdtTypeName { get; set; }
		public object Value { get; set; }
	}

	public class OracleConnection
	{
		internal readonly MySqlConnection connection;

		public OracleConnection(string connectionString)
		{
			var parts = new DbConnectionStringBuilder { ConnectionString = connectionString };
			// data source in EZConnect form: host[:port]/service
			var source = Regex.Match(((string)parts["data source"]).Trim(), @"^(?://)?([^:/]+)(?::(\d+))?(?:/(.+))?$");
			var builder = new MySqlConnectionStringBuilder {
				UserID = ((string)parts["user id"]).Trim(),
				Password = ((string)parts["password"]).Trim(),
				Server = source.Groups[1].Value,
				Database = source.Groups[3].Value
			};
			if (source.Groups[2].Success)
				builder.Port = uint.Parse(source.Groups[2].Value);
			connection = new MySqlConnection(builder.ConnectionString);
		}

		public ConnectionState State {
			get { return connection.State; }
		}

		public void Open()
		{
			connection.Open();
			using (var cmd = new MySqlCommand("SET sql_mode='ORACLE'", connection)) {
				cmd.ExecuteNonQuery();
			}
		}

		public void Close()
		{
			connection.Close();
		}
	}

	public class OracleCommand : IDisposable
	{
		private readonly MySqlCommand command = new MySqlCommand();
		private OracleConnection connection;
		public string CommandText;
		public CommandType CommandType = CommandType.Text;
		/// <summary>
		/// A plain list here, whereas ODP.NET uses an OracleParameterCollection.
		/// </summary>
		public readonly List<object> Parameters = new List<object>();

		public OracleConnection Connection {
			get { return connection; }
			set {
				connection = value;
				command.Connection = value.connection;
			}
		}

		private MySqlCommand Bound()
		{
			command.CommandText = CommandText;
			command.CommandType = CommandType;
			command.Parameters.Clear();
			foreach (OracleParameter par in Parameters) {
				var g = par.Value as SqlGeometry;
				// Placeholders are matched to parameters by name here, whereas ODP.NET's
				// OracleCommand binds them by position unless BindByName is set.
				command.CommandText = Regex.Replace(command.CommandText, ":" + par.ParameterName + @"\b", "@" + par.ParameterName);
				command.Parameters.AddWithValue("@" + par.ParameterName, g == null ? par.Value : MySqlGeometry.FromWkb(g.STSrid.Value, g.STAsBinary().Value));
			}
			return command;
		}

		public DbDataReader ExecuteReader()
		{
			return Bound().ExecuteReader();
		}

		public object ExecuteScalar()
		{
			return Bound().ExecuteScalar();
		}

		public int ExecuteNonQuery()
		{
			return Bound().ExecuteNonQuery();
		}

		public void Dispose()
		{
			command.Dispose();
		}
	}
}
