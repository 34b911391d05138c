// Stand-in for the Jet OLE DB provider (System.Data.OleDb): Mono does not implement it and Linux
// has no Jet engine. It holds only the members that the pages call and hands their Access SQL to
// SQLite through Mono.Data.Sqlite: #M/d/yyyy# date literals, DELETE * FROM, and ? parameters
// bound by position whatever their names. Values come back as Jet returns them: Long Integer as
// int, Date/Time as DateTime, Text as string.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public enum OleDbType { Date, VarWChar, Integer }

	public class OleDbConnection
	{
		internal SqliteConnection sqlite;

		public OleDbConnection() {}

		public OleDbConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; set; }

		/// <summary>
		/// Opens the file that Data Source names, with |DataDirectory| expanded as .NET's OleDb
		/// does. A missing file is an error, as with Jet.
		/// </summary>
		public void Open()
		{
			string file = Regex.Match(ConnectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
			if (file.StartsWith("|DataDirectory|", StringComparison.OrdinalIgnoreCase))
			{
				string dir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
				file = Path.Combine(dir, file.Substring("|DataDirectory|".Length).TrimStart('\\', '/'));
			}
			sqlite = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
			sqlite.Open();
		}

		/// <summary>
		/// Safe on a connection whose Open failed or that is closed already.
		/// </summary>
		public void Close()
		{
			if (sqlite != null)
				sqlite.Close();
		}
	}

	public class OleDbParameter
	{
		public object Value { get; set; }
	}

	public class OleDbParameterCollection
	{
		internal ArrayList list = new ArrayList();

		/// <summary>
		/// The name and type are not used: parameters bind by position, as with Jet.
		/// </summary>
		public OleDbParameter Add(string name, OleDbType type)
		{
			OleDbParameter parameter = new OleDbParameter();
			list.Add(parameter);
			return parameter;
		}
	}

	public class OleDbCommand
	{
		string sql;
		OleDbConnection connection;

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			// Access writes date literals as #M/d/yyyy#, US order whatever the server's culture.
			sql = Regex.Replace(commandText, "#([^#]*)#", m => "'" + Stored(DateTime.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)) + "'");
			sql = Regex.Replace(sql, @"DELETE\s+\*\s+FROM", "DELETE FROM", RegexOptions.IgnoreCase);
			this.connection = connection;
			Parameters = new OleDbParameterCollection();
		}

		public CommandType CommandType { get; set; }

		public OleDbParameterCollection Parameters { get; private set; }

		/// <summary>
		/// SQLite's statement is released when the reader closes, so that closing the connection
		/// then closes the file, as with Jet.
		/// </summary>
		public OleDbDataReader ExecuteReader()
		{
			using (SqliteCommand command = Prepare())
				return new OleDbDataReader(command.ExecuteReader());
		}

		public int ExecuteNonQuery()
		{
			using (SqliteCommand command = Prepare())
				return command.ExecuteNonQuery();
		}

		SqliteCommand Prepare()
		{
			SqliteCommand command = new SqliteCommand(sql, connection.sqlite);
			foreach (OleDbParameter parameter in Parameters.list)
			{
				object value = parameter.Value is DateTime ? Stored((DateTime)parameter.Value) : parameter.Value;
				command.Parameters.Add(new SqliteParameter { Value = value });
			}
			return command;
		}

		/// <summary>
		/// How dates are stored, so that stored values and date literals compare as text.
		/// </summary>
		static string Stored(DateTime date)
		{
			return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}

	public class OleDbDataReader
	{
		SqliteDataReader reader;

		internal OleDbDataReader(SqliteDataReader reader)
		{
			this.reader = reader;
		}

		public bool HasRows
		{
			get { return reader.HasRows; }
		}

		/// <summary>
		/// Jet's Long Integer is 32 bits wide, SQLite's INTEGER 64.
		/// </summary>
		public object this[string name]
		{
			get
			{
				object value = reader[name];
				return value is long ? (object)(int)(long)value : value;
			}
		}

		public bool Read()
		{
			return reader.Read();
		}

		public void Close()
		{
			reader.Close();
		}

		public string GetString(int i)
		{
			return reader.GetString(i);
		}

		public DateTime GetDateTime(int i)
		{
			return reader.GetDateTime(i);
		}
	}
}
