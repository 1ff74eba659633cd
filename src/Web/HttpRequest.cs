namespace TelriTra.Web
{
	/// <summary>
	/// A request as HttpListener read it; body is null when the request has none.
	/// </summary>
	class HttpRequest
	{
		public eRequestMethod method;
		public string requestUri;
		public byte[] body;
	}
}
