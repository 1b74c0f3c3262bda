/*
 * Runs a model's database operations by storing the model and an operation code in fields, letting
 * a subclass's CmdPrepare turn that state into SQL text and parameters, and executing the command
 * through Execution. Built-in operations set _op_flag (1 add, 2 update, 3 delete, 4 one model, 5
 * list, 6 by example, 7 active rows, 8 highest ID, 9 count). Custom operations copy the model's
 * custOperFlag into _cust_op_flag. The private Execute helpers call CmdPrepare and then reset the
 * flags to 0, so each entry point sets its flag just before calling a helper.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
namespace ZalviRo 
{
    /// <summary>
    /// BaseModel_Imp 的摘要说明。
    /// </summary>
    public class BaseModel_Imp
    {
        /// <summary>
        /// Zero means no built-in operation; subclasses switch on this value in CmdPrepare.
        /// </summary>
        protected int _op_flag; //_op_flag define
        protected int _cust_op_flag; //自定义的操作类型标志
        /// <summary>
        /// The model the last operation worked on; CmdPrepare casts it to read field values.
        /// QueryActived, Query(), QueryCount and getPk do not set it, so they see whatever model
        /// the previous call left.
        /// </summary>
        protected BaseModel modelObj;
        /// <summary>
        /// Inclusive row-number bounds for paged list queries; the list query in Log_base_Imp pages
        /// only when rownumEnd is above 0.
        /// </summary>
        protected int _rownumStart;
        protected int _rownumEnd;
        protected int _totalCount;
        protected string _strSql = "";
        /// <summary>
        /// BaseModel_Imp
        /// </summary>
        public BaseModel_Imp()
        {
        }
        #region base database operation

        /// <summary>
        /// Add Record
        /// </summary>
        /// <param name="obj">BaseModel</param>
        protected internal int Add(BaseModel obj)
        {
            this.modelObj = obj;
            // Code 1 makes ExecuteNoneQuery run the insert with Execute(true), store the new
            // identity in the model's _id and return it instead of a row count.
            _op_flag = 1;                  //add
            return ExecuteNoneQuery();
        }

        /// <summary>
        /// Update Record
        /// </summary>
        /// <param name="obj">BaseModel</param>
        protected internal int Update(BaseModel obj)
        {
            this.modelObj = obj;
            _op_flag = 2;                  //update
            return ExecuteNoneQuery();
        }

        
         /// <summary>
         /// Delete Record
         /// </summary>
         /// <param name="obj">BaseModel</param>
        protected internal int Delete(BaseModel obj)
        {
            this.modelObj = obj;
            _op_flag = 3;                  //delete
            return ExecuteNoneQuery();
        }

         /// <summary>
         /// Query DataSet
         /// </summary>
         /// <param name="exampleObj">BaseModel</param>
         /// <returns></returns>
        protected internal DataSet Query(BaseModel exampleObj)
        {
            this.modelObj = exampleObj;
            _op_flag = 6;                 
            return ExecuteDsQuery();
        }

         /// <summary>
         /// Active Record
         /// </summary>
         /// <returns>DataSet</returns>
        protected internal DataSet QueryActived()
        {
            this._op_flag = 7;
            return ExecuteDsQuery();
        }

        /// <summary>
        /// Count Record
        /// </summary>
        /// <returns></returns>
        public DataSet QueryCount()
        {
            this._op_flag = 9;
            return ExecuteDsQuery();
        }

        protected internal DataSet Query()
        {
            // Code 5 returns the whole list or, when rownumEnd is above 0, one page bounded by
            // rownumStart and rownumEnd.
            this._op_flag = 5;
            return ExecuteDsQuery();
        }

        /// <summary>
        /// 基于自定义sql语句的查询
        /// </summary>
        /// <param name="strSql">自定义的Sql语句</param>
        /// <returns></returns>
        protected internal DataSet CustQuery(string strSql)
        {
            this._strSql = strSql;
            // Runs the given SQL on a freshly opened connection; getData closes that connection
            // before returning.
            return new Execution(_strSql).getData();
        }

        //在一些场景里我们要求可以向CustQuery这个方法传入我们自己建立的sqlConnection
        protected internal DataSet CustQuery(string strSql, System.Data.SqlClient.SqlConnection conn)
        {
            this._strSql = strSql;
            return new Execution(_strSql, conn).getData();
        }
        protected internal DataSet CustQuery(BaseModel exampleObj)
        {
            this.modelObj = exampleObj;
            // Only the custom code is set here; _op_flag keeps its current value, normally 0 after
            // the last helper reset it.
            this._cust_op_flag = exampleObj.custOperFlag;
            return ExecuteDsQuery();
        }

        /// <summary>
        /// 用自定义的方式对数据库进行操作
        /// </summary>
        /// <param name="exampleObj">更新的对象</param>
        /// <returns>操作成功后的行数</returns>
        protected internal int CustOper(BaseModel exampleObj)
        {
            this.modelObj = exampleObj;
            this._cust_op_flag = exampleObj.custOperFlag;
            return ExecuteNoneQuery();
        }

        /// <summary>
        /// 读取具体的Model对象
        /// </summary>
        /// <param name="obj">BaseModel</param>
        internal void getModel(BaseModel obj)
        {
            this.modelObj = obj;
            // A nonzero custom code selects a subclass-defined lookup; otherwise code 4 fetches
            // the row by the model's ID.
            if(obj.custOperFlag!=0)
            {
                _cust_op_flag = obj.custOperFlag;
            }
            else
            {
                //非自定义操作
                _op_flag = 4;              
            }
           
            // The reader is opened with CloseConnection, and is closed here whether or not
            // Assem_Model found a row.
            SqlDataReader reader = ExecuteRdQuery();
            try
            {
                Assem_Model(reader, obj);
            }
            finally
            {
                reader.Close();
            }

        }

        /// <summary>
        /// Assem_Model
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="obj">BaseModel</param>
        protected virtual void Assem_Model(SqlDataReader reader, BaseModel obj)
        {
        }

        /// <summary>
        /// CmdPrepare
        /// </summary>
        /// <param name="sqlCmd"></param>
        protected virtual void CmdPrepare(SqlCommand sqlCmd)
        {
        }

        //根据操作类型调用execution执行处理SQL语句并执行
        private int ExecuteNoneQuery()
        {
            using (Execution execution = new Execution())
            {
                CmdPrepare(execution.SqlCmd);
                // When CmdPrepare sets no SQL, nothing runs and the result is 0.
                if (execution.SqlCmd.CommandText.Length == 0)
                {
                    return 0;
                }
                int n;
                // For inserts, Execute(true) appends a scope_identity select and returns the new
                // key, e.g. 57, which becomes the model's _id and the result.
                if (_op_flag == 1)
                {
                    modelObj.custOperFlag = 0;
                    modelObj._id = execution.Execute(true);
                    n = modelObj._id;
                }
                else 
                {
                    n = execution.Execute();
                }
                this._cust_op_flag = 0;//restore it 
                this._op_flag = 0;
                return n;
            }
        }

        //根据操作类型调用execution执行处理SQL语句并执行,返回DataReader
        private SqlDataReader ExecuteRdQuery()
        {
            // Execution.Dispose does nothing, so leaving this block keeps the connection open; the
            // reader's CloseConnection behaviour closes it when getModel closes the reader.
            using (Execution execution = new Execution())
            {
                CmdPrepare(execution.SqlCmd);
                this._cust_op_flag = 0;
                this._op_flag = 0;
                return execution.GetDataReader();
            }
        }

        //根据操作类型调用execution执行处理SQL语句并执行,返回Dataset
        private DataSet ExecuteDsQuery()
        {
            Execution execution = new Execution();
            try
            {
                // CmdPrepare must read the flags before they are reset on the next lines.
                CmdPrepare(execution.SqlCmd);
                this._cust_op_flag = 0;
                this._op_flag = 0;
                if (execution.SqlCmd.CommandText.Length == 0)
                {
                    return null;
                }
                return execution.getData();         //返回查询结果
            }
            finally
            {
                execution.Dispose();
            }
        }

        /// <summary>
        /// GetSequence From Oracle Database
        /// </summary>
        /// <param name="SequenceName"></param>
        /// <returns></returns>
        protected int getSequence(string SequenceName)
        {
            using(Execution execution=new Execution())
            {
                // Delegates to Execution, which builds the sequence query from the name and parses
                // the first cell as an int.
                return execution.getNextSeqValue(SequenceName);
            }
        }

        /// <summary>
        /// Get Next Pk
        /// </summary>
        /// <returns></returns>
        protected int getPk()
        {
            // In Log_base_Imp code 8 selects MAX(ID) of active rows; on an empty table MAX gives
            // NULL, whose text is empty, so the result is 0, while a top ID of 42 gives 42.
            this._op_flag = 8;
            string val = ExecuteDsQuery().Tables[0].Rows[0][0].ToString();
            return val != string.Empty ? Convert.ToInt32(val) : 0;
        }

        /// <summary>
        /// Only strings are changed: an empty string becomes DBNull.Value so the column stores
        /// NULL; ints, bools and null references pass through unchanged.
        /// </summary>
        protected object VerifyDbnull(object obj)
        {
            if (obj is string)
            {
                return (string)obj == string.Empty ? DBNull.Value : obj;
            }
            return obj;
        }

        /// <summary>
        /// First row number of the requested page, counted from 1 in Log_base_Imp's ROW_NUMBER
        /// query.
        /// </summary>
        protected internal int rownumStart
        {
            set
            {
               _rownumStart  = value;
            }
            get
            {
                return _rownumStart;
            }
        }

        /// <summary>
        /// Last row number of the page, inclusive; 0 turns paging off for the list query.
        /// </summary>
        protected internal int rownumEnd
        {
            set
            {
                _rownumEnd = value;
            }
            get
            {
                return _rownumEnd;
            }
        }
        #endregion
    }
}
