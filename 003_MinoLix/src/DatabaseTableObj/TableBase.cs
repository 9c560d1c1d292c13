using System.Collections.Generic;

namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// A row of a local database table: InitDic gives its column values by column name.
    /// </summary>
    public class TableBase
    {
        protected Dictionary<string, object> m_Dic = new Dictionary<string, object>();

        /// <summary>
        /// The table is named after the class unless the class says otherwise.
        /// </summary>
        public virtual string GetTableName()
        {
            return GetType().Name;
        }

        public static string GetTableName<T>()
            where T : TableBase, new()
        {
            return new T().GetTableName();
        }

        public virtual Dictionary<string, object> InitDic()
        {
            return m_Dic;
        }

        public virtual TableBase DeepCopy()
        {
            TableBase copy = (TableBase)MemberwiseClone();
            copy.m_Dic = new Dictionary<string, object>();
            copy.InitDic();
            return copy;
        }
    }
}
