using System;
using RestSharp;
using SeiMobile.Core;

namespace SeiMobile.Droid
{
	/// <summary>
	/// Base of the screens that work on the filer's current document.
	/// </summary>
	public class MenuActivity : BaseActivity
	{
		/// <summary>
		/// Posts only the login and document id to the cover-page endpoint, which then saves
		/// nothing and answers the whole saved document. A request that fails, such as with no
		/// network, throws, so the caller's catch reports it.
		/// </summary>
		protected SEI_DataEntryModel GetDataFromServer()
		{
			LocalData data = null;
			using (var db = new Database(Database.DatabaseFilePath))
			{
				data = db.GetLocalData();
			}
			var request = new RestRequest("SEI/Documents/SEI_CoverPageDataEntry", Method.POST);
			request.AddParameter("UserName", data.UserName);
			request.AddParameter("Password", data.Password);
			request.AddParameter("SystemTime", DateTime.Now);
			request.AddParameter("DocumentId", data.CurrentDocumentId);
			var response = SeiRestClient.Instance.RestClient.Execute<SEI_DataEntryModel>(request);
			if (response.ErrorException != null)
				throw response.ErrorException;
			return response.Data;
		}
	}
}
