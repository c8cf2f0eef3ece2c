/*
 * A serializable id and level pair with a ConvertUtil dump for ToString.
 */
using UnityEngine;
using System;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    [Serializable]
    public class BraveSystemInfo
    {
        public int id;

        public int level;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
