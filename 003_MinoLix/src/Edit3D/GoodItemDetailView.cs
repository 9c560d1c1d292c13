/*
 * Keeps display models for goods items, keyed by guid, and shows them in one shared detail panel
 * and one shared tip panel. The AddGoodItem overloads build each model from the item's world
 * position and the goods data or tip text. They store it either in this view's own two
 * dictionaries or in the dictionaries of a GoodItemDetailModel the caller passes in. The
 * ShowGoodItemInfo and ShowGoodItemTip overloads copy a stored model into the panel, place the
 * panel, and toggle it. PostInit must run before any Show call, because it resolves the panel's
 * Text and Image children.
 */
using MinoLix.Core;
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.UIMgr;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Edit3D
{
    class GoodItemDetailView : AbstractSidePanelViewPresenter
    {
        /// <summary>
        /// Detail models added through the overloads without a GoodItemDetailModel; for each guid
        /// the first add wins.
        /// </summary>
        private Dictionary<string, GoodDetailModel> m_dicGoodItemDetails = new Dictionary<string, GoodDetailModel>();
        private Dictionary<string, GoodTipModel> m_dicGoodItemTips = new Dictionary<string, GoodTipModel>();
        [SerializeField]
        private GameObject m_GoodItemInfoPanel;              //电商详情的容器  
        [SerializeField]
        private GameObject m_GoodItemTipPanel;               //电商tip的容器

        private Text m_GoodName;
        private Text m_GoodBrand;
        private Text m_GoodPrice;
        private Image m_GoodImg;
        /// <summary>
        /// Set on every Show of a card, before its image download starts; DownloadGoodsInfoImg
        /// compares against it to drop results for cards no longer shown.
        /// </summary>
        private string m_strShownImgPath;                   //当前卡片的图片路径
        [SerializeField]
        private Text m_GoodTip;

        protected override void PostInit()
        {
            base.PostInit();
            // These child paths must match the panel's hierarchy; a renamed child makes Find
            // return null and the following .gameObject throw.
            Transform goodTansform = m_GoodItemInfoPanel.transform.Find("GoodsDetailPanel");
            Transform textPanel = goodTansform.Find("TextPanel");

            GameObject goodTextPanel = goodTansform.Find("GoodsNameText").gameObject;
            GameObject goodBrandText = textPanel.Find("BrandPanel/GoodsBrandText").gameObject;
            GameObject goodPriceText = textPanel.Find("PricePanel/GoodsPriceText").gameObject;
            GameObject goodImg = goodTansform.Find("GoodsImg").gameObject;

            m_GoodName = goodTextPanel.GetComponent<Text>();
            m_GoodBrand = goodBrandText.GetComponent<Text>();
            m_GoodPrice = goodPriceText.GetComponent<Text>();
            m_GoodImg = goodImg.GetComponent<Image>();
        }

        public void AddGoodItem(string guid, GameObject item, GoodsInfo info)
        {
            // A repeated guid is ignored, so the stored model is never refreshed with newer info.
            if (m_dicGoodItemDetails.ContainsKey(guid))
            {
                return;
            }
            // When info is null an empty model is still stored, so ShowGoodItemInfo finds the guid
            // but shows null texts at position (0,0).
            GoodDetailModel uiModel = new GoodDetailModel();
            if (info != null)
            {
                try
                {
                    Vector2 itemPos = item.transform.position;
                    // x is fixed at 260 and y sits 120 above the item; an item at y=300 gives
                    // (260,420), later used as the panel's anchoredPosition.
                    uiModel.Position = new Vector2(260, itemPos.y + 120);
                    uiModel.GoodName = info.Name;
                    uiModel.GoodBrand = info.Brand;
                    uiModel.GoodPrice = info.Price;
                    uiModel.ImgPath = info.ImgPath;
                    uiModel.ImgUrl = info.ImgUrl;
                }catch(Exception e)
                {
                    // On an exception (for example a null item) the partly filled model is still
                    // added below.
                    Debug.Log(e.ToString());
                }
            }

            m_dicGoodItemDetails.Add(guid, uiModel);
        }

        public void AddGoodItem(string guid, GameObject item, string tip)
        {
            if (m_dicGoodItemTips.ContainsKey(guid))
            {
                return;
            }
            GoodTipModel uiModel = new GoodTipModel();
            Vector2 itemPos = item.transform.position;
            // The tip sits 40 to the right of the item at the same height; an item at (100,50)
            // gives (140,50).
            uiModel.Position = new Vector2(itemPos.x + 40, itemPos.y);
            uiModel.Tip = tip;

            m_dicGoodItemTips.Add(guid, uiModel);
        }

        /// <summary>
        /// Same as the first overload but stores into the caller's model, and sign is used as the
        /// absolute x instead of 260.
        /// </summary>
        public void AddGoodItem(GoodItemDetailModel uiModel, string guid, GameObject item, GoodsInfo info, int sign)
        {
            if (uiModel.DicGoodsItemDetails.ContainsKey(guid))
            {
                return;
            }
            GoodDetailModel m_uiModel = new GoodDetailModel();
            if (info != null)
            {
                try
                {
                    Vector2 itemPos = item.transform.position;
                    m_uiModel.Position = new Vector2(sign, itemPos.y + 120);
                    m_uiModel.GoodName = info.Name;
                    m_uiModel.GoodBrand = info.Brand;
                    m_uiModel.GoodPrice = info.Price;
                    m_uiModel.ImgPath = info.ImgPath;
                    m_uiModel.ImgUrl = info.ImgUrl;
                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                }
            }

            uiModel.DicGoodsItemDetails.Add(guid, m_uiModel);
        }

        public void AddGoodItem(GoodItemDetailModel uiModel, string guid, GameObject item, string tip, int sign)
        {
            if (uiModel.DicGoodsItemTips.ContainsKey(guid))
            {
                return;
            }
            GoodTipModel m_uiModel = new GoodTipModel();
            Vector2 itemPos = item.transform.position;
            // Unlike the detail overload, sign here is an offset added to the item's x.
            m_uiModel.Position = new Vector2(itemPos.x + sign, itemPos.y);
            m_uiModel.Tip = tip;

            uiModel.DicGoodsItemTips.Add(guid, m_uiModel);
        }

        IEnumerator DownloadGoodsInfoImg(string url, string ImgPath, Image img)
        {
            // The download is awaited by yielding an AsyncNetOp wrapped around it.
            ImageDownload imgDownload = ImageDownload.ImgDownload(url, ImgPath, 30000, null);
            yield return new AsyncNetOp(imgDownload);

            // A cached file at ImgPath is still loaded when the download fails, so a picture seen
            // before shows offline. A download for a card shown before the current one is dropped.
            if ((imgDownload.IsDownloadSuccess || File.Exists(ImgPath)) && ImgPath == m_strShownImgPath)
            {
                // img is passed through LoadTexture and comes back as obj in the callback, which
                // casts it back to Image.
                TSingleton<LoadImg>.Instance().LoadTexture(ImgPath, (path, texture, obj) => 
                {
                    // A null texture leaves the sprite null, as the Show method cleared it.
                    if (texture != null)
                    {
                        (obj as Image).sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));;
                    }
                }, img);
            }
        }

        /// <summary>
        /// Returns false when the guid is unknown or its model is null. Hiding turns the panel off
        /// whichever card it currently shows.
        /// </summary>
        public bool ShowGoodItemInfo(string guid, bool bShow) {
            if (!m_dicGoodItemDetails.ContainsKey(guid))
            {
                return false;
            }
            GoodDetailModel uiModel = m_dicGoodItemDetails[guid];
            if (uiModel == null)
            {
                return false;
            }

            if (!bShow)
            {
                TSingleton<UIHelper>.Instance().ShowGoodItemDetailView(false);
                m_GoodItemInfoPanel.SetActive(false);
                return true;
            }
            TSingleton<UIHelper>.Instance().ShowGoodItemDetailView(true);
            m_GoodName.text = uiModel.GoodName;
            m_GoodBrand.text = uiModel.GoodBrand;
            m_GoodPrice.text = uiModel.GoodPrice;
            // Cleared so the previous card's picture does not show while the new one downloads.
            m_GoodImg.sprite = null;
            m_strShownImgPath = uiModel.ImgPath;

            // The coroutine is started on the Edit3DView, so it runs under that view rather than
            // this panel.
            TSingleton<UIController>.Instance().GetView<Edit3DView>().StartCoroutine(DownloadGoodsInfoImg(uiModel.ImgUrl, uiModel.ImgPath, m_GoodImg));

            RectTransform rectTransform = m_GoodItemInfoPanel.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = uiModel.Position;

            m_GoodItemInfoPanel.SetActive(true);

            return true;
        }

        public bool ShowGoodItemTip(string guid, bool bShow)
        {
            if (!m_dicGoodItemTips.ContainsKey(guid))
            {
                return false;
            }
            GoodTipModel uiModel = m_dicGoodItemTips[guid];
            if (uiModel == null)
            {
                return false;
            }

            if (!bShow)
            {
                TSingleton<UIHelper>.Instance().ShowGoodItemDetailView(false);
                m_GoodItemTipPanel.SetActive(false);
                return true;
            }
            TSingleton<UIHelper>.Instance().ShowGoodItemDetailView(true);

            RectTransform rectTransform = m_GoodItemTipPanel.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = uiModel.Position;
            // Width is estimated from character counts, with a floor of 30. "Sofa" gives 48; an
            // empty tip gives 0, raised to 30.
            int length = GetStringWidth(uiModel.Tip);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, length > 30 ? length : 30);
            m_GoodTip.text = uiModel.Tip;

            m_GoodItemTipPanel.SetActive(true);
            return true;
        }

        /// <summary>
        /// Same flow as the guid-only overload, but reads the model from the caller's dictionaries.
        /// </summary>
        public bool ShowGoodItemInfo(GoodItemDetailModel uiModel, string guid, bool bShow)
        {
            if (!uiModel.DicGoodsItemDetails.ContainsKey(guid))
            {
                return false;
            }
            GoodDetailModel dicUIModel = uiModel.DicGoodsItemDetails[guid];
            if (dicUIModel == null)
            {
                return false;
            }

            if (!bShow)
            {
                TSingleton<UIHelper>.Instance().ShowGoodItemDetailView(false);
                m_GoodItemInfoPanel.SetActive(false);
                return true;
            }
            TSingleton<UIHelper>.Instance().ShowGoodItemDetailView(true);
            m_GoodName.text = dicUIModel.GoodName;
            m_GoodBrand.text = dicUIModel.GoodBrand;
            m_GoodPrice.text = dicUIModel.GoodPrice;
            m_GoodImg.sprite = null;
            m_strShownImgPath = dicUIModel.ImgPath;

            TSingleton<UIController>.Instance().GetView<Edit3DView>().StartCoroutine(DownloadGoodsInfoImg(dicUIModel.ImgUrl, dicUIModel.ImgPath, m_GoodImg));

            RectTransform rectTransform = m_GoodItemInfoPanel.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = dicUIModel.Position;

            m_GoodItemInfoPanel.SetActive(true);

            return true;
        }

        /// <summary>
        /// isRight selects which side of the stored position the tip extends to.
        /// </summary>
        public bool ShowGoodItemTip(GoodItemDetailModel uiModel, string guid, bool bShow, bool isRight)
        {
            if (!uiModel.DicGoodsItemTips.ContainsKey(guid))
            {
                return false;
            }
            GoodTipModel dicUIModel = uiModel.DicGoodsItemTips[guid];
            if (dicUIModel == null)
            {
                return false;
            }

            if (!bShow)
            {
                TSingleton<UIHelper>.Instance().ShowGoodItemDetailView(false);
                m_GoodItemTipPanel.SetActive(false);
                return true;
            }
            TSingleton<UIHelper>.Instance().ShowGoodItemDetailView(true);

            RectTransform rectTransform = m_GoodItemTipPanel.GetComponent<RectTransform>();
            int length = GetStringWidth(dicUIModel.Tip);

            if (!isRight)
            {
                // Shifts left by the text width so the panel ends at the stored x. With x=140 and
                // width 48 it starts at 92; the 30 floor is not used in this shift.
                rectTransform.anchoredPosition = new Vector3(dicUIModel.Position.x - length, dicUIModel.Position.y);
            }
            else
            {
                rectTransform.anchoredPosition = dicUIModel.Position;
            }
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, length > 30 ? length : 30);
            m_GoodTip.text = dicUIModel.Tip;

            m_GoodItemTipPanel.SetActive(true);

            return true;
        }

        /// <summary>
        /// True when the guid has either a detail model or a tip model in this view's own
        /// dictionaries.
        /// </summary>
        public bool ContainItem(string guid)
        {
            return m_dicGoodItemDetails.ContainsKey(guid) || m_dicGoodItemTips.ContainsKey(guid);
        }

        public bool ContainItem(string guid, GoodItemDetailModel uiModel)
        {
            return uiModel.DicGoodsItemDetails.ContainsKey(guid) || uiModel.DicGoodsItemTips.ContainsKey(guid);
        }

        /// <summary>
        /// Characters above 127 count as 18 and all others as 12; "Ab中" gives 12+12+18=42. A null
        /// title throws.
        /// </summary>
        private int GetStringWidth(string title)
        {
            int width = 0;
            for (int i = 0; i < title.Length; i++)
            {
                if (title[i] > 127)
                {
                    width += 18;
                }
                else
                {
                    width += 12;
                }
            }
            return width;
        }
    }

    class GoodDetailModel
    {
        public Vector2 Position
        {
            get;
            set;
        }

        public string GoodName
        {
            get;
            set;
        }

        public string GoodBrand
        {
            get;
            set;
        }

        public string GoodPrice
        {
            get;
            set;
        }

        public string ImgUrl
        {
            get;
            set;
        }

        public string ImgPath
        {
            get;
            set;
        }
    }

    class GoodTipModel
    {
        public Vector2 Position
        {
            get;
            set;
        }

        public string Tip
        {
            get;
            set;
        }
    }
}
