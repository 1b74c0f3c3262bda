// Stand-in for SQL Server: SQL Server can't be had here, so these classes take the place of the part of
// System.Data.SqlClient that the library calls, and hand the SQL to SQLite through Mono.Data.Sqlite, on
// the file that the connection string's Data Source names. The T-SQL that SQLite does not take (the dbo.
// schema prefix and scope_identity()) is rewritten; dates sent as text are read back as DateTime, as
// SQL Server's datetime columns give them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
	/// <summary>
	/// A connection to the SQLite file that the connection string names.
	/// </summary>
	public class SqlConnection
	{
		internal readonly SqliteConnection Sqlite;

		public SqlConnection(string connectionString)
		{
			Sqlite=new SqliteConnection(connectionString);
		}

		public void Open()
		{
			Sqlite.Open();
		}

		public void Close()
		{
			Sqlite.Close();
		}

		public void Dispose()
		{
			Sqlite.Dispose();
		}
	}

	/// <summary>
	/// A named parameter value.
	/// </summary>
	public class SqlParameter
	{
		public string ParameterName { get; set; }
		public object Value { get; set; }
	}

	/// <summary>
	/// The parameters of a SqlCommand.
	/// </summary>
	public class SqlParameterCollection : List<SqlParameter>, IDataParameterCollection
	{
		public SqlParameter AddWithValue(string parameterName, object value)
		{
			SqlParameter parameter=new SqlParameter { ParameterName=parameterName, Value=value };
			Add(parameter);
			return parameter;
		}

		object IDataParameterCollection.this[string parameterName]
		{
			get { return this[IndexOf(parameterName)]; }
			set { this[IndexOf(parameterName)]=(SqlParameter)value; }
		}

		public bool Contains(string parameterName)
		{
			return IndexOf(parameterName)>=0;
		}

		public int IndexOf(string parameterName)
		{
			return FindIndex(p => p.ParameterName==parameterName);
		}

		public void RemoveAt(string parameterName)
		{
			RemoveAt(IndexOf(parameterName));
		}
	}

	/// <summary>
	/// A T-SQL command, run by SQLite.
	/// </summary>
	public class SqlCommand : IDbCommand
	{
		private readonly SqlParameterCollection _parameters=new SqlParameterCollection();

		public SqlCommand()
		{
			CommandText="";
		}

		public SqlCommand(string cmdText, SqlConnection connection)
		{
			CommandText=cmdText;
			Connection=connection;
		}

		public SqlConnection Connection { get; set; }
		public string CommandText { get; set; }

		public SqlParameterCollection Parameters
		{
			get { return _parameters; }
		}

		public int ExecuteNonQuery()
		{
			using(SqliteCommand cmd=ToSqlite())
			{
				return cmd.ExecuteNonQuery();
			}
		}

		public object ExecuteScalar()
		{
			using(SqliteCommand cmd=ToSqlite())
			{
				return cmd.ExecuteScalar();
			}
		}

		public SqlDataReader ExecuteReader(CommandBehavior behavior)
		{
			return new SqlDataReader(ToSqlite().ExecuteReader(behavior));
		}

		/// <summary>
		/// The command as SQLite takes it: no dbo. prefix, last_insert_rowid() for scope_identity().
		/// </summary>
		internal SqliteCommand ToSqlite()
		{
			string sql=Regex.Replace(CommandText, @"\bdbo\.\s*", "", RegexOptions.IgnoreCase);
			sql=Regex.Replace(sql, @"\bscope_identity\(\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
			SqliteCommand cmd=new SqliteCommand(sql, Connection.Sqlite);
			foreach(SqlParameter parameter in _parameters)
			{
				cmd.Parameters.AddWithValue(parameter.ParameterName, parameter.Value);
			}
			return cmd;
		}

		IDataParameterCollection IDbCommand.Parameters
		{
			get { return _parameters; }
		}

		IDbConnection IDbCommand.Connection
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		IDbTransaction IDbCommand.Transaction { get; set; }
		int IDbCommand.CommandTimeout { get; set; }
		CommandType IDbCommand.CommandType { get; set; }
		UpdateRowSource IDbCommand.UpdatedRowSource { get; set; }

		void IDbCommand.Cancel()
		{
		}

		void IDbCommand.Prepare()
		{
		}

		IDbDataParameter IDbCommand.CreateParameter()
		{
			throw new NotSupportedException();
		}

		IDataReader IDbCommand.ExecuteReader()
		{
			throw new NotSupportedException();
		}

		IDataReader IDbCommand.ExecuteReader(CommandBehavior behavior)
		{
			throw new NotSupportedException();
		}

		void IDisposable.Dispose()
		{
		}
	}

	/// <summary>
	/// Reads the rows of a SqlCommand.
	/// </summary>
	public class SqlDataReader
	{
		private readonly SqliteDataReader _reader;

		internal SqlDataReader(SqliteDataReader reader)
		{
			_reader=reader;
		}

		public bool IsClosed
		{
			get { return _reader.IsClosed; }
		}

		public bool Read()
		{
			return _reader.Read();
		}

		public bool IsDBNull(int i)
		{
			return _reader.IsDBNull(i);
		}

		public int GetInt32(int i)
		{
			return _reader.GetInt32(i);
		}

		public string GetString(int i)
		{
			return _reader.GetString(i);
		}

		public bool GetBoolean(int i)
		{
			return _reader.GetBoolean(i);
		}

		/// <summary>
		/// The date in whatever text it was stored as, read as SQL Server reads a datetime.
		/// </summary>
		public DateTime GetDateTime(int i)
		{
			return DateTime.Parse(_reader.GetString(i));
		}

		public void Close()
		{
			_reader.Close();
		}

		/// <summary>
		/// The current row, with DATETIME columns as DateTime.
		/// </summary>
		internal object GetValue(int i)
		{
			if(_reader.IsDBNull(i))
			{
				return DBNull.Value;
			}
			return _reader.GetFieldType(i)==typeof(DateTime) ? GetDateTime(i) : _reader.GetValue(i);
		}

		internal SqliteDataReader Sqlite
		{
			get { return _reader; }
		}
	}

	/// <summary>
	/// Fills a DataSet with the rows of a SqlCommand.
	/// </summary>
	public class SqlDataAdapter : IDisposable
	{
		private readonly SqlCommand _cmd;

		public SqlDataAdapter(SqlCommand selectCommand)
		{
			_cmd=selectCommand;
		}

		public int Fill(DataSet dataSet)
		{
			DataTable table=dataSet.Tables.Add();
			SqlDataReader reader=_cmd.ExecuteReader(CommandBehavior.Default);
			try
			{
				for(int i=0;i<reader.Sqlite.FieldCount;i++)
				{
					table.Columns.Add(reader.Sqlite.GetName(i), reader.Sqlite.GetFieldType(i));
				}
				while(reader.Read())
				{
					object[] values=new object[table.Columns.Count];
					for(int i=0;i<values.Length;i++)
					{
						values[i]=reader.GetValue(i);
					}
					table.Rows.Add(values);
				}
			}
			finally
			{
				reader.Close();
			}
			return table.Rows.Count;
		}

		public void Dispose()
		{
		}
	}
}
