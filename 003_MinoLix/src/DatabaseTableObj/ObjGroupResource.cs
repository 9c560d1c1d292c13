/*
 * Narrows Resource to an object-group record whose InitDic writes only six keys (name, guid, both
 * timestamps, description, position) instead of the base set. DeepCopy and Copy both rebuild the
 * dictionary through that override. Copy clears m_Dic first because this InitDic, unlike the base
 * one, adds without clearing.
 */
using System;
using System.Collections.Generic;

namespace MinoLix.DatabaseTableObj
{
    public class ObjGroupResource : Resource
    {
        public string ObjGroupDescription
        {
            set; get;
        }

        /// <summary>
        /// Adding onto a non-empty m_Dic throws on the first repeated key, so callers clear it
        /// beforehand, as Copy does.
        /// </summary>
        public override Dictionary<string, object> InitDic()
        {
            m_Dic.Add("Name", Name);
            m_Dic.Add("Guid", Guid);
            m_Dic.Add("UpdateTime", UpdateTime);
            m_Dic.Add("CreateTime", CreateTime);
            m_Dic.Add("ObjGroupDescription", ObjGroupDescription);
            m_Dic.Add("Position", Position);
            return m_Dic;
        }

        public override TableBase DeepCopy()
        {
            var res = new ObjGroupResource()
            {
                Id = this.Id,
                Name = this.Name,
                Guid = this.Guid,
                GoodId = this.GoodId,
                MapId = this.MapId,
                AssetUrl = this.AssetUrl,
                LowAssetUrl = this.LowAssetUrl,
                Description = this.Description,
                X = this.X,
                Y = this.Y,
                Z = this.Z,
                Position = this.Position,
                CreateTime = this.CreateTime,
                UpdateTime = this.UpdateTime,   
                ObjGroupDescription = this.ObjGroupDescription,
            };
            res.InitDic();
            return res;
        }

        public override string GetTableName()
        {
            return "ObjGroupResource";
        }

        /// <summary>
        /// Overwrites this object's fields in place with those of res, then rebuilds m_Dic so the
        /// dictionary holds the new values rather than the old ones.
        /// </summary>
        public void Copy(ObjGroupResource res)
        {
            Id = res.Id;
            Name = res.Name;
            Guid = res.Guid;
            GoodId = res.GoodId;
            MapId = res.MapId;
            AssetUrl = res.AssetUrl;
            LowAssetUrl = res.LowAssetUrl;
            Description = res.Description;
            X = res.X;
            Y = res.Y;
            Z = res.Z;
            Position = res.Position;
            CreateTime = res.CreateTime;
            UpdateTime = res.UpdateTime;
            ObjGroupDescription = res.ObjGroupDescription;
            m_Dic.Clear();
            InitDic();
        }
    }
}
