/*
 * Builds the filter and sort groups of the settings modal. Each InsertSortItem call adds one
 * SortComponent under container and adds one SortButton for every value of the enum T. All buttons
 * in that group share one toggle group and are labelled from labels or from the value's name.
 * Turning a button on sends its value to the callback. Clear destroys every group created since
 * the last Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using UniRx;

using Y3.Data;
using Y3.Utils;
using Y3.Sound;

namespace Y3.View.Thumb {
    [RequireComponent(typeof(ModalComponent))]
    public class SettingView : MonoBehaviour {
		/// <summary>
		/// Cell widths and column counts that callers pass to InsertSortItem for the two kinds of
		/// group.
		/// </summary>
		public const float FilterButton = 170f;
        public const float SortButton = 360f;
        public const int FilterColumn = 6;
        public const int SortColumn = 3;

        [SerializeField]
        private SortComponent sortComponentPrefab = null;

        [SerializeField]
        private SortButton sortButtonPrefab = null;

        [SerializeField]
        private RectTransform container = null;
        
        private List<SortComponent> componentList = new List<SortComponent>();

        public void Clear() {
            foreach(var comp in this.componentList) {
                Destroy(comp.gameObject);
            }
            this.componentList.Clear();
        }

        public void InsertSortItem<T> (string title, float buttonSize, int column, Action<T> callback, T defaultButton, Dictionary<T,TextData.IDs> labels = null) {
            var comp = Instantiate(this.sortComponentPrefab, this.container, false) as SortComponent;
            this.componentList.Add(comp);
            comp.SetSize(buttonSize, column);
            // Setup runs once per enum value; each run rewrites the same title and adds one
            // button.
            foreach (T label in Enum.GetValues (typeof(T)).Cast<T>()) {
                // Copy captured by the closures, so each button reports its own value.
                var buff = label;
                comp.Setup(title, (toggleGroup, buttonArea) => {
                    var item = Instantiate(sortButtonPrefab, buttonArea, false) as SortButton;
                    if(labels != null) {
                        item.SetTextDataId(labels[buff]);
                    } else {
                        item.SetType(buff);
                    }
                    item.ToggleComponent.group = toggleGroup;
                    // Only turning on invokes the callback, and the shared group keeps one button
                    // on.
                    item.ToggleComponent.OnValueChangedAsObservable().Where(arg => arg).Subscribe (_ => {
                        callback.Invoke (buff);
                    });
                    // Set after subscribing, so turning on the default button sends the default
                    // value to the callback.
                    item.ToggleComponent.isOn = buff.Equals (defaultButton);
                });
            }
        }
    }
}
