/*
 * Carries the evolved card, its pre-evolution state and the window id to the animation scene and
 * the result popup. ToString prints both cards.
 */
using Y3.Data;

namespace Y3.Card.Evolution
{
    /// <summary>
    /// アニメーションによる進化演出に表示用のデータ
    /// 統合や合成とかでも使えるように
    /// </summary>
    public struct EvolutionAnimationData
    {
        public Y3.Data.CardData Card;
        public Y3.Data.CardData OldCard;
        public string WindowId;

        public override string ToString()
        {
            return string.Format("{0} : {1}", Card.ToString(), OldCard.ToString());
        }

    }
}
