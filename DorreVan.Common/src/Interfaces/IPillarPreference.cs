/*
 * A preference object that can persist itself through Save.
 */
namespace DorreVan.Common.Interfaces
{
    public interface IPillarPreference
    {
        void Save();
    }
}
