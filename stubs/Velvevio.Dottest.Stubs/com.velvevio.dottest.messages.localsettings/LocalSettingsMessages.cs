// Stand-in for the engine protocol's settings messages: the local settings the engine merges from
// files and the command line, their validation rules, -showsettings output, anonymization of
// sensitive settings, added properties and password encoding.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.localsettings
{
    // The settings files to read, and the settings and properties (StringPair) of the command line.
    [Serializable]
    public class LocalSettingsRequestMessage : AbstractProgressMessage
    {
        private readonly java.util.List _localSettingsFiles = new java.util.ArrayList();
        private readonly java.util.List _commandLineSettings = new java.util.ArrayList();
        private readonly java.util.List _commandLineProperties = new java.util.ArrayList();

        public java.util.List getLocalSettingsFiles()
        {
            return _localSettingsFiles;
        }

        public java.util.List getCommandLineSettings()
        {
            return _commandLineSettings;
        }

        public java.util.List getCommandLineProperties()
        {
            return _commandLineProperties;
        }
    }

    // The merged settings, in the .properties format.
    [Serializable]
    public class LocalSettingsResponseMessage : AbstractMessage
    {
        private byte[] _localSettings;

        public byte[] getLocalSettings()
        {
            return _localSettings;
        }

        public void setLocalSettings(byte[] localSettings)
        {
            _localSettings = localSettings;
        }
    }

    // The settings' validation rules, by setting key.
    [Serializable]
    public class LocalSettingsValidatorMessage : AbstractMessage
    {
        private java.util.Map _properties = new java.util.HashMap();

        public java.util.Map getProperties()
        {
            return _properties;
        }

        public void setProperties(java.util.Map properties)
        {
            _properties = properties;
        }

        public void AddRule(string key, string value)
        {
            if (_properties == null)
            {
                _properties = new java.util.HashMap();
            }
            _properties.put(key, value);
        }
    }

    // The settings in force, as -showsettings prints them.
    [Serializable]
    public class ShowsettingsContentMessage : AbstractMessage
    {
        private readonly string _content;

        public ShowsettingsContentMessage(string content)
        {
            _content = content;
        }

        public string getContent()
        {
            return _content;
        }
    }

    // Command-line settings and values to hide sensitive parts of before they are shown or logged.
    [Serializable]
    public class SensitiveSettingsAnonymizeRequestMessage : AbstractProgressMessage
    {
        private readonly java.util.List _settings = new java.util.ArrayList();
        private readonly java.util.List _values = new java.util.ArrayList();

        public java.util.List getSettings()
        {
            return _settings;
        }

        public java.util.List getValues()
        {
            return _values;
        }
    }

    // The same settings and values, in the same order, anonymized.
    [Serializable]
    public class SensitiveSettingsAnonymizeResponseMessage : AbstractMessage
    {
        private java.util.List _settings = new java.util.ArrayList();
        private java.util.List _values = new java.util.ArrayList();

        public java.util.List getSettings()
        {
            return _settings;
        }

        public java.util.List getValues()
        {
            return _values;
        }
    }

    [Serializable]
    public class AddPropertyMessage : AbstractMessage
    {
        private readonly string _key;
        private readonly string _value;
        private readonly bool _override;

        public AddPropertyMessage(string key, string value, bool @override)
        {
            _key = key;
            _value = value;
            _override = @override;
        }

        public string getKey()
        {
            return _key;
        }

        public string getValue()
        {
            return _value;
        }

        // Whether the value replaces one the engine already has.
        public bool isOverride()
        {
            return _override;
        }
    }

    [Serializable]
    public class EncodePassRequestMessage : AbstractProgressMessage
    {
        private readonly string _password;

        public EncodePassRequestMessage(string password)
        {
            _password = password;
        }

        public string getPassword()
        {
            return _password;
        }
    }

    [Serializable]
    public class EncodePassResponseMessage : AbstractMessage
    {
        private string _password;

        public string getPassword()
        {
            return _password;
        }

        public void setPassword(string password)
        {
            _password = password;
        }
    }
}
