namespace Utils
{
	/// <summary>
	/// Constants shared by the application.
	/// </summary>
	public class WmsConstants
	{
		/// <summary>
		/// The platform's connection string; unset until a caller presets it or Connection.ConString
		/// keeps the configured one in it.
		/// </summary>
		public static string SQL_CONN_PLATFORM=null;
	}
}
