/*
 * Demonstrates the modal system from button handlers. Each modal is built from a prefab path or
 * from a list of ModalCreatorItem entries, filled in by an OnInit callback that looks child
 * components up by name, and then shown with ShowPopup or PushPopup. Dismiss results come back
 * through OnSuccess, OnCancel or OnClose handlers, which here open follow-up AutoTextModal popups.
 * OpenModal also uses UniRx timers to push two more modals a few seconds later, and the scroll
 * dialog example fills a scroll view from DataStore accessory data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;
using Y3.UI;
using Y3.Data;
using System.Linq;
using DRAVILOR.UI;
using Y3.Native;

public class ModalExample : MonoBehaviour
{

	/// <summary>
	/// Static, so it is shared by every ModalExample instance; it is incremented inside OnInit, so
	/// successive pushed modals are titled "Push Test 1", "Push Test 2" and so on, even when they
	/// are opened from different objects.
	/// </summary>
	static int modalCnt = 0;

	public void OpenModal()
	{

		ModalObject.CreateModal("Layouts/Prefabs/Modal/GenericMsgBoxOkCancel")
			.OnInit((component, OnSuccess, OnFailure) =>
			{

				component["title"].FetchComponent<Text>().text = "Push Test " + (++modalCnt);
				component["label"].FetchComponent<Text>().text = "aaa";

				component["ok"].GetComponentInChildren<Text>().text = "新Popupを開く";
				// The ok button gets dismiss type None, and its own click subscription below
				// re-enters OpenModal, so each click pushes another modal and also starts both
				// timers again.
				component["ok"].ComponentDismiss = ModalComponent.ComponentDissmissEnum.None;
				var b = component["ok"].FetchComponent<Button>();

				b.OnClickAsObservable().Subscribe((x) =>
				{
					OpenModal();
				});

			})
			.PushPopup();

		// Every OpenModal call starts its own pair of timers, so three ok clicks lead to three
		// URGENT and three plain modals, 5 and 6 seconds after the respective clicks.
		Observable.Timer(TimeSpan.FromSeconds(5)).Subscribe((_) =>
		{
			// Only this timed modal is given ModalPriority.URGENT; the one pushed a second later
			// keeps the default priority.
			ModalObject.CreateModal("Layouts/Prefabs/Modal/GenericMsgBoxOkCancel")
						.SetPriority(ModalObject.ModalPriority.URGENT)
						.OnInit((component, OnSuccess, OnFailure) =>
						{
							component["title"].FetchComponent<Text>().text = "URGENT ";
							component["label"].FetchComponent<Text>().text = "aaa";
						})
						.PushPopup();
		});

		Observable.Timer(TimeSpan.FromSeconds(6)).Subscribe((_) =>
		{
			ModalObject.CreateModal("Layouts/Prefabs/Modal/GenericMsgBoxOkCancel")
						.OnInit((component, OnSuccess, OnFailure) =>
						{
							component["title"].FetchComponent<Text>().text = "NOT URGENT ";
							component["label"].FetchComponent<Text>().text = "aaa";
						})
						.PushPopup();
		});
	}

	public void OpenModalCustom()
	{
		// The last argument of each item matches the key used later with component[...], so a name
		// changed here must also be changed in every lookup.
		var creatorItems = new ModalCreatorItem[]
		{
			new ModalCreatorItem(PrefabTypeEnum.GenericText, ModalCreatorItem.PrefabLocationEnum.FirstView, "label")
			, new ModalCreatorItem(PrefabTypeEnum.GenericInput, ModalCreatorItem.PrefabLocationEnum.FirstView, "input")
			, new ModalCreatorItem(PrefabTypeEnum.GenericButton, ModalCreatorItem.PrefabLocationEnum.Button, "ok")
			, new ModalCreatorItem(PrefabTypeEnum.GenericButton, ModalCreatorItem.PrefabLocationEnum.Button, "cancel")
		};

		ModalObject.ModalFactory(creatorItems)

		.OnInit((component, OnSuccess, Failure) =>
		{
			component["ok"].ComponentDismiss = ModalComponent.ComponentDissmissEnum.Success;
			component["cancel"].GetComponentInChildren<Text>().text = "OKだよ";
			component["cancel"].ComponentDismiss = ModalComponent.ComponentDissmissEnum.Cancel;
			component["cancel"].GetComponentInChildren<Text>().text = "Cancelだよ";
			component["label"].GetComponent<Text>().text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit.\nFusce in malesuada magna.\nSuspendisse dignissim non nulla sed elementum.";

		})
		.OnSuccess((component) =>
		{
			// The input text is read into a local before the next modal is built, so that modal's
			// OnInit lambda captures the string rather than reaching back into this modal's
			// components.
			var inputString = component["input"].GetComponent<InputField>().text;

			new ModalObject("Layouts/Prefabs/Modal/AutoTextModal").OnInit((components, OnSuccess, Failure) =>
			{
				components["label"].GetComponent<Text>().text = "入れたテキスト:\n" + inputString;
			})

														  .ShowPopup();
		})
		.OnCancel(() =>
		{
			new ModalObject("Layouts/Prefabs/Modal/AutoTextModal").OnInit((components, OnSuccess, Failure) =>
			{
				components["label"].GetComponent<Text>().text = "キャンセルしただよ。";
			})

														  .ShowPopup();
		})

		.OnModalAppear(ModalControllerAnimation.ModalAnimFadeIn)
		.OnModalDisapppear(ModalControllerAnimation.ModalAnimFadeOut)
		.ShowPopup();
	}

	public void OpenModalCustom2()
	{
		var creatorItems = new ModalCreatorItem[]
		{
			new ModalCreatorItem(PrefabTypeEnum.GenericText, ModalCreatorItem.PrefabLocationEnum.FirstView, "label")
			, new ModalCreatorItem(PrefabTypeEnum.GenericInput, ModalCreatorItem.PrefabLocationEnum.FirstView, "input")
			, new ModalCreatorItem(PrefabTypeEnum.GenericButton, ModalCreatorItem.PrefabLocationEnum.Button, "ok")
			, new ModalCreatorItem(PrefabTypeEnum.GenericButton, ModalCreatorItem.PrefabLocationEnum.Button, "cancel")
		};

		ModalObject.ModalFactory(creatorItems)

		.OnInit((component, OnSuccess, Failure) =>
		{
			component["ok"].GetComponentInChildren<Text>().text = "Checkだよ";
			// ok has no ComponentDismiss set, so this listener decides the outcome: with empty
			// input it disables the modal and shows a warning, otherwise it calls the OnSuccess
			// delegate that OnInit was given.
			component["ok"].GetComponent<Button>().onClick.AddListener(() =>
			{
				if (component["input"].GetComponent<InputField>().text.Length <= 0)
				{
					// The modal is disabled here and re-enabled only in the warning's OnClose, so
					// the two calls form a pair around the warning's lifetime.
					ModalObject.ModalEnableHelper(component, false);
					new ModalObject("Layouts/Prefabs/Modal/AutoTextModal").OnInit((components, OnSuccess2, Failure2) =>
					{
						components["label"].GetComponent<Text>().text = "テキストを入れてください！";
					}).OnClose(() =>
					{
						ModalObject.ModalEnableHelper(component, true);
					}).ShowPopup();
				}
				else
				{
					OnSuccess();
				}

			});

			component["cancel"].ComponentDismiss = ModalComponent.ComponentDissmissEnum.Cancel;
			component["cancel"].GetComponentInChildren<Text>().text = "Cancelだよ";
			component["label"].GetComponent<Text>().text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit.\nFusce in malesuada magna.\nSuspendisse dignissim non nulla sed elementum.";

		})
		.OnSuccess((component) =>
		{
			var inputString = component["input"].GetComponent<InputField>().text;

			new ModalObject("Layouts/Prefabs/Modal/AutoTextModal").OnInit((components, OnSuccess, Failure) =>
			{
				components["label"].GetComponent<Text>().text = "入れたテキスト:\n" + inputString;
			})

														  .ShowPopup();
		})
		.OnCancel(() =>
		{
			new ModalObject("Layouts/Prefabs/Modal/AutoTextModal").OnInit((components, OnSuccess, Failure) =>
			{
				components["label"].GetComponent<Text>().text = "キャンセルしただよ。";
			})

														  .ShowPopup();
		})

		.OnModalAppear(ModalControllerAnimation.ModalAnimFadeIn)
		.OnModalDisapppear(ModalControllerAnimation.ModalAnimFadeOut)
		.ShowPopup();
	}

	public void OpenScrollViewDialog()
	{
		new ModalObject("Layouts/Prefabs/Modal/ScrollViewDialog")
						  .OnInit((component, OnSuccess, Failure) =>
						  {
							  var scollViewDialog = component["base"].FetchComponent<ScrollViewDialog>();

							  var list = DataStore.AccessoryData.Values.ToList();
							  var prefab = Resources.Load<AccessoryThumbnail>("Layouts/Prefabs/Accessory/AccessoryThumbnail");
							  scollViewDialog.scrollView.SetLayout(5, 6, 2, new Rect(-85, 85, 90 + 100, 90 + 100), new Vector4(20, 20), new RectOffset());
							  var items = scollViewDialog.scrollView.Setup(list, prefab);
							  items.ForEach(item =>
							  {

								  // DataIndex is copied once per item at setup, and the click
								  // listener captures that copy, so an item set up at index 3 logs
								  // list[3].id from the same list passed to Setup.
								  var i = item.DataIndex;

								  item.GetComponent<Button>().onClick.AddListener(() =>
								  {
									  Debug.Log(list[i].id, item);
								  });

							  });

					  })
					  .OnSuccess((comp) =>
					  {
						  Debug.Log(comp);
					  })
					  .OnCancel(()=>{
						Debug.Log("Cancel");
					  })
					  .ShowPopup();



        // These two popups open right after the scroll dialog, in the same call, without waiting
        // for it to close.
        ModalObject.Popup("Layouts/Prefabs/Modal/GenericMsgBoxOk", "Test", "ooooo", "Ok" ,"Cancel", null, null, true, new ModalObject.ExtraButtonData() { ButtonLocation = ModalObject.ExtraButtonData.ButtonLocationEnum.AbovePrimary , DismissType = ModalComponent.ComponentDissmissEnum.None, ComponentName = "AAA" , TextData ="oooo", PrefabType = PrefabTypeEnum.GenericButtonGreen } );

        ModalObject.PopupExtra("Layouts/Prefabs/Modal/GenericMsgBoxCancel", "Test", "ooooo", "Cancel", (obj) =>
        {
            Debug.Log("Result" + obj);
        }, null, true, "選択１", "選択２", "選択3");
    }
}
