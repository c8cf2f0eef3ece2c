/*
 * Result panel view with a title and close button; Show and Dissmiss activate and deactivate its
 * GameObject.
 */
using UnityEngine;
using Y3.UI;
using Y3.Utils;
using UnityEngine.UI;
using UniRx;
using Y3.Data;

namespace Y3.Card
{
    public class ResultView : View.BaseView
    {
		
		public ExText title;
		public Button closeButton;

        public ResultView ()
        {

        }

		void Start ()
		{
		}

        public void Show(){
            gameObject.SetActive(true);
        }
   
		public void Dissmiss(){
			gameObject.SetActive( false );
		}
    }

}
