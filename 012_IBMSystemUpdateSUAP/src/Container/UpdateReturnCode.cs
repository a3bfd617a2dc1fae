/*
 * Defines the tool's integer exit codes as constants grouped in nested classes: Individual, UXSP,
 * ToolError and UXSPIInstallRcode. Success is 0 in the Individual, UXSP and UXSPIInstallRcode
 * groups.
 */
namespace IBM.SystemUpdate.SUAP.Container
{
    /// <summary>
    /// This method defines the return code of Update tool 
    /// </summary>
    class UpdateReturnCode
    {
        public UpdateReturnCode()
        {
        }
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
            public const int SUCCESS = 0;
            /// <summary>
            /// This and PRE_REQS_NOT_MET share the value 21, so the code alone cannot tell these
            /// two cases apart.
            /// </summary>
            public const int NOT_APPLICABLE_TO_SYS_CONFIG = 21;
            public const int PRE_REQS_NOT_MET = 21;
            public const int NOT_SELECTED = 22;

            /// <summary>
            /// All three combined cases map to 23.
            /// </summary>
            public const int NOT_APPLICABLE_TO_SYS_CONFIG_AND_NOT_SELECTED = 23;

            public const int NOT_APPLICABLE_TO_SYS_CONFIG_AND_PRE_REQS_NOT_MET_AND_NOT_SELECTED = 23;
            public const int PRE_REQS_NOT_MET_AND_NOT_SELECTED = 23;

            public const int FAILURE = 24;
        }

        public class ToolError
        {
            public const int UXSPI_ERROR = 30;
            public const int UPDATE_CONTAINER_ERROR = 40;
        }

        public class UXSPIInstallRcode
        {
            public const int UXSPI_SUCCESS = 0;
            public const int UXSPI_NOT_APPLICABLE_TO_SYS_CONFIG = 171;
            public const int UXSPI_PREREQUISITE_NOT_MEET = 172;
        }
    }
}
