// Stand-in for the engine protocol's serializable test results: test suites, their tests, the
// cases of a parameterized test, and the failures of tests.
using System;

namespace com.velvevio.dottest.messages.results
{
    // What a suite and a test have alike: an id, a name and relations such as "pr" to ids, besides where it is.
    [Serializable]
    public abstract class SerializableTestElement : SerializableViolationLocation
    {
        private string _id;
        private string _name;
        private java.util.Hashtable _relations;

        public string getId()
        {
            return _id;
        }

        public void setId(string id)
        {
            _id = id;
        }

        public string getName()
        {
            return _name;
        }

        public void setName(string name)
        {
            _name = name;
        }

        public java.util.Hashtable getRelations()
        {
            return _relations;
        }

        public void setRelations(java.util.Hashtable relations)
        {
            _relations = relations;
        }
    }

    // A test class (fixture): its location, project and tests; relations are tags such as "pr" to ids.
    [Serializable]
    public class SerializableTestSuite : SerializableTestElement
    {
        private SerializableTest[] _children;

        public SerializableTest[] getChildren()
        {
            return _children;
        }

        public void setChildren(SerializableTest[] children)
        {
            _children = children;
        }
    }

    // A test of a suite; a parameterized test holds its cases as children. Status is the name of the test's status.
    [Serializable]
    public class SerializableTest : SerializableTestElement
    {
        private string _status;
        private long _executionTime;
        private SerializableTestSuite _parent;
        private SerializableTestCase[] _children;

        public string getStatus()
        {
            return _status;
        }

        public void setStatus(string status)
        {
            _status = status;
        }

        public long getExecutionTime()
        {
            return _executionTime;
        }

        public void setExecutionTime(long executionTime)
        {
            _executionTime = executionTime;
        }

        public SerializableTestSuite getParent()
        {
            return _parent;
        }

        public void setParent(SerializableTestSuite parent)
        {
            _parent = parent;
        }

        public SerializableTestCase[] getChildren()
        {
            return _children;
        }

        public void setChildren(SerializableTestCase[] children)
        {
            _children = children;
        }
    }

    // One case of a parameterized test.
    [Serializable]
    public class SerializableTestCase
    {
        private string _testCaseId;
        private string _name;
        private string _status;
        private long _executionTime;
        private SerializableTest _parent;

        public string getTestCaseId()
        {
            return _testCaseId;
        }

        public void setTestCaseId(string testCaseId)
        {
            _testCaseId = testCaseId;
        }

        public string getName()
        {
            return _name;
        }

        public void setName(string name)
        {
            _name = name;
        }

        public string getStatus()
        {
            return _status;
        }

        public void setStatus(string status)
        {
            _status = status;
        }

        public long getExecutionTime()
        {
            return _executionTime;
        }

        public void setExecutionTime(long executionTime)
        {
            _executionTime = executionTime;
        }

        public SerializableTest getParent()
        {
            return _parent;
        }

        public void setParent(SerializableTest parent)
        {
            _parent = parent;
        }
    }

    // A test that did not pass: the test (or case) id, its status and the exception it ended with,
    // as the converters of the unit-test results make them.
    [Serializable]
    public class SerializableExecutionViolation
    {
        private string _testCaseId;
        private string _message;
        private object _testStatus;
        private object _executionException;

        public string getTestCaseId()
        {
            return _testCaseId;
        }

        public void setTestCaseId(string testCaseId)
        {
            _testCaseId = testCaseId;
        }

        public string getMessage()
        {
            return _message;
        }

        public void setMessage(string message)
        {
            _message = message;
        }

        public void setTestStatus(object testStatus)
        {
            _testStatus = testStatus;
        }

        public void setExecutionException(object executionException)
        {
            _executionException = executionException;
        }
    }
}
