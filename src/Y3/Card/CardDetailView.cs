/*
 * Fills a card detail screen from one CardData. SetData caches the card's master record in m, then
 * three passes fill the common header, the ability tab and the evolution tab. Toggles switch tabs,
 * swap between the evolved and pre-evolution images, and play or stop the card's voice. Tapping
 * the main image swaps the detail panel for a full-screen swipe view, and a tap there swaps back.
 * Skill rows and accessory rewards open modal popups with their full text.
 */
using UnityEngine;
using System.Collections.Generic;
using Y3.Data;
using Y3.Utils;
using Y3.Sound;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using Y3;
using UniRx;
using biscuit.Utils;
using DRAVILOR.Sound;

namespace Y3.Card {
	public class CardDetailView : BaseDetailView, ModalBase {

		[SerializeField, Header ("--- 共通")] private CardDetailImage cardDetailImage;
		[SerializeField] private CardNameDisplay cardNameDisplay;
		[SerializeField] private RectTransform evolutionIconDisplay;
		[SerializeField] private Toggle playVoiceButton;
		[SerializeField] private Toggle abilityToggle;
		[SerializeField] private Toggle evolutionToggle;
		[SerializeField] private Toggle changeEvolutionToggle;
		[SerializeField] private GameObject iconBg;

		[SerializeField] private Button leftButton;
		[SerializeField] private Button rightButton;
		public Tuple<Button, Button> FlickButton{ get { return Tuple.Create(leftButton, rightButton); } }

		[SerializeField, Header ("--- 能力")] private RectTransform abilityContainer;
		[SerializeField] private StatusInfoDisplay statusInfo;
		[SerializeField] private RectTransform skillContainer;
		[SerializeField] private SupportSlotDisplay supportSlotDisplay;

		[SerializeField, Header ("--- 進化覚醒")] private RectTransform evolutionContainer;
		[SerializeField] private RectTransform getAccessoryContainer;
		[SerializeField] private RewardPotentialDisplay rewardPotentialDisplay;

		[SerializeField, Header ("--- 全画面カード表示")] private Home.SwipeController swipeController;
		[SerializeField] private GameObject detailView;

		private MasterCardData m;
		private List<SkillInfoDisplay> skillInfoDisplays;

		private bool isEvolutionBefore;
		private bool isFirstSE = true;
		/////////////////////////////////
		#region PUBLIC METHODS

		public void SetData(CardData data) {
			// Must come first, since all three part setters read m.
			m = data.MasterData();

			SetCommonParts(data);
			SetAbilityParts(data);
			SetEvolutionParts(data);
		}

		#endregion
		////////////////////////////
		#region PRIVATE METHODS
	
		private void SetCommonParts(CardData data) {
			cardNameDisplay.SetData(data, false);

			// The bust-up image is placed under the card image container and scaled to its width.
			var image_obj = SetupCard(m.image_id, cardDetailImage.cardImage.transform);

			// Only rarities up to Super take a background from cardDetailBg, indexed by
			// IndexRarity() - 1; higher rarities keep the prefab's sprite.
			if (m.rarity <= (int) MasterCardData.Rarity.Super) {
				mainImage.GetComponentInChildren<Image>().sprite = ResourceUtilStore.Instance.cardDetailBg[m.IndexRarity() - 1];
			}

			// element is 1-based: element 1 uses elemets[0].
			cardDetailImage.elemetBackground.sprite = cardDetailImage.elemets[m.element-1];
			

			//全画面表示
			mainImage.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => {
				SetSwipeController(true, data);
			});
			swipeController.AsTapObserver().Subscribe(_ => {
				SetSwipeController(false );
			}).AddTo(gameObject);

			// The before/after toggle appears only when evolution_level is above 1 and rarity is
			// at least Great; only then is a second image built from base_card_id.
			var hasEvolution = m.evolution_level > 1 && m.rarity >= (int)MasterCardData.Rarity.Great;
			changeEvolutionToggle.gameObject.SetActive(hasEvolution);
			if (hasEvolution) {
				var image_obj_before = SetupCard(m.base_card_id, cardDetailImage.cardImage.transform);
				// isEvolutionBefore is recorded so the full-screen view opens on the same image
				// the toggle shows.
				changeEvolutionToggle.OnValueChangedAsObservable().Subscribe(isOn => {
					isEvolutionBefore = isOn;
					image_obj.SetActive(!isOn);
					image_obj_before.SetActive(isOn);
				});
			}

			// The icon background shows when there is extra image potential or the rarity is Great
			// or higher.
			iconBg.SetActive(m.extra_image_potential > 0 || !(m.rarity < (int)MasterCardData.Rarity.Great));
			int i = 1;
			// Children are read in order: the first IndexEvolution() are shown, and a child is on
			// when its 1-based position is below evolution_level, so evolution_level 3 turns on
			// the first two.
			foreach (Transform t in evolutionIconDisplay.transform) {
				t.gameObject.SetActive(i <= m.IndexEvolution() );
				t.GetComponent<Toggle>().isOn = i < m.evolution_level;
				i++;
			}

			// UniRx emits a toggle's current value on subscribe, so the first "on" emission lands
			// during setup and PlayButtonSE skips its sound.
			abilityToggle.OnValueChangedAsObservable ().Subscribe (isOn => {
				if( isOn ) PlayButtonSE();
				abilityContainer.gameObject.SetActive( isOn );
			});
			evolutionToggle.OnValueChangedAsObservable ().Subscribe (isOn => {
				if( isOn ) PlayButtonSE();
				evolutionContainer.gameObject.SetActive( isOn );
			});

			// playIndex is shared across emissions so that "off" stops the same voice that "on"
			// started. When that voice finishes, the toggle is switched off, which runs the stop
			// branch.
			int playIndex = -1;
			playVoiceButton.OnValueChangedAsObservable ().Subscribe (isOn => {
				if (isOn) {
					playIndex = SoundUtil.PlayCardDetailVoice (data.master_id, data.evolution_level > 0);
					SoundUtil.AsPlayVoiceObserver().Where(index => index == playIndex).Subscribe(obj => {
						playVoiceButton.isOn = false;
					});
				} else {
					SoundUtil.StopVOICE (playIndex);
				}
			}).AddTo (gameObject);;
			playVoiceButton.GetComponentInChildren<Text>().text = string.Format("{0} {1}", "CV", data.CharacterData().cv_name);
		}

		/// <summary>
		/// Silent on the first call only; every later call plays the button sound.
		/// </summary>
		private void PlayButtonSE(){
			if (!isFirstSE) {
				Conductor.PlaySE (SEList.system_se_common_button);
			}
			isFirstSE = false;
		}

		/// <summary>
		/// Uniform scale equals the container width divided by the image width; for example, 600 /
		/// 300 gives 2.
		/// </summary>
		private GameObject SetupCard(long image_id, Transform parent) {
			var image_obj = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardBustup(image_id);
			image_obj.transform.SetParent(parent);
			image_obj.transform.localPosition = Vector3.zero;
			var scale = 0f;
			var container_size_x = cardDetailImage.cardImage.GetComponent<RectTransform>().sizeDelta;
			scale = container_size_x.x / image_obj.GetComponent<RectTransform>().sizeDelta.x;
			image_obj.transform.localScale = new Vector3(scale, scale, 1f);
			return image_obj;
		}

		/// <summary>
		/// boo true hides the detail panel, disables the parent's button and shows the swipe view
		/// set up with card; false reverses the visibility and ignores card.
		/// </summary>
		private void SetSwipeController(bool boo, CardData card = null){
			detailView.gameObject.SetActive(!boo);
			transform.parent.GetComponent<Button>().enabled = !boo;
			swipeController.gameObject.SetActive(boo);

			if (boo) {
				swipeController.Setup(card, isEvolutionBefore);
			}
		}

		private void SetAbilityParts(CardData data) {
			int ratio = 30;
			// Rich text with the max level shown smaller, for example "12/<size=30>50</size>".
			statusInfo.lvLabel.text = string.Format("{0}/<size={2}>{1}</size>", data.level, m.max_level, ratio);
			statusInfo.hpLabel.text = data.hit_point.ToString();
			statusInfo.atkLabel.text = data.attack.ToString();
			statusInfo.weightLabel.text = data.WeightDisplayName();
			statusInfo.aglLabel.text = data.AgilityDisplayName();
			statusInfo.crtLabel.text = data.CriticalDisplayName();

			var maxLevelData = LogicUtil.GetLevelFromExp(m.level_category, data.exp);
			// If the exp already reaches a higher level than the card's stored level, the bar is
			// shown full; otherwise it shows progress toward the next level. The label uses N0
			// rounding, so 0.456 displays as "46%".
			var expRate = maxLevelData.level > data.level ? 1f : LogicUtil.GetLevelUpProgress(maxLevelData, data.exp);
			statusInfo.costLabel.text = data.cost.ToString();
			statusInfo.nextLevelPerLabel.text =  string.Format("{0}%", (expRate * 100).ToString("N0"));
			Vector2 size;
			// The bar's prefab width is taken as 100% and scaled by expRate.
			size = statusInfo.expBar.sizeDelta;
			size.x *= expRate;
			statusInfo.expBar.sizeDelta = size;

            supportSlotDisplay.SpLabel.text = data.support_point.ToString();

			var unitSlotSprites = supportSlotDisplay.UnitSlotSprite;
			var accessorySlotSprites = supportSlotDisplay.AccessorySlotSprite;
			var images = supportSlotDisplay.SlotContainer.GetComponentsInChildren<Image>();
			// Slot i is visible when i <= IndexRarity(). Slot 0 uses a unit sprite and the rest
			// use accessory sprites. Sprite index 1 is used when i is below evolution_level - 1;
			// for example, evolution_level 3 gives slots 0 and 1 sprite [1] and the rest sprite
			// [0].
			for( int i=0; i<images.Length; i++){
				var image = images[i];
				image.gameObject.SetActive(i <= m.IndexRarity());

				var evo = i >= m.evolution_level-1 ? 0 : 1;
				var sprite = accessorySlotSprites[evo];
				if (i == 0) {
					sprite = unitSlotSprites[evo];
				}

				image.sprite = sprite;
			}

			var data_copy = m;

			skillInfoDisplays = skillContainer.GetComponentsInChildren<SkillInfoDisplay>().ToList();
			// All skill rows start hidden; only skills found in master data are shown again. The
			// leader skill text is always filled at level 1.
			skillInfoDisplays.ForEach(disp => disp.gameObject.SetActive(false));

			var leader_skill_id = data_copy.leader_skill_id;
			var leader_skill = MasterDataStore.GetPassiveSkillData(leader_skill_id);
			var leader_desc = "";
			if( leader_skill != null ){
				leader_desc = leader_skill.ReplaceInfo( leader_skill.detail, 1 );
				SetupSkillDisplay(SkillCategory.Leader, leader_skill.name, leader_desc);
			}

			var active_skill_id = data_copy.active_skill_id;
			var active_skill_level = data.active_skill_level;
			var active_skill = MasterDataStore.GetActiveSkillData(active_skill_id);
			var active_desc = "";
			if( active_skill != null ){
				active_desc = active_skill.ReplaceInfo(active_skill.detail, data.active_skill_level);
				SetupSkillDisplay(SkillCategory.Active, active_skill.name, active_desc, active_skill_level);
			}

			var support_skill_id = data_copy.support_skill_id;
			var support_skill_level = data.support_skill_level;
			var support_skill = MasterDataStore.GetPassiveSkillData(support_skill_id);
			var support_desc = "";
			if(support_skill != null){
				support_desc = support_skill.ReplaceInfo(support_skill.detail, data.support_skill_level);
				SetupSkillDisplay(SkillCategory.Support, support_skill.name, support_desc, support_skill_level);
			}

		}

		private void SetupSkillDisplay(SkillCategory category, string name, string description, int level = 0){
			var nameLimit = 20;

			// The category value minus one picks the row, so the container's child order must
			// follow the SkillCategory values.
			var index = (int)category - 1;
			var disp = skillInfoDisplays[index];
			disp.gameObject.SetActive(true);
			// The row shows name and description cut by LimitString to 20; the popup opened on
			// click gets the full strings.
			disp.SetData(category,
				StringUtil.LimitString(name, nameLimit),
				StringUtil.LimitString(description, nameLimit),
				level
			);

			disp.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => {
				var modal = new ModalObject("Layouts/Prefabs/Modal/Skill/SkillDetail");
				modal.OnInit((component, OnSuccess, OnFailure) => {
					var display = component["base"].FetchComponent<SkillInfoDisplay>();
					display.SetData(category, name, description, level);
				}).PushPopup();
			});
		}

		private void SetEvolutionParts(CardData data) {
			var textIds = new TextData.IDs[]{
				TextData.IDs.Card_Evolution_First,
				TextData.IDs.Card_Evolution_Second,
				TextData.IDs.Card_Evolution_Third,
				TextData.IDs.Card_Evolution_Fourth
			};

			// Reward accessories and the potential goal come from the final evolution's master
			// data, not from the current card's.
			var finalData = MasterDataStore.GetCardData(m.GetFinalEvolutionId());
			var accessoryIds = new long[]{
				finalData.evolution_reward_accessory_1_id,
				finalData.evolution_reward_accessory_2_id,
				finalData.evolution_reward_accessory_3_id,
				finalData.evolution_reward_accessory_4_id
			};

			var getAccessoryDisplays = getAccessoryContainer.GetComponentsInChildren<GetAccessoryDisplay>();
			// i is 1-based. A reward is hidden when i is beyond the final card's IndexEvolution()
			// or its id is 0 or less. Only the first reward hides its arrow. A reward is active
			// when i is below the current evolution_level, so level 3 leaves rewards 1 and 2 in
			// full colour and grays out the rest.
			for(var i=1; i<= getAccessoryDisplays.Length; i++){
				if (i > finalData.IndexEvolution() || accessoryIds[i-1] <= 0) {
					getAccessoryDisplays [i - 1].gameObject.SetActive (false);
				} else {
					var point = getAccessoryDisplays [i - 1];
					var textId = textIds [i - 1];
					point.countLabel.text = TextData.Get (textId).text;
					if (i - 1 == 0) {
						point.arrow.gameObject.SetActive (false);
					}

					var accessoryMaster = MasterDataStore.GetAccessoryData (accessoryIds [i - 1]);
					var isActive = i < m.evolution_level;
					point.GetComponent<Button> ().OnClickAsObservable ().Subscribe(_ => {
						OpenAccessoryDetail (accessoryMaster, isActive);
					});

					var accessoryThumbnail = AccessoryThumbnail.Create (point.thumb, false);
					accessoryThumbnail.Reset ();
					accessoryThumbnail.SetData (accessoryMaster);
					accessoryThumbnail.SetGrayOut (!isActive);
				}
			}

			var possessionPotential = data.potential;
			var necessaryPotential = finalData.potential_gift_border;
			// Capped at 1: 150/200 gives 0.75, while 300/200 gives 1, which fills the bar and
			// shows the stamp.
			var potentialRate = Mathf.Min((float)possessionPotential / (float)necessaryPotential, 1f);

			rewardPotentialDisplay.nameLabel.text = finalData.potential_gift_text;
			rewardPotentialDisplay.necessaryPotentialLabel.text = string.Format("{0}/{1}", possessionPotential, necessaryPotential);
			Vector2 size;
			size = rewardPotentialDisplay.potentialBar.sizeDelta;
			size.x *= potentialRate;
			rewardPotentialDisplay.potentialBar.sizeDelta = size;

			rewardPotentialDisplay.getStamp.gameObject.SetActive(potentialRate >= 1f);
		}

		/// <summary>
		/// Opens the accessory detail popup in NORMAL modal mode, passing whether that reward is
		/// already earned.
		/// </summary>
		private void OpenAccessoryDetail(MasterAccessoryData accessoryMaster, bool isActive) {
			var modal = new ModalObject ("Layouts/Prefabs/Accessory/AccessoryDetailView");
			modal.OnSetModalMode (ModalObject.ModalMode.NORMAL).OnInit ((component, OnSuccess, OnFailure) => {
				var detail = component ["base"].FetchComponent<AccessoryDetailView> ();
				detail.SetData (accessoryMaster, isActive);
			}).PushPopup ();
		}
		#endregion
	}
}
