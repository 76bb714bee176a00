// Stand-in for the engine protocol's scope messages: the request names a file listing the candidate
// source files (one ProjectFileTestableInputInfo a line) and a file of project output information
// (one ScopeAdditionalInfo a line); the engine writes the files with their in-scope flags to the
// response file in the same format.
using System;
using System.Text;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.scope
{
    [Serializable]
    public class ProcessScopeRequestMessage : AbstractProgressMessage
    {
        private string _requestFile;
        private string _responseFile;
        private string _additionalInfoFile;

        public string getRequestFile()
        {
            return _requestFile;
        }

        public void setRequestFile(string requestFile)
        {
            _requestFile = requestFile;
        }

        public string getResponseFile()
        {
            return _responseFile;
        }

        public void setResponseFile(string responseFile)
        {
            _responseFile = responseFile;
        }

        public void setAdditionalInfoFile(string additionalInfoFile)
        {
            _additionalInfoFile = additionalInfoFile;
        }
    }

    [Serializable]
    public class ProcessScopeResponseMessage : AbstractMessage
    {
    }

    // A source file of a project, and whether it is in the scope.
    [Serializable]
    public class ProjectFileTestableInputInfo
    {
        private readonly string _file;
        private readonly string _projectName;
        private readonly string _projectGuid;
        private readonly string _projectDir;
        private readonly string _projectPath;
        private readonly string _projectRelativePath;
        private readonly bool _isInScope;

        public ProjectFileTestableInputInfo(java.io.File file, string projectName, string projectGuid, java.io.File projectDir,
            string projectPath, string projectRelativePath, bool isInScope)
        {
            _file = file?.getPath();
            _projectName = projectName;
            _projectGuid = projectGuid;
            _projectDir = projectDir?.getPath();
            _projectPath = projectPath;
            _projectRelativePath = projectRelativePath;
            _isInScope = isInScope;
        }

        public string getFile()
        {
            return _file;
        }

        public string getProjectName()
        {
            return _projectName;
        }

        public string getProjectGuid()
        {
            return _projectGuid;
        }

        public string getProjectDir()
        {
            return _projectDir;
        }

        // The project's resource path.
        public string getProjectPath()
        {
            return _projectPath;
        }

        // The file's path within the project.
        public string getProjectRelativePath()
        {
            return _projectRelativePath;
        }

        public bool getIsInScope()
        {
            return _isInScope;
        }

        public void write(java.io.PrintWriter writer)
        {
            writer.println(ScopeLines.Join(_file, _projectName, _projectGuid, _projectDir, _projectPath, _projectRelativePath,
                _isInScope ? "true" : "false"));
        }

        // The next record, or null at the end of the file.
        public static ProjectFileTestableInputInfo read(java.io.BufferedReader reader)
        {
            string[] fields = ScopeLines.ReadFields(reader, 7);
            if (fields == null)
            {
                return null;
            }
            return new ProjectFileTestableInputInfo(new java.io.File(fields[0]), fields[1], fields[2], new java.io.File(fields[3]),
                fields[4], fields[5], string.Equals(fields[6], "true", StringComparison.OrdinalIgnoreCase));
        }
    }

    // A project of the scope and its build output.
    [Serializable]
    public class ScopeAdditionalInfo
    {
        private readonly string _name;
        private readonly string _projectId;
        private readonly string _outputPath;

        public ScopeAdditionalInfo(string name, string projectId, string outputPath)
        {
            _name = name;
            _projectId = projectId;
            _outputPath = outputPath;
        }

        public string getName()
        {
            return _name;
        }

        public string getProjectId()
        {
            return _projectId;
        }

        public void write(java.io.PrintWriter writer)
        {
            writer.println(ScopeLines.Join(_name, _projectId, _outputPath));
        }

        // The next record, or null at the end of the file.
        public static ScopeAdditionalInfo read(java.io.BufferedReader reader)
        {
            string[] fields = ScopeLines.ReadFields(reader, 3);
            return fields == null ? null : new ScopeAdditionalInfo(fields[0], fields[1], fields[2]);
        }
    }

    // One record a line, its fields separated by a tab. Paths and names hold no tab or line end: any
    // there is written as a space. A null field is written empty.
    internal static class ScopeLines
    {
        private static readonly char[] Separators = { '\t', '\r', '\n' };

        internal static string Join(params string[] fields)
        {
            var line = new StringBuilder();
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0)
                {
                    line.Append('\t');
                }
                line.Append(string.Join(" ", (fields[i] ?? string.Empty).Split(Separators)));
            }
            return line.ToString();
        }

        // The fields of the next non-empty line, padded with empty fields to count; null at the end.
        internal static string[] ReadFields(java.io.BufferedReader reader, int count)
        {
            string line;
            do
            {
                line = reader.readLine();
                if (line == null)
                {
                    return null;
                }
            }
            while (line.Length == 0);

            string[] read = line.Split('\t');
            var fields = new string[count];
            for (int i = 0; i < count; i++)
            {
                fields[i] = i < read.Length ? read[i] : string.Empty;
            }
            return fields;
        }
    }
}
