// Stand-in for the engine protocol's serializable violations: coding standards violations, and
// flow analysis violations with their paths of element descriptors.
using System;

namespace com.velvevio.dottest.messages.results
{
    /// <summary>
    /// Plain serializable data holders: each setter stores its argument as given, with no check or
    /// copy, so arrays, maps and locations stay shared with the caller, and each getter returns the
    /// stored value unchanged. A flow analysis violation keeps the base violation's message, rule
    /// id, namespace and location, and adds separate cause and result locations, attribute and
    /// tracked-variable maps, and an array of element descriptors. Each descriptor can hold child
    /// descriptors of the same type, which makes a tree of path elements, and an array of
    /// annotations, each a message with a kind.
    /// </summary>
    [Serializable]
    public class SerializableViolation
    {
        private string _message;
        private string _ruleId;
        private string _namespace;
        private SerializableViolationLocation _location;

        public string getMessage()
        {
            return _message;
        }

        public void setMessage(string message)
        {
            _message = message;
        }

        public string getRuleId()
        {
            return _ruleId;
        }

        public void setRuleId(string ruleId)
        {
            _ruleId = ruleId;
        }

        public void setNamespace(string @namespace)
        {
            _namespace = @namespace;
        }

        public SerializableViolationLocation getLocation()
        {
            return _location;
        }

        public void setLocation(SerializableViolationLocation location)
        {
            _location = location;
        }
    }

    // A source range (lines and line offsets), and the project of its file where known.
    [Serializable]
    public class SerializableViolationLocation
    {
        private string _file;
        private int _startingLine;
        private int _startingLineOffset;
        private int _endingLine;
        private int _endingLineOffset;
        private string _projectName;
        private string _projectId;
        private string _projectPath;
        private string _projectRelativePath;
        private string _projectDir;

        public string getFile()
        {
            return _file;
        }

        public void setFile(string file)
        {
            _file = file;
        }

        public int getStartingLine()
        {
            return _startingLine;
        }

        public void setStartingLine(int startingLine)
        {
            _startingLine = startingLine;
        }

        public int getStartingLineOffset()
        {
            return _startingLineOffset;
        }

        public void setStartingLineOffset(int startingLineOffset)
        {
            _startingLineOffset = startingLineOffset;
        }

        public int getEndingLine()
        {
            return _endingLine;
        }

        public void setEndingLine(int endingLine)
        {
            _endingLine = endingLine;
        }

        public int getEndingLineOffset()
        {
            return _endingLineOffset;
        }

        public void setEndingLineOffset(int endingLineOffset)
        {
            _endingLineOffset = endingLineOffset;
        }

        public string getProjectName()
        {
            return _projectName;
        }

        public void setProjectName(string projectName)
        {
            _projectName = projectName;
        }

        public string getProjectId()
        {
            return _projectId;
        }

        public void setProjectId(string projectId)
        {
            _projectId = projectId;
        }

        public string getProjectPath()
        {
            return _projectPath;
        }

        public void setProjectPath(string projectPath)
        {
            _projectPath = projectPath;
        }

        public string getProjectRelativePath()
        {
            return _projectRelativePath;
        }

        public void setProjectRelativePath(string projectRelativePath)
        {
            _projectRelativePath = projectRelativePath;
        }

        public string getProjectDir()
        {
            return _projectDir;
        }

        public void setProjectDir(string projectDir)
        {
            _projectDir = projectDir;
        }
    }

    // A flow analysis violation: message, rule id and namespace as any violation, and its cause,
    // result and the path between them.
    [Serializable]
    public class FlowAnalysisSerializableViolation : SerializableViolation
    {
        private string _violationId;
        private string _analyzerId;
        private SerializableMap _attributes;
        private SerializableViolationLocation _causeLocation;
        private string _causeMessage;
        private FlowAnalysisSerializableElementDescriptor[] _elementDescriptors;
        private string _languageId;
        private string _pointMessage;
        private SerializableViolationLocation _resultLocation;
        private string _ruleHiddenMessage;
        private string _ruleImportantPointMessage;
        private SerializableMap _trackedVariablesMessages;
        private string _flowPathDescription;

        public void setViolationId(string violationId)
        {
            _violationId = violationId;
        }

        public void setAnalyzerId(string analyzerId)
        {
            _analyzerId = analyzerId;
        }

        public SerializableMap getAttributes()
        {
            return _attributes;
        }

        public void setAttributes(SerializableMap attributes)
        {
            _attributes = attributes;
        }

        public void setCauseLocation(SerializableViolationLocation causeLocation)
        {
            _causeLocation = causeLocation;
        }

        public void setCauseMessage(string causeMessage)
        {
            _causeMessage = causeMessage;
        }

        public void setElementDescriptors(FlowAnalysisSerializableElementDescriptor[] elementDescriptors)
        {
            _elementDescriptors = elementDescriptors;
        }

        public void setLanguageId(string languageId)
        {
            _languageId = languageId;
        }

        public void setPointMessage(string pointMessage)
        {
            _pointMessage = pointMessage;
        }

        public SerializableViolationLocation getResultLocation()
        {
            return _resultLocation;
        }

        public void setResultLocation(SerializableViolationLocation resultLocation)
        {
            _resultLocation = resultLocation;
        }

        public void setRuleHiddenMessage(string ruleHiddenMessage)
        {
            _ruleHiddenMessage = ruleHiddenMessage;
        }

        public void setRuleImportantPointMessage(string ruleImportantPointMessage)
        {
            _ruleImportantPointMessage = ruleImportantPointMessage;
        }

        public void setTrackedVariablesMessages(SerializableMap trackedVariablesMessages)
        {
            _trackedVariablesMessages = trackedVariablesMessages;
        }

        public void setFlowPathDescription(string flowPathDescription)
        {
            _flowPathDescription = flowPathDescription;
        }
    }

    // An element of a flow analysis path, with its nested elements.
    [Serializable]
    public class FlowAnalysisSerializableElementDescriptor
    {
        private SerializableMap _attributes;
        private FlowAnalysisSerializableElementDescriptor[] _children;
        private SerializablePathElementAnnotation[] _annotations;
        private string _description;
        private bool _important;
        private string _kind;
        private SerializableViolationLocation _location;
        private SerializableMap _properties;
        private string _throwingMethod;
        private string _thrownTypes;
        private string _type;

        public SerializableMap getAttributes()
        {
            return _attributes;
        }

        public void setAttributes(SerializableMap attributes)
        {
            _attributes = attributes;
        }

        public FlowAnalysisSerializableElementDescriptor[] getChildren()
        {
            return _children;
        }

        public void setChildren(FlowAnalysisSerializableElementDescriptor[] children)
        {
            _children = children;
        }

        public void setAnnotations(SerializablePathElementAnnotation[] annotations)
        {
            _annotations = annotations;
        }

        public void setDescription(string description)
        {
            _description = description;
        }

        public void setImportant(bool important)
        {
            _important = important;
        }

        public string getKind()
        {
            return _kind;
        }

        public void setKind(string kind)
        {
            _kind = kind;
        }

        public SerializableViolationLocation getLocation()
        {
            return _location;
        }

        public void setLocation(SerializableViolationLocation location)
        {
            _location = location;
        }

        public SerializableMap getProperties()
        {
            return _properties;
        }

        public void setProperties(SerializableMap properties)
        {
            _properties = properties;
        }

        public void setThrowingMethod(string throwingMethod)
        {
            _throwingMethod = throwingMethod;
        }

        public void setThrownTypes(string thrownTypes)
        {
            _thrownTypes = thrownTypes;
        }

        public void setType(string type)
        {
            _type = type;
        }
    }

    [Serializable]
    public class SerializablePathElementAnnotation
    {
        private string _message;
        private string _kind;

        public string getMessage()
        {
            return _message;
        }

        public void setMessage(string message)
        {
            _message = message;
        }

        public string getKind()
        {
            return _kind;
        }

        public void setKind(string kind)
        {
            _kind = kind;
        }
    }
}
