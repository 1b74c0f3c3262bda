using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace ZalviRo 
{
	/// <summary>
	/// BaseModel 的摘要说明。
	/// </summary>
	public abstract class BaseModel
	{
		protected internal int _id;     //主键
		internal int custOperFlag = 0;  //自定义的操作标志
		protected BaseModel_Imp model_imp;

		///cmd parameter
		protected internal object[] cmdParameters=new object[10];
		
		/// <summary>
		/// BaseModel 的构造(Constructors function)
		/// </summary>
		public BaseModel()
		{
			//get Model_Imp obj
			getImp();

		}

		/// <summary>
		/// cmd parameter
		/// </summary>
		public object[] CmdParameters
		{
			get{return cmdParameters;}	
		}
		
		/// <summary>
		/// 添加记录
		/// </summary>
		public int Add()
		{
			return model_imp.Add(this);
		}

		/// <summary>
		/// 更新记录
		/// </summary>
		public int Update()
		{
			return model_imp.Update(this);
		}

		/// <summary>
		/// 删除记录
		/// </summary>
		public int Delete()
		{
			return model_imp.Delete(this);
		}

		/// <summary>
		/// 主键
		/// </summary>
		public int ID
		{
			set
			{
				_id=	value;
			}
			get
			{
				return _id;
			}
		}

		/// <summary>
		/// 查询结果集
		/// </summary>
		/// <returns></returns>
		public DataSet QueryActived()
		{
			return model_imp.QueryActived();
		}

		/// <summary>
		/// 带条件的查询结果集
		/// </summary>
		/// <returns></returns>
		public DataSet Query(BaseModel exampleObj)
		{
			return model_imp.Query(exampleObj);
		}

		/// <summary>
		/// (重载)，查询结果集
		/// </summary>
		/// <returns></returns>
		public DataSet Query()
		{
			return model_imp.Query();
		}

		/// <summary>
		/// 基于自定义的访问
		/// </summary>
		/// <remarks>继承类可以通过custOper_Flag规定不同的操作类型</remarks>
		/// <param name="custOperFlag">自定义的操作类型</param>
		/// <returns>DataSet</returns>
		protected DataSet CustQuery(int custOperFlag)
		{
			this.custOperFlag = custOperFlag;
			return model_imp.CustQuery(this);
		}

		/// <summary>
		/// 基于自定义的访问
		/// </summary>
		/// <remarks>"自定义"的操作类型，如：转移、继承、分离。。。</remarks>
		/// <param name="custOperFlag">自定义的操作类型</param>
		/// <returns></returns>
		protected int CustOper(int custOperFlag)
		{
			this.custOperFlag = custOperFlag;
			return model_imp.CustOper(this);
		}
		public void getModel()
		{
			this.custOperFlag = 0;
			model_imp.getModel(this);
		}

		public void getModel(int custOperFlag)
		{
			this.custOperFlag = custOperFlag;
			model_imp.getModel(this);
		}

		protected virtual void getImp()
		{
		 	// Every model gets Log_Imp unless a subclass overrides this; it is called from the
		 	// constructor, before subclass fields initialise.
			model_imp=new Log_Imp();
		}
	}
}
