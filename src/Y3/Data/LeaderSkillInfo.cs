/*
 * Serializable leader skill reference holding only an id.
 */
using UnityEngine;
using System;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    [Serializable]
    public class LeaderSkillInfo
    {
        public int id;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
