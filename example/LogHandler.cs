/*
 * Answers each request with one plain-text line after making the RequestLog call that the job
 * query value picks. The other inputs come through request[...], which looks in the query string,
 * the form, cookies and server variables. For login, the session user is stored before the
 * RequestLog is built, and then LoginLog and RequestPageLog run. Other jobs record a command, an
 * exception, a logout or a timeout, or report the client address. An absent or unknown job logs
 * the request itself.
 */
extern alias Backend;
using System;
using System.Web;
using System.Web.SessionState;
using Backend::System.Data.SqlClient;
using Backend::ZalviRo;

namespace Example
{
	/// <summary>
	/// Calls RequestLog as the application's pages do, for the job that ?job= names, and writes one line
	/// saying what it did.
	/// </summary>
	public class LogHandler : IHttpHandler, IRequiresSessionState
	{
		/// <summary>
		/// The handler keeps no fields and builds a new RequestLog on every call, so one instance
		/// can serve many requests.
		/// </summary>
		public bool IsReusable
		{
			get { return true; }
		}

		public void ProcessRequest(HttpContext context)
		{
			HttpRequest request=context.Request;
			string job=request.QueryString["job"];
			if(job=="login")
			{
				// RequestLog reads the session's user when it is made
				context.Session["CurrentUserId"]=request["empid"];
				context.Session["CurrentUserAccount"]=request["account"];
			}
			RequestLog requestLog=new RequestLog();
			string said;
			switch(job)
			{
				case "login":
					// Per the tests, LoginLog's account and status reach the saved row only
					// through the RequestPageLog that follows.
					requestLog.LoginLog(request["account"], "login");
					requestLog.RequestPageLog();
					said="logged the login of "+request["account"];
					break;
				case "sql":
					// The command has no connection and is never run here; RecordLog stores only
					// its text and parameter values.
					SqlCommand cmd=new SqlCommand("SELECT * FROM T_LOG WHERE LOG_ACCOUNT = @ACCOUNT", null);
					cmd.Parameters.AddWithValue("@ACCOUNT", request["account"]);
					requestLog.RecordLog(cmd);
					said="logged the command";
					break;
				case "error":
					// With no inner value, RecordExceptionLog stores the whole exception's text
					// instead of the inner one's.
					Exception inner=request["inner"]==null ? null : new Exception(request["inner"]);
					requestLog.RecordExceptionLog(new Exception(request["message"], inner));
					said="logged the exception";
					break;
				case "logout":
					// int.Parse throws on a missing or non-numeric empid; the timeout case passes
					// the raw string instead.
					requestLog.LogoutLog(int.Parse(request["empid"]));
					said="logged out "+request["empid"];
					break;
				case "timeout":
					requestLog.LogoutLog(request["empid"]);
					said="timed out "+request["empid"];
					break;
				case "ip":
					said="client "+requestLog.getIP();
					break;
				default:
					requestLog.RequestPageLog();
					said="logged the request";
					break;
			}
			context.Response.ContentType="text/plain";
			context.Response.Write(said+"\n");
		}
	}
}
