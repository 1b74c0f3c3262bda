using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web.Security;
using System.Web;

namespace ZalviRo 
{
	/// <summary>
	/// Log 的摘要说明。
	/// </summary>
	[Serializable]
	public class Log: Log_base
	{
		/// <summary>
		/// Log 的构造(Constructors function)
		/// </summary>
		public Log()
			{
			}

		/// <summary>
		/// 含主键的构造
		/// </summary>
		/// <remarks>基于Id构造</remarks>
		public  Log(int id):base(id)
		{

		}

		/// <summary>
		/// 超时后的日志
		/// </summary>
		/// <param name="empid"> 用户empid</param>
		public void logTimeOut(int empid)
		{
			cmdParameters[0]=empid;
			// The log fields are set only when exactly one active employee row was marked offline;
			// nothing is written to T_LOG.
			if(CustOper(100)==1)
			{
				this._log_empid=empid;
				_log_method="Time out";
			}
		}

		/// <summary>
		/// 注销后的日志
		/// </summary>
		/// <param name="empid"></param>
		public void logOut(int empid)
		{
			cmdParameters[0]=empid;
			if(CustOper(100)==1)
			{
				this._log_empid=empid;
				_log_method="logon Out";
			}
		}
		

		protected override void getImp()
		{
			model_imp=new Log_Imp();
		}

	}

}
