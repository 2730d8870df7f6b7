/*
 * Combinable bit flags, each a distinct power of two, naming change kinds.
 */
using System;

namespace DorreVan.ECenter.ECLibrary
{
    [Flags]
    public enum RegChangeNotifyFilter
    {
        Key = 1,
        Attribute = 2,
        Value = 4,
        Security = 8
    }

}
