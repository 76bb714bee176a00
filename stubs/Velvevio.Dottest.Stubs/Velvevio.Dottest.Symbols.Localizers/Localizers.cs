// Stand-in for the maker's symbol localizers: names of assemblies, namespaces, types and methods,
// each built from its parent.
using System.Collections.Generic;
using System.Linq;

namespace Velvevio.Dottest.Symbols.Localizers
{
    public enum MethodKind
    {
        Action
    }

    public enum LocalizerFormatOptions
    {
        None
    }

    public abstract class Localizer
    {
        protected Localizer(Localizer parent, string name)
        {
            Parent = parent;
            Name = name;
        }

        public Localizer Parent { get; }
        public string Name { get; }

        public override string ToString()
        {
            string parent = Parent is NamespaceLocalizer || Parent is TypeLocalizer ? Parent.ToString() : string.Empty;
            return parent.Length == 0 ? Name : parent + "." + Name;
        }
    }

    public sealed class AssemblyLocalizer : Localizer
    {
        public AssemblyLocalizer(string name)
            : base(null, name)
        {
        }

        public NamespaceLocalizer ConstructNamespaceLocalizer(string name) => new NamespaceLocalizer(this, name);
    }

    public sealed class NamespaceLocalizer : Localizer
    {
        internal NamespaceLocalizer(Localizer parent, string name)
            : base(parent, name)
        {
        }

        public NamespaceLocalizer ConstructNamespaceLocalizer(string name) => new NamespaceLocalizer(this, name);

        public TypeLocalizer ConstructTypeLocalizer(string name) => new TypeLocalizer(this, name);
    }

    public class TypeLocalizer : Localizer
    {
        internal TypeLocalizer(Localizer parent, string name)
            : base(parent, name)
        {
        }

        public MethodLocalizer ConstructMethodLocalizer(string name, TypeLocalizer returnType, IEnumerable<TypeLocalizer> parameters, bool isStatic, MethodKind kind)
        {
            return new MethodLocalizer(this, name + "(" + string.Join(", ", parameters.Select(p => p.ToString())) + ")");
        }
    }

    public sealed class FakeTypeLocalizer : TypeLocalizer
    {
        internal FakeTypeLocalizer()
            : base(null, "?")
        {
        }
    }

    public sealed class MethodLocalizer : Localizer
    {
        internal MethodLocalizer(Localizer parent, string name)
            : base(parent, name)
        {
        }
    }

    public static class LocalizerFactory
    {
        public static FakeTypeLocalizer ConstructFakeTypeLocalizer() => new FakeTypeLocalizer();
    }

    public static class BaseTypesLocalizersCollection
    {
        public static TypeLocalizer GetTypeLocalizer(string name) => new TypeLocalizer(null, name);
    }

    public static class LocalizerViewUtil
    {
        public static string GetLocalizerView(Localizer localizer, LocalizerFormatOptions options) => localizer?.ToString();
    }
}
