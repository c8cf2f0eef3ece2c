/*
 * Fills a friend row's name, level and comment texts from a UserInfoData, shortening long
 * comments.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.UI;

namespace Y3.Friend
{
	public class BaseFriendCell : BaseCell
	{
		//ユーザー名
		[SerializeField]
		protected Text nameText;

		//レベル
		[SerializeField]
		protected Text levelText;

		//コメント
		[SerializeField]
		protected Text comment;

		public void SetData(UserInfoData data)
		{
			nameText.text = data.nickname;
			levelText.text = data.level.ToString();
			comment.text = ConvertComment(data.comment);
		}

		//コメントが一定数以上の場合に「…」に変換する
		protected string ConvertComment(string str)
		{
			if (string.IsNullOrEmpty(str)) return string.Empty;
			// A comment longer than 15 characters keeps its first 15 and gains an ellipsis, so a
			// 20-character comment shows 15 plus "…"; null or empty input gives an empty string.
			int limit = 15;
			if (str.Length <= limit) return str;

			return string.Format("{0}…", str.Substring(0, limit));
		}
	}
}
