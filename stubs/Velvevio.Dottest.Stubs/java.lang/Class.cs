// Stand-in for java.lang.Class: the converted Java classes name a message class by it;
// here it wraps the .NET type and is made from one implicitly.
using System;

namespace java.lang
{
    [Serializable]
    public sealed class Class
    {
        private readonly Type _type;

        private Class(Type type)
        {
            _type = type;
        }

        public Type Type => _type;

        public static implicit operator Class(Type type)
        {
            return type == null ? null : new Class(type);
        }

        public override bool Equals(object obj)
        {
            return obj is Class other && other._type == _type;
        }

        public override int GetHashCode()
        {
            return _type.GetHashCode();
        }

        public override string ToString()
        {
            return "class " + _type.FullName;
        }
    }
}
