/*
 * Places a spinning marker on whatever a player pair is heading for and draws a line from the pair
 * to it. Init stores the pair and colors the line by attribute. Start sets up the endless spin,
 * line width and material; whichever of the two runs first adds the LineRenderer. Each Update
 * picks the target in order: searched enemy, chosen enemy, touched grid cell, then planned grid
 * cell. It hides the line when none of these is valid.
 */
using DG.Tweening;
using UnityEngine;

namespace Battle.BattleMain
{
    public class MoveTargetMagicCircle : MonoBehaviour
    {
        [SerializeField]
        Transform circleTrans;

        public Material mat;
        LineRenderer line;

        PlayerPair pair;
        int targetEnemyId;
        Enemy targetEnemy;

        [SerializeField]
        Color red;
        [SerializeField]
        Color blue;
        [SerializeField]
        Color green;
        [SerializeField]
        Color yellow;
        [SerializeField]
        Color purple;

        /// <summary>
        /// Attributes other than the five listed leave the line's colors as they were.
        /// </summary>
        public void Init(PlayerPair p, AttributeType att)
        {
            pair = p;

            if(line == null)
            {
                line = gameObject.AddComponent<LineRenderer>();
            }
            
            switch(att)
            {
                case AttributeType.RED:
                    line.SetColors(red,red);
                    break;
                case AttributeType.BLUE:
                    line.SetColors(blue, blue);
                    break;
                case AttributeType.GREEN:
                    line.SetColors(green, green);
                    break;
                case AttributeType.YELLOW:
                    line.SetColors(yellow, yellow);
                    break;
                case AttributeType.PURPLE:
                    line.SetColors(purple, purple);
                    break;
            }
        }

        void Start()
        {
            // One full turn per second, linear, repeating forever.
            circleTrans.DOLocalRotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);

            if(line == null)
            {
                line = gameObject.AddComponent<LineRenderer>();
            }
            
            line.SetWidth(0.1f, 0.1f);
            line.material = mat;
        }

        void Update()
        {
            // Without a pair only the line is hidden; the marker itself stays active.
            if(pair == null)
            {
                line.enabled = false;
                return;
            }

            // A pair at zero HP or less deactivates the whole marker, which stops further Updates
            // until something reactivates it.
            if(pair.CurrentHp <= 0)
            {
                gameObject.SetActive(false);
                return;
            }

            var isSearchEnemy = false;
            
            if(pair.isSercheTargetEnemy)
            {
                // The enemy lookup runs only when the wanted id changes. A failed lookup leaves
                // targetEnemyId unchanged, so it is tried again next frame. Both enemy branches
                // share this cache.
                if(targetEnemyId != pair.sercheTargetEnemyId)
                {
                    if (EnemyManager.Instance.Enemys.ContainsKey(pair.sercheTargetEnemyId))
                    {
                        targetEnemy = EnemyManager.Instance.Enemys[pair.sercheTargetEnemyId];
                        targetEnemyId = pair.sercheTargetEnemyId;
                    }
                    else
                    {
                        targetEnemy = null;
                    }
                    
                }
                if(targetEnemy != null)
                {
                    transform.position = targetEnemy.transform.position;
                    line.enabled = true;
                    LineWrite(pair.transform.position, transform.position);
                    isSearchEnemy = true;
                }
            }
            else if (pair.isTargetEnemy)
            {
                if (targetEnemyId != pair.targetEnemyId)
                {
                    if (EnemyManager.Instance.Enemys.ContainsKey(pair.targetEnemyId))
                    {
                        targetEnemy = EnemyManager.Instance.Enemys[pair.targetEnemyId];
                        targetEnemyId = pair.targetEnemyId;
                    }
                    else
                    {
                        targetEnemy = null;
                    }
                }
                if (targetEnemy != null)
                {
                    transform.position = targetEnemy.transform.position;
                    line.enabled = true;
                    LineWrite(pair.transform.position, transform.position);
                    isSearchEnemy = true;
                }
            }

            // A grid target counts only when both coordinates are zero or more. A negative one
            // hides the line and parks the marker on the pair.
            if (isSearchEnemy == false)
            {
                if (pair.isTouching)
                {
                    if (pair.touchTargetGameX >= 0 && pair.touchTargetGameY >= 0)
                    {
                        transform.position = BattleGridManager.Instance.GetPosition(pair.touchTargetGameX, pair.touchTargetGameY);
                        line.enabled = true;
                        LineWrite(pair.transform.position, transform.position);
                    }
                    else
                    {
                        line.enabled = false;
                        transform.position = pair.transform.position;
                    }
                }
                else
                {
                    if (pair.targetGameX >= 0 && pair.targetGameY >= 0)
                    {
                        transform.position = BattleGridManager.Instance.GetPosition(pair.targetGameX, pair.targetGameY);
                        line.enabled = true;
                        LineWrite(pair.transform.position, transform.position);
                    }
                    else
                    {
                        line.enabled = false;
                        transform.position = pair.transform.position;
                    }
                }
            }
        }

        /// <summary>
        /// Index 0 is pulled back from the marker toward the pair by one unit, with the vertical
        /// part scaled by 0.6. For example, pair (0,0) and marker (3,0) give an end at (2,0), and
        /// marker (0,3) gives (0,2.4). Index 1 is the pair.
        /// </summary>
        void LineWrite(Vector2 p1, Vector2 p2)
        {
            float aim = GetAim(p1, p2);
            Vector3 pos = GetPosition(aim, 1f);
            pos.x = p2.x - pos.x;
            pos.y = p2.y - pos.y * 0.6f;
            line.SetPosition(0, pos);
            line.SetPosition(1, p1);
        }


        /// <summary>
        /// Angle from p1 to p2 in degrees, from -180 to 180, via Atan2.
        /// </summary>
        float GetAim(Vector2 p1, Vector2 p2)
        {
            var dt = p2.x - p1.x;
            var dm = p2.y - p1.y;
            var rt = Mathf.Atan2(dm, dt);

            return rt * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Point at the given angle and radius around the origin.
        /// </summary>
        Vector3 GetPosition(float angle, float radius)
        {
            var x = Mathf.Cos(angle * Mathf.Deg2Rad) * radius;
            var y = Mathf.Sin(angle * Mathf.Deg2Rad) * radius;

            return new Vector3(x, y, 0f);
        }
    }
}
