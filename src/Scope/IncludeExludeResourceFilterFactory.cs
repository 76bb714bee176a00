/*
 * Builds resource filters from the scope.resource.include and scope.resource.exclude settings.
 * Each setting is a semicolon-separated list. An entry ending in ".lst" that names an existing
 * file is replaced by that file's non-empty lines, and every other entry is used directly as an
 * AntPathPattern. CreateFilters adds a filter only for a setting that yields at least one pattern.
 * The include filter keeps only matching files, the exclude filter drops matching files, and both
 * accept all other artifacts.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.IO;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.Api.Scope;
using Velvevio.Dottest.Tool.Common.IO;
using Velvevio.Dottest.Tool.Common.IO.Wildcards;
using Velvevio.Dottest.Common.Api;

namespace Velvevio.Dottest.Tool.App.Scope {
    /// <summary>
    /// Creates include/exclude resource filters from the configuration
    /// </summary>
    internal sealed class IncludeExcludeResourceFilterFactory {

        private static readonly ILog LOG = Log.Get(typeof(IncludeExcludeResourceFilterFactory));

        public static IEnumerable<ISolutionScopeFilter> CreateFilters(IConfiguration configuration) {
            IList<ISolutionScopeFilter> filters = new List<ISolutionScopeFilter>();

            var includeEntry = configuration.GetString("scope.resource.include");
            if (includeEntry != null) {
                IList<string> includePatterns = ProcessEntry(includeEntry);
                // A value such as ";;" yields no patterns and so adds no filter, rather than an
                // include filter that would reject every file.
                if (includePatterns.Count > 0) {
                    filters.Add(new IncludeResourceFilter(includePatterns));
                }
            }
            var excludeEntry = configuration.GetString("scope.resource.exclude");
            if (excludeEntry != null) {
                var excludePatterns = ProcessEntry(excludeEntry);
                if (excludePatterns.Count > 0) {
                    filters.Add(new ExcludeResourceFilter(excludePatterns));
                }
            }

            return filters;
        }

        private static IList<string> ProcessEntry(string settingsEntry) {
            IList<string> result = new List<string>();
            var entries = settingsEntry.Split(';');
            foreach (var entry in entries) {
                if (!string.IsNullOrEmpty(entry)) {
                    //treat file-entry as include/exclude file
                    if (entry.EndsWith(".lst") && File.Exists(entry)) {
                        // Lines from the list file are taken as they are: they are not split on
                        // ';' and are not expanded as further .lst files.
                        foreach (string resource in ReadLstFile(entry)) {

                            result.Add(resource);
                        }
                    } else {
                        result.Add(entry);
                    }
                }
            }

            return result;
        }

        private static IEnumerable<string> ReadLstFile(string path) {
            IList<string> result = new List<string>();
            try {
                // The path is resolved before reading. A read error is logged, and the lines
                // collected so far are returned instead of failing the whole setting.
                string resolvedPath = PathUtil.Resolve(path);
                if (File.Exists(resolvedPath)) {
                    using (var reader = new StreamReader(resolvedPath)) {
                        while (!reader.EndOfStream) {
                            var entry = reader.ReadLine();
                            if (!string.IsNullOrEmpty(entry)) {
                                result.Add(entry);
                            }
                        }
                    }
                }
            } catch (Exception e) {
                LOG.Error("Unable to process scope filter file: " + path, e);
            }

            return result;
        }

        /// <summary>
        /// Accepts only files matching the include patterns. Other artifacts are accepted.
        /// </summary>
        private class IncludeResourceFilter : ISolutionScopeFilter {

            private readonly IList<AntPathPattern> _includePatterns = new List<AntPathPattern>();

            internal IncludeResourceFilter(IEnumerable<String> includePatterns) {
                foreach (var pattern in includePatterns) {
                    _includePatterns.Add(new AntPathPattern(pattern));
                }
            }

            public bool Accept(IArtifact artifact) {
                if (artifact is IFileDefinition definition) {
                    string relativePath;
                    // A file without a Link is matched by its Location. A linked file is matched
                    // by its full path with '/' turned into '\', e.g. "shared/Util.cs" becomes
                    // "shared\Util.cs".
                    if (string.IsNullOrEmpty(definition.Link)) {
                        relativePath = definition.Location;
                    } else {
                        relativePath = definition.FullResourcePath.Replace(@"/", @"\");
                    }
                    foreach (var include in _includePatterns) {
                        if (include.Match(relativePath).Success) {
                            return true;
                        }
                    }
                    // A file that matches no include pattern is dropped.
                    return false;
                }
                
                return true;
            }
        }

        /// <summary>
        /// Rejects files matching the exclude patterns. Other artifacts are accepted.
        /// </summary>
        internal sealed class ExcludeResourceFilter : ISolutionScopeFilter {

            private readonly IList<AntPathPattern> _excludePatterns = new List<AntPathPattern>();

            public ExcludeResourceFilter(IEnumerable<String> excludePatterns) {
                foreach (var pattern in excludePatterns) {
                    _excludePatterns.Add(new AntPathPattern(pattern));
                }
            }

            public bool Accept(IArtifact artifact) {
                if (artifact is IFileDefinition definition) {
                    string relativePath;
                    // Uses the same path choice as the include filter. A file is dropped on its
                    // first matching pattern and kept otherwise.
                    if (string.IsNullOrEmpty(definition.Link)) {
                        relativePath = definition.Location;
                    } else {
                        relativePath = definition.FullResourcePath.Replace(@"/", @"\");
                    }
                    foreach (var exclude in _excludePatterns) {
                        if (exclude.Match(relativePath).Success) {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }
}
