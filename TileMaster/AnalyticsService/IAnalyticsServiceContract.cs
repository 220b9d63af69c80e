/*
 * Declares the asynchronous client contract for the analytics LogItem call. BeginLogItem sends one
 * report of the app, licence, device, region, keyboard and session count, and EndLogItem yields
 * the AnalyticResponse.
 */
namespace TileMaster.AnalyticsService {
	
	
	[System.ServiceModel.ServiceContractAttribute(ConfigurationName="AnalyticsService.IAnalyticsServiceContract")]
	public interface IAnalyticsServiceContract {
		
		[System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAnalyticsServiceContract/LogItem", ReplyAction="http://tempuri.org/IAnalyticsServiceContract/LogItemResponse")]
		System.IAsyncResult BeginLogItem(string appTitle, string version, string licence, string deviceUniqueID, string deviceModel, string region, bool qwerty, string sessions, System.AsyncCallback callback, object asyncState);
		
		/// <summary>
		/// Takes the IAsyncResult that BeginLogItem returned.
		/// </summary>
		AnalyticResponse EndLogItem(System.IAsyncResult result);
	}
}
