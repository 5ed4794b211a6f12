using System;

namespace SeiMobile.Core
{
	public static class Constants
	{
		/// <summary>The filing server's address, from the SEI_SERVER_URL setting, read once.</summary>
		public static readonly string SERVER_URL = Environment.GetEnvironmentVariable("SEI_SERVER_URL") ?? "https://efiling.example/filer/";

		public const string SEI_INITIALIZATION = "SEI/Documents/SEI_Initialization";
	}
}
