/*
 * Holds a shared static table of article entries and looks up their URLs by label or by kind. Each
 * lookup scans the array in order and returns the first match. When the table is null or nothing
 * matches, it returns an empty string. GetURL also rewrites the URL to carry a fixed
 * user:password@ segment while the API client has basic auth enabled, and GetPlainURL never does.
 */
using System;
using System.Xml.XPath;
using Y3.Data;
using Y3.Entities;
using Y3.Utils;
using biscuit;
using biscuit.Network;

[Serializable]
public class ArticleEntity : BaseEntity<ArticleEntity>
{
    #region 個別データ実装

    //お知らせカテゴリ
    public  class ArticleInfo
    {
        public int kind = 0;
        public string label = string.Empty;
        public string url = string.Empty;
    }

    /// <summary>
    /// Every lookup treats a null table as empty and returns string.Empty.
    /// </summary>
    public static ArticleInfo[] articles;    //該当


    public static string GetPlainURL(string label)
    {
        if ( articles == null)
            return string.Empty;

        for (int i = 0; i < articles.Length; i++)
        {
            // Matching is exact and ordinal; with duplicate labels the first entry wins.
            if (string.Equals(label, articles[i].label))
            {
                return articles[i].url;
            }
        }
        return string.Empty;
    }

    public static string GetURL(string label)
    {
        if (articles == null)
            return string.Empty;

        for (int i = 0; i < articles.Length; i++)
        {
            if (string.Equals(label, articles[i].label))
            {
                if (biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.EnableBasicAuth)
                {
                    string url = articles[i].url.Substring(0, articles[i].url.IndexOf("//"));
                    url += "//BASIC_AUTH_USER:BASIC_AUTH_PASSWORD@";
                    url += articles[i].url.Substring(articles[i].url.IndexOf("//")+2);
                    return url;
                }
                return articles[i].url;
            }
        }

        return string.Empty;
    }
    public static string GetURL(int kind)
    {
        if (articles == null)
            return string.Empty;

        for (int i = 0; i < articles.Length; i++)
        {
            // Matches on kind instead of label; with duplicate kinds the first entry wins.
            if (kind == articles[i].kind)
            {
                if (biscuit.Utils.SingletonMonoBehaviour<APIClient>.Instance.EnableBasicAuth)
                {
                    string url = articles[i].url.Substring(0, articles[i].url.IndexOf("//"));
                    url += "//BASIC_AUTH_USER:BASIC_AUTH_PASSWORD@";
                    url += articles[i].url.Substring(articles[i].url.IndexOf("//")+2);
                    return url;
                }
                return articles[i].url;
            }
        }


        return string.Empty;
    }


    #endregion
}
