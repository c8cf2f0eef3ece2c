/*
 * Holds, for one character, a list of movement and attack search-area pairs indexed by attack
 * type. Init tints the attack areas by attribute and turns every pair off. It then turns on only
 * the pair at the attack type's index, with its movement area only for type 0. ShowSercheArea
 * clones the active sprites into separate display objects, and HideSercheArea destroys them.
 * Update moves those copies each frame to the pair's current aim point.
 */
using UnityEngine;
using Battle.BattleMain;

public class PlayerCharaSearchAreaController : MonoBehaviour {
    /// <summary>
    /// Indexed directly by the attack type, so it needs an entry at every attack type passed to
    /// Init.
    /// </summary>
    public System.Collections.Generic.List<PlayerCharaSearcheAreaSet> searcheAreas;
    private int atType;
    [SerializeField]
    private Color red;
    [SerializeField]
    private Color blue;
    [SerializeField]
    private Color green;
    [SerializeField]
    private Color yellow;
    [SerializeField]
    private Color purple;

    private PlayerChara pChara;

    [System.Serializable]
    public class PlayerCharaSearcheAreaSet
    {
        public PlayerCharaSearchArea Move;
        public PlayerCharaSearchAttackArea Attack;
    }

    public void Init(int attackType, PlayerChara playerChara, AttributeType att)
    {
        // An attribute outside the five cases leaves the attack area fully transparent.
        Color c = Color.clear;
        switch (att)
        {
            case AttributeType.RED:
                c = red;
                break;
            case AttributeType.BLUE:
                c = blue;
                break;
            case AttributeType.GREEN:
                c = green;
                break;
            case AttributeType.YELLOW:
                c = yellow;
                break;
            case AttributeType.PURPLE:
                c = purple;
                break;
        }

        atType = attackType;
        pChara = playerChara;
        transform.position = playerChara.Pair.transform.position;

        searcheAreas.ForEach(e =>
        {
            // Movement areas always get a clear color, so the copies ShowSercheArea makes of them
            // are invisible too.
            e.Move.Init(playerChara, Color.clear);
            e.Move.gameObject.SetActive(false);
            e.Attack.Init(playerChara, c);
            e.Attack.gameObject.SetActive(false);
        });
        if (attackType == 0)
        {   //移動タイプの場合は移動範囲も表示
            searcheAreas[attackType].Move.gameObject.SetActive(true);
        }
        searcheAreas[attackType].Attack.gameObject.SetActive(true);
    }

    /// <summary>
    /// 検索範囲を表示
    /// </summary>
    public void ShowSercheArea()
    {
        //生成済みの攻撃範囲表示オブジェクトをコピー
        if (atType == 0)
        {
            GameObject moveArea = searcheAreas[atType].Move.gameObject;
            SpriteRenderer moveRenderer = moveArea.GetComponent<SpriteRenderer>();

            // A copy takes the sprite, color, scale and rotation but not the parent; its position
            // is set only by Update.
            moveAreaShowObj = new GameObject();
            SpriteRenderer moveAreaRenderer = moveAreaShowObj.AddComponent<SpriteRenderer>();
            moveAreaRenderer.sprite = moveRenderer.sprite;
            moveAreaRenderer.color = moveRenderer.color;

            moveAreaShowObj.transform.localScale = moveArea.transform.localScale;
            moveAreaShowObj.transform.rotation = moveArea.transform.rotation;
        }
        GameObject attackArea = searcheAreas[atType].Attack.gameObject;
        SpriteRenderer attackRenderer = attackArea.GetComponent<SpriteRenderer>();

        attackAreaShowObj = new GameObject();
        SpriteRenderer attackAreaRenderer = attackAreaShowObj.AddComponent<SpriteRenderer>();
        attackAreaRenderer.sprite = attackRenderer.sprite;
        attackAreaRenderer.color = attackRenderer.color;

        attackAreaShowObj.transform.localScale = attackArea.transform.localScale;
        attackAreaShowObj.transform.rotation = attackArea.transform.rotation;
    }

    /// <summary>
    /// 攻撃範囲表示オブジェクトを削除
    /// </summary>
    public void HideSercheArea()
    {
        Destroy(moveAreaShowObj);
        Destroy(attackAreaShowObj);
    }

    private GameObject moveAreaShowObj;
    private GameObject attackAreaShowObj;

    void Update()
    {
        // Before Init runs pChara is null, so Update does nothing.
        if (pChara == null)
        {
            return;
        }
        Vector2 position = Vector2.zero;
        // Aim point priority: a searched enemy that still exists, then the touched grid cell (or
        // the pair itself if that cell is unset), then the target grid cell, then the pair's
        // position. A coordinate of -1 means unset.
        if (pChara.Pair.isSercheTargetEnemy && EnemyManager.Instance.Enemys.ContainsKey(pChara.Pair.sercheTargetEnemyId))
        {
            position = EnemyManager.Instance.Enemys[pChara.Pair.sercheTargetEnemyId].transform.position;
        }
        else if (pChara.Pair.isTouching)
        {
            if (pChara.Pair.touchTargetGameX != -1 && pChara.Pair.touchTargetGameY != -1)
            {
                position = BattleGridManager.Instance.GetPosition(pChara.Pair.touchTargetGameX, pChara.Pair.touchTargetGameY);
            }
            else
            {
                position = pChara.Pair.transform.position;
            }
        }
        else if (pChara.Pair.targetGameX != -1 && pChara.Pair.targetGameY != -1)
        {
            position = BattleGridManager.Instance.GetPosition(pChara.Pair.targetGameX, pChara.Pair.targetGameY);
        }
        else
        {
            position = pChara.Pair.transform.position;
        }

        // These null checks cover frames before ShowSercheArea, the movement copy that is never
        // made when atType is not 0, and copies already destroyed, since Unity treats destroyed
        // objects as null.
        if (moveAreaShowObj != null)
        {
            moveAreaShowObj.transform.position = position;
        }
        if (attackAreaShowObj != null)
        {
            attackAreaShowObj.transform.position = position;
        }
    }
}
