/*
 * Sub-menu model created by RightMenuItem.AddChild, with a slot for the panel object that displays
 * it.
 */
namespace MinoLix.Game.RightMenu
{
    using UnityEngine;

    public class SubMenuContent : RightMenuContent
    {
        public GameObject ContentPanel { get; set; }
    }
}
