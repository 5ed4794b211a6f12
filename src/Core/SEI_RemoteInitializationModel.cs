namespace SeiMobile.Core
{
	/// <summary>The server's answer to a login.</summary>
	public class SEI_RemoteInitializationModel
	{
		public bool IsValid { get; set; }
		public string Message { get; set; }
		public int PositionCount { get; set; }
		public int DocumentId { get; set; }
	}
}
