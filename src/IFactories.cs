/*
 * Builds instances by type from factories that are set or overwritten per type.
 */
namespace Lantedor.Media.Common
{
    public interface IFactories
    {
        T Build<T>();
        void Set<T>(IFactory<T> factory);
        void Overwrite<T>(IFactory<T> factory);
        bool HasSameFactories(IFactories defaultFactories);
    }
}
