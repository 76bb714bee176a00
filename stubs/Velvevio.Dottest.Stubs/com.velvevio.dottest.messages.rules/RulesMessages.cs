// Stand-in for the engine protocol's rules messages: the rule ids with their clones and mappings,
// and the user and team rules (RuleWizard rules) the engine refreshes.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.rules
{
    [Serializable]
    public class MappingRequestMessage : AbstractMessage
    {
    }

    // The known rule ids (string), and the cloned and mapped rules (StringPair: rule id, original id).
    [Serializable]
    public class MappingResponseMessage : AbstractMessage
    {
        private bool _completedSuccessfully;
        private bool _mappingActive;
        private java.util.List _clonedRules = new java.util.ArrayList();
        private java.util.List _mappedRules = new java.util.ArrayList();
        private java.util.List _ruleIds = new java.util.ArrayList();

        public bool isCompletedSuccessfully()
        {
            return _completedSuccessfully;
        }

        public void setCompletedSuccessfully(bool completedSuccessfully)
        {
            _completedSuccessfully = completedSuccessfully;
        }

        public bool isMappingActive()
        {
            return _mappingActive;
        }

        public java.util.List getClonedRules()
        {
            return _clonedRules;
        }

        public java.util.List getMappedRules()
        {
            return _mappedRules;
        }

        public java.util.List getRuleIds()
        {
            return _ruleIds;
        }
    }

    [Serializable]
    public class RefreshRulesRequestMessage : AbstractProgressMessage
    {
    }

    // The user rules (UserRuleDescription) and team rules (TeamRuleDescription) found.
    [Serializable]
    public class RefreshRulesResponseMessage : AbstractMessage
    {
        private java.util.List _userPrimaryRules = new java.util.ArrayList();
        private java.util.List _userSecondaryRules = new java.util.ArrayList();
        private java.util.List _teamRules = new java.util.ArrayList();

        public java.util.List getUserPrimaryRules()
        {
            return _userPrimaryRules;
        }

        public java.util.List getUserSecondaryRules()
        {
            return _userSecondaryRules;
        }

        public java.util.List getTeamRules()
        {
            return _teamRules;
        }
    }

    // A rule: its id, the path of its rule file and its kind.
    [Serializable]
    public abstract class AbstractRuleDescription
    {
        private readonly string _id;
        private readonly string _path;
        private readonly string _kind;

        protected AbstractRuleDescription(string id, string path, string kind)
        {
            _id = id;
            _path = path;
            _kind = kind;
        }

        public string getId()
        {
            return _id;
        }

        public string getPath()
        {
            return _path;
        }

        public string getKind()
        {
            return _kind;
        }

        public override string ToString()
        {
            return _id;
        }
    }

    [Serializable]
    public class UserRuleDescription : AbstractRuleDescription
    {
        public UserRuleDescription(string id, string path, string kind)
            : base(id, path, kind)
        {
        }
    }

    [Serializable]
    public class TeamRuleDescription : AbstractRuleDescription
    {
        public TeamRuleDescription(string id, string path, string kind)
            : base(id, path, kind)
        {
        }
    }
}
