using System.Xml;

namespace MinoLix.Core.Xml
{
    /// <summary>
    /// Types that write themselves under a parent node and can rebuild from it.
    /// </summary>
    public interface IXMLSerializable
    {
        /// <summary>
        /// Writes this object's data as children of parent in doc.
        /// </summary>
        void SerializeOut(XmlDocument doc, XmlNode parent);

        /// <summary>
        /// 직렬화된 문서로부터 데이터를 생성합니다.
        /// </summary>
        /// <param name="doc">Xml문서</param>
        /// <param name="parent">이 데이터를 포함하고 있는 상위 노드</param>
        /// <returns>데이터 생성의 성공의 여부를 반환합니다. 실패하면 예외를 받으면 false, 보통은 true</returns>
        bool SerializeIn(XmlDocument doc, XmlNode parent);
    }
}
