using RSG;

namespace GalnoRex.Content
{
    /// <summary>
    /// Content that loads itself through the ContentManager; registered early syncables load at app
    /// start, before the backend is initialized.
    /// </summary>
    public interface IContentSyncable
    {
        IPromise SyncContent(ContentManager contentManager);

        ContentType ContentType { get; }
    }
}
