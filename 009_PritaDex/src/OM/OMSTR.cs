using PritaDex.Exporter;
using System;
using System.Runtime.InteropServices;

namespace PritaDex.OM
{
    /// <summary>
    /// enum CppBrushMode : int
    /// {
    ///     brush_add, // 增加
    ///     brush_sub, // 挖空
    /// }
    /// </summary>
    public enum CppBrushMode:Int32
    {
        /// <summary>
        /// Values are implicit, Add is 0 and Sub is 1, matching the native enum order; reordering
        /// members changes what the native side receives.
        /// </summary>
        Add,
        Sub,
    }

    /// <summary>
    /// Backed by Int32 so the values line up with a native int; the states are numbered in
    /// declaration order starting at Idle = 0.
    /// </summary>
    public enum WorkState : Int32
    {
        /// <summary>
        /// 空闲状态
        /// </summary>
        Idle,

        /// <summary>
        /// 正在生成笔刷
        /// </summary>
        BuildingBrush,

        /// <summary>
        /// 正在生成模型
        /// </summary>
        BuildingModel,

        /// <summary>
        /// 生成任务完成
        /// </summary>
        Done,

        /// <summary>
        /// 结束程序
        /// </summary>
        Quit,
    }

    /// <summary>
    /// 单位类型枚举
    /// </summary>
    public enum CppBrushUnit
    {
        /// <summary>
        /// 单位：毫米mm
        /// </summary>
        Unit_MM,
        /// <summary>
        /// 单位：厘米cm
        /// </summary>
        Unit_CM,
        /// <summary>
        /// 单位：米m
        /// </summary>
        Unit_M,
    }

    /// <summary>
    /// UV贴图模式
    /// </summary>
    public enum CppUVMode : Int32
    {
        /// <summary>
        /// 根据UV映射
        /// UV = P * s + u
        /// </summary>
        Measured,
        /// <summary>
        /// 根据轴向映射
        /// Fixed U = X * s + u
        /// Fixed V = Y * s + v
        /// </summary>
        Fixed,
    }

    /// <summary>
    /// 用于记录每个网格三角片的丰富信息，紧凑排列
    /// 网格生成的 ElementInfo 必须与该结构体对齐
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct MeshElementInfo
    {
        /// <summary>
        /// 必定是0或1
        /// 笔刷切出来是1
        /// 笔刷剩余部分是0
        /// </summary>
        public Int32 Flag;
    }
}
