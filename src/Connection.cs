/*
 * Resolves the database connection string once per process and opens a new SqlConnection on
 * request; getSqlCon leaves closing the connection to its caller.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;

namespace ZalviRo
{
	/// <summary>
	/// Connection 的摘要说明。
	/// </summary>
	[Serializable]
	public class Connection
	{
		/// <summary>
		/// Cached by sqlcon_str; a null result from ConString is not cached, so the lookup repeats
		/// on the next call.
		/// </summary>
		static string _ConnectionString=null;

		private SqlConnection _sqlCon=null;				//数据库链接

		/// <summary>
		/// SqlConnection 默认构造方法
		/// </summary>
		public Connection()
		{
		}

		private static string sqlcon_str
		{
			get
			{
				if (_ConnectionString == null)
					_ConnectionString = Connection.ConString();
			
				return _ConnectionString;
			}
		}

		/// <summary>
		/// 获取数据库链接
		/// </summary>
		/// <returns></returns>
		public SqlConnection getSqlCon()
		{
			try		
			{
				_sqlCon=new SqlConnection(sqlcon_str);		//初始化数据库链接
				_sqlCon.Open();						//打开数据库链接
				return _sqlCon;
			}
			catch(Exception)
			{
				// A connection that failed to open is released, and the error keeps its stack trace.
				if(_sqlCon!=null)_sqlCon.Dispose();
				throw;
			}
		}

		public static string ConString()
		{ 
			// A value already set in WmsConstants wins; the plaintext branch below fills it, so
			// later lookups skip the settings.
			if(!string.IsNullOrEmpty(Utils.WmsConstants.SQL_CONN_PLATFORM))
			{
				return Utils.WmsConstants.SQL_CONN_PLATFORM;
			}
			else if(IsEncrypt())
			{
				string constr=System.Configuration.ConfigurationManager.AppSettings["SqlconnPlatform"];
				try
				{
					constr=Utils.DESEncrypt.Decrypt(constr);			
					return constr;
				}
				catch
				{
					// If decryption fails, the setting is returned as it was read.
					return constr;
				}
			}
			else
			{
				Utils.WmsConstants.SQL_CONN_PLATFORM = System.Configuration.ConfigurationManager.AppSettings["SqlconnPlatform"];
				return System.Configuration.ConfigurationManager.AppSettings["SqlconnPlatform"];
			}
		}
		internal static  bool IsEncrypt()
		{
			string isEncrypt=System.Configuration.ConfigurationManager.AppSettings["ConStringEncrypt"];
			if(isEncrypt!=null)
			{
				// Only "1", "TRUE" or "true" enable decryption; "True" or a missing setting count
				// as not encrypted.
				switch(isEncrypt)
				{
					case "1":
					case "TRUE":
					case "true": return true;
				}
			}
			return false;
		}
	}
}
