using UnityEngine;

namespace Battle.BattleMain
{
	/// <summary>
	/// Concrete enemy with no behaviour beyond Enemy.
	/// </summary>
	public class NormalEnemy : Enemy
	{
		// Use this for initialization
		void Start ()
		{
	
		}
	
		// Update is called once per frame
		void Update ()
		{
	
		}
	}
}
