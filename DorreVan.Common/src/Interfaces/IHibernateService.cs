/*
 * Combinable hibernation flags behind a settable property. FullHibernateMode 14 equals 2|4|8 and
 * excludes 1.
 */
using System;

namespace DorreVan.Common.Interfaces
{
    [Flags]
    public enum HibernateMode : int
    {
        NullHibernateMode = 1,
        BindingMode = 2,
        ServicesMode = 4,
        UIElementMode = 8,
        FullHibernateMode = 14
    }

    public interface IHibernate
    {
        HibernateMode Hibernation { get; set;}
    }
}
