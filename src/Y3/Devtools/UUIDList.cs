/*
 * Stores a list of uuid strings as a BasePref preference; UuidList is null until assigned.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using Y3.Preferences;
namespace Y3.Devtools
{
    public class UUIDList : BasePref<UUIDList>
    {
        public List<string> UuidList { get; set; } 
    }
}
