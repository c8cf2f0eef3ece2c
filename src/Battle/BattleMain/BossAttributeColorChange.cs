/*
 * Tints a sprite once, by the attribute of the Enemy found three transforms up the hierarchy.
 * Update polls until that attribute leaves NONE and applies the matching inspector color; an
 * attribute outside the five listed leaves the color as it is. It then sets a flag so later frames
 * do nothing, which means a later attribute change is not followed.
 */
using UnityEngine;

namespace Battle.BattleMain
{
public class BossAttributeColorChange : MonoBehaviour {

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

    Enemy enemy;
    SpriteRenderer render;

    bool flg;

	// Use this for initialization
	void Start () {

         enemy = transform.parent.parent.parent.GetComponent<Enemy>();
        render = GetComponent<SpriteRenderer>();
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(flg)return;

        if(enemy.attributeType != AttributeType.NONE){
        switch (enemy.attributeType)
        {
            
            case AttributeType.RED: render.color = red; break;
            case AttributeType.BLUE: render.color = blue; break;
            case AttributeType.GREEN: render.color = green; break;
            case AttributeType.YELLOW: render.color = yellow; break;
            case AttributeType.PURPLE: render.color = purple; break;
        }


        flg = true;
        }
	}
}
}
