/*
 * Holds the program-wide default settings as private static fields of a static partial class, so
 * every other part of the class shares a single copy. Every float field starts at -1, the textures
 * and most asset paths start at null, and the remaining strings start empty. Anything read before
 * it is assigned gives back these starting values, not usable sizes. Only the resolution list is
 * filled at type initialization.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace MinoLix.Game
{
    /// <summary>
    /// 默认属性配置
    /// </summary>
    public static partial class DefaultProperty
    {

        // 默认参数配置
        static string s_strUnit = "";
        /// <summary>
        /// An int, unlike the float fields, so it starts at 0 rather than -1.
        /// </summary>
        static int n_defaultFov = 0;
        static string s_strResolution = "";
        /// <summary>
        /// A list of Vector2 despite its string-style prefix, and null until assigned, unlike the
        /// list below.
        /// </summary>
        static List<Vector2> s_strResolutionList = null;
        /// <summary>
        /// Built when the type is first initialized, with three entries in a fixed order: index 0
        /// is the (-1, -1) entry, and index 1 has x = 1680, y = 1050.
        /// </summary>
        static List<Vector2> lst_vResolution = new List<Vector2>()
        {
            new Vector2(-1, -1),
            new Vector2(1680, 1050),
            new Vector2(1440, 900),
        };


        /// <summary>
        /// Both auto-save settings are kept as strings, so any numeric or boolean use has to parse
        /// them first.
        /// </summary>
        static string s_strAutoSaveInterval = "" ;
        static string s_strIsOpenAutoSave = "" ;

        /// <summary>
        /// 默认忽略同层碰撞 0 忽略不同层,-1 忽略所有层
        /// </summary>
        static string s_strIgnoreLayerCollision = "" ;
        /// <summary>
        /// Like every float field here, this starts at -1 and can't serve as a real thickness until
        /// it is set.
        /// </summary>
        static float s_fLayer_Thickness = -1;

        //地面
        static float s_fMin_Brush_Height = -1; //画笔工具栏: 相对高度
        static float s_fMinFloorHeight = -1; //画笔工具栏: 相对高度
        static float s_fFloorTransparent = -1; //画笔工具栏: 平台透明度
        static float s_fPlottingScale = -1;
        /// <summary>
        /// Together with the minimum floor height above, this gives the floor height range; both
        /// are -1 until assigned.
        /// </summary>
        static float s_fMaxFloorHeight = -1; //最大地板高度
 
        //墙
        static float s_fMin_Wall_Length = -1;
        /// <summary>
        /// Minimum and maximum give the range for wall thickness, while the separate field below
        /// holds one thickness value.
        /// </summary>
        static float s_fMin_Wall_Thickness = -1;
        static float s_fMax_Wall_Thickness = -1;
        static float s_fWallThickness = -1;
        /// <summary>
        /// Each Texture2D here is paired with a string field of the same stem, and both start at
        /// null.
        /// </summary>
        static Texture2D s_VirtualUThirdTex = null;
        static string s_strVirtualUThirdTex = null;


        //------------------------------------------三折返楼梯------------------------------------------
        static Texture2D s_NormalThreeTurnStairTex = null;
        /// <summary>
        /// The whole three-turn stair has Normal, Hover and Error textures but no Virtual one,
        /// while each of its four sections below also has a Virtual texture.
        /// </summary>
        static string s_strNormalThreeTurnStairTex = null;


        static Texture2D s_HoverThreeTurnStairTex = null;
        static string s_strHoverThreeTurnStairTex = null;


        static Texture2D s_ErrorThreeTurnStairTex = null;
        static string s_strErrorThreeTurnStairTex = null;



        static Texture2D s_NormalThreeFirstTex = null;
        static string s_strNormalThreeFirstTex = null;


        static Texture2D s_HoverThreeFirstTex = null;
        static string s_strHoverThreeFirstTex = null;

        static Texture2D s_ErrorThreeFirstTex = null;
        static string s_strErrorThreeFirstTex = null;

        static Texture2D s_VirtualThreeFirstTex = null;
        static string s_strVirtualThreeFirstTex = null;


        static Texture2D s_NormalThreeSecondTex = null;
        static string s_strNormalThreeSecondTex = null;


        static Texture2D s_HoverThreeSecondTex = null;
        static string s_strHoverThreeSecondTex = null;

        static Texture2D s_ErrorThreeSecondTex = null;
        static string s_strErrorThreeSecondTex = null;

        static Texture2D s_VirtualThreeSecondTex = null;
        static string s_strVirtualThreeSecondTex = null;


        static Texture2D s_NormalThreeThirdTex = null;
        static string s_strNormalThreeThirdTex = null;


        static Texture2D s_HoverThreeThirdTex = null;
        static string s_strHoverThreeThirdTex = null;

        static Texture2D s_ErrorThreeThirdTex = null;
        static string s_strErrorThreeThirdTex = null;

        static Texture2D s_VirtualThreeThirdTex = null;
        static string s_strVirtualThreeThirdTex = null;


        static Texture2D s_NormalThreeFourthTex = null;
        static string s_strNormalThreeFourthTex = null;


        static Texture2D s_HoverThreeFourthTex = null;
        static string s_strHoverThreeFourthTex = null;

        static Texture2D s_ErrorThreeFourthTex = null;
        static string s_strErrorThreeFourthTex = null;

        static Texture2D s_VirtualThreeFourthTex = null;
        static string s_strVirtualThreeFourthTex = null;




        /// <summary>
        /// Width range for doors and windows, both starting at -1.
        /// </summary>
        static float s_fMin_Windoor_Width = -1;
        static float s_fMax_Windoor_Width = -1;





        /// <summary>
        /// Rail sizes, including an x offset, all start at -1.
        /// </summary>
        static float s_fMin_Rail_Width = -1;
        static float s_fRail_Prop_Height = -1;

        static float s_fRail_Body_Width = -1;

        static float s_fRail_AddDelta_X = -1;


        /// <summary>
        /// Minimum sizes for linear, spiral, U-style and L-style stairs, plus a minimum step width.
        /// </summary>
        static float s_fMin_Linear_Length = -1;
        static float s_fMin_Linear_Width = -1;

        static float s_fMin_Spiral_Length = -1;
        static float s_fMin_Spiral_Width = -1;


        static float s_fMin_UStyle_Length = -1;
        static float s_fMin_UStyle_Width = -1;
        static float s_fMin_LStyle_Length = -1;
        static float s_fMin_LStyle_Width = -1;
        static float s_fMin_Step_Width = -1;




        /// <summary>
        /// Asset paths for doors, windows, pillars, skirting, ceiling lines and rails, each null
        /// until set; the move-door and bay-window paths each have a second variant ending in 0.
        /// </summary>
        static string s_strSingle_Door_Path = null;
        static string s_strDouble_Door_Path = null;
        static string s_strMove_Door_Path = null;
        static string s_strMove_Door_Path0 = null;
        static string s_strWindow_Path = null;
        static string s_strBay_window_Path = null;
        static string s_strBay_Window_Path0 = null;
        static string s_strFrench_Window_Path = null;
        static string s_strPillar_Path = null;
        static string s_strSkirtingline_Path = null;
        static string s_strCeilngLine_Path = null;
        static string s_strRail_Path = null;



    }











}
