extern alias Backend;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Mono.Unix;
using Backend::System.Data.SqlClient;
using Backend::ZalviRo;
using Xunit;

/// <summary>
/// Makes the tests' database from sql/schema.sql, once a run; Connection keeps the first connection
/// string it reads, so every test uses this one database.
/// </summary>
public class Database
{
	public Database()
	{
		Run("DROP TABLE IF EXISTS T_LOG; DROP TABLE IF EXISTS T_EMPLOYEE; " + File.ReadAllText("schema.sql"));
	}

	/// <summary>
	/// Runs SQL with the values as @p0, @p1, ... and gives the first column of its first row.
	/// </summary>
	public static object Run(string sql, params object[] values)
	{
		SqlConnection conn=new SqlConnection(ConfigurationManager.AppSettings["SqlconnPlatform"]);
		conn.Open();
		try
		{
			SqlCommand cmd=new SqlCommand(sql, conn);
			for(int i=0;i<values.Length;i++)
			{
				cmd.Parameters.AddWithValue("@p"+i, values[i]);
			}
			return cmd.ExecuteScalar();
		}
		finally
		{
			conn.Close();
		}
	}

	/// <summary>
	/// A new employee, online, active or not; gives its ID.
	/// </summary>
	public static int AddEmployee(bool active)
	{
		return Convert.ToInt32(Run("INSERT INTO T_EMPLOYEE(EM_ISONLINE,DR) VALUES(1,@p0); select scope_identity()", active));
	}

	public static bool IsOnline(int empid)
	{
		return Convert.ToBoolean(Run("SELECT EM_ISONLINE FROM T_EMPLOYEE WHERE ID = @p0", empid));
	}

	/// <summary>
	/// How many handles this process holds on the database file: one for each connection left open.
	/// </summary>
	public static int OpenHandles()
	{
		string file=Path.GetFullPath("backend-tests.db");
		return Directory.GetFileSystemEntries("/proc/self/fd").Count(fd => UnixPath.TryReadLink(fd)==file);
	}

	/// <summary>
	/// The newest T_LOG row, loaded by the library.
	/// </summary>
	public static Log LastLog()
	{
		return new Log(Convert.ToInt32(Run("SELECT MAX(ID) FROM T_LOG")));
	}
}

[CollectionDefinition("database")]
public class DatabaseCollection : ICollectionFixture<Database>
{
}
