/*
 * Response that carries activity slots as ClubActivityData values in a dictionary keyed by string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Y3.Entities;
using DRAVILOR.Data;
using Y3.Data;

namespace DRAVILOR.ClubActivity
{
    [Serializable]
    public class SlotEntity : BaseEntity<SlotEntity>
    {
        public Dictionary<string, ClubActivityData> activity_slots;
    }
}
