/*
 * Holds one floor material entry: its type, resource GUID and preview image URL. The constructor
 * does not set Width and Length, so they start at 0.
 */
using MinoLix.Core;
using MinoLix.Render;
using MinoLix.Tool;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    public class FloorMatItem
    {
        public FloorMatItem(FloorMatType type, string guid, string imgUrl)
        {
            Type = type;
            Guid = guid;
            ImgUrl = imgUrl;
        }

        public FloorMatType Type { get; set; }
        public string Guid { get; set; }
        public string ImgUrl { get; set; }

        public float Width { get; set; }
        public float Length { get; set; }
    }
}
