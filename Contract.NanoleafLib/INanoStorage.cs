/*
 * Declares a storage contract whose only operation, DeleteAll, returns a bool.
 */
namespace Contract.NanoleafLib
{
    public interface INanoStorage
    {
        bool DeleteAll();
    }
}
