using TelriTra.Web;

namespace TelriTra
{
	/// <summary>
	/// The bot that the app carries: AppCreated starts the web application that serves the
	/// tester, and Dispose stops it.
	/// </summary>
	public class TestBot : iTestBot
	{
		public void AppCreated()
		{
			m_webApplication = new WebApplication();
		}

		public void Dispose()
		{
			if ( null != m_webApplication )
				m_webApplication.Dispose();
		}

		WebApplication m_webApplication;
	}
}
