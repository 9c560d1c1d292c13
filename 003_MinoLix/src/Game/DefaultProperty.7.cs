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
        /// Defaults below use 0, -1, "" or null to mean "not yet assigned", so a value of -1 read
        /// from a float getter means the setting was never loaded.
        /// </summary>
        static int n_defaultFov = 0;
        static string s_strResolution = "";
        static List<Vector2> s_strResolutionList = null;
        /// <summary>
        /// The first entry (-1, -1) is not a real size; it sits ahead of the fixed 1680x1050 and
        /// 1440x900 entries, so list positions of real resolutions start at 1.
        /// </summary>
        static List<Vector2> lst_vResolution = new List<Vector2>()
        {
            new Vector2(-1, -1),
            new Vector2(1680, 1050),
            new Vector2(1440, 900),
        };


        static string s_strAutoSaveInterval = "" ;
        static string s_strIsOpenAutoSave = "" ;

        /// <summary>
        /// 默认忽略同层碰撞 0 忽略不同层,-1 忽略所有层
        /// </summary>
        static string s_strIgnoreLayerCollision = "" ;
        /// <summary>
        /// Every float limit in this block starts at -1; any range check built on an unloaded min
        /// and max of -1 would accept or reject everything, so these must be loaded before geometry
        /// is edited.
        /// </summary>
        static float s_fLayer_Thickness = -1;

        //地面
        static float s_fMin_Brush_Height = -1; //画笔工具栏: 相对高度
        static float s_fMinFloorHeight = -1; //画笔工具栏: 相对高度
        static float s_fFloorTransparent = -1; //画笔工具栏: 平台透明度
        static float s_fPlottingScale = -1;
        static float s_fMaxFloorHeight = -1; //最大地板高度
 
        //墙
        static float s_fMin_Wall_Length = -1;
        /// <summary>
        /// The minimum and maximum wall thickness bound the default wall thickness that follows;
        /// keep the default between the two when changing any of them.
        /// </summary>
        static float s_fMin_Wall_Thickness = -1;
        static float s_fMax_Wall_Thickness = -1;
        static float s_fWallThickness = -1;
        static float s_fMin_Wall_Height = -1;
        static float s_fSpecial_Wall_Height = -1; //墙最大扫描高度

        /////////////////////// 灯光相关 /////////////..........
        static float s_fDefault_Point_Light_Range = -1;
        static float s_fDefault_Spot_Light_Range = -1;
        /// <summary>
        /// The light range, intensity, spot angle, width and height each come as a default plus a
        /// min and max; each default is expected to lie inside its own min and max.
        /// </summary>
        static float s_fMin_Light_Range = -1;
        static float s_fMax_Light_Range = -1;

        static float s_fDefault_Point_Light_Intensity = -1;
        static float s_fDefault_Spot_Light_Intensity = -1;
        static float s_fDefault_Area_Light_Intensity = -1;
        static float s_fMin_Light_Intensity = -1;
        static float s_fMax_Light_Intensity = -1;

        //聚光灯锥形角
        static float s_fDefault_Spot_Light_SportAngle = -1;
        static float s_fMin_Light_SpotAngle = -1;
        static float s_fMax_Light_SpotAngle = -1;

        //面光灯宽高
        static float s_fDefault_Area_Light_Width = -1;
        static float s_fMin_Light_Width = -1;
        static float s_fMax_Light_Width = -1;

        static float s_fDefault_Area_Light_Heith = -1;
        static float s_fMin_Light_Height = -1;
        static float s_fMax_Light_Height = -1;

        static float s_fPixel_Per_Meter = -1;//像素每米


        /// <summary>
        /// RGBA bytes 0 to 255; this default light color is fully opaque and is the only light
        /// setting here that is ready without loading.
        /// </summary>
        public static Color32 DefaultLightColor = new Color32(250, 250, 210, 255);


        /// <summary>
        /// 获取默认透明Material
        /// </summary>
        static Material s_DefaultTransparentMaterial = null;
        static string s_strDefaultTransparentMaterial = null;

        static Material s_FullTransparentMaterial = null;
        static string s_strFullTransparentMaterial = null;


        static Material s_DefaultMaterial = null;
        static string s_strDefaultMaterial = null;

        /// <summary>
        /// 获取默认地板Material
        /// </summary>
        static Material s_DefaultFloorMaterial = null;
        static string s_DefaultFloorName = null;

        /// <summary>
        /// 获取默认 吊顶地板Material
        /// </summary>
        static Material s_DefaultDropCeilingMaterial = null;
        static string s_DefaultDropCeilingName = null;

        /// <summary>
        /// 获取默认吊顶Material
        /// </summary>
        static Material s_DefaultCeilingMaterial = null;
        static string s_DefaultCeilingName = null;

        /// <summary>
        /// 获取默认墙Material
        /// </summary>
        static Material s_DefaultWallMaterial = null;
        static string s_DefaultWallName = null;

        /// <summary>
        /// 不存在屋顶时的材质
        /// </summary>
        static Material s_DefaultGapMaterial = null;
        static string s_DefaultGapName = null;

        /// <summary>
        /// 获取默认拖拽时的ui material 
        /// </summary>
        static Material s_DefaultDragUIMaterial = null;
        static string s_DefaultDragUIName = null;

        /// <summary>
        /// 屏幕截图材质球
        /// </summary>
        static Material s_ScreenShotMaterial = null;
        static string s_ScreenShotName = null;





        //------------------------------------前景的 model-----------------------------------
        /// <summary>
        /// UI稿中，单门模型的Texture - 未选中未覆盖
        /// </summary>
		static Texture2D s_NormalSingelDoorTex = null;
        static string s_strNormalSingelDoorTex = null;
            

        //-----------------------------------------------------------
        /// <summary>
        /// UI稿中，单门模型的Texture - 覆盖
        /// </summary>
        static Texture2D s_HoverSingleDoorTex = null;
        /// <summary>
        /// Unlike most texture paths this one has a fixed Resources-style path, so the hover
        /// single-door texture can be found even if the configuration never sets it.
        /// </summary>
        static string s_strHoverSingleDoorTex = @"Textures/UI/img_door_hover";


        //-----------------------------------------------------------
        /// <summary>
        /// UI稿中，单门模型的Texture - 选中
        /// </summary>
        static Texture2D s_SelectedSingleDoorTex = null;
        static string s_strSelectedSingleDoorTex = null;

        /// <summary>
        /// UI稿中，单门模型的Texture - 错误
        /// </summary>
        static Texture2D s_ErrorSingelDoorTex = null;
        static string s_strErrorSingelDoorTex = null;


        //--------------------------------------------------------------
        /// <summary>
        /// UI稿中，双门模型的Texture - 未选中未覆盖
        /// </summary>
		static Texture2D s_NormalDoubleDoorTex = null;
        static string s_strNormalDoubleDoorTex = null;

        /// <summary>
        /// UI稿中，双门模型的Texture - 覆盖
        /// </summary>
		static Texture2D s_HoverDoubleDoorTex = null;
        static string s_strHoverDoubleDoorTex = null;

        /// <summary>
        /// UI稿中，双门模型的Texture - 选中
        /// </summary>
		static Texture2D s_SelectedDoubleDoorTex = null;
        static string s_strSelectedDoubleDoorTex = null;

        /// <summary>
        /// UI稿中，双门模型的Texture - 错误
        /// </summary>
		static Texture2D s_ErrorDoubleDoorTex = null;
        static string s_strErrorDoubleDoorTex = null;



        //---------------------------------推拉门---------------------------------
        /// <summary>
        /// 推拉门修改模型后，推拉门的正常状态
        /// </summary>
		static Texture2D s_NormalMoveDoorTex = null;
        static string s_strNormalMoveDoorTex = null;

        /// <summary>
        /// 推拉门修改模型后，推拉门经过状态
        /// </summary>
		static Texture2D s_HoverMoveDoorTex = null;
        static string s_strHoverMoveDoorTex = null;

        /// <summary>
        /// 推拉门修改模型后，推拉门选中状态
        /// </summary>
		static Texture2D s_SelectedMoveDoorTex = null;
        static string s_strSelectedMoveDoorTex = null;


        /// <summary>
        /// 推拉门修改模型后，推拉门错误状态
        /// </summary>
		static Texture2D s_ErrorMoveDoorTex = null;
        static string s_strErrorMoveDoorTex = null;



        //------------------UI稿中，窗户的Texture---------------------------------

        /// <summary>
        /// UI稿中，窗户的Texture，正常状态
        /// </summary>
		static Texture2D s_NormalWindowTex = null;
        static string s_strNormalWindowTex = null;

        /// <summary>
        /// UI稿中，窗户的Texture，覆盖状态
        /// </summary>
		static Texture2D s_HoverWindowTex = null;
        static string s_strHoverWindowTex = null;

        /// <summary>
        /// UI稿中，窗户的Texture，选中状态
        /// </summary>
		static Texture2D s_SelectedWindowTex = null;
        /// <summary>
        /// The selected-window texture likewise has a built-in path, while the other window states
        /// rely on configuration.
        /// </summary>
        static string s_strSelectedWindowTex = @"Textures/UI/img_window_selected";

        /// <summary>
        /// UI稿中，窗户的Texture，错误状态
        /// </summary>
		static Texture2D s_ErrorWindowTex = null;
        static string s_strErrorWindowTex = null;






        //------------------标尺地板贴图-----------------------------
        //标尺地板贴图
        static Texture2D s_flootTexture = null;
        static string s_strflootTexture = null;




        //----------------------------------------UI稿中飘窗的模型 Texture---------------------------------
        /// <summary>
        /// UI稿中，飘窗的模型 Texture，正常状态
        /// </summary>
		static Texture2D s_NormalBayWindowTex = null;
        static string s_strNormalBayWindowTex = null;


        //------------------------------------------------------------------------------------------
        /// <summary>
        /// UI稿中，飘窗的模型 Texture，覆盖状态
        /// </summary>
        static Texture2D s_HoverBayWindowTex = null;
        static string s_strHoverBayWindowTex = null;

        /// <summary>
        /// UI稿中，飘窗的模型 Texture，选中状态
        /// </summary>
        static Texture2D s_SelectedBayWindowTex = null;
        static string s_strSelectedBayWindowTex = null;

        /// <summary>
        /// UI稿中，飘窗的模型 Texture，错误状态
        /// </summary>
		static Texture2D s_ErrorBayWindowTex = null;
        static string s_strErrorBayWindowTex = null;




        //----------------------------------------UI稿中，落地窗的模型 Texture---------------------------------
        /// <summary>
        /// UI稿中，落地窗的模型，正常状态
        /// </summary>
		static Texture2D s_NormalFrenchWindowTex = null;
        static string s_strNormalFrenchWindowTex = null;


        //---------------------------------------------------------------------------------------------------
        /// <summary>
        /// UI稿中，落地窗的模型，覆盖状态
        /// </summary>
		static Texture2D s_HoverFrenchWindowTex = null;
        static string s_strHoverFrenchWindowTex = null;

        /// <summary>
        /// UI稿中，落地窗的模型，选中状态
        /// </summary>
		static Texture2D s_SelectedFrenchWindowTex = null;
        static string s_strSelectedFrenchWindowTex = null;

        /// <summary>
        /// UI稿中，落地窗的模型，错误状态
        /// </summary>
		static Texture2D s_ErrorFrenchWindowTex = null;
        static string s_strErrorFrenchWindowTex = null;



        //------------UI稿 更换墙体门窗 中的 相机的 TargetTexture-------------------

        /// <summary>
        /// UI稿中，更换墙体门窗 中的 相机的 TargetTexture
        /// </summary>
		static Texture2D s_CameraTargetTexture = null;
        static string s_strCameraTargetTexture = null;

        //------------------------------------------------------------------

        //柱子
        /// <summary>
        /// UI稿中，柱子模型的Texture - 未选中未覆盖
        /// </summary>
        static Texture2D s_NormalPillarTex = null;
        static string s_strNormalPillarTex = null;


        /// <summary>
        /// UI稿中，柱子模型的Texture - 覆盖状态
        /// </summary>
        static Texture2D s_HoverPillarTex = null;
        static string s_strHoverPillarTex = null;

        /// <summary>
        /// UI稿中，柱子模型的Texture - 错误状态
        /// </summary>
        static Texture2D s_ErrorPillarTex = null;
        static string s_strErrorPillarTex = null;



        /// <summary>
        /// 墙洞的默认 Texture
        /// </summary>
        static Texture2D s_NormalWallHoleTex = null;
        static string s_strNormalWallHoleTex = null;


        static Texture2D s_NormalCrossHairTex = null;
        static string s_strNormalCrossHairTex = null;

        static Texture2D s_ErrorCrossHairTex = null;
        static string s_strErrorCrossHairTex = null;






        //------------------UI稿中，墙洞的模型的Texture-------------------

        /// <summary>
        /// UI稿中，墙洞的模型Texture，覆盖状态
        /// </summary>
		static Texture2D s_HoverWallHoleTex = null;
        static string s_strHoverWallHoleTex = null;

        /// <summary>
        /// UI稿中，墙洞的模型Texture，错误状态
        /// </summary>
		static Texture2D s_ErrorWallHoleTex = null;
        static string s_strErrorWallHoleTex = null;










        //-----------------------护栏 -------------------
        static Texture2D s_NormalRailingTex;
        static string s_strNormalRailingTex = null;


        static Texture2D s_HoverRailingTex;
        static string s_strHoverRailingTex = null;


        static Texture2D s_ErrorRailingTex;
        static string s_strErrorRailingTex = null;


        //---------UI稿中 UI 标识牌 相关-------------
        static Texture2D s_UIDirectoryTex = null;
        static string s_strUIDirectoryTex = null;





        //--------------------烟道 --------------
        static Texture2D s_NormalFlueTex = null;
        static string s_strNormalFlueTex = null;


        static Texture2D s_HoverFlueTex = null;
        static string s_strHoverFlueTex = null;

        static Texture2D s_ErrorFlueTex = null;
        static string s_strErrorFlueTex = null;


        //三种类型楼梯的 Texture 基本同上
        //先贴 直线楼梯 的 Texture,即：LinearStairs
        static Texture2D s_NormalLinearStairTex = null;
        static string s_strNormalLinearStairTex = null;


        static Texture2D s_HoverLinearStairTex = null;
        static string s_strHoverLinearStairTex = null;

        static Texture2D s_ErrorLinearStairTex = null;
        static string s_strErrorLinearStairTex = null;



        static Texture2D s_VirtualLinearStairTex = null;
        static string s_strVirtualLinearStairTex = null;




        //三种类型楼梯的 Texture 基本同上
        //先贴 箱柱旋转楼梯 的 Texture,即：RoundSteleSpiStair
        static Texture2D s_NormaSteleSpiStairTex = null;
        static string s_strNormalSteleSpiStairTex = null;


        static Texture2D s_HoverSteleSpiStairTex = null;
        static string s_strHoverSteleSpiStairTex = null;


        static Texture2D s_ErroSteleSpiStairTex = null;
        static string s_strErrorSteleSpiStairTex = null;



        static Texture2D s_VirtualSteleSpiStairTex = null;
        static string s_strVirtualSteleSpiStairTex = null;



        //先贴 空心旋转楼梯 的 Texture,即：RoundCavitySpiStair

        static Texture2D s_NormaCavitySpiStairTex = null;
        static string s_strNormalCavitySpiStairTex = null;


        static Texture2D s_HoverCavitySpiStairTex = null;
        static string s_strHoverCavitySpiStairTex = null;


        static Texture2D s_ErroCavitySpiStairTex = null;
        static string s_strErrorCavitySpiStairTex = null;



        static Texture2D s_VirtualCavitySpiStairTex = null;
        static string s_strVirtualCavitySpiStairTex = null;







        //----------------L型楼梯----------------
        static Texture2D s_NormalLStyleStairTex = null;
        static string s_strNormalLStyleStairTex = null;


        static Texture2D s_HoverLStyleStairTex = null;
        static string s_strHoverLStyleStairTex = null;


        static Texture2D s_ErrorLStyleStairTex = null;
        static string s_strErrorLStyleStairTex = null;


        //-------------L型楼梯第一段----------------
        static Texture2D s_NormalLFirstTex = null;
        static string s_strNormalLFirstTex = null;


        static Texture2D s_HoverLFirstTex = null;
        static string s_strHoverLFirstTex = null;

        static Texture2D s_ErrorLFirstTex = null;
        static string s_strErrorLFirstTex = null;

        static Texture2D s_VirtualLFirstTex = null;
        static string s_strVirtualLFirstTex = null;

        //-------------L型楼梯第二段----------------
        static Texture2D s_NormalLSecondTex = null;
        static string s_strNormalLSecondTex = null;


        static Texture2D s_HoverLSecondTex = null;
        static string s_strHoverLSecondTex = null;

        static Texture2D s_ErrorLSecondTex = null;
        static string s_strErrorLSecondTex = null;

        static Texture2D s_VirtualLSecondTex = null;
        static string s_strVirtualLSecondTex = null;



        static Texture2D s_NormalLThirdTex = null;
        static string s_strNormalLThirdTex = null;


        static Texture2D s_HoverLThirdTex = null;
        static string s_strHoverLThirdTex = null;

        static Texture2D s_ErrorLThirdTex = null;
        static string s_strErrorLThirdTex = null;

        static Texture2D s_VirtualLThirdTex = null;
        static string s_strVirtualLThirdTex = null;




        //-------------U型楼梯----------------
        static Texture2D s_NormalUStyleStairTex = null;
        static string s_strNormalUStyleStairTex = null;


        static Texture2D s_HoverUStyleStairTex = null;
        static string s_strHoverUStyleStairTex = null;


        static Texture2D s_ErrorUStyleStairTex = null;
        static string s_strErrorUStyleStairTex = null;



        static Texture2D s_NormalUFirstTex = null;
        static string s_strNormalUFirstTex = null;


        static Texture2D s_HoverUFirstTex = null;
        static string s_strHoverUFirstTex = null;

        static Texture2D s_ErrorUFirstTex = null;
        static string s_strErrorUFirstTex = null;

        static Texture2D s_VirtualUFirstTex = null;
        static string s_strVirtualUFirstTex = null;

        //-------------U型楼梯第二段----------------
        static Texture2D s_NormalUSecondTex = null;
        static string s_strNormalUSecondTex = null;


        static Texture2D s_HoverUSecondTex = null;
        static string s_strHoverUSecondTex = null;

        static Texture2D s_ErrorUSecondTex = null;
        static string s_strErrorUSecondTex = null;

        static Texture2D s_VirtualUSecondTex = null;
        static string s_strVirtualUSecondTex = null;



        static Texture2D s_NormalUThirdTex = null;
        static string s_strNormalUThirdTex = null;


        static Texture2D s_HoverUThirdTex = null;
        static string s_strHoverUThirdTex = null;

        static Texture2D s_ErrorUThirdTex = null;
        static string s_strErrorUThirdTex = null;

        static Texture2D s_VirtualUThirdTex = null;
        static string s_strVirtualUThirdTex = null;


        //------------------------------------------三折返楼梯------------------------------------------
        static Texture2D s_NormalThreeTurnStairTex = null;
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




        static float s_fMin_Windoor_Width = -1;
        static float s_fMax_Windoor_Width = -1;





        static float s_fMin_Rail_Width = -1;
        static float s_fRail_Prop_Height = -1;

        static float s_fRail_Body_Width = -1;

        static float s_fRail_AddDelta_X = -1;


        static float s_fMin_Linear_Length = -1;
        static float s_fMin_Linear_Width = -1;

        static float s_fMin_Spiral_Length = -1;
        static float s_fMin_Spiral_Width = -1;


        static float s_fMin_UStyle_Length = -1;
        static float s_fMin_UStyle_Width = -1;
        static float s_fMin_LStyle_Length = -1;
        static float s_fMin_LStyle_Width = -1;
        static float s_fMin_Step_Width = -1;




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


        /// <summary>
        /// Sizes start at Vector3.zero, so any size still zero when read has not been loaded and
        /// would give degenerate geometry.
        /// </summary>
        static Vector3 s_CeilingLineSize = Vector3.zero;

        static Vector3 s_CeilingConcaveSize = Vector3.zero;

        static Vector3 s_CeilingConvexSize = Vector3.zero;

        static Vector3 s_vSingleDoorSize = Vector3.zero;

        static Vector3 s_vDoubleDoorSize = Vector3.zero;

        static Vector3 s_vMoveableDoorSize = Vector3.zero;

        static Vector3 s_vMoveableDoorSize0 = Vector3.zero;

        static Vector3 s_vWindowSize = Vector3.zero;

        static Vector3 s_vBayWindowSize = Vector3.zero;

        static Vector3 s_vBayWindowSize0 = Vector3.zero;

        static Vector3 s_vFrenchWindowSize = Vector3.zero;

        static Vector3 s_vPillarSize = Vector3.zero;

        static Vector3 s_vRailSize = Vector3.zero;




        /// <summary>
        /// Identity rotation means no light direction has been configured yet.
        /// </summary>
        static Quaternion s_Light_Direction = Quaternion.identity;

        static float s_fWall_Spotlight_Gap = -1;




        static string s_strHouseBoundaryPath = null;





        static string s_strDay_Sky_Path = null;
        static string s_strNight_Sky_Path = null;

        static int s_nDefault_CategoryId = -1;

        /// <summary>
        /// Keys map to object arrays whose layout is set where the dictionary is filled; this
        /// starts empty rather than null, so lookups are valid before loading.
        /// </summary>
        static Dictionary<string, object[]> s_renderInfo = new Dictionary<string, object[]>(); //防模糊水印显示值


       static float s_fOverLook_Rotate_Speed = -1; //俯视时旋转速度
       static float s_fRoma_Rotate_Speed = -1; //平游时旋转速度
       /// <summary>
       /// Declared as a float although it holds an on/off flag; compare it against whole numbers
       /// rather than as a boolean.
       /// </summary>
       static float s_nIs_Load_Async = -1;//场景异步加载
       static string s_fRender_Model = "";//渲染默认值
       /// <summary>
       /// -1 means not set; 1 means initialised, per the existing comment.
       /// </summary>
       static int s_appInit_State = -1; //1 表示初始化
       static int s_fRender_MeshLevel = -1;
       static int s_presetMeshLevel = -1;

       static Texture2D s_LogoTex = null; //右上角Logo路径
       static string s_strLogoTex = null; //右上角Logo路径

       static string s_strOpenExceptionHandling = "";

        /*默认材质相关*/
        static Dictionary<string, EmMaterial> m_dicDefaultMaterials = new Dictionary<string, EmMaterial>();
        /// <summary>
        /// The floor, ceiling and wall paths below drive GetDefaultMaterial; leaving one null or
        /// empty changes where its search stops.
        /// </summary>
        static string m_strFloorMaterial = null;
        static string m_strCeilMaterial = null;
        static string m_strWallMaterial = null;
        static string m_strAreaMaterial = null;
        static string m_strDropCeilingMaterial = null;

        /// <summary>
        /// Maps a path or name to one of the default floor, ceiling or wall materials. The input is
        /// cut to the text after its last '/' and then after its last '.', so
        /// "Materials/Floor/wood.mat" and "wood.mat" both reduce to "mat", and "wood" stays "wood".
        /// A null name throws on the first LastIndexOf call.
        /// </summary>
        public static Material GetDefaultMaterial(string name)
        {
            // The '/' cut runs before the '.' cut, so a dot inside a folder name is dropped with
            // the folder and never decides the result.
            int indexSo = name.LastIndexOf('/');

            if (indexSo >= 0)
            {
                name = name.Substring(indexSo + 1);
            }

            // Only the part after the last dot is kept, not the part before it, so a name with an
            // extension is matched by its extension text alone.
            indexSo = name.LastIndexOf(".");

            if (indexSo >= 0)
            {
                name = name.Substring(indexSo + 1);
            }

            // The three checks run in a fixed order: floor, then ceiling, then wall. A name that
            // is a suffix of more than one configured path resolves to the floor material first,
            // so reordering these blocks changes which material such a name returns.
            if (!string.IsNullOrEmpty(m_strFloorMaterial))
            {
                // EndsWith is a plain suffix test, so a short name matches any configured path
                // that ends with it; an empty name matches every non-empty path and so always
                // returns the floor material when one is set.
                if (m_strFloorMaterial.EndsWith(name))
                {
                    // The result's material member is read directly, so this returns whatever the
                    // resource lookup hands back for the full configured path, not for the trimmed
                    // name.
                    return GetDefaultMaterialFromResource(m_strFloorMaterial).material;
                }
            }
            else
            {
                // When no floor path is configured the search stops here and falls back to
                // GetMaterial with the trimmed name; the ceiling and wall paths are not consulted
                // in that case.
                return GetMaterial(name);
            }

            // Reached only when a floor path is set and did not match.
            if (!string.IsNullOrEmpty(m_strCeilMaterial))
            {
                if (m_strCeilMaterial.EndsWith(name))
                {
                    return GetDefaultMaterialFromResource(m_strCeilMaterial).material;
                }
            }
            else
            {
                // Same early fallback as for the floor: an unset ceiling path ends the search
                // before the wall path is checked.
                return GetMaterial(name);
            }

            if (!string.IsNullOrEmpty(m_strWallMaterial))
            {
                if (m_strWallMaterial.EndsWith(name))
                {
                    // Reached only when both the floor and ceiling paths are set and neither
                    // matched.
                    return GetDefaultMaterialFromResource(m_strWallMaterial).material;
                }
            }
            else
            {
                return GetMaterial(name);
            }

            // Null is returned only when all three paths are set and none ends with the trimmed
            // name; callers must handle a null material.
            return null;
        }

    }










    /// <summary>
    /// 吊顶
    /// </summary>
    [Selection(SelectMask.DropCeiling)]
    public class DropCeilingFurniture : Furniture
    {
        /// <summary>
        /// Currently only forwards to the base class; any drop-ceiling setup should go after the
        /// base call so it runs on an initialised mesh.
        /// </summary>
        public override void OnMeshInited( GameObject obj)
        {
            base.OnMeshInited(obj); 
        }
    }

}
