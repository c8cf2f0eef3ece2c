/*
 * Carries the inherited_password reply of the /my/inherited_password configs entry.
 */
using UnityEngine;
using biscuit;

namespace Y3.Entities
{

    [System.Serializable]
    public class MenuUserTransferEntity : BaseEntity<MenuUserTransferEntity>
    {
        public string inherited_password;
    }

}
