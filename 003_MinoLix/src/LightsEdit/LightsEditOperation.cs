/*
 * Keeps the lights editor's current light or light group selection and shows or hides the edit
 * panels that go with it. It also wraps light edits in undoable actions on the AMT_Light2D action
 * manager: create, copy, delete, layer reordering, alignment and even spacing. When a light is
 * selected the group selection is cleared, and when a group is selected the light is cleared.
 * Every edit calls Begin and then End on that manager, and passes the LightsEditView redo/undo
 * refresh to End. The move and layer helpers split that pair, so the action opens before the
 * change and is recorded after it. A single copied colour is also held here for paste.
 */
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.RightMenu;
using MinoLix.Game.States;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.HSAction;
using MinoLix.Game.State;
using UnityEngine;
using MinoLix.Game.HSLights2D;
using MinoLix.Game.HSLightLayers;

namespace MinoLix.LightsEdit
{
    public class LightsEditOperation : TSingleton<LightsEditOperation>
    {
        /// <summary>
        /// The selected light. SelectLight changes it and updates the panels; the property setter
        /// changes it without any panel updates.
        /// </summary>
        EmLight m_SelectedLight;
        /// <summary>
        /// When set, SelectLight skips the V-Ray settings web view. It must also be set for the
        /// align and spacing operations to do anything.
        /// </summary>
        bool m_bMultiSelect;
        ObjectGroup m_SelectedLightGroup;
        /// <summary>
        /// Set by CopyColor and never cleared in this class, so every later paste returns the last
        /// copied colour.
        /// </summary>
        bool m_bReadyCopy;
        Color32 m_Color;

        /// <summary>
        /// Writing this property skips the panel, menu and group handling that SelectLight does.
        /// </summary>
        public EmLight SelectedLight
        {
            get { return m_SelectedLight; }
            set { m_SelectedLight = value; }
        }

        public bool MultiSelect
        {
            get { return m_bMultiSelect; }
            set { m_bMultiSelect = value; }
        }

        /// <summary>
        /// Read-only; only SelectLightGroup changes the backing field.
        /// </summary>
        public ObjectGroup SelectedLightGroup
        {
            get { return m_SelectedLightGroup; }
        }

        public void CopyColor(Color32 color)
        {
            m_Color = color;
            m_bReadyCopy = true;
        }

        /// <summary>
        /// Returns false when nothing has been copied yet, and outColor is then white.
        /// </summary>
        public bool PasteColor(out Color32 outColor)
        {
            outColor = Color.white;
            if (m_bReadyCopy)
            {
                outColor = m_Color;
            }

            return m_bReadyCopy;
        }

        /// <summary>
        /// Switches the selection to light: it closes the previous light's panels and right menu,
        /// clears the group selection, and opens the panels for the new light.
        /// </summary>
        public void SelectLight(EmLight light)
        {
            // Selecting the same light again does nothing, so SelectLight(null) with no light
            // selected is also a no-op.
            if (m_SelectedLight == light)
            {
                return;
            }
            if (m_SelectedLight != null)
            {
                // This also removes the LightsEditTopView observer from the light that is losing
                // selection.
                HideLightEditPanelView(m_SelectedLight);
                TSingleton<RightMenuImplement>.Instance().HideMenu();
            }
            m_SelectedLight = light;
            if (m_SelectedLight != null)
            {
                // Clearing the group keeps a selected light and a selected group from being active
                // at the same time.
                SelectLightGroup(null);
                TSingleton<UIHelper>.Instance().ShowSunLightEditPanelView(false);
                // The V-Ray web view opens only when the current floor uses the Applied3dMaxVary
                // light type and multi-select is off.
                if (TSingleton<House>.Instance().GetCurrentFloor().CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary
                    && !MultiSelect)
                {
                    TSingleton<UIHelper>.Instance().ShowVrayLightSettingWebView(true, m_SelectedLight);
                }
                // Type-specific panels open only for a single selection. Directional lights have
                // no panel here.
                if (TSingleton<SelectionManager>.Instance().HasSingleSelected)
                {
                    switch (m_SelectedLight.LightType)
                    {
                        case LightType.Area:
                            TSingleton<UIHelper>.Instance().ShowAreaLightEditPanelView(true, m_SelectedLight);
                            break;
                        case LightType.Directional:
                            break;
                        case LightType.Point:
                            TSingleton<UIHelper>.Instance().ShowPointLightEditPanelView(true, m_SelectedLight);
                            break;
                        case LightType.Spot:
                            TSingleton<UIHelper>.Instance().ShowSpotLightEditPanelView(true, m_SelectedLight);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors SelectLight for groups: it hides the height panel and right menu for the old
        /// group, clears the light selection, hides the sun panels, and shows the height panel.
        /// </summary>
        public void SelectLightGroup(ObjectGroup group)
        {
            if (m_SelectedLightGroup == group)
            {
                return;
            }
            if (m_SelectedLightGroup != null)
            {
                TSingleton<UIHelper>.Instance().ShowLightsHeightPanelView(false);
                TSingleton<RightMenuImplement>.Instance().HideMenu();
            }
            m_SelectedLightGroup = group;
            if (m_SelectedLightGroup != null)
            {
                // Clears the light selection so that only the group stays selected.
                SelectLight(null);
                TSingleton<UIHelper>.Instance().ShowVraySunSettingWebView(false, null);
                TSingleton<UIHelper>.Instance().ShowSunLightEditPanelView(false);
                TSingleton<UIHelper>.Instance().ShowLightsHeightPanelView(true);
            }
        }

        /// <summary>
        /// Compares each item's y with the next item's y, and the last wraps around to the first.
        /// The result is true only when every neighbouring pair is equal within CGMath.IsZeroFloat.
        /// Example: heights 1, 1, 2 fail on the pair 1 and 2, so the result is false. An empty list
        /// returns true. A single item is compared with itself, so it also returns true.
        /// </summary>
        public bool IsShowLightHeightPanel(List<Spawn3D> lst)
        {
            for (int i = 0; i < lst.Count; i++)
            {
                int neskIndex = (i + 1) % lst.Count;
                if (!CGMath.IsZeroFloat(lst[i].GetPosition().y - lst[neskIndex].GetPosition().y))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A null light does nothing. Otherwise it hides the V-Ray view and the panel for the
        /// light's type, then detaches the top view observer.
        /// </summary>
        public void HideLightEditPanelView(EmLight light)
        {
            if (light != null)
            {
                TSingleton<UIHelper>.Instance().ShowVrayLightSettingWebView(false, null);
                switch (light.LightType)
                {
                    case LightType.Area:
                        TSingleton<UIHelper>.Instance().ShowAreaLightEditPanelView(false);
                        break;
                    case LightType.Directional:
                        break;
                    case LightType.Point:
                        TSingleton<UIHelper>.Instance().ShowPointLightEditPanelView(false);
                        break;
                    case LightType.Spot:
                        TSingleton<UIHelper>.Instance().ShowSpotLightEditPanelView(false);
                        break;
                }
				
                LightsEditTopView lightView = TSingleton<UIController>.Instance().GetView<LightsEditTopView>();	  			
                light.RemoveObserver(lightView);
            }
        }

        /// <summary>
        /// Opens a LightsCreateAction with no room and spawns the light through it. OnCreatEnd then
        /// closes the action. If Begin returns no action, nothing is spawned and null is returned.
        /// </summary>
        public EmLight CreateLight(string localPath, Vector3 size,
            Vector3 vPos, Quaternion qRot, Vector3 vScale, object userData = null, PlaceType placeType = PlaceType.Floor)
        {
            LightsCreateAction action = OnCreate(null);
            EmLight light = null;
            if (action != null)
            {
                light = action.Spawn<EmLight>(localPath, size, vPos, qRot, vScale, userData, placeType);
                OnCreatEnd(light);
            }

            return light;
        }

        /// <summary>
        /// Copies copyLight inside a Spawn3DCopyAction and ends it at once. Follow-up work happens
        /// only when the copy is an EmLight and the SelectionManager accepts it. The follow-up adds
        /// the copy to the top view list and, when bCorrelation is set, links it to the source
        /// light. It then starts a drag or shows the move axis, and selects the copy.
        /// </summary>
        public void OnCopyLight(EmLight copyLight, bool bCorrelation = false)
        {
            LightsEditView lightView = TSingleton<UIController>.Instance().GetView<LightsEditView>();
            ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
            var action = am.Begin<Spawn3DCopyAction>(copyLight);
            am.End(lightView.UpdateRedoUndo);
            if (action.Copied != null)
            {
                EmLight light2D = action.Copied as EmLight;
                if (light2D != null)
                {
                    TSingleton<UIController>.Instance().GetView<LightsEditTopView>().AddLightToList(light2D);
                    if (TSingleton<SelectionManager>.Instance().Select(light2D))
                    {
                        if (bCorrelation)
                        {
                            TSingleton<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AddAssociatedLights(copyLight, light2D);
                        }
                        // In the top view state the copy follows the mouse from the point where
                        // the right menu was opened. In any other state a move gizmo is attached
                        // instead.
                        if (TSingleton<StateManager>.Instance().GetCurState() is LightsEditTopViewState)
                        {
                            TSingleton<Lights2DOperation>.Instance().BeginOperation(light2D, TSingleton<RightMenuImplement>.Instance().MousePosOnShow);
                        }
                        else
                        {
                            TSingleton<Axis3D>.Instance().ShowAxis(light2D, Axis3D.EAxisType.AT_Move);
                        }
                        SelectLight(light2D);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the selection before deleting. LightsEditView is attached as an observer to each
        /// light only while the LightDeleteAction runs, and is detached afterwards. The light
        /// selection is cleared at the end.
        /// </summary>
        public void OnDeleteLight(List<Spawn3D> selects)
        {	
            LightsEditView lightView = TSingleton<UIController>.Instance().GetView<LightsEditView>();
            ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);       
			TSingleton<SelectionManager>.Instance().Clear();
			
			for(int i = 0; i < selects.Count; i++)
			{
				selects[i].AddObserver(TSingleton<UIController>.Instance().GetView<LightsEditView>());
			}
			
            am.Begin<LightDeleteAction>(selects);
            am.End(lightView.UpdateRedoUndo);
			
			for(int i = 0; i < selects.Count; i++)
			{
				selects[i].RemoveObserver(TSingleton<UIController>.Instance().GetView<LightsEditView>());
			}

			SelectLight(null);
        }

        /// <summary>
        /// Wraps the single group in a list for ObjGroupDeleteAction. The InitHSLightLayer callback
        /// is attached after End, so it only runs when the action raises m_ActionCall later. The
        /// group selection is cleared last.
        /// </summary>
        public void OnDeleteLightGroup(ObjectGroup obj)
        {
            LightsEditView lightView = TSingleton<UIController>.Instance().GetView<LightsEditView>();
            ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
            List<ObjectGroup> lstObj = new List<ObjectGroup>();
            lstObj.Add(obj);
            ObjGroupDeleteAction action = am.Begin<ObjGroupDeleteAction>(lstObj);
            // Calls the same manager as am; this ends the delete action.
            ActionManager.Get(ActionType.AMT_Light2D).End(lightView.UpdateRedoUndo);
            if (action != null)
            {
                action.m_ActionCall += InitHSLightLayer;
            }
            SelectLightGroup(null);
        }

        /// <summary>
        /// Area lights reorder within AreaLightLayer. Point and spot lights share
        /// SpotAndPointLayer. Directional lights are ignored. The layer's light list opens a
        /// LightsLayerAction before the reorder, and the action is recorded after it, so the step
        /// can be undone.
        /// </summary>
        public void OnMoveUpLayer(EmLight light)
        {
            switch (light.GetLightType())
            {
                case LightType.Area:
                    LightLayer lightLayer = TSingleton<UIController>.Instance().GetView<LightsEditTopView>().AreaLightLayer;
                    if (lightLayer != null)
                    {
                        OnMoveLayerDown(lightLayer.GetLights());
                        lightLayer.MoveUpLayer(light);
                        OnMoveLayerUp(lightLayer.GetLights());
                    }
                    break;
                case LightType.Directional:
                    break;
                case LightType.Point:
                case LightType.Spot:
                    LightLayer sPLightLayer = TSingleton<UIController>.Instance().GetView<LightsEditTopView>().SpotAndPointLayer;
                    if (sPLightLayer != null)
                    {
                        OnMoveLayerDown(sPLightLayer.GetLights());
                        sPLightLayer.MoveUpLayer(light);
                        OnMoveLayerUp(sPLightLayer.GetLights());
                    }
                    break;
            }
        }
        /// <summary>
        /// Same pattern as OnMoveUpLayer, but moves the light one layer down.
        /// </summary>
        public void OnMoveDownLayer(EmLight light)
        {
            switch (light.GetLightType())
            {
                case LightType.Area:
                    LightLayer lightLayer = TSingleton<UIController>.Instance().GetView<LightsEditTopView>().AreaLightLayer;
                    if (lightLayer != null)
                    {
                        OnMoveLayerDown(lightLayer.GetLights());
                        lightLayer.MoveDownLayer(light);
                        OnMoveLayerUp(lightLayer.GetLights());
                    }
                    break;
                case LightType.Directional:
                    break;
                case LightType.Point:
                case LightType.Spot:
                    LightLayer sPLightLayer = TSingleton<UIController>.Instance().GetView<LightsEditTopView>().SpotAndPointLayer;
                    if (sPLightLayer != null)
                    {
                        OnMoveLayerDown(sPLightLayer.GetLights());
                        sPLightLayer.MoveDownLayer(light);
                        OnMoveLayerUp(sPLightLayer.GetLights());
                    }
                    break;
            }
        }
        /// <summary>
        /// Same pattern as OnMoveUpLayer, but moves the light to the top of its layer list.
        /// </summary>
        public void OnMoveTopLayer(EmLight light)
        {
            switch (light.GetLightType())
            {
                case LightType.Area:
                    LightLayer lightLayer = TSingleton<UIController>.Instance().GetView<LightsEditTopView>().AreaLightLayer;
                    if (lightLayer != null)
                    {
                        OnMoveLayerDown(lightLayer.GetLights());
                        lightLayer.MoveTopLayer(light);
                        OnMoveLayerUp(lightLayer.GetLights());
                    }
                    break;
                case LightType.Directional:
                    break;
                case LightType.Point:
                case LightType.Spot:
                    LightLayer sPLightLayer = TSingleton<UIController>.Instance().GetView<LightsEditTopView>().SpotAndPointLayer;
                    if (sPLightLayer != null)
                    {
                        OnMoveLayerDown(sPLightLayer.GetLights());
                        sPLightLayer.MoveTopLayer(light);
                        OnMoveLayerUp(sPLightLayer.GetLights());
                    }
                    break;
            }
        }
        /// <summary>
        /// Same pattern as OnMoveUpLayer, but moves the light to the bottom of its layer list.
        /// </summary>
        public void OnMoveBottomLayer(EmLight light)
        {
            switch (light.GetLightType())
            {
                case LightType.Area:
                    LightLayer lightLayer = TSingleton<UIController>.Instance().GetView<LightsEditTopView>().AreaLightLayer;
                    if (lightLayer != null)
                    {
                        OnMoveLayerDown(lightLayer.GetLights());
                        lightLayer.MoveBottomLayer(light);
                        OnMoveLayerUp(lightLayer.GetLights());
                    }
                    break;
                case LightType.Directional:
                    break;
                case LightType.Point:
                case LightType.Spot:
                    LightLayer sPLightLayer = TSingleton<UIController>.Instance().GetView<LightsEditTopView>().SpotAndPointLayer;
                    if (sPLightLayer!= null)
                    {
                        OnMoveLayerDown(sPLightLayer.GetLights());
                        sPLightLayer.MoveBottomLayer(light);
                        OnMoveLayerUp(sPLightLayer.GetLights());
                    }
                    break;
            }
        }

        /// <summary>
        /// Begins a LightsCreateAction with room as its argument. CreateLight always passes null. A
        /// matching OnCreatEnd must follow.
        /// </summary>
        LightsCreateAction OnCreate(Room room)
        {
            LightsCreateAction action;
            action = ActionManager.Get(ActionType.AMT_Light2D).Begin<LightsCreateAction>(room);

            return action;
        }

        /// <summary>
        /// Ends the open create action. Whether the spawn returned null is passed as End's first
        /// argument.
        /// </summary>
        void OnCreatEnd(EmLight light)
        {
            LightsEditView lightView = TSingleton<UIController>.Instance().GetView<LightsEditView>();
            ActionManager.Get(ActionType.AMT_Light2D).End(light == null, lightView.UpdateRedoUndo);
        }

        /// <summary>
        /// Adds the light to the top view's fixed layer. No undo action is recorded.
        /// </summary>
        public void OnFixedLayer(EmLight light)
        {
            TSingleton<UIController>.Instance().GetView<LightsEditTopView>().FixedLayer.AddLight(light);
        }

        /// <summary>
        /// Removes the light straight from the fixed layer's list. No undo action is recorded.
        /// </summary>
        public void OnReleaseFixedLayer(EmLight light)
        {
            TSingleton<UIController>.Instance().GetView<LightsEditTopView>().FixedLayer.GetLights().Remove(light);
        }

        /// <summary>
        /// Works only in multi-select. Every selected item takes the z of the last selected item
        /// and keeps its own x and y. Example: z values 3, 5, 8 all become 8. The whole change is
        /// one Spawn3DMoveAction.
        /// </summary>
        public void OnHorizontalAlign()
        {
            if (m_bMultiSelect)
            {
                List<Spawn3D> lst = TSingleton<SelectionManager>.Instance().Selected;
                OnMoveDown(lst);
                // The last item is the reference, so the loop stops before it.
                int index = lst.Count - 1;
                float baseZ = lst[index].GetPosition().z;
                for (int i = 0; i < index; i++)
                {
                    Vector3 vPos = lst[i].GetPosition();
                    lst[i].SetPosition(new Vector3(vPos.x, vPos.y, baseZ));
                }
                OnMoveUp(lst);
            }
        }

        /// <summary>
        /// Same as OnHorizontalAlign, but on x: every item takes the x of the last selected item.
        /// Example: x values 1, 4, 6 all become 6.
        /// </summary>
        public void OnVerticalAlign()
        {
            if (m_bMultiSelect)
            {
                List<Spawn3D> lst = TSingleton<SelectionManager>.Instance().Selected;
                OnMoveDown(lst);
                int index = lst.Count - 1;
                float baseX = lst[index].GetPosition().x;
                for (int i = 0; i < index; i++)
                {
                    Vector3 vPos = lst[i].GetPosition();
                    lst[i].SetPosition(new Vector3(baseX, vPos.y, vPos.z));
                }
                OnMoveUp(lst);
            }
        }

        /// <summary>
        /// Spaces the selection evenly along x. It sorts a copy by x, keeps the two outer items
        /// fixed, and places each inner item at first.x + step × i. Example: x values 0, 7, 3, 9
        /// sort to 0, 3, 7, 9. The step is 9 / 3 = 3, so the inner items move to 3 and 6.
        /// </summary>
        public void OnHorizontalSeparationDistance()
        {
            if (m_bMultiSelect)
            {
                List<Spawn3D> lst = TSingleton<SelectionManager>.Instance().Selected;
                OnMoveDown(lst);
                // The sort runs on a copy, so the selection's own order is left unchanged. The
                // move action still receives the original list.
                List<Spawn3D> lstBubbSort = new List<Spawn3D>();
                lstBubbSort.AddRange(lst);
                HorizontalBubbleSort(lstBubbSort);
                int index = lstBubbSort.Count - 1;
                float nDis = (lstBubbSort[index].GetPosition().x - lstBubbSort[0].GetPosition().x) / (lstBubbSort.Count - 1);
                Vector3 vBasePos = lstBubbSort[0].GetPosition();
                for (int i = 1; i < index; i++)
                {
                    Vector3 vPos = lstBubbSort[i].GetPosition();
                    lstBubbSort[i].SetPosition(new Vector3(vBasePos.x + nDis * i, vPos.y, vPos.z));
                }
                OnMoveUp(lst);
            }
        }

        /// <summary>
        /// Spaces the selection evenly along z in the same way. Example: z values 2, 10, 4 sort to
        /// 2, 4, 10. The step is 8 / 2 = 4, so the middle item moves to 6. After an ascending sort
        /// the z difference is never negative, so Mathf.Abs leaves it unchanged.
        /// </summary>
        public void OnVerticalSeparationDistance()
        {
            if (m_bMultiSelect)
            {
                List<Spawn3D> lst = TSingleton<SelectionManager>.Instance().Selected;
                OnMoveDown(lst);
                List<Spawn3D> lstBubbSort = new List<Spawn3D>();
                lstBubbSort.AddRange(lst);
                VerticalBubbleSort(lstBubbSort);
                int index = lstBubbSort.Count - 1;
                float nDis = Mathf.Abs(lstBubbSort[index].GetPosition().z - lstBubbSort[0].GetPosition().z) / (lstBubbSort.Count - 1);
                Vector3 vBasePos = lstBubbSort[0].GetPosition();
                for (int i = 1; i < index; i++)
                {
                    Vector3 vPos = lstBubbSort[i].GetPosition();
                    lstBubbSort[i].SetPosition(new Vector3(vPos.x, vPos.y, vBasePos.z + nDis * i));
                }
                OnMoveUp(lst);
            }
        }
        public bool IsInFixedLayer(EmLight light)
        {
            return TSingleton<UIController>.Instance().GetView<LightsEditTopView>().IsInFixedLayer(light);
        }

        /// <summary>
        /// Passes the lights and groups to the top view so it can rebuild its layers.
        /// </summary>
        public void InitHSLightLayer(List<EmLight> lstLights,List<ObjectGroup>logicGroup)
        {
            TSingleton<UIController>.Instance().GetView<LightsEditTopView>().SetHSLightLayer(lstLights, logicGroup);
        }

        /// <summary>
        /// Sends the light to the layer that matches its type, using the same split as the layer
        /// moves: area lights go to AreaLightLayer, point and spot lights to SpotAndPointLayer, and
        /// directional lights are skipped.
        /// </summary>
        public void AddHSLightLayer(EmLight light)
        {
            switch (light.GetLightType())
            {
                case LightType.Area:
                    TSingleton<UIController>.Instance().GetView<LightsEditTopView>().AreaLightLayer.AddLight(light);
                    break;
                case LightType.Directional:
                    break;
                case LightType.Point:
                case LightType.Spot:
                    TSingleton<UIController>.Instance().GetView<LightsEditTopView>().SpotAndPointLayer.AddLight(light);
                    break;
            }
        }

        /// <summary>
        /// Sorts the list in place by ascending x. Each inner pass moves the smallest remaining
        /// item down to index i. Items are swapped only on a strict less-than, so items with equal
        /// x keep their order.
        /// </summary>
        void HorizontalBubbleSort(List<Spawn3D> lstObj)
        {
            Spawn3D temp = null;
            for (int i = 0; i < lstObj.Count - 1; i++)
            {
                for (int j = lstObj.Count - 1; j > i; j--)
                {
                    if (lstObj[j].GetPosition().x < lstObj[j - 1].GetPosition().x)
                    {
                        temp = lstObj[j];
                        lstObj[j] = lstObj[j - 1];
                        lstObj[j - 1] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Same sort as HorizontalBubbleSort, keyed on z.
        /// </summary>
        void VerticalBubbleSort(List<Spawn3D> lstObj)
        {
            Spawn3D temp = null;
            for (int i = 0; i < lstObj.Count - 1; i++)
            {
                for (int j = lstObj.Count - 1; j > i; j--)
                {
                    if (lstObj[j].GetPosition().z < lstObj[j - 1].GetPosition().z)
                    {
                        temp = lstObj[j];
                        lstObj[j] = lstObj[j - 1];
                        lstObj[j - 1] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Opens a Spawn3DMoveAction on the list before it changes. OnMoveUp must follow; otherwise
        /// the action stays open on the manager.
        /// </summary>
        void OnMoveDown(object light)
        {
            if (light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Begin<Spawn3DMoveAction>(light);
            }
        }

        /// <summary>
        /// Ends whichever action is open on the AMT_Light2D manager and refreshes redo/undo. A null
        /// argument skips this, matching OnMoveDown.
        /// </summary>
        void OnMoveUp(object light)
        {
            if (light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }
        /// <summary>
        /// Opens a LightsLayerAction on the layer list before it is reordered. OnMoveLayerUp must
        /// close it.
        /// </summary>
        void OnMoveLayerDown(object light)
        {
            if(light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Begin<LightsLayerAction>(light);
            }
        }
        /// <summary>
        /// Ends the open layer action. A null list skips this, which keeps it paired with the Begin
        /// skipped in OnMoveLayerDown.
        /// </summary>
        void OnMoveLayerUp(object light)
        {
            if (light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).End(TSingleton<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }

        /// <summary>
        /// Takes no parameters and is the overload attached to m_ActionCall after a group is
        /// deleted. It asks the top view to rebuild its light layers.
        /// </summary>
        void InitHSLightLayer()
        {
            TSingleton<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
        }
    }
}
