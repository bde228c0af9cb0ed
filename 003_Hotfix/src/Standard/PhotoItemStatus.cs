/*
 * Nine photo item states; None is 0, while Init comes last as 8.
 */
namespace Hotfix.Standard
{
    public enum PhotoItemStatus
    {
        None,
        Loading,
        LoadingOver,
        LoadingError,
        Uploading,
        UploadOver,
        UploadError,
        SyncOver,
        Init,
    }
}
