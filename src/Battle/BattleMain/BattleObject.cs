/*
 * Base for battle objects: Unity's per-frame Update forwards to an overridable GameUpdate, and
 * subclasses must answer telegram messages.
 */
using UnityEngine;
using Battle.BattleMain;

namespace Battle.BattleMain {
	public abstract class BattleObject : MonoBehaviour {

        void Update()
        {
            GameUpdate();
        }

		public virtual void GameUpdate() {
			// 空にしておいててやる
		}

        /// <summary>
        /// Setting a Vector2 writes z as 0 on the transform.
        /// </summary>
        public virtual Vector2 Position
        {
            get { return this.transform.position; }
            set { this.transform.position = value; }
        }

        public abstract bool HandleMessage(BattleObjectTelegram msg);
	}
}
