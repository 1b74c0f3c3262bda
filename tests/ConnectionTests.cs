/*
 * Checks how Connection.ConString picks its string: a preset WmsConstants value is returned as it
 * is, and otherwise the configured SqlconnPlatform value is returned and stored in the constant.
 */
extern alias Backend;
using System.Configuration;
using Backend::Utils;
using Backend::ZalviRo;
using Xunit;

[Collection("database")]
public class ConnectionTests
{
	private static readonly string Configured=ConfigurationManager.AppSettings["SqlconnPlatform"];

	[Fact]
	public void PresetConstantWinsOverConfiguration()
	{
		string kept=WmsConstants.SQL_CONN_PLATFORM;
		WmsConstants.SQL_CONN_PLATFORM="Data Source=preset.db";
		try
		{
			Assert.Equal("Data Source=preset.db", Connection.ConString());
		}
		finally
		{
			// Restored because the constant is static and shared by every test in the collection.
			WmsConstants.SQL_CONN_PLATFORM=kept;
		}
	}

	[Fact]
	public void ConfiguredStringIsReturnedAndKept()
	{
		// Cleared so ConString must fall back to configuration.
		WmsConstants.SQL_CONN_PLATFORM=null;
		Assert.Equal(Configured, Connection.ConString());
		Assert.Equal(Configured, WmsConstants.SQL_CONN_PLATFORM);
	}
}
