/*
 * A serializable dictionary from each deck slot type to its DeckSupportComponent.
 */
using System;
using UnityEngine;
using Y3.Deck;

namespace DRAVILOR.Deck
{
  [Serializable]
  public class SlotComponentDic : Y3.Utils.SerializableDictionaryBase<DeckConstants.SlotType, DeckSupportComponent>
  {
  }
}
