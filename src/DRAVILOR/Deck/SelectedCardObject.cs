/*
 * Reactive property holding an optional pair of card thumbnail and party list view, adding no
 * members.
 */
using System;
using UniRx;
using UnityEngine;
using DRAVILOR;
using DRAVILOR.Data;
using Y3.Utils;
using DRAVILOR.View.Thumb;
using Y3.Deck;

namespace DRAVILOR.Deck
{
    public class SelectedCardObject : ReactiveProperty<Tuple<CardThumbnail, PartyListView>?>
    {
        
    }
}
