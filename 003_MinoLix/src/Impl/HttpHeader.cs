/*
 * Builds the signed authentication header string sent with requests. createHeaders adds a nonce
 * and timestamp to the caller's parameters and signs the sorted key=value string with HMAC-SHA1,
 * keyed by the app key plus any token key. It then RSA-encrypts the nonce, signature, timestamp
 * and token key into a Base64 secret. Timestamps follow the server clock once setServerTime has
 * supplied one, and nonces come from a shared counter.
 */
using System;
using MinoLix.Core;

namespace MinoLix.Impl
{
public static class HttpHeader
{
	public const string APIVERSION = "0.1";
	public const string APPID = "YOUR_APP_ID";
	public const string APPKEY = "YOUR_APP_KEY";
	/// <summary>
	/// PEM public key used by RSAFuction, converted to another key format before encryption.
	/// </summary>
	public const string RSAPUBLICKEY = "-----BEGIN PUBLIC KEY-----MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCzyftTo/HOO8CNMguR9rhD7LNT10xwbh/5miONWerd2MqUgG8S3BlZpZazrqgCt26gA6NNOW0VLYJbAt/n/xfIQsqSCBWOW7uu1R5nqKy3jd5WHeWZQM7beIMeuzFPZgz7egv+dD9jTLNmepe5/aj+SQakV7ss2p/xbZfD5e0oaQIDAQAB-----END PUBLIC KEY-----";
    
    private static object s_SyncObj = new object();
    /// <summary>
    /// Zero means no server time is known, so getTimeStamp uses the local clock.
    /// </summary>
    private static long s_lBaseServerTime = 0;
    /// <summary>
    /// Local UTC time at which s_lBaseServerTime was recorded, used to advance the server time.
    /// </summary>
    private static DateTime s_BaseSystemTime;

    /// <summary>
    /// Shared counter behind getNonce, which restarts after six hex digits.
    /// </summary>
    private static uint s_nonce = 0;

    public static string createHeaders(System.Collections.Generic.Dictionary<string, string> HttpDic)
    {
        
        string nonce = getNonce();
        string time = getTimeStamp().Trim();
        // The caller's dictionary is modified: nonce and timestamp are added, so both become part
        // of the signed string.
        HttpDic["nonce"] = nonce;
        HttpDic["timestamp"] = time;
        string sign = getSign(HttpDic);
        string token = "";
        string token_key = "";
        // The in-memory token is preferred. Only if either value is empty is the stored user file
        // read. With neither, or a file without them, both stay "".
        string _token = TSingleton<MinoLix.Tool.UserHelper>.Instance().GetToken();
        string _token_key = TSingleton<MinoLix.Tool.UserHelper>.Instance().GetTokenKey();
        if (_token != "" && _token_key != "")
        {
            token = _token;
            token_key = _token_key;
        }
        else if (TSingleton<MinoLix.Tool.UserHelper>.Instance().IsUserFileExist())
        {
            System.Collections.Generic.Dictionary<string, DataVariant> dic = TSingleton<MinoLix.Tool.UserHelper>.Instance().ReadUserinfo();
            if (dic.ContainsKey("token") && dic.ContainsKey("tokenkey"))
            {
                token = (string)dic["token"];
                token_key = (string)dic["tokenkey"];
            }
        }

        string encryptSign = "";
        string _s3cret = "";
        // With a token key, the HMAC key is APPKEY followed by the token key, and the token key is
        // also placed inside the encrypted secret.
        if (token_key != "")
        {
            encryptSign = hmacSha1(sign, APPKEY + token_key);
            _s3cret = "nonce=" + nonce + "&sign=" + encryptSign + "&timestamp=" + time + "&token_key=" + token_key;
        }
        else
        {
            encryptSign = hmacSha1(sign, APPKEY);
            _s3cret = "nonce=" + nonce + "&sign=" + encryptSign + "&timestamp=" + time;
        }
        string secret = RSAFuction(_s3cret);
        // The plain token is appended only when it is non-empty.
        if (token != "")
        {
            return "appid=" + APPID + "&version=" + APIVERSION + "&token=" + token + "&secret=" + secret;
        }
        else
        {
            return "appid=" + APPID + "&version=" + APIVERSION + "&secret=" + secret;
        }
        
    }



    private static string getSign(System.Collections.Generic.Dictionary<string, string> HttpDic)
    {
        // Keys are sorted and joined as k=v pairs with &. For example, {timestamp:1030,
        // nonce:00001a, a:x} gives a=x&nonce=00001a&timestamp=1030.
        System.Collections.Generic.List<string> sortList = sortBychar(HttpDic);
        string signStr = "";

        for (int i = 0; i < sortList.Count; i++)
        {
            if (signStr == "")
            {
                signStr = signStr + sortList[i] + "=" + HttpDic[sortList[i]];
            }
            else
            {
                signStr = signStr + "&" + sortList[i] + "=" + HttpDic[sortList[i]];
            }
        }


        return signStr;
    }

    public static string hmacSha1(String encryptText, String encryptKey)
    {
        //HMACSHA1是基于SHA-1算法安全Hash算法加密

        System.Security.Cryptography.HMACSHA1 hmacsha1 = new System.Security.Cryptography.HMACSHA1(System.Text.Encoding.UTF8.GetBytes(encryptKey));


        byte[] data = System.Text.Encoding.UTF8.GetBytes(encryptText);


        byte[] hash = hmacsha1.ComputeHash(data);


        System.Text.StringBuilder buff = new System.Text.StringBuilder();
        foreach (byte x in hash)
        {
            // Each hash byte becomes two lowercase hex digits, 40 characters in all for the
            // 20-byte SHA-1 result.
            buff.AppendFormat("{0:x2}", x);
        }
        

        return buff.ToString().ToLower();
    }

    private static System.Collections.Generic.List<string> sortBychar(System.Collections.Generic.Dictionary<string, string> sortDic)
    {
        System.Collections.Generic.List<string> sortList = new System.Collections.Generic.List<string>();
        foreach (string item in sortDic.Keys)
        {
            sortList.Add(item);
        }
        sortList.Sort();

        return sortList;
    }

    private static string getTimeStamp()
    {
        lock (HttpHeader.s_SyncObj)
        {
            // With no server base, the value is local Unix seconds.
            if (s_lBaseServerTime == 0)
            {
                TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                return ((long)ts.TotalSeconds).ToString();
            }
            else
            {
                // Adds the seconds elapsed locally since the base was set: a base of 1000 recorded
                // 30 s ago gives 1030.
                return ((long)(DateTime.UtcNow - s_BaseSystemTime).TotalSeconds + s_lBaseServerTime).ToString();
            }
        }
    }

    public static void setServerTime(string strTime)
    {
        if (strTime != null && strTime != "")
        {
            lock (HttpHeader.s_SyncObj)
            {
                try
                {
                    // A non-numeric string is logged and clears the server base, so timestamps
                    // return to local time.
                    s_lBaseServerTime = Int64.Parse(strTime);

                    s_BaseSystemTime = DateTime.UtcNow;
                }
                catch (Exception e)
                {
                    MinoLix.Core.IO.StaticLogger.Error("[setServerTime] invalid time string {0}", e);
                    s_lBaseServerTime = 0;
                }
            }
        }
        else
        {
            // A null or empty string also clears the base.
            lock (HttpHeader.s_SyncObj)
            {
                s_lBaseServerTime = 0;
            }
        }
    }

    private static string getNonce()
    {
        string nonceStr = s_nonce.ToString("x");
        // Checked before incrementing. At 0x1000000 the hex form has seven digits, so the counter
        // restarts and "000000" is returned.
        if (nonceStr.Length > 6)
        {
            UnityEngine.Debug.Log("nonce 过长,重新计数");
            s_nonce = 0;
            nonceStr = s_nonce.ToString("x");
        }
        s_nonce++;
        // Padded to six digits; for example, a counter of 26 gives "00001a".
        return nonceStr.PadLeft(6, '0');
    }

    //RSA加密
    public static string RSAFuction(String _keyPair)
    {
        // The PEM text is converted by opensslkey.startChange into the form that FromXmlString
        // reads.
        string publickey = MinoLix.Network.opensslkey.startChange(RSAPUBLICKEY);
        return RSAEncrypt(publickey, _keyPair);
    }

    public static string RSAEncrypt(string publickey, string content)
    {
        System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
        rsa.FromXmlString(publickey);//使用公钥初始化
        byte[] contentTemp = System.Text.Encoding.UTF8.GetBytes(content);

        // false selects PKCS#1 v1.5 padding instead of OAEP, and the ciphertext is returned as
        // Base64.
        byte[] output = rsa.Encrypt(contentTemp, false);
        return System.Convert.ToBase64String(output);
    }
}
}
