// Stand-in for the maker's command-line framework: the attributes that declare switches and sub-schemas.
using System;

namespace Velvevio.Dottest.CommandLine.Attributes
{
    // Names the command-line interface class a program parses.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandLineInterfaceAttribute : Attribute
    {
        public CommandLineInterfaceAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }

        public Type InterfaceType { get; }
    }

    // A sub-schema: one way of calling the program, described in the usage text.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CommandLineSubSchemaDetailsAttribute : Attribute
    {
        public CommandLineSubSchemaDetailsAttribute(string id, string descriptionKey)
        {
            Id = id;
            DescriptionKey = descriptionKey;
        }

        public string Id { get; }
        public string DescriptionKey { get; }
        public int Priority { get; set; }
        public bool Hidden { get; set; }
        public Type ResourceManagerType { get; set; }
    }

    // A switch; SymbolicName names its value in the usage text.
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CommandLineSwitchAttribute : Attribute
    {
        public CommandLineSwitchAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string SymbolicName { get; set; }
        public bool IsObligatory { get; set; }
        public string Description { get; set; }
        public int Priority { get; set; }
        public Type ResourceManagerType { get; set; }
        public bool Hidden { get; set; }
        public bool Obsolete { get; set; }
    }

    // Puts the switch into a sub-schema; the sub-schema marked as default is chosen when no switch is given.
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class CommandLineSubSchemaAttribute : Attribute
    {
        public CommandLineSubSchemaAttribute(string id)
            : this(id, false)
        {
        }

        public CommandLineSubSchemaAttribute(string id, bool isDefault)
        {
            Id = id;
            IsDefault = isDefault;
        }

        public string Id { get; }
        public bool IsDefault { get; }
    }
}
