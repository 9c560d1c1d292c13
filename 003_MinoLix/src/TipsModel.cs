/*
 * UI model that hands a TipsInfo to TipsView for display.
 */
using MinoLix.UIMgr;

public class TipsModel : UIModel
{
    public TipsInfo TipsInfo { get; set; }
}
