/*
 * Context menu for lights in the lights editor. It covers a single light, a multi-selection opened
 * on a light, and a light ObjectGroup. PreShow decides which of the 21 items are active from the
 * payload, the LightsEditOperation multi-select flag, the current state, the light type and
 * whether the light is in a fixed layer. Show then copies each item's flag onto its GameObject, so
 * the visibility it applies comes from the last PreShow. Most handlers cast userData to EmLight or
 * ObjectGroup, return when the cast fails, and forward to LightsEditOperation, Axis3D,
 * SelectionManager, GroupActionMgr or UIHelper.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.Main;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.LightsEdit;
using MinoLix.Tool;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game.RightMenu
{
    class Light2DRightMenu : RightMenuContent
    {
        /// <summary>
        /// Deletes one light or the whole multi-selection. It is active in the multi-select and
        /// single-light cases and hidden for groups.
        /// </summary>
        private RightMenuItem m_Delete;
        private RightMenuItem m_CopyItem;
        private RightMenuItem m_CorrelationCopyItem;
        /// <summary>
        /// The four layer-order items are offered only for a single light in the top view state.
        /// </summary>
        private RightMenuItem m_MoveUpLayerItem;
        private RightMenuItem m_MoveDownLayer;
        private RightMenuItem m_MoveTopLayerItem;
        private RightMenuItem m_MoveBottomLayerItem;
        /// <summary>
        /// The alignment and equal-spacing items act on the whole selection and are offered only in
        /// the multi-select case.
        /// </summary>
        private RightMenuItem m_HorizontalAlignItem;
        private RightMenuItem m_VerticalAlignItem;
        private RightMenuItem m_HorizontalSeparationDistanceItem;
        private RightMenuItem m_VerticalSeparationDistanceItem;
        /// <summary>
        /// Lock and unlock are a pair: for a single light, PreShow shows exactly one of them.
        /// </summary>
        private RightMenuItem m_FixedLayerItem;
        private RightMenuItem m_ReleaseLayerItem;
        /// <summary>
        /// Move is available for single lights and groups. Rotate and scale depend on the light
        /// type, and for groups scale is hidden.
        /// </summary>
        private RightMenuItem m_AxisMoveItem;
        private RightMenuItem m_AxisRotateItem;
        private RightMenuItem m_AxisScaleItem;
        /// <summary>
        /// Grouping items appear only for a multi-selection. Ungroup and upload appear only for an
        /// existing ObjectGroup.
        /// </summary>
        private RightMenuItem m_GroupItem;
        private RightMenuItem m_GroupAndUpload;
        private RightMenuItem m_UnGroup;
        private RightMenuItem m_Upload;
        /// <summary>
        /// Group-level delete, used in place of m_Delete when the payload is an ObjectGroup.
        /// PreShow never activates both delete items at once.
        /// </summary>
        private RightMenuItem m_ObjGroupDelete;
        /// <summary>
        /// Every item is created once here and afterwards only shown or hidden. The two items
        /// labelled delete are kept apart by PreShow's visibility rules.
        /// </summary>
        public Light2DRightMenu()
        {
            //注册单个灯光/辅助灯光道具菜单回调
            m_Delete = AddItem(null, "删除", OnDelete);
            m_CopyItem = AddItem(null, "复制", OnCopy);
            m_CorrelationCopyItem = AddItem(null, "关联复制", OnCorrelationCopy);
            m_MoveUpLayerItem = AddItem(null, "移到上一层", OnMoveUpLayer);
            m_MoveDownLayer = AddItem(null, "移到下一层", OnMoveDownLayer);
            m_MoveTopLayerItem = AddItem(null, "移到顶层", OnMoveTopLayer);
            m_MoveBottomLayerItem = AddItem(null, "移到底层", OnMoveBottomLayer);
            m_FixedLayerItem = AddItem(null, "锁定层", OnFixedLayer);
            m_ReleaseLayerItem = AddItem(null, "解锁层", OnReleaseFixedLayer);
            m_HorizontalAlignItem = AddItem(null, "水平对齐", OnHorizontalAlign);
            m_VerticalAlignItem = AddItem(null, "垂直对齐", OnVerticalAlign);
            m_HorizontalSeparationDistanceItem = AddItem(null, "水平等距", OnHorizontalSeparationDistance);
            m_VerticalSeparationDistanceItem = AddItem(null, "垂直等距", OnVerticalSeparationDistance);
            m_AxisMoveItem = AddItem(null, "移动", OnMoverAxis);
            m_AxisRotateItem = AddItem(null, "旋转", OnRotateAxis);
            m_AxisScaleItem = AddItem(null, "缩放", OnScaleAxis);
            m_GroupItem = AddItem(null, "打组", OnGroup);
            m_GroupAndUpload = AddItem(null, "打组并上传", OnGroupAndUpload);
            m_UnGroup = AddItem(null, "解组", OnUnGroup);
            m_Upload = AddItem(null, "上传", OnUpload);
            m_ObjGroupDelete = AddItem(null, "删除", OnObjGroupDelete);
        }

        /// <summary>
        /// Three exclusive cases are checked in order: multi-select with a light payload, then an
        /// ObjectGroup payload, then everything else. With multi-select active and a non-light
        /// payload, the check falls through to the group case or the default case.
        /// </summary>
        public override void PreShow(RightMenuParamter value)
        {
            base.PreShow(value);
            EmLight light = value.userData as EmLight;
            // Multi-select counts only when the clicked object is an EmLight. The menu then offers
            // just delete, alignment, equal spacing and the two grouping items, and hides every
            // per-light item.
            if (TSingleton<LightsEditOperation>.Instance().MultiSelect && null != light)
            {
                m_Delete.SetActive(true);
                m_HorizontalAlignItem.SetActive(true);
                m_VerticalAlignItem.SetActive(true);
                m_HorizontalSeparationDistanceItem.SetActive(true);
                m_VerticalSeparationDistanceItem.SetActive(true);
                m_GroupItem.SetActive(true);
                m_GroupAndUpload.SetActive(true);

                m_CopyItem.SetActive(false);
                m_CorrelationCopyItem.SetActive(false);
                m_MoveUpLayerItem.SetActive(false);
                m_MoveDownLayer.SetActive(false);
                m_MoveTopLayerItem.SetActive(false);
                m_MoveBottomLayerItem.SetActive(false);
                m_FixedLayerItem.SetActive(false);
                m_ReleaseLayerItem.SetActive(false);
                m_AxisMoveItem.SetActive(false);
                m_AxisRotateItem.SetActive(false);
                m_AxisScaleItem.SetActive(false);
                m_ObjGroupDelete.SetActive(false);
                m_UnGroup.SetActive(false);
                m_Upload.SetActive(false);
            }
            else if (value.userData is ObjectGroup)
            {
                // A group can be moved and rotated but not scaled. It gets the group delete,
                // ungroup and upload items instead of the per-light ones.
                m_AxisMoveItem.SetActive(true);
                m_AxisRotateItem.SetActive(true);
                m_AxisScaleItem.SetActive(false);
                m_ObjGroupDelete.SetActive(true);

                m_Delete.SetActive(false);
                m_HorizontalAlignItem.SetActive(false);
                m_VerticalAlignItem.SetActive(false);
                m_HorizontalSeparationDistanceItem.SetActive(false);
                m_VerticalSeparationDistanceItem.SetActive(false);
                m_GroupItem.SetActive(false);
                m_GroupAndUpload.SetActive(false);

                m_CopyItem.SetActive(false);
                m_CorrelationCopyItem.SetActive(false);
                m_MoveUpLayerItem.SetActive(false);
                m_MoveDownLayer.SetActive(false);
                m_MoveTopLayerItem.SetActive(false);
                m_MoveBottomLayerItem.SetActive(false);
                m_FixedLayerItem.SetActive(false);
                m_ReleaseLayerItem.SetActive(false);
                m_UnGroup.SetActive(true);
                m_Upload.SetActive(true);
            }
            else
            {
                // Default case: a single light, or a payload of any type other than ObjectGroup.
                m_Delete.SetActive(true);
                m_ObjGroupDelete.SetActive(false);
                m_HorizontalAlignItem.SetActive(false);
                m_VerticalAlignItem.SetActive(false);
                m_HorizontalSeparationDistanceItem.SetActive(false);
                m_VerticalSeparationDistanceItem.SetActive(false);
                m_GroupItem.SetActive(false);
                m_GroupAndUpload.SetActive(false);
                m_UnGroup.SetActive(false);
                m_Upload.SetActive(false);

                // Layer ordering is offered only while the current state is
                // LightsEditTopViewState. In any other state the four layer items are hidden.
                if (TSingleton<StateManager>.Instance().GetCurState() is LightsEditTopViewState)
                {
                    m_MoveUpLayerItem.SetActive(true);
                    m_MoveDownLayer.SetActive(true);
                    m_MoveTopLayerItem.SetActive(true);
                    m_MoveBottomLayerItem.SetActive(true);
                }
                else
                {
                    m_MoveUpLayerItem.SetActive(false);
                    m_MoveDownLayer.SetActive(false);
                    m_MoveTopLayerItem.SetActive(false);
                    m_MoveBottomLayerItem.SetActive(false);
                }
                // Copy, linked copy and move are offered for every payload that reaches this case.
                m_CopyItem.SetActive(true);
                m_CorrelationCopyItem.SetActive(true);
                m_AxisMoveItem.SetActive(true);
                // With a non-light payload, the scale, rotate, lock and unlock items are not set
                // here and keep the flags left by the previous PreShow.
                if (null != light)
                {
                    // Scale is offered only for Area lights. For example, a Spot light gets move
                    // and rotate but no scale.
                    if (light.GetLightType() == UnityEngine.LightType.Area)
                    {
                        m_AxisScaleItem.SetActive(true);
                    }
                    else
                    {
                        m_AxisScaleItem.SetActive(false);
                    }

                    // Point lights hide rotate. Every other type, Area included, can be rotated.
                    if (light.GetLightType() == UnityEngine.LightType.Point)
                    {
                        m_AxisRotateItem.SetActive(false);
                    }
                    else
                    {
                        m_AxisRotateItem.SetActive(true);
                    }

                    // The choice between lock and unlock depends on whether LightsEditOperation
                    // already reports the light as in a fixed layer.
                    if (TSingleton<LightsEditOperation>.Instance().IsInFixedLayer(light))
                    {
                        m_ReleaseLayerItem.SetActive(true);
                        m_FixedLayerItem.SetActive(false);
                    }
                    else
                    {
                        m_FixedLayerItem.SetActive(true);
                        m_ReleaseLayerItem.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// After the base Show, this copies each item's PreShow flag onto its GameObject. An item
        /// added in the constructor also needs a line here, or this method never sets its
        /// visibility.
        /// </summary>
        public override void Show(RightMenuParamter value)
        {
            base.Show(value);
            m_Delete.GetItemObj().SetActive(m_Delete.GetActive());
            m_CopyItem.GetItemObj().SetActive(m_CopyItem.GetActive());
            m_CorrelationCopyItem.GetItemObj().SetActive(m_CorrelationCopyItem.GetActive());
            m_MoveUpLayerItem.GetItemObj().SetActive(m_MoveUpLayerItem.GetActive());
            m_MoveDownLayer.GetItemObj().SetActive(m_MoveDownLayer.GetActive());
            m_MoveTopLayerItem.GetItemObj().SetActive(m_MoveTopLayerItem.GetActive());
            m_MoveBottomLayerItem.GetItemObj().SetActive(m_MoveBottomLayerItem.GetActive());
            m_HorizontalAlignItem.GetItemObj().SetActive(m_HorizontalAlignItem.GetActive());
            m_VerticalAlignItem.GetItemObj().SetActive(m_VerticalAlignItem.GetActive());
            m_HorizontalSeparationDistanceItem.GetItemObj().SetActive(m_HorizontalSeparationDistanceItem.GetActive());
            m_VerticalSeparationDistanceItem.GetItemObj().SetActive(m_VerticalSeparationDistanceItem.GetActive());
            m_FixedLayerItem.GetItemObj().SetActive(m_FixedLayerItem.GetActive());
            m_ReleaseLayerItem.GetItemObj().SetActive(m_ReleaseLayerItem.GetActive());
            m_AxisMoveItem.GetItemObj().SetActive(m_AxisMoveItem.GetActive());
            m_AxisRotateItem.GetItemObj().SetActive(m_AxisRotateItem.GetActive());
            m_AxisScaleItem.GetItemObj().SetActive(m_AxisScaleItem.GetActive());
            m_GroupItem.GetItemObj().SetActive(m_GroupItem.GetActive());
            m_GroupAndUpload.GetItemObj().SetActive(m_GroupAndUpload.GetActive());
            m_UnGroup.GetItemObj().SetActive(m_UnGroup.GetActive());
            m_Upload.GetItemObj().SetActive(m_Upload.GetActive());
            m_ObjGroupDelete.GetItemObj().SetActive(m_ObjGroupDelete.GetActive());
        }

        /// <summary>
        /// A light payload is handled first and returns early. Otherwise an ObjectGroup is first
        /// selected through SelectionManager and then gets the move gizmo. GlobalShowLight is set
        /// to true in both branches before the axis is shown.
        /// </summary>
        void OnMoverAxis(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null != light)
            {
                SpawnManager.GlobalShowLight = true;
                TSingleton<Axis3D>.Instance().ShowAxis(light, Axis3D.EAxisType.AT_Move);
                return;
            }

            ObjectGroup objGroup = data.userData as ObjectGroup;
            if (null != objGroup)
            {
                SpawnManager.GlobalShowLight = true;
                TSingleton<SelectionManager>.Instance().Select(objGroup);
                TSingleton<Axis3D>.Instance().ShowAxis(objGroup, Axis3D.EAxisType.AT_Move);
            }
        }

        /// <summary>
        /// Follows the same pattern as OnMoverAxis, with the rotate gizmo.
        /// </summary>
        void OnRotateAxis(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null != light)
            {
                SpawnManager.GlobalShowLight = true;
                TSingleton<Axis3D>.Instance().ShowAxis(light, Axis3D.EAxisType.AT_Rotate);
                return;
            }

            ObjectGroup objGroup = data.userData as ObjectGroup;
            if (null != objGroup)
            {
                SpawnManager.GlobalShowLight = true;
                TSingleton<SelectionManager>.Instance().Select(objGroup);
                TSingleton<Axis3D>.Instance().ShowAxis(objGroup, Axis3D.EAxisType.AT_Rotate);
            }
        }

        /// <summary>
        /// Scaling applies only to lights, so a group payload does nothing. This matches PreShow
        /// hiding scale for groups.
        /// </summary>
        void OnScaleAxis(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null == light)
                return;
            SpawnManager.GlobalShowLight = true;
            TSingleton<Axis3D>.Instance().ShowAxis(light, Axis3D.EAxisType.AT_Scale);
        }

        /// <summary>
        /// With a multi-selection, the SelectionManager.Selected list is passed on; otherwise a
        /// one-element list holding the clicked light is used. The delete call happens only when
        /// the payload is an EmLight, so a menu opened on a non-light deletes nothing here.
        /// </summary>
        void OnDelete(RightMenuParamter data)
        {
            List<Spawn3D> objs = new List<Spawn3D>();
            EmLight light = data.userData as EmLight;
            if (TSingleton<SelectionManager>.Instance().HasMultiSelected)
            {
                objs = TSingleton<SelectionManager>.Instance().Selected;
            }
            else
            {
                objs.Add(light);
            }
            if (null != light)
            {
                TSingleton<LightsEditOperation>.Instance().OnDeleteLight(objs);
            }
        }

        void OnCopy(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null != light)
            {
                // The second argument is false here and true in OnCorrelationCopy, and that flag
                // is the only difference between the two commands.
                TSingleton<LightsEditOperation>.Instance().OnCopyLight(light, false);
            }
        }

        void OnCorrelationCopy(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null != light)
            {
                TSingleton<LightsEditOperation>.Instance().OnCopyLight(light, true);
            }
        }

        /// <summary>
        /// The four layer handlers differ only in which LightsEditOperation method receives the
        /// clicked light.
        /// </summary>
        void OnMoveUpLayer(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null != light)
            {
                TSingleton<LightsEditOperation>.Instance().OnMoveUpLayer(light);
            }
        }

        void OnMoveDownLayer(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null != light)
            {
                TSingleton<LightsEditOperation>.Instance().OnMoveDownLayer(light);
            }
        }

        void OnMoveTopLayer(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null != light)
            {
                TSingleton<LightsEditOperation>.Instance().OnMoveTopLayer(light);
            }
        }

        void OnMoveBottomLayer(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null != light)
            {
                TSingleton<LightsEditOperation>.Instance().OnMoveBottomLayer(light);
            }
        }

        /// <summary>
        /// Lock and unlock pass only the clicked light, even when other lights are selected.
        /// </summary>
        void OnFixedLayer(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null != light)
            {
                TSingleton<LightsEditOperation>.Instance().OnFixedLayer(light);
            }
        }

        void OnReleaseFixedLayer(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null != light)
            {
                TSingleton<LightsEditOperation>.Instance().OnReleaseFixedLayer(light);
            }
        }

        /// <summary>
        /// Alignment acts on the current selection, so the clicked light must be part of it.
        /// Right-clicking a light outside the selection changes nothing.
        /// </summary>
        void OnHorizontalAlign(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null == light)
                return;

            if (!TSingleton<SelectionManager>.Instance().Selected.Contains(light))
                return;

            TSingleton<LightsEditOperation>.Instance().OnHorizontalAlign();
        }

        /// <summary>
        /// Uses the same guard as horizontal alignment: the payload must be a light that is in the
        /// current selection.
        /// </summary>
        void OnVerticalAlign(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null == light)
                return;

            if (!TSingleton<SelectionManager>.Instance().Selected.Contains(light))
                return;

            TSingleton<LightsEditOperation>.Instance().OnVerticalAlign();
        }

        /// <summary>
        /// Equal spacing uses the same guard as alignment: the payload must be a light that is in
        /// the current selection.
        /// </summary>
        void OnHorizontalSeparationDistance(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null == light)
                return;

            if (!TSingleton<SelectionManager>.Instance().Selected.Contains(light))
                return;

            TSingleton<LightsEditOperation>.Instance().OnHorizontalSeparationDistance();
        }

        void OnVerticalSeparationDistance(RightMenuParamter data)
        {
            EmLight light = data.userData as EmLight;
            if (null == light)
                return;

            if (!TSingleton<SelectionManager>.Instance().Selected.Contains(light))
                return;

            TSingleton<LightsEditOperation>.Instance().OnVerticalSeparationDistance();
        }

        /// <summary>
        /// Grouping ignores the payload and opens the upload web view with 0 and no group.
        /// OnGroupAndUpload passes 1 with no group, and OnUpload passes 1 with the existing group.
        /// </summary>
        void OnGroup(RightMenuParamter data)
        {
            TSingleton<UIHelper>.Instance().ShowHSLightObjGroupUploadWebView(true, 0, null);
        }

        void OnGroupAndUpload(RightMenuParamter data)
        {
            TSingleton<UIHelper>.Instance().ShowHSLightObjGroupUploadWebView(true, 1, null);
        }

        /// <summary>
        /// Ungrouping hands the group to GroupActionMgr.UnPackHSLight, the light-specific unpack
        /// rather than the UnPack used by ObjectGroupRightMenu.
        /// </summary>
        void OnUnGroup(RightMenuParamter data)
        {
            ObjectGroup group = data.userData as ObjectGroup;
            TSingleton<GroupActionMgr>.Instance().UnPackHSLight(group);
        }

        void OnUpload(RightMenuParamter data)
        {
            ObjectGroup obj = data.userData as ObjectGroup;
            if (null == obj)
                return;
            TSingleton<UIHelper>.Instance().ShowHSLightObjGroupUploadWebView(true, 1, obj);
        }

        /// <summary>
        /// Group deletion goes through LightsEditOperation.OnDeleteLightGroup rather than the
        /// list-based OnDeleteLight.
        /// </summary>
        void OnObjGroupDelete(RightMenuParamter data)
        {
            ObjectGroup obj = data.userData as ObjectGroup;
            if (null == obj)
                return;
            TSingleton<LightsEditOperation>.Instance().OnDeleteLightGroup(obj);
        }
    }
}
