/*
 * Base detail panel for a card: shows its name with potential, its parameter text and its
 * description, and derived classes can extend SetData.
 */
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR.Data;
using Y3.Utils;
using UniRx;
using DRAVILOR.View;
using DG.Tweening;
using Y3.Data;

public abstract class BaseCardDetailView : BaseDetailView
{
	[SerializeField]
	private Text fileNameText;

	[SerializeField]
	private Text info1;

	[SerializeField]
	private Text info2;


	private CardData data;

	public CardData Data{ get{ return data; } }

	virtual public void SetData(CardData data){
		this.data = data;
		// Name and potential are joined by a plus sign, e.g. potential 3 gives "name+3".
		SetName (data.MasterData ().name + "+" + data.potential.ToString());

		info1.text = data.GetParamInfo ();
		info2.text = data.MasterData ().description;

	}

	private void SetName(string name){
		fileNameText.text = name;
	}

}
