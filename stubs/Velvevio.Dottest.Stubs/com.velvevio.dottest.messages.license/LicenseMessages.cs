// Stand-in for the engine protocol's licence messages: whether a feature is licensed (and the
// parallel jobs the licence allows), the EULA status and the machine id.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.license
{
    [Serializable]
    public abstract class AbstractLicenseRequest : AbstractProgressMessage
    {
        // The feature's name as the console shows it.
        public abstract string getRequestedLicensedFeatureName();
    }

    [Serializable]
    public abstract class AbstractLicenseResponse : AbstractMessage
    {
        private bool _licensed;
        private int _maxParallelJobsLimit;

        public bool isLicensed()
        {
            return _licensed;
        }

        public void setLicensed(bool licensed)
        {
            _licensed = licensed;
        }

        public int getMaxParallelJobsLimit()
        {
            return _maxParallelJobsLimit;
        }
    }

    [Serializable]
    public class CodingStandardsLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "Coding Standards";
    }

    [Serializable]
    public class CodingStandardsLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class FlowAnalysisLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "Flow Analysis";
    }

    [Serializable]
    public class FlowAnalysisLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class DotTestLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "dotTEST";
    }

    [Serializable]
    public class DotTestLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class DotTestUnitTestLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "Unit Testing";
    }

    [Serializable]
    public class DotTestUnitTestLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class DotTestCoverageLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "Coverage";
    }

    [Serializable]
    public class DotTestCoverageLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class DotTestOwaspRulesLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "OWASP Rules";
    }

    [Serializable]
    public class DotTestOwaspRulesLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class DotTestPciDssRulesLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "PCI DSS Rules";
    }

    [Serializable]
    public class DotTestPciDssRulesLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class DotTestDisaStigRulesLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "DISA STIG Rules";
    }

    [Serializable]
    public class DotTestDisaStigRulesLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class DotTestSecurityRulesLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "Security Rules";
    }

    [Serializable]
    public class DotTestSecurityRulesLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class DotTestCweRulesLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "CWE Rules";
    }

    [Serializable]
    public class DotTestCweRulesLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class DotTestAutomationLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "Automation";
    }

    [Serializable]
    public class DotTestAutomationLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class DotTestDesktopCommandLineLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "Desktop Command Line";
    }

    [Serializable]
    public class DotTestDesktopCommandLineLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class DotTestDtpLicenseRequest : AbstractLicenseRequest
    {
        public override string getRequestedLicensedFeatureName() => "DTP";
    }

    [Serializable]
    public class DotTestDtpLicenseResponse : AbstractLicenseResponse
    {
    }

    [Serializable]
    public class EulaStatusRequest : AbstractMessage
    {
        private string _installDir;

        public void setInstallDir(string installDir)
        {
            _installDir = installDir;
        }
    }

    [Serializable]
    public class EulaStatusResponse : AbstractMessage
    {
        private bool _isEulaAccepted;

        public bool getIsEulaAccepted()
        {
            return _isEulaAccepted;
        }
    }

    [Serializable]
    public class MachineIdRequestMessage : AbstractProgressMessage
    {
    }

    // The machine id the licence is bound to, and the environment it was computed in.
    [Serializable]
    public class MachineIdResponseMessage : AbstractMessage
    {
        private string _machineId;
        private string _env;

        public string getMachineId()
        {
            return _machineId;
        }

        public void setMachineId(string machineId)
        {
            _machineId = machineId;
        }

        public string getEnv()
        {
            return _env;
        }

        public void setEnv(string env)
        {
            _env = env;
        }
    }
}
