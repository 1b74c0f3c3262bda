/*
 * Adds custom operation 100 for Log models: after the base prepares its SQL, code 100 replaces the
 * text with an update marking the employee in CmdParameters[0] offline.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
namespace ZalviRo
{
    [Serializable]
    class Log_Imp:Log_base_Imp
    {
        protected override void CmdPrepare(SqlCommand sqlCmd)
        {
            base.CmdPrepare(sqlCmd);
			Log tmpObj=(Log)modelObj;
			switch(_cust_op_flag)
			{
					//logTimeOut,logOut
									case 100:
					//定义日志的相关操作
					_strSql ="UPDATE T_EMPLOYEE SET EM_ISONLINE=0 WHERE ID = @EMPID AND DR=1";
					sqlCmd.CommandText=_strSql;
					sqlCmd.Parameters.AddWithValue("@EMPID",tmpObj.CmdParameters[0]);
					break;
			}
		}
    }
}
