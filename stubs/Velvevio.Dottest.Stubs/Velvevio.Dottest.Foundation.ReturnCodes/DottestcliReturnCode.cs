// Stand-in for the maker's process return codes: the code dottestcli exits with.
using System;

namespace Velvevio.Dottest.Foundation.ReturnCodes
{
    public enum DottestcliReturnCodes
    {
        Success = 0,
        ViolationsFound = 1,
        InvalidCommandLine = 2,
        NotLicensed = 3,
        CriticalError = 4,
        DOTTESTCLI_TEST_IMPACT_CRITICAL_ERROR = 5,
        UnhandledException = 6
    }

    public sealed class DottestcliReturnCode
    {
        public static DottestcliReturnCode Instance { get; } = new DottestcliReturnCode();

        public DottestcliReturnCodes ReturnCode { get; private set; }

        // The report callback, when given, is told the code that is now in force.
        public void SetReturnCode(DottestcliReturnCodes code, Action<string> report = null)
        {
            ReturnCode = code;
            report?.Invoke("Return code set to " + code + " (" + (int)code + ")");
        }
    }
}
