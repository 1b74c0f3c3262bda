/*
 * Represents one T_LOG row and moves it between the object and the database. Log_base keeps the
 * columns in fields exposed as properties. Log_base_Imp chooses SQL text per operation code in
 * CmdPrepare, binds the matching parameters in fillParameters and copies a fetched row back in
 * Assem_Model. Log_Imp's override calls this CmdPrepare first and may replace the text afterwards.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
using System.Text;

namespace ZalviRo 
{
	/// <summary>
	/// Log_base 的摘要说明。
	/// </summary>
	[Serializable]
	public class Log_base : BaseModel
	{
		internal int _log_empid;
		/// <summary>
		/// Mirrors the DR column: Delete sets it to 0 and the list, count and max queries read only
		/// rows where it is 1; a new model holds false, which Add writes unchanged.
		/// </summary>
		internal bool _dr;
		internal int _operater;
		internal string _log_account = string.Empty;
		internal string _log_sessionid = string.Empty;
		internal string _log_page = string.Empty;
		internal string _log_method = string.Empty;
		internal string _log_sql = string.Empty;
		internal string _log_parameters = string.Empty;
		internal string _log_exception = string.Empty;
		internal string _log_clientip = string.Empty;
		internal string _log_browseinfo = string.Empty;
		/// <summary>
		/// Dates are kept as text: Assem_Model stores DateTime.ToString() in the current culture,
		/// and an empty value is written as NULL by VerifyDbnull.
		/// </summary>
		internal string _create_time = string.Empty;
		internal string _lastmodified = string.Empty;

		public Log_base()
		{
		}

		/// <summary>
		/// 含主键的构造
		/// </summary>
		public Log_base(int id)
		{
			// The BaseModel constructor has already run getImp, so model_imp exists; getModel then
			// loads the row with this ID, and a missing row leaves every other field at its
			// default.
			_id = id;
			getModel();
		}

		/// <summary>
		/// Same value as the inherited ID property.
		/// </summary>
		public int id
		{
			get { return _id; }
			set { _id = value; }
		}

		public int log_empid
		{
			get { return _log_empid; }
			set { _log_empid = value; }
		}

		public string log_account
		{
			get { return _log_account; }
			set { _log_account = value; }
		}

		public string log_sessionid
		{
			get { return _log_sessionid; }
			set { _log_sessionid = value; }
		}

		public string log_page
		{
			get { return _log_page; }
			set { _log_page = value; }
		}

		public string log_method
		{
			get { return _log_method; }
			set { _log_method = value; }
		}

		public string log_sql
		{
			get { return _log_sql; }
			set { _log_sql = value; }
		}

		public string log_parameters
		{
			get { return _log_parameters; }
			set { _log_parameters = value; }
		}

		public string log_exception
		{
			get { return _log_exception; }
			set { _log_exception = value; }
		}

		public string log_clientip
		{
			get { return _log_clientip; }
			set { _log_clientip = value; }
		}

		public string log_browseinfo
		{
			get { return _log_browseinfo; }
			set { _log_browseinfo = value; }
		}

		public bool dr
		{
			get { return _dr; }
			set { _dr = value; }
		}

		public int operater
		{
			get { return _operater; }
			set { _operater = value; }
		}

		public string create_time
		{
			get { return _create_time; }
			set { _create_time = value; }
		}

		public string lastmodified
		{
			get { return _lastmodified; }
			set { _lastmodified = value; }
		}
	}

	[Serializable]
	internal class Log_base_Imp:BaseModel_Imp
	{
			protected override void Assem_Model(SqlDataReader reader,BaseModel obj)
			{
				Log_base tmpObj;
				// A null or closed reader leaves the model untouched.
				if(reader!=null && !reader.IsClosed)
				{
					tmpObj=(Log_base)obj;
					// When no row matches, the model keeps its defaults and the reader is left
					// open here for getModel to close.
					if(reader.Read())
					{
					// Columns are read by position from SELECT *, so the table must keep the order
					// ID, LOG_EMPID through LASTMODIFIED; a NULL column keeps the field's current
					// value.
					if(!reader.IsDBNull(0))tmpObj._id=reader.GetInt32(0);
					if(!reader.IsDBNull(1))tmpObj._log_empid=reader.GetInt32(1);
					if(!reader.IsDBNull(2))tmpObj._log_account=reader.GetString(2);
					if(!reader.IsDBNull(3))tmpObj._log_sessionid=reader.GetString(3);
					if(!reader.IsDBNull(4))tmpObj._log_page=reader.GetString(4);
					if(!reader.IsDBNull(5))tmpObj._log_method=reader.GetString(5);
					if(!reader.IsDBNull(6))tmpObj._log_sql=reader.GetString(6);
					if(!reader.IsDBNull(7))tmpObj._log_parameters=reader.GetString(7);
					if(!reader.IsDBNull(8))tmpObj._log_exception=reader.GetString(8);
					if(!reader.IsDBNull(9))tmpObj._log_clientip=reader.GetString(9);
					if(!reader.IsDBNull(10))tmpObj._log_browseinfo=reader.GetString(10);
					if(!reader.IsDBNull(11))tmpObj._dr=reader.GetBoolean(11);
					if(!reader.IsDBNull(12))tmpObj._operater=reader.GetInt32(12);
					if(!reader.IsDBNull(13))tmpObj._create_time=reader.GetDateTime(13).ToString();
					if(!reader.IsDBNull(14))tmpObj._lastmodified=reader.GetDateTime(14).ToString();
					// Closing here is harmless before getModel's own Close, which has no effect on
					// a closed reader.
					reader.Close();
					}
				}
			}

		protected override void CmdPrepare(SqlCommand sqlCmd)
		{
			Log_base tmpObj=(Log_base)modelObj;
			// Codes with no case here, such as 0, 6 or a custom code, leave _strSql as the
			// previous call set it, and that text becomes CommandText.
			switch(_op_flag)
			{
				case 1: //Add
					_strSql="INSERT INTO dbo. T_LOG(LOG_EMPID,LOG_ACCOUNT,LOG_SESSIONID,LOG_PAGE,LOG_METHOD,LOG_SQL,LOG_PARAMETERS,LOG_EXCEPTION,LOG_CLIENTIP,LOG_BROWSEINFO,DR,OPERATER,CREATE_TIME,LASTMODIFIED) VALUES(@LOG_EMPID,@LOG_ACCOUNT,@LOG_SESSIONID,@LOG_PAGE,@LOG_METHOD,@LOG_SQL,@LOG_PARAMETERS,@LOG_EXCEPTION,@LOG_CLIENTIP,@LOG_BROWSEINFO,@DR,@OPERATER,@CREATE_TIME,@LASTMODIFIED)";
					break;
				case 2: //Update
					_strSql="UPDATE dbo.T_LOG SET LOG_EMPID = @LOG_EMPID, LOG_ACCOUNT = @LOG_ACCOUNT, LOG_SESSIONID = @LOG_SESSIONID, LOG_PAGE = @LOG_PAGE, LOG_METHOD = @LOG_METHOD, LOG_SQL = @LOG_SQL, LOG_PARAMETERS = @LOG_PARAMETERS, LOG_EXCEPTION = @LOG_EXCEPTION, LOG_CLIENTIP = @LOG_CLIENTIP, LOG_BROWSEINFO = @LOG_BROWSEINFO, DR = @DR, OPERATER = @OPERATER, CREATE_TIME = @CREATE_TIME, LASTMODIFIED = @LASTMODIFIED  WHERE ID = @ID";
					break;
				case 3: //Delete
					// Delete is a soft delete: the row remains with DR 0 and drops out of the
					// active queries.
					_strSql="UPDATE dbo.T_LOG  SET DR =0 WHERE ID = @ID";
					break;
				case 4://query one model
					// Reads by ID without a DR filter, so soft-deleted rows can still be loaded.
					_strSql="SELECT * FROM dbo.T_LOG  WHERE ID = @ID";
					break;
				case 5://query a resultset
					_strSql="SELECT * FROM dbo.T_LOG  WHERE DR =1 ";
					// Paging numbers the active rows only, so pages agree with the count.
					if(rownumEnd>0)
					{
					// Numbers active rows newest first; rownumStart 11 and rownumEnd 20 return the
					// 11th to 20th newest rows, the second page of ten.
					_strSql = "SELECT * FROM (SELECT *, ROW_NUMBER() OVER (ORDER BY ID DESC) as sortNo FROM dbo.T_LOG WHERE DR =1 )AS SORTEDTB WHERE sortNo BETWEEN @START AND @END";
					}
					break;
				case 7://query actived resultset
					_strSql="SELECT * FROM dbo.T_LOG   WHERE DR =1";
					break;
				case 8:
					 // getPk reads this: the highest active ID, or NULL when there is none.
					 _strSql="SELECT MAX(ID)  FROM dbo.T_LOG   WHERE DR =1";
					break;
				case 9://Count
					_strSql="SELECT COUNT(*) FROM T_LOG  WHERE DR =1";
					break;

			}

			sqlCmd.CommandText=_strSql;
			// Parameters are bound after the text so both follow the same _op_flag.
			fillParameters(sqlCmd,tmpObj);
		}

		private void fillParameters(SqlCommand sqlCmd,Log_base tmpObj)
		{
			switch(_op_flag)
			{
				// @ID is bound from the model's ID for delete, single read and code 8, whose text
				// does not use it.
				case 3://Delete
					case 4://Select
						case 8:
						sqlCmd.Parameters.AddWithValue("@ID", tmpObj.ID);
						break;
					case 5:
					if(rownumEnd>0)
					{
					sqlCmd.Parameters.AddWithValue("@START", _rownumStart);
					sqlCmd.Parameters.AddWithValue("@END", _rownumEnd);
					}
					break;
					// 0 and 7 need no parameters; 6, 9 and unknown codes fall through the switch
					// and also add none.
					case 0:
					case 7:
					return;
			}

			// Insert and update bind all fifteen fields, @ID included though the insert text
			// ignores it; empty strings go in as NULL.
			if(_op_flag==2 || _op_flag==1)
			{
				sqlCmd.Parameters.AddWithValue("@ID", VerifyDbnull(tmpObj._id));    
				sqlCmd.Parameters.AddWithValue("@LOG_EMPID", VerifyDbnull(tmpObj._log_empid));    
				sqlCmd.Parameters.AddWithValue("@LOG_ACCOUNT", VerifyDbnull(tmpObj._log_account));    
				sqlCmd.Parameters.AddWithValue("@LOG_SESSIONID", VerifyDbnull(tmpObj._log_sessionid));    
				sqlCmd.Parameters.AddWithValue("@LOG_PAGE", VerifyDbnull(tmpObj._log_page));    
				sqlCmd.Parameters.AddWithValue("@LOG_METHOD", VerifyDbnull(tmpObj._log_method));    
				sqlCmd.Parameters.AddWithValue("@LOG_SQL", VerifyDbnull(tmpObj._log_sql));    
				sqlCmd.Parameters.AddWithValue("@LOG_PARAMETERS", VerifyDbnull(tmpObj._log_parameters));    
				sqlCmd.Parameters.AddWithValue("@LOG_EXCEPTION", VerifyDbnull(tmpObj._log_exception));    
				sqlCmd.Parameters.AddWithValue("@LOG_CLIENTIP", VerifyDbnull(tmpObj._log_clientip));    
				sqlCmd.Parameters.AddWithValue("@LOG_BROWSEINFO", VerifyDbnull(tmpObj._log_browseinfo));    
				sqlCmd.Parameters.AddWithValue("@DR", VerifyDbnull(tmpObj._dr));    
				sqlCmd.Parameters.AddWithValue("@OPERATER", VerifyDbnull(tmpObj._operater));    
				sqlCmd.Parameters.AddWithValue("@CREATE_TIME", VerifyDbnull(tmpObj._create_time));    
				sqlCmd.Parameters.AddWithValue("@LASTMODIFIED", VerifyDbnull(tmpObj._lastmodified));    
			}
		}
	}
}
