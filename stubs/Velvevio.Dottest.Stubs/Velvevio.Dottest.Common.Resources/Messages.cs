// Stand-in for the maker's shared message texts.
namespace Velvevio.Dottest.Common.Resources
{
    public static class Messages
    {
        public const string INCOMPATIBLE_RULES_DISABLED = "Some rules were disabled because they do not support the projects in scope.";
    }
}
