/*
 * Serializable record of one quest transaction: transaction id, stage id, deck used and supporting
 * deck card. stage_id is nullable and may be absent.
 */
using UnityEngine;
using System;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
	[Serializable]
	public class QuestTransactionData 
	{
        /**トランザクションID*/
		public long id;

        /**クエストステージID*/
		public long? stage_id;

        /**使用デッキID*/
		public long using_deck_id;

        /**サポートカードデッキID*/
		public long supporting_deck_card_id;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
	}
}
