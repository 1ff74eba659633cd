using System;

namespace TelriTra
{
	/// This interface must be implemented by any DEVICE connector
	public interface iTestBot : IDisposable
	{
		/// Called when new Silverlight application instance is created
		void AppCreated();
	}
}
