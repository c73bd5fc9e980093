// Stand-in for Mono.Data.Sqlite: thin classes handing on to the served Microsoft.Data.Sqlite.
// Real SQL on real files. "URI=file:<path>" becomes "Data Source=<path>" (without pooling, so a
// save file replaced on disk is read anew), and every SQLite error surfaces as this namespace's
// SqliteException.
using System;
using MS = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
	public class SqliteException : Exception
	{
		public SqliteException(MS.SqliteException inner) : base(inner.Message, inner)
		{
			ErrorCode = inner.SqliteErrorCode;
		}

		public int ErrorCode { get; private set; }
	}

	public class SqliteConnection : IDisposable
	{
		internal MS.SqliteConnection m_inner;

		public SqliteConnection(string connectionString)
		{
			m_inner = new MS.SqliteConnection(_Translate(connectionString));
		}

		public void Open()
		{
			try { m_inner.Open(); }
			catch (MS.SqliteException e) { throw new SqliteException(e); }
			// Mono's SQLite took "..." as a string where no column has that name; the served build
			// turns that off, so it is turned back on for this connection (SQLITE_DBCONFIG_DQS_DML).
			int dqs;
			SQLitePCL.raw.sqlite3_db_config(m_inner.Handle, 1013, 1, out dqs);
		}

		public void Close()
		{
			m_inner.Close();
		}

		public SqliteTransaction BeginTransaction()
		{
			try { return new SqliteTransaction(m_inner.BeginTransaction()); }
			catch (MS.SqliteException e) { throw new SqliteException(e); }
		}

		public void Dispose()
		{
			m_inner.Dispose();
		}

		private static string _Translate(string connectionString)
		{
			const string URI = "URI=file:";
			if (connectionString != null && connectionString.StartsWith(URI, StringComparison.OrdinalIgnoreCase))
			{
				MS.SqliteConnectionStringBuilder builder = new MS.SqliteConnectionStringBuilder();
				builder.DataSource = connectionString.Substring(URI.Length);
				builder.Pooling = false;
				return builder.ToString();
			}
			return connectionString;
		}
	}

	public class SqliteTransaction : IDisposable
	{
		internal MS.SqliteTransaction m_inner;

		internal SqliteTransaction(MS.SqliteTransaction inner)
		{
			m_inner = inner;
		}

		public void Commit()
		{
			try { m_inner.Commit(); }
			catch (MS.SqliteException e) { throw new SqliteException(e); }
		}

		public void Rollback()
		{
			try { m_inner.Rollback(); }
			catch (MS.SqliteException e) { throw new SqliteException(e); }
		}

		public void Dispose()
		{
			m_inner.Dispose();
		}
	}

	public class SqliteParameter
	{
		public SqliteParameter(string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}

		public string ParameterName { get; set; }
		public object Value { get; set; }
	}

	public class SqliteParameterCollection
	{
		private MS.SqliteParameterCollection m_inner;

		internal SqliteParameterCollection(MS.SqliteParameterCollection inner)
		{
			m_inner = inner;
		}

		public int Add(SqliteParameter parameter)
		{
			m_inner.Add(new MS.SqliteParameter(parameter.ParameterName, parameter.Value ?? DBNull.Value));
			return m_inner.Count - 1;
		}
	}

	public class SqliteCommand : IDisposable
	{
		private MS.SqliteCommand m_inner;

		public SqliteCommand(string commandText, SqliteConnection connection)
		{
			m_inner = new MS.SqliteCommand(commandText, connection.m_inner);
			Parameters = new SqliteParameterCollection(m_inner.Parameters);
		}

		public SqliteCommand(string commandText, SqliteConnection connection, SqliteTransaction transaction)
		{
			m_inner = new MS.SqliteCommand(commandText, connection.m_inner, transaction.m_inner);
			Parameters = new SqliteParameterCollection(m_inner.Parameters);
		}

		public SqliteParameterCollection Parameters { get; private set; }

		public int ExecuteNonQuery()
		{
			try { return m_inner.ExecuteNonQuery(); }
			catch (MS.SqliteException e) { throw new SqliteException(e); }
		}

		public SqliteDataReader ExecuteReader()
		{
			try { return new SqliteDataReader(m_inner.ExecuteReader(), m_inner); }
			catch (MS.SqliteException e) { throw new SqliteException(e); }
		}

		public void Dispose()
		{
			m_inner.Dispose();
		}
	}

	public class SqliteDataReader : IDisposable
	{
		private MS.SqliteDataReader m_inner;
		private MS.SqliteCommand m_command;
		// Per column: the declared type of a table column, or null for an expression or a column
		// declared without a type. Read once, on the first GetDataTypeName.
		private string[] m_declaredTypes;

		internal SqliteDataReader(MS.SqliteDataReader inner, MS.SqliteCommand command)
		{
			m_inner = inner;
			m_command = command;
		}

		public int FieldCount
		{
			get { return m_inner.FieldCount; }
		}

		public bool Read()
		{
			try { return m_inner.Read(); }
			catch (MS.SqliteException e) { throw new SqliteException(e); }
		}

		/// <summary>
		/// The declared type of a table column as written in its table (such as "INTEGER", "REAL",
		/// "TEXT" or "BLOB"); for an expression or a column without a declared type, the type of the
		/// current value: "Int64", "Double", "String", "Byte[]", or "NULL".
		/// </summary>
		public string GetDataTypeName(int i)
		{
			if (m_declaredTypes == null)
			{
				m_declaredTypes = _ReadDeclaredTypes();
			}
			if (!string.IsNullOrEmpty(m_declaredTypes[i]))
			{
				return m_declaredTypes[i];
			}
			if (m_inner.IsDBNull(i))
			{
				return "NULL";
			}
			return m_inner.GetValue(i).GetType().Name;
		}

		private string[] _ReadDeclaredTypes()
		{
			string[] types = new string[m_inner.FieldCount];
			try
			{
				System.Data.DataTable schema = m_inner.GetSchemaTable();
				for (int c = 0; c < types.Length; c++)
				{
					System.Data.DataRow row = schema.Rows[c];
					if (row["IsExpression"] is bool && (bool)row["IsExpression"])
					{
						continue;
					}
					// The schema only reports value types for columns without a declared type, so
					// the declaration is read from the table itself.
					using (MS.SqliteCommand query = new MS.SqliteCommand(
						"SELECT type FROM pragma_table_info($table, $schema) WHERE name = $column",
						m_command.Connection, m_command.Transaction))
					{
						query.Parameters.AddWithValue("$table", row["BaseTableName"]);
						query.Parameters.AddWithValue("$schema", row["BaseCatalogName"]);
						query.Parameters.AddWithValue("$column", row["BaseColumnName"]);
						types[c] = query.ExecuteScalar() as string;
					}
				}
			}
			catch (MS.SqliteException e)
			{
				throw new SqliteException(e);
			}
			return types;
		}

		public bool IsDBNull(int i)
		{
			return m_inner.IsDBNull(i);
		}

		public int GetInt32(int i)
		{
			return m_inner.GetInt32(i);
		}

		public long GetInt64(int i)
		{
			return m_inner.GetInt64(i);
		}

		public float GetFloat(int i)
		{
			return m_inner.GetFloat(i);
		}

		public string GetString(int i)
		{
			return m_inner.GetString(i);
		}

		public object GetValue(int i)
		{
			return m_inner.GetValue(i);
		}

		public void Close()
		{
			m_inner.Close();
		}

		public void Dispose()
		{
			m_inner.Dispose();
		}
	}
}
