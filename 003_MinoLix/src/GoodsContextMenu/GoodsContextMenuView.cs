/*
 * Shows an editing panel for the selected piece of furniture: sliders, step buttons and text
 * fields for rotation, uniform scale, height above the floor and per-axis length, thickness and
 * height, plus a product detail area filled from a network request. Each user edit is wrapped in a
 * Begin/End pair on the 3D action manager. While the edit runs, the panel stops observing the
 * furniture. Slider value-changed handlers write the new value back to the furniture. When the
 * furniture reports its own changes through OnNotify, those handlers are removed while the
 * controls are refreshed and then added again, so the refresh does not write back. Selecting
 * another object through the model rebinds the panel and starts a new product info request, and
 * any older request still in flight is dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.Network;
using MinoLix.Impl;
using MinoLix.Core;
using System.Collections;
using System.Text;
using System.IO;
using MinoLix.Edit3D;
using MinoLix.Manager.ConfigMgr;
using MinoLix.DatabaseTableObj;
using MinoLix.HSAction;

namespace MinoLix.GoodsContextMenu
{
	class GoodsContextMenuView : AbstractSidePanelViewPresenter, IObserver
	{
		//场景 上方
		//旋转

		[SerializeField] Slider	m_RotateSlider;
		[SerializeField] Slider	m_ScaleSlider;
		[SerializeField] Slider	m_GroundHeightSlider;//离地高度
		[SerializeField] GameObject	m_goRotateSlider;
		[SerializeField] GameObject	m_goScaleSlider;
		[SerializeField] GameObject m_goGroundHeightSlider;
		
		[SerializeField] GameObject	m_RotateUpBtn;
		[SerializeField] GameObject	m_RotateDnBtn;
		[SerializeField] GameObject	m_ScaleUpBtn;
		[SerializeField] GameObject	m_ScaleDnBtn;
		[SerializeField] GameObject	m_GroundHeightUpBtn;
		[SerializeField] GameObject	m_GroundHeightDnBtn;
		[SerializeField] GameObject	m_txtRotate;
		[SerializeField] GameObject	m_txtScale;
		[SerializeField] GameObject m_txtGroundHeight;
		[SerializeField] GameObject m_txtName;

		//商品信息
		[SerializeField] GameObject m_DetailPanel;
		[SerializeField] GameObject m_SizeEditBtn;

		[SerializeField] GameObject m_SizeEditPanel;
		[SerializeField] Slider   m_LengthSlider;
		[SerializeField] Slider   m_ThinknessSlider;
		[SerializeField] Slider   m_HeightSlider;
		[SerializeField] GameObject m_goLengthSlider;
		[SerializeField] GameObject m_goThinknessSlider;
		[SerializeField] GameObject m_goHeightSlider;
		[SerializeField] GameObject m_LengthUpBtn;
		[SerializeField] GameObject m_LengthDnBtn;
		[SerializeField] GameObject m_ThinknessUpBtn;
		[SerializeField] GameObject m_ThinknessDnBtn;
		[SerializeField] GameObject m_HeightUpBtn;
		[SerializeField] GameObject m_HeightDnBtn;
		[SerializeField] GameObject m_txtLength;
		[SerializeField] GameObject m_txtThinkness;
		[SerializeField] GameObject m_txtHeight;
		[SerializeField] GameObject m_CloseSizePanelBtn;//关闭大小编辑框按钮


		[SerializeField] GameObject m_GoodsImg;
		[SerializeField] GameObject m_txtGoodsName;
		[SerializeField] GameObject m_txtGoodsSpec;
		[SerializeField] GameObject m_txtGoodsBrand;
		[SerializeField] GameObject m_txtGoodsPrice;
		[SerializeField] GameObject m_GoodsPurchaseBtn;

		[SerializeField] GameObject m_waitPrefab;
		[SerializeField] GameObject m_waitPanel;
		[SerializeField] GameObject m_errorMsgPanel;
		[SerializeField] Text m_txtErrorMsg;

		/// <summary>
		/// The most recent product info request. A finished coroutine compares its own request
		/// against this field, and drops its result if a newer request has replaced it.
		/// </summary>
		private GoodsInfoRequest m_reqGoodsInfo;

		Furniture	m_Current = null;
		/// <summary>
		/// The furniture the controls are bound to. It is taken from Model.Selected in OnShow and
		/// ApplyModelChanged, and cleared in OnHide.
		/// </summary>
		Furniture Current
		{
			get
			{
				return m_Current;
			}
			set
			{
				m_Current = value;
			}
		}
		public GoodsContextMenuModel Model
		{
			get { return m_Model as GoodsContextMenuModel; }
		}
		/// <summary>
		/// Binds the fixed step buttons: 5 degrees for rotation, 0.1 for scale and floor distance,
		/// and 0.01 for the size fields. Pressing a slider begins an action and releasing it ends
		/// one, so a whole drag falls between one Begin and one End.
		/// </summary>
		protected override void PostInit()
		{
			base.PostInit();
			UIEventListener.Get(m_RotateUpBtn).onClick = (go) => { OnAddRotateBtn(5.0f); };
			UIEventListener.Get(m_RotateDnBtn).onClick = (go) => { OnAddRotateBtn(-5.0f); };
			UIEventListener.Get(m_ScaleUpBtn).onClick = (go) => { OnAddScaleBtn(0.1f); };
			UIEventListener.Get(m_ScaleDnBtn).onClick = (go) => { OnAddScaleBtn(-0.1f); };
			UIEventListener.Get(m_GroundHeightUpBtn).onClick = (go) => { OnAddGroundHeightBtn(0.1f); };
			UIEventListener.Get(m_GroundHeightDnBtn).onClick = (go) => { OnAddGroundHeightBtn(-0.1f); };
			UIEventListener.Get(m_goRotateSlider).onDown = (go) => { BeginAction<Spawn3DRotateAction>(); };
			UIEventListener.Get(m_goRotateSlider).onUp = OnSliderButtonUp;
			UIEventListener.Get(m_goScaleSlider).onDown = (go) => { BeginAction<Spawn3DScaleAction>(); };
			UIEventListener.Get(m_goScaleSlider).onUp = OnSliderButtonUp;
			UIEventListener.Get(m_goGroundHeightSlider).onDown = (go) => { BeginAction<Spawn3DMoveAction>(); };
			UIEventListener.Get(m_goGroundHeightSlider).onUp = OnSliderButtonUp;

			UIEventListener.Get(m_LengthUpBtn).onClick = (go) => { OnAddLengthBtn(0.01f); };
			UIEventListener.Get(m_LengthDnBtn).onClick = (go) => { OnAddLengthBtn(-0.01f); };
			UIEventListener.Get(m_ThinknessUpBtn).onClick = (go) => { OnAddThinknessBtn(0.01f); };
			UIEventListener.Get(m_ThinknessDnBtn).onClick = (go) => { OnAddThinknessBtn(-0.01f); };
			UIEventListener.Get(m_HeightUpBtn).onClick = (go) => { OnAddHeightBtn(0.01f); };
			UIEventListener.Get(m_HeightDnBtn).onClick = (go) => { OnAddHeightBtn(-0.01f); };
			UIEventListener.Get(m_goLengthSlider).onDown = (go) => { BeginAction<Spawn3DScaleAction>(); };
			UIEventListener.Get(m_goLengthSlider).onUp = OnSliderButtonUp;
			UIEventListener.Get(m_goThinknessSlider).onDown = (go) => { BeginAction<Spawn3DScaleAction>(); };
			UIEventListener.Get(m_goThinknessSlider).onUp = OnSliderButtonUp;
			UIEventListener.Get(m_goHeightSlider).onDown = (go) => { BeginAction<Spawn3DScaleAction>(); };
			UIEventListener.Get(m_goHeightSlider).onUp = OnSliderButtonUp;

			UIEventListener.Get(m_SizeEditBtn).onClick = ShowSizeEditPanel;
			UIEventListener.Get(m_CloseSizePanelBtn).onClick = HideSizeEditPanel;
		}

		/// <summary>
		/// Binds the panel only when the model has a selection; otherwise the controls keep
		/// whatever they showed before.
		/// </summary>
		protected override void OnShow()
		{
			base.OnShow();
			if (Model.Selected != null)
			{
				Current = Model.Selected;
				InitData();
			}
		}

		/// <summary>
		/// Removes the slider listeners and stops observing the furniture, so a hidden panel
		/// neither edits nor follows it.
		/// </summary>
		protected override void OnHide()
		{
			base.OnHide();
			m_RotateSlider.onValueChanged.RemoveAllListeners();
			m_ScaleSlider.onValueChanged.RemoveAllListeners();
			m_GroundHeightSlider.onValueChanged.RemoveAllListeners();
			m_LengthSlider.onValueChanged.RemoveAllListeners();
			m_ThinknessSlider.onValueChanged.RemoveAllListeners();
			m_HeightSlider.onValueChanged.RemoveAllListeners();
			if (Current != null)
			{
				Current.RemoveObserver(this);
				Current = null;
			}
		}

		/// <summary>
		/// Returns the requested position unchanged, so the panel is placed exactly where asked.
		/// </summary>
		protected override Vector2 ValidPosition(Vector2 vPos)
		{
			return vPos;
		}

		private void UpdateRotate()
		{
			// Assigning a Unity Slider's value clamps it to the slider range and fires
			// onValueChanged, which is why callers remove the listeners first.
			m_RotateSlider.value = Current.GetAxisAngle();
			m_txtRotate.GetComponent<InputField>().text = m_RotateSlider.value.ToString("f0");
		}
		private void UpdateScale()
		{
			var vSize = Current.GetSpawnInfo().GetSize();
			var vScale = Current.GetAbsScale();
			// The uniform scale shown is the mean of the three components, with x and z taken as
			// absolute values; for example (1.2, 0.9, 0.9) gives 1.00.
			float fScale = (Mathf.Abs(vScale.x) + vScale.y + Mathf.Abs(vScale.z)) / 3;
			m_ScaleSlider.value = fScale;
			m_txtScale.GetComponent<InputField>().text = fScale.ToString("f2");

			// The per-axis sliders hold scale factors, while the text fields show those factors
			// multiplied by the unscaled size of the model.
			m_LengthSlider.value = vScale.x;
			m_ThinknessSlider.value = vScale.z;
			m_HeightSlider.value = vScale.y;
			float fLength = vSize.x * vScale.x;
			float fWidth = vSize.z * vScale.z;
			float fHeight = vSize.y * vScale.y;
			m_txtLength.GetComponent<EmInputField>().SetText(fLength);
			m_txtThinkness.GetComponent<EmInputField>().SetText(fWidth);
			m_txtHeight.GetComponent<EmInputField>().SetText(fHeight);
		}
		private void UpdateDistance()
		{
			// Works out the distance from the start height of the owning floor. The slider's
			// maximum is the floor height minus the scaled item height when that is positive;
			// otherwise it is the current distance, which pins the range at the present value.
			var floor = GetNowFloor();
			var spawnInfo = Current.GetSpawnInfo();
			var vecPos = Current.GetPosition();
			float fFloorHeigh = floor.GetHeight();
			float fFloorStartHeigh = floor.GetStartHeight();
			var vSize = spawnInfo.GetSize();
			var vScale = Current.GetAbsScale();
			float scaleHeight = vSize.y * vScale.y;//物品放大后的高度
			m_GroundHeightSlider.minValue = 0;
			switch (spawnInfo.GetPlaceType())
			{
				case PlaceType.Wall:
				case PlaceType.DropCeiling:
				case PlaceType.Ceiling:
					{
						// For wall and ceiling items, the scaled height is subtracted from the
						// position. For example, with position y 5.5, floor start 3 and scaled
						// height 0.5, the distance is 2.0, and with floor height 2.8 the maximum
						// is 2.3.
						float fDist = (vecPos.y - fFloorStartHeigh) - scaleHeight;
						m_GroundHeightSlider.maxValue = (fFloorHeigh - scaleHeight) > 0 ? (fFloorHeigh - scaleHeight) : fDist;
						m_GroundHeightSlider.value = fDist;
					}
					break;
				default:	//地面，地表
					{
						// Floor-standing items measure straight from the floor start to the
						// position y.
						float fDist = (vecPos.y - fFloorStartHeigh);
						m_GroundHeightSlider.maxValue = (fFloorHeigh - scaleHeight) > 0 ? (fFloorHeigh - scaleHeight) : fDist;
						m_GroundHeightSlider.value = fDist;
					}
					break;
			}
			m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_GroundHeightSlider.value);
		}

		/// <summary>
		/// The signs of the x and z scale are captured in SetValues, so mirroring survives edits
		/// made through sliders that only hold magnitudes.
		/// </summary>
		float m_SignX = 1.0f;
		float m_SignZ = 1.0f;

		/// <summary>
		/// Fills every control from Current, then asks for the product details. The name label
		/// shows the text after the last '.', so "a.b.Chair" becomes "Chair", and a name with no
		/// '.' is shown whole because LastIndexOf returns -1.
		/// </summary>
		private void SetValues()
		{
			m_SignX = Mathf.Sign(Current.GetScale().x);
			m_SignZ = Mathf.Sign(Current.GetScale().z);
			UpdateRotate();
			UpdateScale();
			UpdateDistance();

			string name = m_Current.GetName();
			int pos = name.LastIndexOf(".");
			m_txtName.GetComponent<Text>().text = name.Substring(pos + 1);

			var resource = Current.GetSpawnInfo().GetUserData() as MinoLix.DatabaseTableObj.Resource;
			StartCoroutine(RequestGoodsInfo(resource.Guid));
		}

		/// <summary>
		/// Listeners are cleared before the controls are filled, so assigning slider values does
		/// not run the handlers that scale or move the furniture. They are added back afterwards,
		/// and the panel starts observing only once the controls are filled.
		/// </summary>
		private void InitData()
		{
			ShowWaitPanel(false);
			ShowErrorMsg(false, "");
			ClearListener();
			if (Current != null)
			{
				SetValues();
			}
			AddListener();
			if (Current != null)
			{
				Current.AddObserver(this);
			}
		}

		/// <summary>
		/// Passing null detaches the end-edit handlers from the text fields, and the slider events
		/// are emptied as well. OnNotify calls this before a refresh and AddListener after it.
		/// </summary>
		private void ClearListener()
		{
			UIEventListener.AddInputOnEndEdit(m_txtRotate, null);
			UIEventListener.AddInputOnEndEdit(m_txtScale, null);
			UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, null);
			m_RotateSlider.onValueChanged.RemoveAllListeners();
			m_ScaleSlider.onValueChanged.RemoveAllListeners();
			m_GroundHeightSlider.onValueChanged.RemoveAllListeners();
			UIEventListener.AddInputOnEndEdit(m_txtLength, null);
			UIEventListener.AddInputOnEndEdit(m_txtThinkness, null);
			UIEventListener.AddInputOnEndEdit(m_txtHeight, null);
			m_LengthSlider.onValueChanged.RemoveAllListeners();
			m_ThinknessSlider.onValueChanged.RemoveAllListeners();
			m_HeightSlider.onValueChanged.RemoveAllListeners();
		}

		private void AddListener()
		{
			UIEventListener.AddInputOnEndEdit(m_txtRotate, OnSetRotateText);
			UIEventListener.AddInputOnEndEdit(m_txtScale, OnSetScaleText);
			UIEventListener.AddInputOnEndEdit(m_txtGroundHeight, OnSetGroundHeightText);
			m_RotateSlider.onValueChanged.AddListener((a) => { RotateValueChangeCheck(); });
			m_ScaleSlider.onValueChanged.AddListener((a) => { ScaleValueChangeCheck(); });
			m_GroundHeightSlider.onValueChanged.AddListener((a) => { GroundHeightValueCheck(); });

			UIEventListener.AddInputOnEndEdit(m_txtLength, OnSetLengthText);
			UIEventListener.AddInputOnEndEdit(m_txtThinkness, OnSetThinknessText);
			UIEventListener.AddInputOnEndEdit(m_txtHeight, OnSetHeightText);
			m_LengthSlider.onValueChanged.AddListener((a) => { LengthValueCheck(); });
			m_ThinknessSlider.onValueChanged.AddListener((a) => { ThinknessValueCheck(); });
			m_HeightSlider.onValueChanged.AddListener((a) => { HeightValueCheck(); });
		}


		#region 设置变量
		/// <summary>
		/// Input outside the slider range, or text that does not parse, puts the current slider
		/// value back in the field. A valid value is applied inside one rotate action.
		/// </summary>
		void OnSetRotateText(string strValue)
		{
			float fNewValue = 0;
			if (!float.TryParse(strValue, out fNewValue) 
				|| fNewValue > m_RotateSlider.maxValue 
				|| fNewValue < m_RotateSlider.minValue)
			{
				m_txtRotate.GetComponent<InputField>().text = m_RotateSlider.value.ToString();
				return;
			}
			DoAction<Spawn3DRotateAction>(() =>
			{
				m_RotateSlider.value = fNewValue;
			});
		}

		void OnSetScaleText(string strValue)
		{
			float fNewValue = 0;
			if (!float.TryParse(strValue, out fNewValue) 
				|| fNewValue > m_ScaleSlider.maxValue 
				|| fNewValue < m_ScaleSlider.minValue)
			{
				m_txtScale.GetComponent<InputField>().text = m_ScaleSlider.value.ToString();
				return;
			}
			DoAction<Spawn3DScaleAction>(() =>
			{
				m_ScaleSlider.value = fNewValue;
			});
		}

		/// <summary>
		/// The text field holds the slider value multiplied by DefaultProperty.UNIT_RATIO, so both
		/// the bounds and the value are converted at that ratio.
		/// </summary>
		void OnSetGroundHeightText(string strValue)
		{
			float fNewValue = 0;
			if (!float.TryParse(strValue, out fNewValue) 
				|| fNewValue > (m_GroundHeightSlider.maxValue * DefaultProperty.UNIT_RATIO)
				|| fNewValue < (m_GroundHeightSlider.minValue * DefaultProperty.UNIT_RATIO))
			{
				m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_GroundHeightSlider.value);
				return;
			}
			DoAction<Spawn3DMoveAction>(() =>
			{
				m_GroundHeightSlider.value = fNewValue / DefaultProperty.UNIT_RATIO;
			});
		}
		/// <summary>
		/// The field holds the real length, which is the slider factor times the unscaled x size
		/// times UNIT_RATIO. For example, with x size 2, an input of 3 × UNIT_RATIO sets the slider
		/// to 1.5.
		/// </summary>
		void OnSetLengthText(string strValue)
		{
			var fSizeX = Current.GetSpawnInfo().GetSize().x;
			float fNewValue = 0;
			if (!float.TryParse(strValue, out fNewValue) 
				|| fNewValue > (m_LengthSlider.maxValue * fSizeX * DefaultProperty.UNIT_RATIO)
				|| fNewValue < (m_LengthSlider.minValue * fSizeX * DefaultProperty.UNIT_RATIO))
			{
				var temp = (fSizeX * m_LengthSlider.value);
				m_txtLength.GetComponent<EmInputField>().SetText(temp);
				return;
			}
			DoAction<Spawn3DScaleAction>(() =>
			{
				m_LengthSlider.value = fNewValue / (fSizeX * DefaultProperty.UNIT_RATIO);
			});
		}
		void OnSetThinknessText(string strValue)
		{
			var fSizeZ = Current.GetSpawnInfo().GetSize().z;
			float fNewValue = 0;
			if (!float.TryParse(strValue, out fNewValue)
				|| fNewValue > (m_ThinknessSlider.maxValue * fSizeZ * DefaultProperty.UNIT_RATIO)
				|| fNewValue < (m_ThinknessSlider.minValue * fSizeZ * DefaultProperty.UNIT_RATIO))
			{
				var temp = (fSizeZ * m_ThinknessSlider.value);
				m_txtThinkness.GetComponent<EmInputField>().SetText(temp);
				return;
			}
			DoAction<Spawn3DScaleAction>(() =>
			{
				m_ThinknessSlider.value = fNewValue / (fSizeZ * DefaultProperty.UNIT_RATIO);
			});
		}

		/// <summary>
		/// Unlike the length and thickness checks, this one lets the input pass a bound by up to
		/// 0.0001 so a float rounding difference is not rejected; the slider then clamps the value.
		/// </summary>
		void OnSetHeightText(string strValue)
		{
			var fSizeY = Current.GetSpawnInfo().GetSize().y;
			float fNewValue = 0;
			if (!float.TryParse(strValue, out fNewValue) ||
				fNewValue - (m_HeightSlider.maxValue * fSizeY * DefaultProperty.UNIT_RATIO) > 0.0001f ||
				(m_HeightSlider.minValue * fSizeY * DefaultProperty.UNIT_RATIO) - fNewValue > 0.0001f)
			{
				var temp = (fSizeY * m_HeightSlider.value);
				m_txtHeight.GetComponent<EmInputField>().SetText(temp);
				return;
			}
			DoAction<Spawn3DScaleAction>(() =>
			{
				m_HeightSlider.value = fNewValue / (fSizeY * DefaultProperty.UNIT_RATIO);
			});
		}
		#endregion

		#region 变量值校验
		private void RotateValueChangeCheck()
		{
			if (Current != null)
			{
				// Rotates by the difference between the slider angle and the current axis angle,
				// about the item's rotate axis, applied before the existing rotation. For example,
				// going from 30 to 45 turns the item 15 degrees.
				Quaternion objectDeltaRot = Quaternion.AngleAxis(m_RotateSlider.value - Current.GetAxisAngle(), Current.GetRotateAxis());
				Quaternion objectResultRot = objectDeltaRot * Current.GetRotation();
				Current.SetRotation(objectResultRot);

				m_txtRotate.GetComponent<InputField>().text = m_RotateSlider.value.ToString("f0");
				// Every handler that changes the furniture marks the house dirty.
				TSingleton<House>.Instance().MarkDirty(true);
			}
		}

		/// <summary>
		/// Sets all three axis sliders to the uniform value. Each assignment fires that slider's
		/// handler, and the handler performs the real scaling, so the handlers run in order with x,
		/// then z, then y.
		/// </summary>
		private void ScaleValueChangeCheck()
		{
			if (Current != null)
			{
				m_LengthSlider.value = m_ScaleSlider.value;
				m_ThinknessSlider.value = m_ScaleSlider.value;
				m_HeightSlider.value = m_ScaleSlider.value;
				m_txtScale.GetComponent<InputField>().text = Mathf.Abs(m_ScaleSlider.value).ToString("f2");
				TSingleton<House>.Instance().MarkDirty(true);
			}
		}

		/// <summary>
		/// Inverse of UpdateDistance: it adds the floor start height, and for wall and ceiling
		/// items also the scaled height, to the slider value to get the new y position. The x and z
		/// positions are kept.
		/// </summary>
		private void GroundHeightValueCheck()
		{
			if (Current != null)
			{
				Floor flr = GetNowFloor();
				var spawnInfo = Current.GetSpawnInfo();
				float fFloorStartHeigh = flr.GetStartHeight();
				var vSize = spawnInfo.GetSize();
				var vScale = Current.GetAbsScale();
				var scaleHeight = vSize.y * vScale.y;
				float fPosY = 0;
				switch (spawnInfo.GetPlaceType())
				{
					case PlaceType.Wall:
					case PlaceType.DropCeiling:
					case PlaceType.Ceiling:
						{
							fPosY = (m_GroundHeightSlider.value + fFloorStartHeigh + scaleHeight);
						}
						break;
					default:	//地面，地表
						{
							fPosY = (m_GroundHeightSlider.value + fFloorStartHeigh);
						}
						break;
				}
				var vecPos = Current.GetPosition();
				Current.SetPosition(new Vector3(vecPos.x, fPosY, vecPos.z));
				TSingleton<House>.Instance().MarkDirty(true);
				m_txtGroundHeight.GetComponent<EmInputField>().SetText(m_GroundHeightSlider.value);
			}
		}

		private void LengthValueCheck()
		{
			if (Current != null)
			{
				var vScale = Current.GetScale();
				var vSize = Current.GetSpawnInfo().GetSize();
				// The slider holds a magnitude, so the stored x sign is applied again before the
				// scale is set.
				float temp = m_LengthSlider.value * m_SignX;
				float fLength = vSize.x * temp;
				Current.SetScale(new Vector3(temp, vScale.y, vScale.z));
				TSingleton<House>.Instance().MarkDirty(true);
				m_txtLength.GetComponent<EmInputField>().SetText(Mathf.Abs(fLength));
			}
		}

		private void ThinknessValueCheck()
		{
			if (Current != null)
			{
				var vScale = Current.GetScale();
				var vSize = Current.GetSpawnInfo().GetSize();
				float temp = m_ThinknessSlider.value * m_SignZ;
				float fThickness = vSize.z * Mathf.Abs(temp);
				Current.SetScale(new Vector3(vScale.x, vScale.y, temp));
				TSingleton<House>.Instance().MarkDirty(true);
				m_txtThinkness.GetComponent<EmInputField>().SetText(fThickness);
			}
		}

		private void HeightValueCheck()
		{
			if (Current != null)
			{
				// The y scale has no stored sign, so the slider value is used as it is.
				var vScale = Current.GetScale();
				var vSize = Current.GetSpawnInfo().GetSize();
				float temp = m_HeightSlider.value;
				float fHeight = vSize.y * temp;
				Current.SetScale(new Vector3(vScale.x, temp, vScale.z));
				TSingleton<House>.Instance().MarkDirty(true);
				m_txtHeight.GetComponent<EmInputField>().SetText(fHeight);
			}
		}
		#endregion

		#region 控制按钮状态
		/// <summary>
		/// A step that would leave the slider range is ignored and does not wrap.
		/// </summary>
		private void OnAddRotateBtn(float fDelta)
		{
			float fNewAngle = m_RotateSlider.value + fDelta;
			if (fNewAngle > m_RotateSlider.maxValue || fNewAngle < m_RotateSlider.minValue)
			{
				return;
			}
			DoAction<Spawn3DRotateAction>(() =>
			{
				m_RotateSlider.value = fNewAngle;
			});
		}

		/// <summary>
		/// Unlike OnAddRotateBtn, this wraps: going past the maximum gives 0 and going below the
		/// minimum gives 360. It is used by the R key.
		/// </summary>
		private void OnRotateBtn(float fDelta)
		{
			float fNewAngle = m_RotateSlider.value + fDelta;
			if (fNewAngle > m_RotateSlider.maxValue)
			{
				fNewAngle = 0;
			}
			else if (fNewAngle < m_RotateSlider.minValue)
			{
				fNewAngle = 360;
			}
			DoAction<Spawn3DRotateAction>(() =>
			{
				m_RotateSlider.value = fNewAngle;
			});
		}

		private void OnAddScaleBtn(float fDelta)
		{
			float fNewScale = m_ScaleSlider.value + fDelta;
			if (fNewScale > m_ScaleSlider.maxValue || fNewScale < m_ScaleSlider.minValue)
			{
				return;
			}
			DoAction<Spawn3DScaleAction>(() =>
			{
				m_ScaleSlider.value = fNewScale;
			});
		}

		private void OnAddGroundHeightBtn(float fDelta)
		{
			float fNewAngle = m_GroundHeightSlider.value + fDelta;
			if (fNewAngle > m_GroundHeightSlider.maxValue || fNewAngle < m_GroundHeightSlider.minValue)
			{
				return;
			}
			DoAction<Spawn3DMoveAction>(() =>
			{
				m_GroundHeightSlider.value = fNewAngle;
			});
		}
		/// <summary>
		/// Adds the step to the real length, then sends it through OnSetLengthText for validation
		/// and undo. For example, with x size 2 and factor 1 the length is 2, and +0.01 gives 2.01,
		/// which sets the slider to 1.005.
		/// </summary>
		private void OnAddLengthBtn(float fDelta)
		{
			if (Current != null)
			{
				var vSize = Current.GetSpawnInfo().GetSize();
				float temp = m_LengthSlider.value;
				float fLength = vSize.x * temp;
				string strValue = ((fLength + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
				OnSetLengthText(strValue);
			}
		}
		private void OnAddThinknessBtn(float fDelta)
		{
			if (Current != null)
			{
				var vSize = Current.GetSpawnInfo().GetSize();
				float temp = m_ThinknessSlider.value;
				float fThickness = vSize.z * temp;
				string strValue = ((fThickness + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
				OnSetThinknessText(strValue);
			}
		}
		private void OnAddHeightBtn(float fDelta)
		{
			if (Current != null)
			{
				var vSize = Current.GetSpawnInfo().GetSize();
				float temp = m_HeightSlider.value ;
				float fHeight = vSize.y * temp;
				string strValue = ((fHeight + fDelta) * DefaultProperty.UNIT_RATIO).ToString();
				OnSetHeightText(strValue);
			}
		}
		#endregion
		#region 键盘响应
		//按键响应
		public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
		{
			switch (key)
			{
				case KeyCode.R:
					{
						if (eKeyStat == PressedKey.SingleKey)
						{
							OnRotateBtn(5.0f);
						}
						return true;
					}
			}
			return false;
		}
		public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
		{
			switch (key)
			{
				case KeyCode.R:
					{
						if (eKeyStat == PressedKey.SingleKey)
						{
							OnRotateBtn(5.0f);
						}
						return true;
					}
			}
			return false;
		}
		#endregion

		#region 点击响应
		//点击时候响应
		public override bool OnLButtonDown(Vector3 pos)
		{
			if (ScreenPointTest(SidePanelItem != null ? SidePanelItem.GetComponent<RectTransform>() : m_objTransform, pos))
			{
				return true;
			}
			if (m_DetailPanel.activeInHierarchy && ScreenPointTest(m_DetailPanel.GetComponent<RectTransform>(), pos))
			{
				return true;
			}
			return false;
		}
		//点击时候响应
		public override bool OnLButtonUp(Vector3 pos)
		{
			if (ScreenPointTest(SidePanelItem != null ? SidePanelItem.GetComponent<RectTransform>() : m_objTransform, pos))
			{
				return true;
			}
			if (m_DetailPanel.activeInHierarchy && ScreenPointTest(m_DetailPanel.GetComponent<RectTransform>(), pos))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Closes the action that the slider's onDown started.
		/// </summary>
		private void OnSliderButtonUp(GameObject obj)
		{
			EndAction();
		}

		#endregion

		private void ShowSizeEditPanel(GameObject obj)
		{
			if (m_SizeEditPanel != null)
			{
				m_SizeEditPanel.SetActive(true);
			}
		}

		private void HideSizeEditPanel(GameObject obj)
		{
			if (m_SizeEditPanel != null)
			{
				m_SizeEditPanel.SetActive(false);
			}
		}

		private void ShowDetailPanel()
		{
			if (m_DetailPanel != null)
			{
				m_DetailPanel.SetActive(true);
				// Grows the panel height by a fixed amount so the detail area fits.
				Vector2 newsize = this.GetSize() + new Vector2(0, 295);
				SetSize(newsize);
			}
		}

		private void HideDetailPanel()
		{
			if (m_DetailPanel != null)
			{
				m_DetailPanel.SetActive(false);
			}
		}

		/// <summary>
		/// 显示错误消息
		/// </summary>
		/// <param name="bShow"></param>
		/// <param name="strError"></param>
		private void ShowErrorMsg(bool bShow, string strError = "")
		{
			m_errorMsgPanel.SetActive(bShow);
			if (!string.IsNullOrEmpty(strError))
			{
				m_txtErrorMsg.text = strError;
			}
		}

		/// <summary>
		/// 显示等待条
		/// </summary>
		/// <param name="bShow"></param>
		private void ShowWaitPanel(bool bShow)
		{
			m_waitPanel.SetActive(bShow);
			TSingleton<LoadWaitForAnimation>.Instance().LoadWaite(this.m_waitPrefab, m_waitPanel.transform, bShow);
		}

		/// <summary>
		/// 请求商品信息
		/// </summary>
		private IEnumerator RequestGoodsInfo(string guid)
		{
			// The model is passed along with the request; InitGoodsInfo later reads the result
			// from the model through GetGoodsInfo.
			object[] args = {
			   TSingleton<URLconfig>.Instance().GoodsInfoDetailUrl, //url
			   guid,// 参数
               base.m_Model.Cast<GoodsContextMenuModel>()
			};
			var req = GoodsInfoRequest.PostRequest(args);
			m_reqGoodsInfo = req;
			yield return new AsyncNetOp(req);
			if (m_reqGoodsInfo == req)
			{
				RequestGoodsInfoData();

				m_reqGoodsInfo = null;
			}
		}

		private void RequestGoodsInfoData()
		{
			if (m_reqGoodsInfo == null)
			{
				return;
			}
			// A failed request only hides the wait panel, and no error message is shown for it.
			UploadState state = m_reqGoodsInfo.GetState();
			if (state == UploadState.SUCCESS)
			{
				InitGoodsInfo();
			}
			else
			{
				ShowWaitPanel(false);
			}
		}

		/// <summary>
		/// 初始化商品信息
		/// </summary>
		private void InitGoodsInfo()
		{
			var goodsInfo = base.m_Model.Cast<GoodsContextMenuModel>().GetGoodsInfo();
			if (goodsInfo != null)
			{
				var vSize = Current.GetSpawnInfo().GetSize();
				// Reuses one StringBuilder, so it has to be emptied first.
				m_sbSpec.Remove(0, m_sbSpec.Length);
				m_sbSpec.Append((vSize.x * 1000).ToString("f0")).Append("mm*")
						.Append((vSize.y * 1000).ToString("f0")).Append("mm*")
						.Append((vSize.z * 1000).ToString("f0")).Append("mm");
				m_txtGoodsSpec.GetComponent<Text>().text = m_sbSpec.ToString();
				m_txtGoodsName.GetComponent<Text>().text = goodsInfo.Name.Trim();
				m_txtGoodsBrand.GetComponent<Text>().text = goodsInfo.Brand;
				m_txtGoodsPrice.GetComponent<Text>().text = "￥" + goodsInfo.Price;
				// Replaces any earlier click handler, so the button always opens the link for the
				// current goods.
				UIEventListener.Get(m_GoodsPurchaseBtn).onClick = (go) => { Application.OpenURL(goodsInfo.LinkUrl); };
				Image img = m_GoodsImg.GetComponent<Image>();

				TSingleton<LoadWaitForAnimation>.Instance().LoadWaite(m_waitPrefab, img.transform, true);

				StartCoroutine(DownloadGoodsInfoImg(goodsInfo.ImgUrl, goodsInfo.ImgPath, img));
				ShowWaitPanel(false);
			}
		}


		private IEnumerator DownloadGoodsInfoImg(string url, string ImgPath, Image img)
		{
			var imgDownload = ImageDownload.ImgDownload(url, ImgPath, 5000, null);
			yield return new AsyncNetOp(imgDownload);
			// A file already at ImgPath counts as success even when the download fails, so an
			// earlier copy can still be shown.
			if (imgDownload.IsDownloadSuccess || File.Exists(ImgPath))
			{
				TSingleton<LoadImg>.Instance().LoadTexture(ImgPath, (path, texture, obj) =>
				{
					if (texture != null)
					{
						Image target = obj as Image;
						// The sprite covers the whole texture with its pivot at the centre, and
						// the loading animation on the image is removed only when a texture
						// loaded.
						target.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
						TSingleton<LoadWaitForAnimation>.Instance().LoadWaite(this.m_waitPrefab, target.transform, false);
					}
				}, img);
			}
			else
			{
				Debug.Log("[GoodsContextMenuView.DownloadGoodsInfoImg] download failed.");
				ShowErrorMsg(true, "图片下载失败！\r\n" + imgDownload.GetErrorMsg());
			}
		}

		/// <summary>
		/// Refreshes only the controls that match the event type, with the listeners removed so the
		/// refresh is not written back. Unselection, or the item joining a group, closes the menu
		/// through UIHelper.
		/// </summary>
		public void OnNotify(object sender, ObservedEvent e)
		{
			ClearListener();
			Type type = e.GetType();
			if (type == typeof(Spawn3DRotated))
			{
				UpdateRotate();
			}
			else if (type == typeof(Spawn3DMoved))
			{
				UpdateDistance();
			}
			else if (type == typeof(Spawn3DScaled))
			{
				UpdateScale();
			}
			else if (type == typeof(Spawn3DUnselected))
			{
				TSingleton<UIHelper>.Instance().ShowGoodsContextMenu(false, null);
			}
			else if (type == typeof(Obj3DAttach2Group))
			{
				//物品被组合时不再显示该菜单
				TSingleton<UIHelper>.Instance().ShowGoodsContextMenu(false, null);
			}
			AddListener();
		}


		StringBuilder m_sbSpec = new StringBuilder();

		/// <summary>
		/// Does nothing when the selection is unchanged. Otherwise it stops observing the old item
		/// and, if there is a new one, binds to it and starts a new goods info request.
		/// </summary>
		public override void ApplyModelChanged()
		{
			if (Current == Model.Selected)
			{
				return;
			}

			if (Current != null)
			{
				Current.RemoveObserver(this);
			}

			if (Model.Selected != null)
			{
				Current = Model.Selected;
				InitData();
			}
		}

		/// <summary>
		/// Runs one change between BeginAction and EndAction, so a button press or text entry
		/// becomes a single action.
		/// </summary>
		void DoAction<T>(Action action) where T : ActionBase, new()
		{
			BeginAction<T>();
			action();
			EndAction();
		}
		void BeginAction<T>() where T : ActionBase, new()
		{
			// Observation stops during the edit, so the change does not come back through
			// OnNotify.
			Current.RemoveObserver(this);
			ActionManager.Get(ActionType.AMT_3D)
				.Begin<T>(Current);
		}
		void EndAction()
		{
			// When the main view is an Edit3DView, its UpdateUndoRedo is given to End; any other
			// view ends the action with no callback.
			if (TSingleton<UIController>.Instance().StateMainView as Edit3DView != null)
			{
				ActionManager.Get(ActionType.AMT_3D)
					.End((TSingleton<UIController>.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
			}
			else
			{
				ActionManager.Get(ActionType.AMT_3D)
					.End(null);
			}
			Current.AddObserver(this);
		}

		/// <summary>
		/// Uses the floor that owns the item's room, or the house's current floor when the item has
		/// no room.
		/// </summary>
		private Floor GetNowFloor()
		{
			MinoLix.Game.HouseManager.Floor flr = null;
			Room currRoom = Current.GetOwner<Room>();
			if (currRoom != null)
			{
				flr = currRoom.GetOwner<Floor>();
			}
			else
			{
				flr = TSingleton<House>.Instance().GetCurrentFloor();
			}
			return flr;
		}
	}
}
