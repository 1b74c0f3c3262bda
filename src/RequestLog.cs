using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace ZalviRo 
{
	/// <summary>
	///	Usage:当用户请求页面时，记录log.
	/// </summary>
	public class RequestLog
	{
		private Log _obj;
		/// <summary>
		/// 构造方法，获取基本的日志数据
		/// </summary>
		/// <remarks>构造方法中，初始化IP</remarks>
		public RequestLog ()
		{
			_obj = new	Log() ;
			// Client IP, user, page and session are captured once at construction, from the
			// current request.
			basicLogInfo();
		}

		/// <summary>
		/// 取得用户客户端的浏览器信息
		/// </summary>
		/// <returns>客户端的浏览器信息</returns>
		private StringBuilder getClientBrowserInfo () 
		{
			StringBuilder clientInfor = new StringBuilder () ;
			HttpBrowserCapabilities clientBrowser=HttpContext.Current.Request.Browser;
			
			clientInfor.Append("浏览器的分辨率为：");
			// Width and height are appended with no separator between them.
			clientInfor.Append(HttpContext.Current.Request.Form["WidthPixel"]);
			clientInfor.Append (HttpContext.Current.Request.Form["HeightPixel"]);
			
			//获取浏览器的相关信息
			clientInfor.Append("浏览器基本信息：<br>");				
			clientInfor.Append("Type = " + clientBrowser.Type + "<br>"); //浏览器类型
			clientInfor.Append("Name = " + clientBrowser.Browser + "<br>");//浏览器的名字
			clientInfor.Append("Version = " + clientBrowser.Version + "<br>"); //浏览器的版本号
			clientInfor.Append("Platform = " + clientBrowser.Platform + "<br>"); //浏览器的平台
			clientInfor.Append("UserAgent = " + HttpContext.Current.Request.UserAgent + "<br>");
			// A request that sends no languages has no UserLanguages, and none is written.
			clientInfor.Append("UserLanguages = " + (HttpContext.Current.Request.UserLanguages == null ? "" : HttpContext.Current.Request.UserLanguages[0].ToString()) + "<br>");	

			return clientInfor ;
		}

		/// <summary>
		/// 获取用户的IP
		/// </summary>
		/// <returns></returns>
		public string getIP()
		{
			string result = "" ;
			try
			{
				System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;
				// Uses the forwarded address when a proxy sent one, REMOTE_ADDR when the header is
				// empty; a missing header falls through to UserHostAddress below.
				result = Request.ServerVariables["HTTP_X_FORWARDED_FOR"] == "" ? Request.ServerVariables["REMOTE_ADDR"] : Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
				if(string.IsNullOrEmpty(result))
					result=Request.UserHostAddress;
			}
			catch
			{
				//Httpcontext对象不是每次都能取到
			}
			return result;
		}

		/// <summary>
		/// 记录Sql语句
		/// </summary>
		/// <param name="cmd"></param>
		public void RecordLog(IDbCommand cmd)
		{
			//--记录执行的SQL语句
			_obj.log_sql = cmd.CommandText;
			_obj.log_parameters = string.Empty;
			for(int i=0;i<cmd.Parameters.Count;i++)
			{
				// Each value is prefixed with "<Split>"; only this command's values are kept.
				_obj.log_parameters = _obj.log_parameters + "<Split>" + ((SqlParameter)cmd.Parameters[i]).Value; 
			}
			// This inserts a new row each call, with this command's SQL and parameters.
			_obj.Add();			//--记录到数据库里去
		}

		/// <summary>
		/// 当用户请求页面时记录的日志
		/// </summary>
		public void RequestPageLog()
		{
			//--记录到数据库里去
			_obj.Add();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="account"></param>
		/// <param name="logStatus"></param>
		public void LoginLog (string account,string logStatus)
		{
			_obj.log_account = account;
			_obj.log_method = logStatus;
			_obj.log_browseinfo = getClientBrowserInfo().ToString();
		}

		/// <summary>
		/// 注销后的日志
		/// </summary>
		/// <param name="empid">user login id </param>
		public void LogoutLog(int empid)
		{
			_obj.logOut(empid);
		}

		/// <summary>
		/// 注销后的日志
		/// </summary>
		/// <param name="userId">用户Id </param>
		public void LogoutLog(string userId)
		{
			try
			{
				// A non-numeric id is silently ignored.
				_obj.logTimeOut(int.Parse(userId));
			}
			catch(Exception)
			{
				//不太可能发生,因统一管理;若发生也不采取任何动作
			}
		}

		/// <summary>
		/// 记录页面异常信息
		/// </summary>
		/// <param name="er"></param>
		public void RecordExceptionLog(Exception er)
		{
			StringBuilder log_exception=new StringBuilder();
			//判断是否有子错误
			if(er.InnerException!=null)
				log_exception.Append("InnerException is <br/>" + er.InnerException);
			else
			{
				log_exception.Append(er.ToString());
			}

			_obj.log_exception=log_exception.ToString();
			_obj.Add();
		}
			
		/// <summary>
		/// 填写请求Request的LOG对象的基本信息：客户端IP、用户、页面、会话</summary>
		private void basicLogInfo ()
		{
			_obj.log_clientip =getIP();
			try
			{
				// A missing session user is stored as -1; a missing session throws and leaves the
				// remaining fields empty.
				_obj.log_empid = (HttpContext.Current.Session["CurrentUserId"]==null?-1:Convert.ToInt32(HttpContext.Current.Session["CurrentUserId"].ToString()));
				_obj.log_page = HttpContext.Current.Request.AppRelativeCurrentExecutionFilePath + HttpContext.Current.Request.Url.Query;			
				_obj.log_sessionid = HttpContext.Current.Session.SessionID;
				_obj.log_account = HttpContext.Current.Session["CurrentUserAccount"]==null?string.Empty:HttpContext.Current.Session["CurrentUserAccount"].ToString();	
			}
			catch(Exception )
			{
				//不太可能发生,若发生也不采取任何动作
			}
		}
	}
}
