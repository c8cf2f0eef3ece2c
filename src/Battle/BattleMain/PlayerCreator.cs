/*
 * Builds the player's battle units from the quest deck held on BattlePrepareController.
 * CreatePlayers goes through deck orders 1 to 4, copies each card and its optional supporter into
 * a two-slot PlayerCharaInfo array, picks a grid cell from the card's order and hands everything
 * to CreatePlayerPair. CreatePlayerPair instantiates the pair prefab, then a move-target magic
 * circle, then a focus effect under that circle, and links the circle and focus back to the pair.
 * CreatePlayerChara builds one character from a PlayerCharaInfo: it loads the sprite and animator,
 * registers the character, copies stats and adds active and passive skills before calling Setup.
 */
using UnityEngine;
using Y3;
using Y3.Data;
using System.Linq;

namespace Battle.BattleMain
{
    public class PlayerCreator
    {
        public PlayerCreator()
        {
        }

        public void CreatePlayers()
        {
            Debug.Log("CreatePlayers");
            // Without a deck, no pairs are created.
            if (BattlePrepareController.quest.deck == null) return;
            for (int pair_order = 0; pair_order < 4; pair_order++)
            {
                // pair_order 0..3 looks up deck orders 1..4, so a missing order is skipped and
                // duplicates resolve to the first match.
                BattleCardData pair_card = BattlePrepareController.quest.deck.cards.Where(c => c.order == pair_order + 1).FirstOrDefault();
                if (pair_card == null) continue;
                PlayerCharaInfo[] info = new PlayerCharaInfo[2];

                
                info[0] = new PlayerCharaInfo();
                info[0].hp = pair_card.hp;
                info[0].base_info = pair_card.base_info;
                info[0].order = pair_card.order;
                info[0].active_skill = pair_card.active_skill;
                info[0].passive_skills = pair_card.passive_skills;
                info[0].accessories = pair_card.accessories;
                info[0].friend_type = pair_card.friend_type;
                info[0].leader = pair_card.leader;

                // A card without a usable supporter leaves info[1] null, so the pair receives a
                // single filled slot.
                if (pair_card.supporter != null && pair_card.supporter.base_info != null)
                {
                    info[1] = new PlayerCharaInfo();
                    // The supporter takes the main card's hp. It gets order 0, no active skill and
                    // no accessories, and is never leader.
                    info[1].hp = pair_card.hp;
                    info[1].base_info = pair_card.supporter.base_info;
                    info[1].order = 0;
                    info[1].active_skill = null;
                    info[1].passive_skills = pair_card.supporter.passive_skills;
                    info[1].accessories = null;
                    info[1].friend_type = pair_card.friend_type;
                    info[1].leader = false;
                }

                // Cell (8,1) is the default and stays as is for order 1. Order 2 moves to (8,2),
                // order 3 to (8,0) and order 4 to (9,1).
                int gameX = 8;
                int gameY = 1;
                
                switch (pair_card.order)
                {
                    // 前から順
                    case 1:
                        break;
                    case 2:
                        gameY = 2;
                        break;
                    case 3:
                        gameY = 0;
                        break;
                    case 4:
                        gameX = 9;
                        break;
                }
                // The sort order doubles the pair index, so the third pair (pair_order 2) gets 4.
                // pairId is the loop index and owner is 1.
                var pair = CreatePlayerPair(info, gameX, gameY, pair_order * 2, pair_order, 1);

                // The card id is assigned after CreatePlayerPair has already run OnInstantiate.
                pair.id = pair_card.id;
            }
        }

        public PlayerPair CreatePlayerPair(PlayerCharaInfo[] info, int gameX, int gameY, int sortOrder, int pairId, int ownerId, bool isRespawn = false)
        {
            if (info == null) return null;

            PlayerPair pair = null;


            // Every creation argument, including the info array and the respawn flag, is packed
            // into one object array for OnInstantiate.
            object[] parameters = {
                100,
                gameX,
                gameY,
                pairId,
                ownerId,
                sortOrder,
                info,
                isRespawn
            };

            // Both the pair and its effects spawn 7.2 units to the right of the grid cell's
            // position.
            var pos = BattleGridManager.Instance.GetPosition(gameX, gameY) + Vector2.right * 7.2f;
            GameObject pairObj = (GameObject)GameObject.Instantiate (ResourceController.ResourcesLoad ("Prefabs/Battle/BattleMain/PlayerPair"), pos, Quaternion.identity);

            pair = pairObj.GetComponent<PlayerPair> ();
            
            pair.OnInstantiate(parameters);

            // The move target is parented to the pair's parent, so it is a sibling of the pair and
            // not its child.
            GameObject moveTargetObj = (GameObject)GameObject.Instantiate (ResourceController.ResourcesLoad ("Prefabs/Battle/BattleMain/MoveTarget"), pos, Quaternion.identity, pair.transform.parent);
            var moveTarget = moveTargetObj.GetComponent<MoveTargetMagicCircle> ();

            moveTarget.Init(pair, pair.AttributeType);

            GameObject target = (GameObject)ResourceController.ResourcesLoad ("Animations/BattleTemp/CharaFocus/CharaFocus");

            // The focus effect keeps the prefab's own rotation and is a child of the move target.
            GameObject focusClone = (GameObject)GameObject.Instantiate (target, pos, target.transform.rotation, moveTargetObj.transform);
            CharaFocusManager focus = focusClone.GetComponent<CharaFocusManager> ();

            focus.Initialize (pair.AttributeType );

            pair.SetMoveMagicCircle(moveTarget, focus);

            return pair;
        }

        public PlayerChara CreatePlayerChara(PlayerCharaInfo info, int sortOrder, bool isFront, bool isOwner = true)
        {
            PlayerCharaType type = info.base_info.character_type;

            // The numeric character type selects the resources. For example, type 5 loads
            // "battle/character_05" from atlas "BattleCharacterAtlas_05_01".
            int id = (int)type;

            PlayerChara obj = GameObject.Instantiate(ResourceController.ResourcesLoad<PlayerChara>("Prefabs/Battle/BattleMain/PlayerChara"));
            GameResourceManager ResourceManager = BattleMainSceneController.GameController.ResourceManager;
            GameObject SpriteRenderRoot = obj.CharaSpriteRenderRoot;
            var sprite = SpriteRenderRoot.GetComponent<SpriteRenderer>();
            sprite.sprite = ResourceManager.GetResource<Sprite>(string.Format("battle/character_{0:00}", id) + BattleConstants.ResourceSuffix(),string.Format("BattleCharacterAtlas_{0:00}_01",id) );

            var cameraRoot = obj.GetComponent<PlayerCharaView>();
            cameraRoot.mainAnimator.runtimeAnimatorController = ResourceManager.GetResource<RuntimeAnimatorController>("battle/character_common", "BattleCharacterAnimatorBase");

            // The character is registered with PlayerManager before its stats and skills are
            // assigned.
            PlayerManager.Instance.AddChara(obj);
            obj.view.SetUpAnimator(id);

            obj.attack = info.base_info.attack;
            // Zero or negative hp falls back to the base value, so info.hp 0 with base hp 1200
            // gives maxHp 1200.
            obj.maxHp = info.hp <= 0 ? info.base_info.hp : info.hp;

            obj.attackPace = info.base_info.attack_pace;
            obj.attackRadius = info.base_info.attack_radius;
            obj.differentLineAttack = info.base_info.different_line_attack;
            obj.criticalRate = info.base_info.critical_point;
            obj.footing = info.base_info.footing_point;

            obj.cardId = info.base_info.master_id;
            obj.isLeader = info.leader;
            obj.deckOrder = info.order;

            // 前列のキャラクターはアクティブスキルをセット
            if(isFront)
            {
                // When isFront is true, info.active_skill must be non-null. Supporter infos built
                // by CreatePlayers carry none.
                Debug.Log("info.active_skill.id:" + info.active_skill.id);
                if(info.active_skill.id > 0){
                    obj.activeSkill = new ActiveSkill(ActiveSkillInfo.Create(info.active_skill.id, info.active_skill.level));
                    
                }else{
                    int skillId;
                    int skillLevel = 1;
                    // The fallback skill comes from order: 0 gives 1, 1 gives 2, 2 gives 3, and
                    // anything else gives 8, all at level 1. A deck card with order 3 or 4
                    // therefore gets skill 8.
                    switch (info.order)
                    {
                        case 0:
                            skillId = 1;
                            break;
                        case 1:
                            skillId = 2;
                            break;
                        case 2:
                            skillId = 3;
                            break;
                        default:
                            skillId = 8;
                            break;
                    }
                    obj.activeSkill = new ActiveSkill(ActiveSkillInfo.Create(skillId, skillLevel));
                }
            }

            Debug.Log("CreatePlayerChara");

            // パッシブスキルをセット
            if(info.passive_skills != null){
                Debug.Log("info.passiveSkills:" + info.passive_skills.Length);
                for (int i = 0; i < info.passive_skills.Length; i++)
                {
                    Y3.Data.PassiveSkill skillItem = info.passive_skills[i];

                    Debug.Log("skill_id:" + skillItem);
                    // Entries with an id of zero or less are ignored.
                    if (skillItem.id > 0)
                    {
                        obj.PassiveSkills.Add(new PassiveSkill(PassiveSkillInfo.Create(skillItem.id, skillItem.level, false, 0L)));
                    }
                }
            }

            obj.defense = info.base_info.defense;
            obj.avoidRate = info.base_info.avoid_rate;
            obj.charaType = type;

            obj.radius = info.base_info.radius;
            obj.moveSpeed = info.base_info.move_speed;
            obj.hitRate = info.base_info.hit_rate;


            obj.view.charaSprite.sprite = BattleUtil.GetSprite(BattleUtil.GetDummyFileName(type));
            // Each sort order step spaces sprites by 100, so sortOrder 4 renders at 500.
            obj.view.charaSprite.sortingOrder = (sortOrder + 1) * 100;
            obj.attackType = info.base_info.attack_type;

            // Setup runs last, after every field and skill has been assigned.
            obj.Setup();
            return obj;
        }

    }
}
