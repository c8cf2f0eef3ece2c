/*
 * Tints a guard sprite with a colour chosen per character in the Inspector. Initialize maps the
 * given player character type to one of sixteen serialized colours and writes that colour to the
 * sprite renderer. Any type without a case leaves the sprite white. Each colour field has a header
 * naming its character, which matches the inline note on its switch case, and each defaults to
 * white until set.
 */
using UnityEngine;

public class GuardEffectController : MonoBehaviour
{
	/// <summary>
	/// Initialize overwrites this renderer's colour without checking it, so the renderer must be
	/// assigned.
	/// </summary>
	[SerializeField]
	private SpriteRenderer guardSpriteRenderer = default;

	/// <summary>
	/// The colours are sixteen separate fields, so adding a character means adding a new field here
	/// and a new case in Initialize.
	/// </summary>
	[Header("結城 友奈")]
	[SerializeField]
	private Color guardEffectColor1 = Color.white;

	[Header("東郷 美森")]
	[SerializeField]
	private Color guardEffectColor2 = Color.white;

	[Header("犬吠埼 風")]
	[SerializeField]
	private Color guardEffectColor3 = Color.white;

	[Header("犬吠埼 樹")]
	[SerializeField]
	private Color guardEffectColor4 = Color.white;

	[Header("三好 夏凜")]
	[SerializeField]
	private Color guardEffectColor5 = Color.white;

	[Header("鷲尾 須美")]
	[SerializeField]
	private Color guardEffectColor6 = Color.white;

	[Header("三ノ輪 銀")]
	[SerializeField]
	private Color guardEffectColor7 = Color.white;

	[Header("乃木 園子")]
	[SerializeField]
	private Color guardEffectColor8 = Color.white;

	[Header("乃木 若葉")]
	[SerializeField]
	private Color guardEffectColor9 = Color.white;

	[Header("土居 球子")]
	[SerializeField]
	private Color guardEffectColor10 = Color.white;

	[Header("伊予島 杏")]
	[SerializeField]
	private Color guardEffectColor11 = Color.white;

	[Header("郡 千景")]
	[SerializeField]
	private Color guardEffectColor12 = Color.white;

	[Header("高嶋 友奈")]
	[SerializeField]
	private Color guardEffectColor13 = Color.white;

	[Header("白鳥 歌野")]
	[SerializeField]
	private Color guardEffectColor14 = Color.white;

	[Header("秋原 雪花")]
	[SerializeField]
	private Color guardEffectColor15 = Color.white;

	[Header("古波蔵 棗")]
	[SerializeField]
	private Color guardEffectColor16 = Color.white;

	public void Initialize(Battle.BattleMain.PlayerCharaType charaType)
	{
		// This is the fallback for any character type without a case below, so such types get an
		// untinted guard.
		Color setColor = Color.white;

		switch (charaType) {
			case Battle.BattleMain.PlayerCharaType.YUUNA_YUUKI : { 			setColor = guardEffectColor1; 	break; } // 結城 友奈
			case Battle.BattleMain.PlayerCharaType.MIMORI_TOUGOU : {		setColor = guardEffectColor2; 	break; } // 東郷 美森
			case Battle.BattleMain.PlayerCharaType.FUU_INUBOUSAKI : {		setColor = guardEffectColor3; 	break; } // 犬吠埼 風
			case Battle.BattleMain.PlayerCharaType.ITSUKI_INUBOUSAKI : {	setColor = guardEffectColor4; 	break; } // 犬吠埼 樹
			case Battle.BattleMain.PlayerCharaType.KARIN_MIYOSHI : {		setColor = guardEffectColor5; 	break; } // 三好 夏凜
			case Battle.BattleMain.PlayerCharaType.SUMI_WASIO : {			setColor = guardEffectColor6; 	break; } // 鷲尾 須美
			case Battle.BattleMain.PlayerCharaType.GIN_MINOWA : {			setColor = guardEffectColor7; 	break; } // 三ノ輪 銀
			case Battle.BattleMain.PlayerCharaType.SONOKO_NOGI : {		setColor = guardEffectColor8; 	break; } // 乃木 園子
			case Battle.BattleMain.PlayerCharaType.WAKABA_NOGI : {		setColor = guardEffectColor9; 	break; } // 乃木 若葉
			case Battle.BattleMain.PlayerCharaType.TAMAKO_DOI : {			setColor = guardEffectColor10; 	break; } // 土居 球子
			case Battle.BattleMain.PlayerCharaType.ANZU_IYOJIMA : {		setColor = guardEffectColor11; 	break; } // 伊予島 杏
			case Battle.BattleMain.PlayerCharaType.CHIKAGE_KOORI : {		setColor = guardEffectColor12; 	break; } // 郡 千景
			case Battle.BattleMain.PlayerCharaType.YUUNA_TAKASHIMA : {	setColor = guardEffectColor13;	break; } // 高嶋 友奈
			case Battle.BattleMain.PlayerCharaType.UTANO_SHIRATORI : {	setColor = guardEffectColor14; 	break; } // 白鳥 歌野
			case Battle.BattleMain.PlayerCharaType.SEKKA_AKIHARA : {		setColor = guardEffectColor15; 	break; } // 秋原 雪花
			case Battle.BattleMain.PlayerCharaType.NATSUME_KOHAGURA : {	setColor = guardEffectColor16; 	break; } // 古波蔵 棗
		}

		// The whole colour, alpha included, replaces the tint, so a colour made transparent in the
		// Inspector hides the guard.
		guardSpriteRenderer.color = setColor;
	}
}
