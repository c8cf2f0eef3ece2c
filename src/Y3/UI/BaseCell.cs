/*
 * Base for list cells: it keeps the model object given to SetData so that overrides and readers of
 * Data can use it later.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.UI
{
    [RequireComponent(typeof(LayoutElement))]
    public abstract class BaseCell : MonoBehaviour
    {
        private object data;
        public object Data { get { return data; } }

        public virtual void SetData(object d)
        {
            this.data = d;
        }
    }
}
