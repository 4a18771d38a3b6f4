using System;

namespace GalnoRex.Content
{
    /// <summary>
    /// The fields every content item carries as the server sends it.
    /// </summary>
    public interface IContentItemVO
    {
        uint id { get; }
        string name { get; }
        string description { get; }
        int market_id { get; }
        bool locked { get; }
        int? cool_down { get; }
        DateTimeOffset? publish_start { get; }
    }
}
