/*
 * Drives a component-list scene. On load it blocks the back key and fetches data in a chain: the
 * header first, then evolution items, then the component list, which goes to the list view. An
 * enhancement is sent as a PUT request. On success, the cost is taken from the local coin value
 * and item quantity before the updated component is passed on. Unload lifts the back-key block,
 * plays a cancel sound and unloads the scene.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Y3.Entities;
using Y3.Scene;
using Y3.Data;
using biscuit.Network;
using biscuit.Utils;
using Y3.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Y3.Sound;
using DRAVILOR.Sound;

namespace Y3.BraveSystem
{
	public class RootController : SceneRootController
	{
		[SerializeField]
		private ListView listView;

		[SerializeField]
		private UILoading loaing;

		private void Start()
		{
			// When the scene is opened under any other scene name, the app loads the start scene
			// instead.
			if (gameObject.scene.name != "App/Scenes/BraveSystem/BraveSystemScene")
			{
				SceneTransfer.LoadSceneSingle("App/Scenes/StartScene");
			}
		}

		internal override void OnLoaded(object data = null)
		{
			SingletonMonoBehaviour<BackKeyManager>.Instance.BlockBackKey = true;
			base.OnLoaded();
			LoadData(listView.Setup);
		}

		public void LoadData(Action<List<BraveSystemComponentData>> onSuccess)
		{
			loaing.SetLoading(true);
			HeaderManager.Instance.LoadData(delegate
			{
				BaseEntity<EvolutionItemsEntity>.Get(delegate(EvolutionItemsEntity x)
				{
					// The spinner turns off once evolution items arrive, so the list request runs
					// without it.
					loaing.SetLoading(false);
					DataStore.UpdateEvolutionItems(x);
					BaseEntity<BraveSystemListEntity>.Get(delegate(BraveSystemListEntity r)
					{
						onSuccess(r.components);
					}, ApiErrorCallback, ApiTimeoutCallback);
				}, ApiErrorCallback, ApiTimeoutCallback);
			});
		}

		internal void ProcessEnhancement(BraveSystemComponentData data, BraveSystemEnhamcementRequireData require, Action<BraveSystemComponentData> onSuccess)
		{
			BaseEntity<BraveSystemEnhacementEntity>.Put(new BraveSystemEnhacementEntity.Request(data.id, data.level), delegate(BraveSystemEnhacementEntity res)
			{
				// Local counters are adjusted here instead of being reloaded. When no owned item
				// matches the required item type, only the coin cost is deducted.
				UserManager.IData.BraveCoinPoint.Value -= require.cost;
				EvolutionItemData evolutionItemData = DataStore.EvolutionItemData.Values.FirstOrDefault((EvolutionItemData i) => i.master_id == (int)require.itemIdType);
				if (evolutionItemData != null)
				{
					evolutionItemData.quantity -= require.itemQuantity;
				}
				if (res.component.IsReload())
				{
					HeaderManager.Instance.LoadData(null);
				}
				onSuccess(res.component);
			}, ApiErrorCallback, ApiTimeoutCallback);
		}

		internal void Unload()
		{
			SingletonMonoBehaviour<BackKeyManager>.Instance.BlockBackKey = false;
			Conductor.PlaySE(SEList.system_se_cancel_button);
			UnityEngine.SceneManagement.Scene sceneByName = SceneManager.GetSceneByName("App/Scenes/BraveSystem/BraveSystemScene");
			SceneTransfer.UnloadScene(sceneByName);
		}
	}
}
