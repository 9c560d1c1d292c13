/*
 * Describes an object group as a goods record that adds a Guid and a description. It flattens the
 * record into the inherited m_Dic for table "ObjGroupItem", and DeepCopy fills a new instance and
 * then builds that instance's dictionary from the copied values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.DatabaseTableObj
{
    public class ObjGroupItem : GoodsItem
    {
        public string Guid
        {
            set;get;
        }

        public string ObjGroupDescription
        {
            set;get;
        }

        public override Dictionary<string, object> InitDic()
        {
            // m_Dic is not cleared here and Dictionary.Add throws on a repeated key, so InitDic
            // must run once, on an empty dictionary; Id is not written.
            m_Dic.Add("Guid", Guid);
            m_Dic.Add("Name", Name);
            m_Dic.Add("ImgUrl", ImgUrl);
            m_Dic.Add("ObjGroupDescription", ObjGroupDescription);
            return m_Dic;
        }

        public override string GetTableName()
        {
            return "ObjGroupItem";
        }


        public override TableBase DeepCopy()
        {
            ObjGroupItem goods = new ObjGroupItem
            {
                Id = Id,
                Name = Name,
                Guid = Guid,
                ImgUrl = ImgUrl,
                ObjGroupDescription = ObjGroupDescription,
            };
            goods.InitDic();
            return goods;
        }
    }
}
