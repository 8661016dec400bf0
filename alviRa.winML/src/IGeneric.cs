/*
 * Describes a named type that may be generic and collects its generic arguments, which are
 * themselves IGeneric.
 */
using System.Collections.Generic;

namespace alviRa.winML
{
    public interface IGeneric : IQualifiedName
    {
        bool isGenericType { get; }
        int genericArgumentCount { get; }
        IEnumerable<IGeneric> genericArguments { get; }
        void AddGenericArgument(IGeneric generic);
    }
}
