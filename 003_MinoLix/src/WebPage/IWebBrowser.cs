namespace MinoLix.WebPage
{
    /// <summary>
    /// A page that WebPageManager keeps: named pages get their url and size from the server's
    /// page info, and every page reloads when marked dirty.
    /// </summary>
    public interface IWebBrowser
    {
        string WebName { get; }

        void SetPageInfo(WebPageInfo info);

        void MarkDirty();
    }
}
