/*
 * Keeps a set of LifeIcon objects under this transform. AddIcon clones iconPref, activates it and
 * sets its attribute icon. RemoveIcon destroys the most recently added one, because the icons are
 * held in a stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Y3.Data;
using System;

namespace Battle.BattleMain
{
    public class LifeIconController : MonoBehaviour
    {
        [SerializeField]
        private BattleObject battleObj;

        private Enemy enemy;

        public GameObject iconPref;

        private Stack<LifeIcon> icons = new Stack<LifeIcon>();
        private Array iconEnums;

        public void AddIcon(AttributeType attType)
        {
            GameObject instObj = (GameObject)Instantiate(iconPref, transform);
            LifeIcon icon = instObj.GetComponent<LifeIcon>();
            icon.gameObject.SetActive(true);
            icon.ChangeIcon(attType);

            icons.Push(icon);
        }

        public void RemoveIcon()
        {
            // Removing from an empty stack does nothing.
            if (icons.Count == 0) return;
            Destroy(icons.Pop().gameObject);
        }
    }
}
