// Stand-in for the maker's configuration interface: typed reads of string settings.
using System.Collections.Generic;

namespace Velvevio.Dottest.Common.Api
{
    public interface IConfiguration
    {
        string GetString(string key);
        string GetString(string key, string defaultValue);
        int GetInt(string key);
        int GetInt(string key, int defaultValue);
        bool GetBool(string key, bool defaultValue);
        bool? GetBool(string key);
        string SetProperty(string key, string value);
        IEnumerable<string> Keys { get; }
    }
}
