/*
 * Shares the enhancement flow between accessory scenes. ProcessEnhancement sends a request for the
 * next level. On success it writes the result into DataStore and calls ShowEffect. ShowEffect
 * blocks the back key, creates the effect under effectRoot, updates the coin balances and waits
 * for a full-screen tap. That tap calls EndEffect, which removes the effect and unblocks the back
 * key. Subclasses override both hooks and call base.
 */
using biscuit.Utils;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using Y3;
using Y3.Data;
using System;
using Y3.Entities;
using Y3.Sound;
using Y3.Utils;

public abstract class BaseAccessorySceneRootController : GlobalNavSceneRootController
{
    protected AccesoryEffectController effect;
    protected IDisposable fullscreenTap;
    protected Transform effectRoot;

    protected void ProcessEnhancement(AccessoryData target)
    {
        var id = target.id;
        // The request asks for exactly one level above the current level.
        var lv = target.level + 1;
        var req = new AccessoryEnhancementResultEntity.Request(id, lv);

        AccessoryEnhancementResultEntity.Put(req,
            (AccessoryEnhancementResultEntity res) => {
                // The store is updated before the effect starts, so an overriding EndEffect can
                // refresh from it.
                DataStore.AccessoryData[res.accessory.id] = res.accessory;
                ShowEffect(target, res);
            },
            ApiErrorCallback,
            ApiTimeoutCallback
        );
    }

    protected virtual void ShowEffect(AccessoryData oldData, AccessoryEnhancementResultEntity res)
    {
        BackKeyManager.Instance.BlockBackKey = true;
        if (effect != null) Destroy(effect.gameObject);
        if (fullscreenTap != null) fullscreenTap.Dispose();
        Y3.UI.FullScreenTap.ON(true);
        // The Where filter ignores taps once effect has been cleared, so EndEffect does not run
        // again after the effect is gone.
        fullscreenTap = Y3.UI.FullScreenTap.OnTapObservable()
            .Where(_ => effect != null)
            .Subscribe(_ => {
                EndEffect(res);
            }).AddTo(gameObject);

        effect = EffectCreator.Create<AccesoryEffectController>("Effects/Prefabs/Edit_Home_ElementPowerUp_001", effectRoot, false);
        effect.SDcharacterID = RandomUtil.CharacterID();
        effect.characterVoiceId = SoundUtil.GetAccessoryEnhacementVoice(effect.SDcharacterID);
        int addValue = 20010;
        var partcles =effect.GetComponentsInChildren<ParticleSystem>().ToList();
        // Adds 20010 to the sorting order of each particle renderer and of the child canvas.
        partcles.ForEach(par => par.GetComponent<Renderer>().sortingOrder += addValue);
        effect.GetComponentInChildren<Canvas>().sortingOrder += addValue;
        // The coin cost is taken from the pre-enhancement data on the client. The brave coins come
        // from the response.
        UserManager.IData.GameCoinPoint.Value -= oldData.money;
        UserManager.IData.BraveCoinPoint.Value += res.brave_coin;
    }

    protected virtual void EndEffect(AccessoryEnhancementResultEntity res)
    {
        // EndEffect relies on ShowEffect having created effect.
        Destroy(effect.gameObject);
        effect = null;
        Y3.UI.FullScreenTap.OFF();
        BackKeyManager.Instance.BlockBackKey = false;
    }
}
