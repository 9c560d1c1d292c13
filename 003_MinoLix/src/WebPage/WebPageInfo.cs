/*
 * Holds a web page's fixed name and base URL along with its changeable current URL, size and
 * title; both constructors start CurrentUrl equal to Url.
 */
using UnityEngine;

namespace MinoLix.WebPage
{
    public class WebPageInfo
    {
        public readonly string Name;
        public readonly string Url;
        public string CurrentUrl { get; set; }
        public Vector2 PageSize { get; set; }
        public string TitleName { get; set; }
        public WebPageInfo(string url)
        {
            Url = url;
            CurrentUrl = url;
        }
        public WebPageInfo(string name, string url)
        {
            Name = name;
            Url = url;
            CurrentUrl = url;
        }
    }
}
