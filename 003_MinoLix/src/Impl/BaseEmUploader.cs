/*
 * Base for these requests: it adds an Authorization header whose token HttpHeader.createHeaders
 * builds from the posted values plus the URL's "r" part.
 */
using System.Collections.Generic;
using MinoLix.Game;
using MinoLix.Network;

namespace MinoLix.Impl
{
    public abstract class BaseEmUploader : Uploader
    {
        public BaseEmUploader()
        {
        }
        public BaseEmUploader(string strUrl, int nTimeout)
            :base(strUrl, nTimeout)
	    {
        }

        /// <summary>
        /// The token covers only the values already in m_mapData when this runs.
        /// </summary>
        public override void InitHeaders()
        {
            base.InitHeaders();
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            foreach (KeyValuePair<string, DataVariant> it in m_mapData)
            {
                parameters[it.Key] = it.Value.ToString();
            }

            // The text after the first '=' joins the parameters as "r"; e.g.
            // "index.php?r=area/list" adds r = "area/list". A URL without '=' adds no "r".
            string[] split = m_strUrl.Split('=');
            if (split.Length > 1)
                parameters["r"] = split[1];

            string token = HttpHeader.createHeaders(parameters);

            AddHeader("Authorization", new DataVariant(token), true);
        }
    }
}
