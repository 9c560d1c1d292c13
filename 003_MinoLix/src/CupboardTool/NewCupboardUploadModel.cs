/*
 * Collects the data for uploading a new cupboard: a preview texture with its file path, the
 * selected 3D parts, the main part's size, and a fixed list of category names.
 * SetSelectCupboardParts must be called first. It stores the parts and calls InitData, which
 * copies the main part's size into the dimension fields and refills the category list.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.Core;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;

namespace MinoLix.CupboardTool
{
    class NewCupboardUploadModel : MinoLix.UIMgr.UIModel
    {
        public UnityEngine.Texture2D m_RawTexture;
        public string m_strImagePath = "";
        private List<Game.Spawn3D> SubObj3Ds;
        private Game.Spawn3D MainObj3D;
        public List<string> m_CategoryList = new List<string>();
        public void SetSelectCupboardParts(List<Game.Spawn3D> objs)
        {
            // objs must hold at least one element. The first becomes the main part, and because
            // the loop starts at 0 it is also added again as the first sub part.
            MainObj3D = objs[0] as Game.Spawn3D;
            SubObj3Ds = new List<Game.Spawn3D>();
            for (int i = 0; i < objs.Count; i++)
            {
                SubObj3Ds.Add(objs[i] as Game.Spawn3D);
            }
            InitData();
        }

        private void InitData()
        {
            if (MainObj3D != null)
            {
                Game.SpawnInfo spawnInfo = MainObj3D.GetSpawnInfo();
                // Width, height and depth come from the x, y and z of the main part's spawn size.
                this.m_fWidth = spawnInfo.GetSize().x;
                this.m_fHeight = spawnInfo.GetSize().y;
                this.m_fDepth = spawnInfo.GetSize().z;
            }
            InitCategoryList();
        }

        //初始化可选二级目录填充
        public void InitCategoryList()
        {
            // Clearing first lets repeated InitData calls rebuild the list without duplicate
            // entries.
            m_CategoryList.Clear();
            this.m_CategoryList.Add("地柜");
            this.m_CategoryList.Add("中柜");
            this.m_CategoryList.Add("中高柜");

            
        }
        public void SetTexture(string strPath, Texture2D tex)
        {
            this.m_strImagePath = strPath;
            this.m_RawTexture = tex;
        }


        public float m_fWidth;
        public float m_fHeight;
        public float m_fDepth;
        public float m_fAngle;
        public float m_fClearance;
    }
}
