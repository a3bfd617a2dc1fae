namespace IBM.SystemUpdate.SUAP.Container
{
	/// <summary>
	///  valid return code for SUAP and UXSPI
	/// </summary>
	class UpdateReturnCode
	{
		public class Individual
		{
			public const int SUCCESS = 0;
			public const int NOT_APPLICABLE_TO_SYS_CONFIG = 11;
			public const int NOT_SELECTED = 12;
			public const int PRE_REQS_NOT_MET = 13;
			public const int FAILURE = 14;
		}

		public class UXSP
		{
			/// All invidual updates are successul.
			public const int SUCCESS = 0;
			/// UXSP or its individual updates not applicable to system configuration.
			public const int NOT_APPLICABLE_TO_SYS_CONFIG = 21;
			/// Pre-requisites not met for applying UXSP or its individual updates.
			public const int PRE_REQS_NOT_MET = 21;

			/// UXSP or its individual updates not selected to be applied.
			public const int NOT_SELECTED = 22;
			/// UXSP not aplicable to system configuration and one of the individual 
			/// updates is not selected to be applied.
			public const int NOT_APPLICABLE_TO_SYS_CONFIG_AND_NOT_SELECTED = 23;
			public const int NOT_APPLICABLE_TO_SYS_CONFIG_AND_PRE_REQS_NOT_MET_AND_NOT_SELECTED = 23;
			public const int PRE_REQS_NOT_MET_AND_NOT_SELECTED = 23;
			/// Unsuccessful updates. Results stored in respective log files.
			public const int FAILURE = 24;
		}

		/// <summary>
		/// Codes reported when a tool itself fails rather than an update.
		/// </summary>
		public class ToolError
		{
			public const int UXSPI_ERROR = 30;
			public const int UPDATE_CONTAINER_ERROR = 40;
		}
	}
}
