/*
 * Holds public flags that Edit3DView sets or reads, such as OpenOrder, IsCameraSwitch and
 * IsChangeMenuList, when its model changes.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.UIMgr;
using UnityEngine;
        
public class Edit3DModel : UIModel
{
    #region field

    public bool OpenOrder = false;

    public bool CurLightModel = false;
    
    public bool IsCameraSwitch = false;

    public bool IsChangeMenuList = false;
    
    public bool IsShowLogo = true;

    #endregion
}
