/*
 * Gathers static helpers for the battle scene. They cover attribute colours, the attribute matchup
 * table and its damage rates, sound and voice playback through Conductor, sprite loading, skill
 * and attack area previews, sprite tinting of characters and enemies, random draws, skill point
 * messaging and background effects. Shared mutable state is the IsSoundPlay flag plus two
 * dictionaries that hold one throttling subject per SE or voice name. The preview flow runs
 * UpdateSkillView, which tints targets and then builds the area object; ClearAllPaints later
 * resets every enemy and character to white. Most helpers read the FieldManager, EnemyManager and
 * PlayerManager singletons, so they need those instances in place before being called.
 */
using Y3.Sound;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

namespace Battle.BattleMain
{
    public static class BattleUtil
    {
        /// <summary>
        /// These are mutable static fields, not readonly, so assigning one changes what
        /// GetAttributeColor returns from then on. Each colour uses 0.8 rather than 1 on its
        /// channels.
        /// </summary>
        public static Color ATTRIBUTE_RED_COLOR = new Color(0.8f, 0, 0);
        public static Color ATTRIBUTE_BLUE_COLOR = new Color(0, 0, 0.8f);
        public static Color ATTRIBUTE_GREEN_COLOR = new Color(0, 0.8f, 0);
        public static Color ATTRIBUTE_YELLOW_COLOR = new Color(0.8f, 0.8f, 0);
        public static Color ATTRIBUTE_PURPLE_COLOR = new Color(0.8f, 0, 0.8f);

        //サウンドが冗長になりやすいため、制御フラグを作成
        public static bool IsSoundPlay = true;
        /// <summary>
        /// Holds one subject per SE name, created lazily on the first PlaySoundRx call for that
        /// name. Entries are never removed, so a name keeps its subject and its throttle window for
        /// the rest of the run.
        /// </summary>
        private static Dictionary<string, Subject<string>> sound = new Dictionary<string, Subject<string>>();
        /// <summary>
        /// Voices use their own dictionary, so a voice and an SE with the same name throttle
        /// independently.
        /// </summary>
        private static Dictionary<string, Subject<string>> voice = new Dictionary<string, Subject<string>>();

        /// <summary>
        /// This is an iterator, so it only runs when started as a coroutine. WaitForSeconds counts
        /// scaled time, so a changed Time.timeScale stretches or shortens the delay. The action
        /// runs once, after the wait.
        /// </summary>
        public static IEnumerator DelayMethod(float delay, Action action)
        {
            yield return new WaitForSeconds(delay);
            action();
        }

        /// <summary>
        /// Any value outside the five listed attributes falls through to white.
        /// </summary>
        public static Color GetAttributeColor(AttributeType attributeType)
        {
            switch (attributeType)
            {
                case AttributeType.RED: return ATTRIBUTE_RED_COLOR;
                case AttributeType.BLUE: return ATTRIBUTE_BLUE_COLOR;
                case AttributeType.GREEN: return ATTRIBUTE_GREEN_COLOR;
                case AttributeType.YELLOW: return ATTRIBUTE_YELLOW_COLOR;
                case AttributeType.PURPLE: return ATTRIBUTE_PURPLE_COLOR;
                default: return Color.white;
            }
        }

        /// <summary>
        /// Returns FieldManager's reference, so the result is only valid once FieldManager.Instance
        /// exists.
        /// </summary>
        public static GameObject GetMainCanvas()
        {
            return FieldManager.Instance.mainCanvas;
        }

        public static GameObject GetEffectCanvas()
        {
            return FieldManager.Instance.effectCanvas;
        }

        /// <summary>
        /// サウンドを再生するメソッド
        /// </summary>
        public static void PlaySoundRx(string name)
        {
            // When sound is muted, the call returns before a subject is created or fed, so nothing
            // is queued to play later.
            if (!IsSoundPlay) return;

            if (!sound.ContainsKey(name))
            {
                var subject = new Subject<string>();
                // ThrottleFirstFrame(20) passes the first call and drops repeats for the next 20
                // frames. For example, ten "damage" calls in one frame play the sound once, while
                // a second call 25 frames later plays again. The lambda ignores its argument and
                // plays the captured name with an empty callback.
                subject.ThrottleFirstFrame(20).Subscribe(voiceName => {
                    Conductor.PlaySE(name, (string s) => {
                    });
                });
                sound[name] = subject;
            }
            sound[name].OnNext(name);
        }

        /// <summary>
        /// サウンドを再生するメソッド
        /// </summary>
        public static void PlaySound(string name, Action<string> onCallBack = null)
        {
            // There is no throttling here: every call while sound is enabled reaches Conductor.
            if (!IsSoundPlay) return;
            Conductor.PlaySE(name, onCallBack);
        }

        /// <summary>
        /// ループするサウンドを再生するメソッド
        /// </summary>
        public static int PlayLoopSound(string name, bool loop = true, Action<string> onCallBack = null)
        {
            // Returns -1 when muted. StopSound ignores negative indices, so the returned value can
            // always be passed back to StopSound.
            if (!IsSoundPlay) return -1;
            return Conductor.PlaySE(name, loop, onCallBack);
        }

        /// <summary>
        /// サウンドを停止するメソッド
        /// </summary>
        public static void StopSound(int index)
        {
            // A negative index means there is nothing to stop, for example the -1 that
            // PlayLoopSound returns while muted.
            if (index < 0)
            {
                return;
            }

            Conductor.StopSE(index);
        }

        /// <summary>
        /// BGMを再生するメソッド
        /// </summary>
        public static void PlayBgm(string name, int crossFadeTime = 500)
        {
            // BGM playback and stopping are not gated by IsSoundPlay, unlike SE and voice
            // playback.
            Conductor.PlayBGM(name, crossFadeTime);
        }

        /// <summary>
        /// BGMを停止するメソッド
        /// </summary>
        public static void StopBgm(int fadeOutTime = 0)
        {
            Conductor.StopBGM(fadeOutTime);
        }
        /// <summary>
        /// ボイスを再生するメソッド
        /// </summary>
        public static void PlayVoiceRx(string name)
        {
            // Works the same way as PlaySoundRx, with a 20-frame throttle per voice name, but uses
            // the separate voice dictionary.
            if (!IsSoundPlay) return;

            if (!voice.ContainsKey(name))
            {
                var subject = new Subject<string>();
                subject.ThrottleFirstFrame(20).Subscribe(voiceName => {
                    Conductor.PlayVOICE(name, (string s) => {
                    });
                });
                voice[name] = subject;
            }
            voice[name].OnNext(name);
        }

        /// <summary>
        /// ボイスを再生するメソッド
        /// </summary>
        public static void PlayVoice(string name, bool clearVoice = false)
        {
            // clearVoice forces playback even while IsSoundPlay is false. When IsSoundPlay is
            // true, the voice plays whatever clearVoice is.
            if (!IsSoundPlay && !clearVoice) return;
            Conductor.PlayVOICE(name);
        }
        /// <summary>
        /// ボイスを停止するメソッド
        /// </summary>
        public static void StopAllVoice()
        {
            // The stop-all calls are not gated by IsSoundPlay, so they work even while sound is
            // muted.
            Conductor.StopAllVOICE();
        }

        /// <summary>
        /// SEを停止するメソッド
        /// </summary>
        public static void StopAllSE()
        {
            Conductor.StopAllSE();
        }

        /// <summary>
        /// 属性ごとの攻撃力補正を取得
        /// </summary>
        public static AttackCompatibitityType GetAttackCompatibility(AttributeType isAttacked, AttributeType attack)
        {
            // The first argument is the defender and the second the attacker, and the switch is
            // keyed on the attacker. RED, BLUE and GREEN form a cycle: RED is GOOD against GREEN,
            // GREEN against BLUE, and BLUE against RED, each BAD against the next. YELLOW and
            // PURPLE are GOOD against each other and BAD against their own colour. Any pair not
            // listed is NORMAL.
            switch (attack)
            {
                case AttributeType.RED:
                    switch (isAttacked)
                    {
                        case AttributeType.GREEN: return AttackCompatibitityType.GOOD;
                        case AttributeType.BLUE: return AttackCompatibitityType.BAD;
                        default: return AttackCompatibitityType.NORMAL;
                    }
                case AttributeType.BLUE:
                    switch (isAttacked)
                    {
                        case AttributeType.RED: return AttackCompatibitityType.GOOD;
                        case AttributeType.GREEN: return AttackCompatibitityType.BAD;
                        default: return AttackCompatibitityType.NORMAL;
                    }
                case AttributeType.GREEN:
                    switch (isAttacked)
                    {
                        case AttributeType.RED: return AttackCompatibitityType.BAD;
                        case AttributeType.BLUE: return AttackCompatibitityType.GOOD;
                        default: return AttackCompatibitityType.NORMAL;
                    }
                case AttributeType.YELLOW:
                    switch (isAttacked)
                    {
                        case AttributeType.PURPLE: return AttackCompatibitityType.GOOD;
                        // The same colour is BAD only within the YELLOW and PURPLE pair. For
                        // example, attacker YELLOW against defender YELLOW gives BAD, which
                        // GetDamageRate turns into 0.75.
                        case AttributeType.YELLOW: return AttackCompatibitityType.BAD;
                        default: return AttackCompatibitityType.NORMAL;
                    }
                case AttributeType.PURPLE:
                    switch (isAttacked)
                    {
                        case AttributeType.YELLOW: return AttackCompatibitityType.GOOD;
                        case AttributeType.PURPLE: return AttackCompatibitityType.BAD;
                        default: return AttackCompatibitityType.NORMAL;
                    }
                default:
                    return AttackCompatibitityType.NORMAL;
            }
        }



        /// <summary>
        /// 属性ごとの攻撃力補正を取得
        /// </summary>
        public static float GetDamageRate(AttackCompatibitityType type)
        {
            // Maps the matchup to a multiplier: GOOD gives 1.5, BAD gives 0.75, and NORMAL or
            // anything else gives 1.0. A value of 100 scaled by these becomes 150, 75 or stays
            // 100.
            switch (type)
            {
                case AttackCompatibitityType.GOOD:
                    return 1.5f;
                case AttackCompatibitityType.BAD:
                    return 0.75f;
                case AttackCompatibitityType.NORMAL:
                    return 1.0f;
                default:
                    return 1.0f;
            }
        }

        /// <summary>
        /// スプライトを単体で取得
        /// </summary>
        public static Sprite GetSprite(string fileName)
        {
            Sprite sprite = ResourceController.ResourcesLoad<Sprite>(fileName);
            return sprite;
        }

        /// <summary>
        /// スプライトをリソースから読み込んで返す
        /// </summary>
        public static Sprite GetSprite(string fileName, string spriteName)
        {
            Sprite[] sprites = ResourceController.ResourcesLoadAll<Sprite>(fileName);
            // Picks the first sprite whose name matches exactly among all sprites loaded from the
            // file. Array.Find returns null when none matches.
            return Array.Find(sprites, sprite => { return sprite.name.Equals(spriteName); });
        }

        /// <summary>
        /// スキル表示系
        /// </summary>
        public static GameObject UpdateSkillView(BattleObject skillUser,ActiveSkillInfo info, Color32 areaColor, Color targetColor)
        {
            // スキルプレビューに塗り処理を呼ぶ
            SkillPartInfo part = info.parts.ToArray()[0];
            // Only the first skill part is used, so info.parts must hold at least one entry;
            // ToArray()[0] throws on an empty collection. Targets are tinted before the area
            // object is created.
            PaintSkillTargets(skillUser, part, targetColor);
            // The caller receives the new area object and is responsible for destroying it when
            // the preview ends.
            return CreateSkillAreaView(part, areaColor);
        }

        /// <summary>
        /// スキルの範囲プレビュー用オブジェクトを作成
        /// </summary>
        public static GameObject CreateSkillAreaView(SkillPartInfo part, Color32 areaColor)
        {
            // Stays null for any area type not handled below. In that case the colour step is
            // skipped and null is returned.
            GameObject skillArea = null;
            float width;
            float height;
            switch (part.targetAreaType)
            {
                case SkillAreaType.CIRCLE:
                    skillArea = UnityEngine.Object.Instantiate(ResourceController.ResourcesLoad(BattleResource.PREFAB_SKILL_AREA_CIRCLE)) as GameObject;
                    skillArea.transform.SetParent(FieldManager.Instance.backCanvas.transform);
                    // For a circle, part.width acts as a radius. A width of 150 gives a 300 x 300
                    // sizeDelta.
                    width = part.width * 2;
                    height = width;
                    skillArea.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
                    break;

                case SkillAreaType.RECTANGLE:
                    skillArea = UnityEngine.Object.Instantiate(ResourceController.ResourcesLoad(BattleResource.PREFAB_SKILL_AREA_RECT)) as GameObject;
                    // Like the other cases, the preview is put under the back canvas. SetParent
                    // without a second argument keeps the world position.
                    skillArea.transform.SetParent(FieldManager.Instance.backCanvas.transform);
                    // A centred rectangle doubles both halves. A width of 100 and a height of 40
                    // give a 200 x 80 sizeDelta.
                    width = part.width * 2;
                    height = part.height * 2;
                    skillArea.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
                    break;

                case SkillAreaType.RECTANGLE_LEFT:
                    skillArea = UnityEngine.Object.Instantiate(ResourceController.ResourcesLoad(BattleResource.PREFAB_SKILL_AREA_RECT)) as GameObject;
                    skillArea.transform.SetParent(FieldManager.Instance.backCanvas.transform);
                    // A pivot of (1, 0.5) puts the right edge at the object's position, so the
                    // area extends leftwards. Its width is not doubled: a width of 100 covers 100
                    // units to the left.
                    skillArea.GetComponent<RectTransform>().pivot = new Vector2(1, 0.5f);
                    width = part.width;
                    height = part.height * 2;
                    skillArea.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
                    break;

                case SkillAreaType.RECTANGLE_RIGHT:
                    skillArea = UnityEngine.Object.Instantiate(ResourceController.ResourcesLoad(BattleResource.PREFAB_SKILL_AREA_RECT)) as GameObject;
                    skillArea.transform.SetParent(FieldManager.Instance.backCanvas.transform);
                    // A pivot of (0, 0.5) mirrors the left case, so the area extends rightwards
                    // from the object's position by part.width.
                    skillArea.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
                    width = part.width;
                    height = part.height * 2;
                    skillArea.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
                    break;
            }

            if (skillArea != null) skillArea.GetComponent<UnityEngine.UI.Image>().color = areaColor;

            return skillArea;
        }

        /// <summary>
        /// バトルオブジェクトの全体塗り処理
        /// </summary>
        public static void PaintSkillTargets(BattleObject skillUser, SkillPartInfo part, Color color)
        {
            // 対象のリストを取得
            List<BattleObject> targets = new List<BattleObject>();

            // Any skill user that is not a PlayerChara is cast to Enemy. A user of another type
            // becomes null through the as-cast and throws on the call.
            if (skillUser is PlayerChara)
            {
                // 対象のリストを取得
                targets = (skillUser as PlayerChara).GetSkillPartTarget(part.id);
            }
            else
            {
                targets = (skillUser as Enemy).GetSkillPartTarget(part.id);
            }

            // 塗る
            foreach (BattleObject obj in targets)
            {
                // Pair targets tint both the front and the back character; the back is skipped
                // when it is null.
                if (obj is PlayerPair)
                {
                    Paint((obj as PlayerPair).CharaFront.CharaSpriteRenderRoot, color);
                    if ((obj as PlayerPair).CharaBack != null)
                    {
                        Paint((obj as PlayerPair).CharaBack.CharaSpriteRenderRoot, color);
                    }
                }
                else
                {
                    // Every target that is not a pair is treated as an Enemy.
                    Paint((obj as Enemy).EnemySpriteRenderRoot, color);
                }
            }

            // Enemies outside the target list are reset to white, which clears any tint left from
            // an earlier preview.
            foreach (Enemy enemy in EnemyManager.Instance.Enemys.Values)
            {
                if (!targets.Contains(enemy))
                {
                    Paint(enemy.EnemySpriteRenderRoot, Color.white);
                }
            }

            // A chara counts as a target when listed itself or when its pair is listed.
            foreach (PlayerChara chara in PlayerManager.Instance.Charas.Values)
            {
                if (!targets.Contains(chara) && !targets.Contains(chara.Pair))
                {
                    Paint(chara.CharaSpriteRenderRoot, Color.white);
                }
            }
        }

        /// <summary>
        /// 全バトルオブジェクトの塗袋処理
        /// </summary>
        public static void ClearAllPaints(BattleObject skillUser, SkillPartInfo part)
        {
            // Resets every enemy and every character in PlayerManager to white, whatever the skill
            // user and part are.
            foreach (Enemy enemy in EnemyManager.Instance.Enemys.Values)
            {
                Paint(enemy.EnemySpriteRenderRoot, Color.white);
            }

            foreach (PlayerChara chara in PlayerManager.Instance.Charas.Values)
            {
                Paint(chara.CharaSpriteRenderRoot, Color.white);
            }
        }

        /// <summary>
        /// ペア塗り処理
        /// </summary>
        public static void Paint(PlayerPair pair, Color color)
        {
            // This is the single-pair form of the pair branch in PaintSkillTargets.
            Paint(pair.CharaFront.CharaSpriteRenderRoot, color);
            if (pair.CharaBack != null)
            {
                Paint(pair.CharaBack.CharaSpriteRenderRoot, color);
            }
        }

        // 色付け
        public static void Paint(GameObject obj, Color color)
        {
            // GetComponentsInChildren includes the object itself but, by default, only active
            // renderers. An inactive renderer keeps its old colour until it is painted while
            // active.
            SpriteRenderer[] renderers = obj.GetComponentsInChildren<SpriteRenderer>();

            foreach (SpriteRenderer renderer in renderers)
            {
                // Renderers are skipped by exact GameObject name, so shadow, shine, slash and shot
                // sprites keep their own colours. Renaming one of them in a prefab would make it
                // take the tint.
                if (renderer.name == "Shadow" || renderer.name == "whiteShine"||
                    renderer.name=="Slash" || renderer.name == "Slash1" || renderer.name == "Slash2" || renderer.name == "spr_shot_1") continue;

                // SpriteRenderer.color multiplies the sprite's colours, so white shows the sprite
                // unchanged. That is why white is used to clear a tint.
                renderer.color = color;
            }
        }

        /// <summary>
        /// 攻撃範囲プレビュー用オブジェクトを作成
        /// </summary>
        public static GameObject CreateAttackAreaView(float attackRadius, bool areaAttack, GameObject dragChara)
        {
            GameObject attackArea;
            // The preview is spawned at the dragged character's position and parented to it, so it
            // follows the drag. Because it is sized through localScale, the parent's own scale
            // multiplies the result.
            if (areaAttack)
            {
                attackArea = UnityEngine.Object.Instantiate(ResourceController.ResourcesLoad(BattleResource.PREFAB_ATTACK_AREA_CIRCLE), dragChara.transform.position, Quaternion.identity) as GameObject;
                attackArea.transform.SetParent(dragChara.transform);
                // A radius of 1.5 gives a circle scaled to 3 x 3.
                float width = attackRadius * 2;
                float height = width;
                attackArea.transform.localScale = new Vector2(width, height);
                return attackArea;
            }
            else
            {
                attackArea = UnityEngine.Object.Instantiate(ResourceController.ResourcesLoad(BattleResource.PREFAB_ATTACK_AREA_RECT), dragChara.transform.position, Quaternion.identity) as GameObject;
                attackArea.transform.SetParent(dragChara.transform);
                float width = attackRadius * 2;
                // The rectangle is as long as the circle's diameter, with a fixed scale of 2
                // across. A radius of 1.5 gives 3 x 2.
                float height = 2;
                attackArea.transform.localScale = new Vector2(width, height);
                return attackArea;
            }
        }

        /// <summary>
        /// ランダムで属性の取得
        /// </summary>
        public static AttributeType GetRandomAttributeType()
        {
            // The integer Range excludes its maximum, so this yields only the underlying values 1
            // to 5.
            return (AttributeType)UnityEngine.Random.Range(1, 6);
        }

        /// <summary>
        /// 暫定画像のパス
        /// </summary>
        public static string GetDummyFileName(PlayerCharaType type)
        {
            // D4 pads the enum value to four digits. For example, a type of 7 gives
            // "Textures/BattleTemp/PlayerChara/0007".
            return string.Format("Textures/BattleTemp/PlayerChara/{0:D4}", (int)type);
        }

        public static bool DrawLots(float probability, int accuracy = 100)
        {
            // The float draw lies between 0 and 1. A probability of 0.3 is true about 30% of the
            // time, 0 or less is never true, and any value above 1 is always true.
            return UnityEngine.Random.Range(0f, 1f) < probability;
        }

        public static void AddSkillPoint(BattleObject entity, float diff)
        {
            ExtraMessage extra = new ExtraMessage();
            extra.skillPointDiff = diff;

            // スキルポイントをメッセージで送信
            MessageDispatcher.SendMessage(entity, BattleMainSceneController.GameController, TelegramType.GameControllerSkillPoint, extra, 0f);

            // スキル使用に必要なポイントに達していればGlowActiveEffectをOnに
            foreach (var pair in PlayerManager.Instance.Pairs) {
                // Only the front character of each pair has its skill-ready glow switched; back
                // characters are left as they are.
                PlayerChara chara = pair.Value.CharaFront;
                bool enableSkillPoint = chara.EnableActiveSkill;
                chara.view.activeSkillEnableEffect.SetActive(enableSkillPoint);
            }
        }

        /// <summary>
        /// ステージの背景に描かれているエフェクトを再生
        /// </summary>
        public static void ShowBGEffect(int bgEffectId)
        {
            // The background animator's GameObject must carry a BGSoundWaveToggle component for
            // ids 1 and 2. Any other id does nothing.
            Animator animator = FieldManager.Instance.BGAnimator;
            BGSoundWaveToggle toggle = animator.GetComponent<BGSoundWaveToggle>();
            switch (bgEffectId)
            {
                case 1:
                    toggle.OnSoundWave();
                    break;
                case 2:
                    toggle.OnQuake();
                    break;
            }
        }
    }
}
