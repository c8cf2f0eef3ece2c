/*
 * Creates one on-screen search area per skill part, keeps it keyed by part id, and later maps the
 * ids each area reports to live battle objects. Add picks a template component by the part's area
 * type and clones it under this object. It then places, sizes, tints, flags and registers the
 * clone. GetTarget reads an area's collected ids back through EnemyManager or PlayerManager.
 * ShowRender and HideRender toggle the renderers of every area for one skill type. RemoveAll
 * destroys every area and empties the table, so a part id can be registered again by the next Add.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.BattleMain
{
    public class SkillSearchAreaController : MonoBehaviour
    {
        [SerializeField]
        private SkillSearchAreaCircle circle;

        [SerializeField]
        private SkillSearchAreaLine line;

        [SerializeField]
        private SkillSearchAreaLineLeft lineLeft;

        [SerializeField]
        private SkillSearchAreaLineRight lineRight;

        [SerializeField]
        private SkillSearchAreaCol col;

        [SerializeField]
        private SkillSearchAreaCross cross;

        [SerializeField]
        private SkillSearchAreaAll all;

        [SerializeField]
        private SkillSearchAreaSame same;

        /// <summary>
        /// One area per part id. A later Add with the same id keeps the first area, unless the
        /// stored value compares equal to null, as a destroyed Unity object does.
        /// </summary>
        Dictionary<long, SkillSearchAreaBase> skillPartAreas = new Dictionary<long, SkillSearchAreaBase>();

        /// <summary>
        /// Returns an empty list when the id is unknown or its area is null. Ids the area reports
        /// that are missing from the manager's table are dropped without error, so the result can
        /// be shorter than the area's own id list.
        /// </summary>
        public List<BattleObject> GetTarget(long partId)
        {
            var ret = new List<BattleObject>();
            if (skillPartAreas.ContainsKey(partId) &&
                skillPartAreas[partId] != null)
            {
                // When the area's IsEnemy and IsSame flags agree, ids are resolved against the
                // enemy table; otherwise they are resolved against the player pair table.
                if (skillPartAreas[partId].IsEnemy == skillPartAreas[partId].IsSame)
                {
                    skillPartAreas[partId].GetTargetEnemys()
                        .ForEach(i =>
                        {
                            if (EnemyManager.Instance.Enemys.ContainsKey(i))
                            {
                                ret.Add(EnemyManager.Instance.Enemys[i]);
                            }
                        });
                }
                else
                {
                    skillPartAreas[partId].GetTargetPairs()
                        .ForEach(i =>
                        {
                            if (PlayerManager.Instance.Pairs.ContainsKey(i))
                            {
                                ret.Add(PlayerManager.Instance.Pairs[i]);
                            }
                        });
                }
            }

            return ret;
        }

        /// <summary>
        /// Area types that cover the whole field (ALL and both ALL_WITHOUT_SELF variants) never
        /// have their renderers turned on here, even when the skill type matches.
        /// </summary>
        public void ShowRender(SkillSearchAreaBase.SkillType skillType)
        {
            foreach (var areas in skillPartAreas)
            {
                if (areas.Value.SearcheSkillType == skillType)
                {
                    if (areas.Value.AreaType != SkillAreaType.ALL &&
                        areas.Value.AreaType != SkillAreaType.ALL_WITHOUT_SELF_CHARA &&
                        areas.Value.AreaType != SkillAreaType.ALL_WITHOUT_SELF_PAIR)
                    {
                        areas.Value.Renders.ForEach(e => e.enabled = true);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike ShowRender, this disables renderers for every matching area with no area-type
        /// exclusion.
        /// </summary>
        public void HideRender(SkillSearchAreaBase.SkillType skillType)
        {
            foreach (var areas in skillPartAreas)
            {
                if (areas.Value.SearcheSkillType == skillType)
                {
                    areas.Value.Renders.ForEach(e => e.enabled = false);
                }
            }
        }

        /// <summary>
        /// Precondition: for a player-side area (enemy false), ownerId must be a key in
        /// PlayerManager.Instance.Pairs, because the pair's position is read without a lookup
        /// check.
        /// </summary>
        public void Add(SkillSearchAreaBase.SkillType skillType, SkillPartInfo part, int ownerId, Color color, bool enemy = false)
        {
            GameObject instObj = null;
            // Several area types share one template: SELF_PAIR and SELF_CHARA use same, the three
            // ALL types use all, and both CROSS types use cross. COPY, NONE and any unlisted type
            // leave instObj null, so nothing is created or registered.
            switch (part.targetAreaType)
            {
                case SkillAreaType.CIRCLE:
                    instObj = circle.gameObject;
                    break;
                case SkillAreaType.RECTANGLE:
                    instObj = line.gameObject;
                    break;
                case SkillAreaType.RECTANGLE_LEFT:
                    instObj = lineLeft.gameObject;
                    break;
                case SkillAreaType.RECTANGLE_RIGHT:
                    instObj = lineRight.gameObject;
                    break;
                case SkillAreaType.SELF_PAIR:
                    instObj = same.gameObject;
                    break;
                case SkillAreaType.SELF_CHARA:
                    instObj = same.gameObject;
                    break;
                case SkillAreaType.ALL:
                    instObj = all.gameObject;
                    break;
                case SkillAreaType.ALL_WITHOUT_SELF_PAIR:
                    instObj = all.gameObject;
                    break;
                case SkillAreaType.ALL_WITHOUT_SELF_CHARA:
                    instObj = all.gameObject;
                    break;
                case SkillAreaType.RECTANGLE_VERTICAL:
                    instObj = col.gameObject;
                    break;
                case SkillAreaType.CROSS_STRAIGHT:
                    instObj = cross.gameObject;
                    break;
                case SkillAreaType.CROSS_SLANT:
                    instObj = cross.gameObject;
                    break;
                case SkillAreaType.COPY:
                    break;
                case SkillAreaType.NONE:
                    break;
            }

            if (instObj != null)
            {
                // The clone is parented under this controller. Only player-side clones are moved
                // to the owner pair's world position; enemy-side clones keep the position they get
                // from the template.
                var buff = (GameObject)Instantiate(instObj, this.transform);
                if (!enemy )
                {
                    var pair = PlayerManager.Instance.Pairs[ownerId];
                    buff.transform.position = pair.transform.position;
                }
                // The clone is activated whatever the template's own active state is.
                buff.SetActive(true);

                var areaComp = buff.GetComponent<SkillSearchAreaBase>();
                areaComp.SetSame(part.targetSameSide);
                areaComp.SetIsActiveSkill(skillType);
                // The horizontal shift is moveX grid columns times the grid's column width,
                // mirrored for the player side. For example, moveX 2 with LineW 1.5 gives 3 for an
                // enemy and -3 for a player.
                var plusX = part.moveX * BattleGridManager.Instance.LineW;
                if (!enemy)
                {
                    plusX *= -1;
                }
                // For ACTIVE skills the sprite type follows the owner's side. For any other skill
                // type, a nonzero buffStatus gives Buff when attack is above 0 and Debuff
                // otherwise, and a zero buffStatus gives Buff. For example, buffStatus 1 with
                // attack -5 gives Debuff.
                var type = SkillSearchAreaBase.SpriteType.PlayerActive;
                if (skillType == SkillSearchAreaBase.SkillType.ACTIVE)
                {
                    if (enemy)
                    {
                        type = SkillSearchAreaBase.SpriteType.EnemyActive;
                    }
                    else
                    {
                        type = SkillSearchAreaBase.SpriteType.PlayerActive;
                    }
                }
                else
                {
                    if (part.buffStatus != 0)
                    {
                        if (part.attack > 0)
                        {
                            type = SkillSearchAreaBase.SpriteType.Buff;
                        }
                        else
                        {
                            type = SkillSearchAreaBase.SpriteType.Debuff;
                        }
                    }
                    else
                    {
                        type = SkillSearchAreaBase.SpriteType.Buff;
                    }
                }
                areaComp.SetSize(
                    part.width,
                    part.height,
                    part.angle,
                    plusX,
                    type);
                // SetColor is called only when the given colour equals Color.clear; any other
                // colour leaves the clone's colour as SetSize left it.
                if (color == Color.clear)
                {
                    areaComp.SetColor(color);
                }

                areaComp.SetAreaType(part.targetAreaType);
                areaComp.SetOwner(ownerId, enemy);

                // Registration happens last, after the area is fully configured, so a duplicate id
                // still produces a configured clone that is not tracked in the table.
                if (!skillPartAreas.ContainsKey(part.id))
                {
                    skillPartAreas.Add(part.id, areaComp);
                }
                else
                {
                    if (skillPartAreas[part.id] == null)
                    {
                        skillPartAreas[part.id] = areaComp;
                    }
                }
            }
        }

        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame. Clearing the table right away
        /// means lookups stop finding these areas immediately.
        /// </summary>
        public void RemoveAll()
        {
            foreach (var area in skillPartAreas)
            {
                UnityEngine.Object.Destroy(area.Value.gameObject);
            }
            skillPartAreas.Clear();
        }

        /// <summary>
        /// An unknown id is ignored. A registered entry is assumed to be non-null here.
        /// </summary>
        public void AreaColorChange(long skillPartId, Color color)
        {
            if (skillPartAreas.ContainsKey(skillPartId))
            {
                skillPartAreas[skillPartId].SetColor(color);
            }
        }
    }
}
