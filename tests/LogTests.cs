/*
 * Exercises the Log model against the shared test database: adding, loading, updating and
 * soft-deleting rows, filtering queries to active rows, paging, logout and timeout of employees,
 * and CustQuery from a derived class. Rows are made through NewLog, and results are read back
 * through a fresh Log or a DataSet.
 */
extern alias Backend;
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using Backend::System.Data.SqlClient;
using Backend::ZalviRo;
using Xunit;

/// <summary>
/// Tests in one xUnit collection share the Database fixture and run one after another, so ID
/// sequences and the last row stay predictable.
/// </summary>
[Collection("database")]
public class LogTests
{
	/// <summary>
	/// A model's implementation class in a caller's assembly, as the application writes them.
	/// </summary>
	private class CallerImp : BaseModel_Imp
	{
		public DataSet Run(string sql)
		{
			return CustQuery(sql);
		}

		public DataSet Run(string sql, SqlConnection conn)
		{
			return CustQuery(sql, conn);
		}
	}

	/// <summary>
	/// Fills every column and adds the row. dr marks it active or inactive, which the query tests
	/// filter on.
	/// </summary>
	private static Log NewLog(bool dr)
	{
		Log log=new Log();
		log.log_empid=7;
		log.log_account="alice";
		log.log_sessionid="s1";
		log.log_page="~/a.aspx?x=1";
		log.log_method="login";
		log.log_sql="select 1";
		log.log_parameters="<Split>1";
		log.log_exception="boom";
		log.log_clientip="127.0.0.1";
		log.log_browseinfo="Firefox";
		log.dr=dr;
		log.operater=3;
		// Month-first text; LoadReadsAllColumns expects it back as the DateTime's ToString form.
		log.create_time="12/13/2026 18:37:50";
		log.lastmodified="2026-12-14 08:00:00";
		log.Add();
		return log;
	}

	private static bool Holds(DataSet ds, int id)
	{
		// DataTable.Select takes a filter expression; exactly one matching row means the ID is
		// present.
		return ds.Tables[0].Select("ID = "+id).Length==1;
	}

	[Fact]
	public void AddReturnsTheNewIdAndSetsIt()
	{
		Log log=new Log();
		int id=log.Add();
		Assert.True(id>0);
		Assert.Equal(id, log.ID);
		// The next Add must get the following ID, which holds only because no other insert runs in
		// between.
		Assert.Equal(id+1, new Log().Add());
	}

	[Fact]
	public void LoadReadsAllColumns()
	{
		Log log=new Log(NewLog(true).ID);
		Assert.Equal(new object[] { 7, "alice", "s1", "~/a.aspx?x=1", "login", "select 1", "<Split>1", "boom", "127.0.0.1", "Firefox", true, 3 },
			new object[] { log.log_empid, log.log_account, log.log_sessionid, log.log_page, log.log_method, log.log_sql, log.log_parameters, log.log_exception, log.log_clientip, log.log_browseinfo, log.dr, log.operater });
		Assert.Equal(new DateTime(2026, 12, 13, 18, 37, 50).ToString(), log.create_time);
		Assert.Equal(new DateTime(2026, 12, 14, 8, 0, 0).ToString(), log.lastmodified);

		// Loading an absent ID gives an empty account and must leave no extra open handle on the
		// database file.
		int open=Database.OpenHandles();
		Assert.Equal("", new Log(log.ID+1000).log_account);
		Assert.Equal(open, Database.OpenHandles());
	}

	[Fact]
	public void UpdateWritesEveryColumnBack()
	{
		Log log=new Log(NewLog(true).ID);
		log.log_account="bob";
		log.log_exception="";
		log.operater=4;
		// Update reports one affected row, and the untouched columns and both dates must survive
		// the write-back.
		Assert.Equal(1, log.Update());

		Log again=new Log(log.ID);
		Assert.Equal("bob", again.log_account);
		Assert.Equal("", again.log_exception);
		Assert.Equal(4, again.operater);
		Assert.Equal("Firefox", again.log_browseinfo);
		Assert.Equal(log.create_time, again.create_time);
		Assert.Equal(log.lastmodified, again.lastmodified);
	}

	[Fact]
	public void DeleteIsSoft()
	{
		Log log=NewLog(true);
		// Delete reports one row, yet the row still loads with dr false; it only drops out of
		// Query and QueryActived.
		Assert.Equal(1, log.Delete());
		Assert.False(Holds(log.Query(), log.ID));
		Assert.False(Holds(log.QueryActived(), log.ID));
		Log loaded=new Log(log.ID);
		Assert.Equal("alice", loaded.log_account);
		Assert.False(loaded.dr);
	}

	[Fact]
	public void QueriesGiveActiveRowsOnly()
	{
		Log active=NewLog(true);
		Log inactive=NewLog(false);
		foreach(DataSet ds in new[] { active.Query(), active.QueryActived() })
		{
			Assert.True(Holds(ds, active.ID));
			Assert.False(Holds(ds, inactive.ID));
		}
	}

	[Fact]
	public void PagesNumberActiveRowsOnly()
	{
		int older=NewLog(true).ID;
		int newer=NewLog(true).ID;
		NewLog(false);
		Log log=new Log();
		// Sets the non-public paging bounds 1 to 2 on the private implementation object. Of the
		// three rows added, the newest is inactive, so the page holds newer then older: inactive
		// rows are not numbered.
		object imp=typeof(BaseModel).GetField("model_imp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(log);
		imp.GetType().GetProperty("rownumStart", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(imp, 1);
		imp.GetType().GetProperty("rownumEnd", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(imp, 2);
		Assert.Equal(new[] { newer, older }, log.Query().Tables[0].Rows.Cast<DataRow>().Select(row => Convert.ToInt32(row["ID"])));
	}

	[Fact]
	public void QueryByExampleHasNoSql()
	{
		Assert.Null(new Log().Query(new Log()));
	}

	[Fact]
	public void LogOutAndTimeOutTakeAnActiveEmployeeOffline()
	{
		// The same Log is reused, so after each call its empid and method show the last employee
		// taken offline.
		int first=Database.AddEmployee(true);
		Log log=new Log();
		log.logOut(first);
		Assert.False(Database.IsOnline(first));
		Assert.Equal(first, log.log_empid);
		Assert.Equal("logon Out", log.log_method);

		int second=Database.AddEmployee(true);
		log.logTimeOut(second);
		Assert.False(Database.IsOnline(second));
		Assert.Equal(second, log.log_empid);
		Assert.Equal("Time out", log.log_method);
	}

	[Fact]
	public void LogOutChangesNothingForAnUnknownOrInactiveEmployee()
	{
		// An inactive employee and an unknown ID both leave the online flag and the Log's fields
		// unchanged, at 0 and "".
		int inactive=Database.AddEmployee(false);
		Log log=new Log();
		log.logOut(inactive);
		log.logTimeOut(inactive+1000);
		Assert.True(Database.IsOnline(inactive));
		Assert.Equal(0, log.log_empid);
		Assert.Equal("", log.log_method);
	}

	[Fact]
	public void CustQueryRunsTheCallersSql()
	{
		int id=NewLog(true).ID;
		string sql="SELECT ID, LOG_ACCOUNT, CREATE_TIME FROM T_LOG WHERE ID = (SELECT MAX(ID) FROM T_LOG)";
		// CallerImp exists to reach the protected CustQuery from outside the library. CREATE_TIME
		// comes back as a DateTime, not text.
		DataRow row=new CallerImp().Run(sql).Tables[0].Rows[0];
		Assert.Equal(id, Convert.ToInt32(row["ID"]));
		Assert.Equal(new DateTime(2026, 12, 13, 18, 37, 50), row["CREATE_TIME"]);

		// The second overload runs on a connection the caller opened itself.
		SqlConnection conn=new SqlConnection(ConfigurationManager.AppSettings["SqlconnPlatform"]);
		conn.Open();
		Assert.Equal("alice", new CallerImp().Run(sql, conn).Tables[0].Rows[0]["LOG_ACCOUNT"]);
	}
}
