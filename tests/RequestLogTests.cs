/*
 * Drives RequestLog inside a made-up ASP.NET request. Begin builds an HttpContext from a
 * SimpleWorkerRequest, attaches an in-process session holding the user and makes it current. Each
 * test then builds a RequestLog, calls it, and checks the newest T_LOG row or the returned value.
 * Begin must come first, because RequestLog reads the session's user when it is made.
 */
extern alias Backend;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Backend::System.Data.SqlClient;
using Backend::ZalviRo;
using Xunit;

[Collection("database")]
public class RequestLogTests
{
	/// <summary>
	/// A request from 10.0.0.9, through a proxy when forwardedFor is given, posting form when it is.
	/// </summary>
	private class Request : SimpleWorkerRequest
	{
		private readonly string _forwardedFor;
		private readonly byte[] _form;
		/// <summary>
		/// Public so a test can clear it. Of "de-DE,en;q=0.5", only "de-DE" appears in the saved
		/// browser info.
		/// </summary>
		public string Language="de-DE,en;q=0.5";

		/// <summary>
		/// Application path "/", the current directory as the physical root, page.aspx, no query
		/// string, and output discarded into a StringWriter.
		/// </summary>
		public Request(string forwardedFor, string form) : base("/", Environment.CurrentDirectory, "page.aspx", "", new StringWriter())
		{
			_forwardedFor=forwardedFor;
			_form=form==null ? null : Encoding.ASCII.GetBytes(form);
		}

		public override string GetRemoteAddress()
		{
			return "10.0.0.9";
		}

		public override string GetHttpVerbName()
		{
			// A form makes the request a POST, so its fields are read from the body.
			return _form==null ? "GET" : "POST";
		}

		public override string GetKnownRequestHeader(int index)
		{
			switch(index)
			{
				case HeaderUserAgent: return "Mozilla/5.0 (X11; Linux x86_64; rv:120.0) Gecko/20100101 Firefox/120.0";
				case HeaderAcceptLanguage: return Language;
				// These headers let HttpRequest parse the preloaded body as urlencoded form
				// fields.
				case HeaderContentType: return _form==null ? null : "application/x-www-form-urlencoded";
				case HeaderContentLength: return _form==null ? null : _form.Length.ToString();
			}
			return null;
		}

		public override string[][] GetUnknownRequestHeaders()
		{
			// Sent as an unknown header; getIP takes this address over the remote one.
			return _forwardedFor==null ? null : new[] { new[] { "X-Forwarded-For", _forwardedFor } };
		}

		public override byte[] GetPreloadedEntityBody()
		{
			return _form;
		}
	}

	private static readonly FieldInfo ConfigSystem=typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);

	/// <summary>
	/// Makes the request current, with a session that holds the user when one is given. Mono's
	/// System.Web puts its own configuration system in place with the first HttpContext, and outside an
	/// ASP.NET application that one finds no appSettings: the test assembly's App.config is kept.
	/// </summary>
	private static void Begin(Request request, object userId, string account)
	{
		// Read before the HttpContext is built and written back right after it, because building
		// the context replaces it.
		object configSystem=ConfigSystem.GetValue(null);
		HttpContext context=new HttpContext(request);
		ConfigSystem.SetValue(null, configSystem);
		// A new, writable, cookie-based in-process session with a 20-minute timeout.
		SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("session-1", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
		context.Session["CurrentUserId"]=userId;
		context.Session["CurrentUserAccount"]=account;
		// Set last, so a RequestLog made afterwards sees the finished context and session.
		HttpContext.Current=context;
	}

	[Fact]
	public void RequestPageLogSavesTheClientAndTheSessionsUser()
	{
		Begin(new Request(null, null), 12, "alice");
		new RequestLog().RequestPageLog();
		Log log=Database.LastLog();
		Assert.Equal("10.0.0.9", log.log_clientip);
		Assert.Equal(12, log.log_empid);

		// With no session user, the saved employee ID is -1.
		Begin(new Request(null, null), null, null);
		new RequestLog().RequestPageLog();
		Assert.Equal(-1, Database.LastLog().log_empid);
	}

	[Fact]
	public void LoginLogAddsAccountStatusAndBrowser()
	{
		// The two form values appear side by side in the browser info: 1920 and 1080 give
		// "19201080".
		Begin(new Request(null, "WidthPixel=1920&HeightPixel=1080"), null, null);
		RequestLog requestLog=new RequestLog();
		requestLog.LoginLog("alice", "login ok");
		requestLog.RequestPageLog();
		Log log=Database.LastLog();
		Assert.Equal("alice", log.log_account);
		Assert.Equal("login ok", log.log_method);
		Assert.Contains("19201080", log.log_browseinfo);
		Assert.Contains("UserAgent = Mozilla/5.0 (X11; Linux x86_64; rv:120.0) Gecko/20100101 Firefox/120.0<br>", log.log_browseinfo);
		Assert.Contains("UserLanguages = de-DE<br>", log.log_browseinfo);

		// With no Accept-Language header, the languages entry is empty but still ends with <br>.
		Begin(new Request(null, null) { Language=null }, null, null);
		requestLog=new RequestLog();
		requestLog.LoginLog("bob", "login ok");
		requestLog.RequestPageLog();
		Assert.Contains("UserLanguages = <br>", Database.LastLog().log_browseinfo);
	}

	[Fact]
	public void RecordLogSavesTheSqlAndEachParameter()
	{
		Begin(new Request(null, null), null, null);
		// No connection is needed because the command is only recorded. Each parameter value is
		// prefixed with <Split>, so 5 and bob give "<Split>5<Split>bob".
		SqlCommand cmd=new SqlCommand("SELECT * FROM T_LOG WHERE ID = @ID AND LOG_ACCOUNT = @ACCOUNT", null);
		cmd.Parameters.AddWithValue("@ID", 5);
		cmd.Parameters.AddWithValue("@ACCOUNT", "bob");
		RequestLog requestLog=new RequestLog();
		requestLog.RecordLog(cmd);
		Log log=Database.LastLog();
		Assert.Equal("SELECT * FROM T_LOG WHERE ID = @ID AND LOG_ACCOUNT = @ACCOUNT", log.log_sql);
		Assert.Equal("<Split>5<Split>bob", log.log_parameters);

		SqlCommand next=new SqlCommand("SELECT * FROM T_LOG WHERE ID = @ID", null);
		next.Parameters.AddWithValue("@ID", 6);
		// The same RequestLog records only the new command's parameters, so earlier values are not
		// carried over.
		requestLog.RecordLog(next);
		Assert.Equal("<Split>6", Database.LastLog().log_parameters);
	}

	[Fact]
	public void RecordExceptionLogPrefersTheInnerException()
	{
		Begin(new Request(null, null), null, null);
		Exception inner=new InvalidOperationException("inner");
		new RequestLog().RecordExceptionLog(new Exception("outer", inner));
		// An inner exception is saved with a prefix; without one, the whole exception's text is
		// saved.
		Assert.Equal("InnerException is <br/>"+inner, Database.LastLog().log_exception);

		Exception plain=new Exception("plain");
		new RequestLog().RecordExceptionLog(plain);
		Assert.Equal(plain.ToString(), Database.LastLog().log_exception);
	}

	[Fact]
	public void LogoutLogTakesTheEmployeeOffline()
	{
		Begin(new Request(null, null), null, null);
		int first=Database.AddEmployee(true);
		int second=Database.AddEmployee(true);
		// LogoutLog takes the ID as an int or as a string. A string that is not a number, such as
		// "7x", leaves the employee online.
		new RequestLog().LogoutLog(first);
		new RequestLog().LogoutLog(second.ToString());
		Assert.False(Database.IsOnline(first));
		Assert.False(Database.IsOnline(second));

		int third=Database.AddEmployee(true);
		new RequestLog().LogoutLog(third+"x");
		Assert.True(Database.IsOnline(third));
	}

	[Fact]
	public void GetIPPrefersTheForwardedAddress()
	{
		Begin(new Request("203.0.113.7", null), null, null);
		Assert.Equal("203.0.113.7", new RequestLog().getIP());

		Begin(new Request(null, null), null, null);
		Assert.Equal("10.0.0.9", new RequestLog().getIP());
	}
}
