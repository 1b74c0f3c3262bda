/*
 * Wraps one SqlCommand and its connection for a single database call. The command text is set
 * through a constructor or SqlCmd, then getData, Execute, Execute(true) or GetDataReader runs it.
 * The execute methods close the connection themselves when done, while GetDataReader leaves that
 * to the reader, opened with CloseConnection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace ZalviRo
{
    internal class Execution : IDisposable
    {
        private string _Sql;			//utility sql sentence
        private SqlConnection _Conn;
        private SqlCommand _sqlCmd;	//utility sqlcommand

        public Execution ()
        {
            // The connection is already open here; CommandText stays empty until a caller such as
            // CmdPrepare fills it.
            this._Conn=new Connection().getSqlCon();			//获取数据库连接
            this._sqlCmd=new SqlCommand();
            this._sqlCmd.Connection=_Conn;
        }

        /// <summary>
        /// 有参数的构造方法
        /// </summary>
        /// <param name="Sql"></param>
        public Execution(string Sql)
        {
            this._Sql=Sql;
            this._Conn=new Connection().getSqlCon();			//获取数据库连接
            this._sqlCmd=new SqlCommand(_Sql,_Conn); //初始化SQLCOMMNAD
        }

        /// <summary>
        /// 基于指定sql和Connection的构造函数
        /// </summary>
        /// <param name="Sql"></param>
        /// <param name="Conn"></param>
        public Execution(string Sql,SqlConnection Conn)
        {
            this._Sql=Sql;
            // The caller's connection is used as given and is closed by whichever execute method
            // runs.
            this._Conn=Conn;			//获取数据库连接
            this._sqlCmd=new SqlCommand(_Sql,_Conn); //初始化SQLCOMMNAD
        }

        /// <summary>
        /// 获取SqlCommand
        /// </summary>
        public SqlCommand SqlCmd 
        {
            get
            {
                return _sqlCmd;
            }
        }

        /// <summary>
        /// 获取DataReader
        /// </summary>
        /// <returns></returns>
        public SqlDataReader GetDataReader()
        {
            try
            {
                // Closing the returned reader closes the connection too; on failure the connection
                // is closed before the error propagates.
                return this._sqlCmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch(Exception ex)
            {
                _Conn.Close();
                throw ex;
            }

        }

        public DataSet getData()
        {
            try
            {
                DataSet ds=new DataSet();
                using(SqlDataAdapter da=new SqlDataAdapter(this._sqlCmd))
                {
                    // Fill opens the connection if it is closed and loads every result set into
                    // its own table.
                    da.Fill(ds);
                }
                this._Conn.Close();
                return ds;
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                this._Conn.Close();
            }
        }

        public int Execute()
        {
            try
            {
                // Returns the number of rows the statement affected, e.g. 1 when one employee row
                // is updated.
                int RowNum=this._sqlCmd.ExecuteNonQuery();
                this._Conn.Close();
                return RowNum;
            }
            catch(Exception ex)
            {
                _Conn.Close();
                throw ex;
            }
            finally
            {
                this._Conn.Close();
            }

        }

        /// <param name="returnPk"></param>
        /// <returns></returns>
        public int Execute(bool returnPk)
        {
            if(!returnPk)
                return Execute();
            try
            {
                //return the primary key value
                this._sqlCmd.CommandText+="; select scope_identity() as [scope_identity]";
                // The appended select returns the identity created by this insert in the same
                // scope; ExecuteScalar yields it as a decimal, which Convert.ToInt32 turns into
                // the key.
                return Convert.ToInt32(this._sqlCmd.ExecuteScalar());
            }
            catch(Exception ex)
            {
                _Conn.Close();
                throw ex;
            }
            finally
            {
                this._Conn.Close();
            }

        }

        /// <summary>
        /// 取得ORACLE指定序列的下一个值
        /// </summary>
        /// <param name="SequenceName">序列的名字</param>
        /// <returns></returns>
        public int getNextSeqValue(string SequenceName)
        {
            // The name is joined into the text as given, e.g. "S" gives SELECT S.nextval from
            // dual; getData runs it and closes the connection.
            string sql="SELECT "+SequenceName+".nextval from dual";			//拼接SQL语句
            this._sqlCmd.CommandText=sql;
            DataSet ds=getData();						//查询下一个标识值
            return int.Parse(ds.Tables[0].Rows[0][0].ToString());		//把下一个标识值返回
        }

        /// <summary>
        /// Nothing is released here; each execute method closes the connection itself.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
