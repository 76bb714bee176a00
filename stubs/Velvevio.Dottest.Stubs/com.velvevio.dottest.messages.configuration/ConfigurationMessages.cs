// Stand-in for the engine protocol's test configuration messages: the configurations asked for by
// URL, and the engine's answer with each configuration's properties.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.configuration
{
    // The configurations to load (URLs such as builtin://Name), and the folders to find them in.
    [Serializable]
    public class TestConfigurationsRequestMessage : AbstractProgressMessage
    {
        private string _builtinConfigsDir;
        private readonly java.util.List _userConfigsDir = new java.util.ArrayList();
        private readonly java.util.List _configurationUrls = new java.util.ArrayList();

        public string getBuiltinConfigsDir()
        {
            return _builtinConfigsDir;
        }

        public void setBuiltinConfigsDir(string builtinConfigsDir)
        {
            _builtinConfigsDir = builtinConfigsDir;
        }

        public java.util.List getUserConfigsDir()
        {
            return _userConfigsDir;
        }

        public java.util.List getConfigurationUrls()
        {
            return _configurationUrls;
        }
    }

    // The loaded configurations (TestConfigurationMessagePart); where one was not found, the names
    // of all available configurations instead.
    [Serializable]
    public class TestConfigurationsResponseMessage : AbstractMessage
    {
        private bool _dtpTeamProviderMisconfigured;
        private string _dtpTeamProviderMisconfiguredMessage;
        private java.util.Map _ruleIdToProviderMapping = new java.util.HashMap();
        private java.util.List _allAvailableConfigurations = new java.util.ArrayList();
        private java.util.List _configurations = new java.util.ArrayList();

        public bool getDtpTeamProviderMisconfigured()
        {
            return _dtpTeamProviderMisconfigured;
        }

        public string getDtpTeamProviderMisconfiguredMessage()
        {
            return _dtpTeamProviderMisconfiguredMessage;
        }

        // Rule id to the id of the rules provider it comes from.
        public java.util.Map getRuleIdToProviderMapping()
        {
            return _ruleIdToProviderMapping;
        }

        public java.util.List getAllAvailableConfigurations()
        {
            return _allAvailableConfigurations;
        }

        public java.util.List getConfigurations()
        {
            return _configurations;
        }
    }

    // One test configuration: its name and its properties.
    [Serializable]
    public class TestConfigurationMessagePart
    {
        private readonly string _name;
        private java.util.Properties _properties;

        public TestConfigurationMessagePart(string name, java.util.Properties properties)
        {
            _name = name;
            _properties = properties;
        }

        public string getName()
        {
            return _name;
        }

        public java.util.Properties getProperties()
        {
            return _properties;
        }

        public void setProperties(java.util.Properties properties)
        {
            _properties = properties;
        }
    }
}
