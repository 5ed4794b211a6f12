using RestSharp;

namespace SeiMobile.Core
{
	/// <summary>One RestClient for the app, on the filing server's address.</summary>
	public class SeiRestClient
	{
		public static readonly SeiRestClient Instance = new SeiRestClient();

		public RestClient RestClient { get; } = new RestClient(Constants.SERVER_URL);
	}
}
