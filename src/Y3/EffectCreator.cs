/*
 * Loads prefabs from Resources by path and instantiates them, returning the new instance; the SD
 * character helpers create the SD character prefab and set its image ID, taking one from
 * RandomUtil.CharacterID() when none is given.
 */
using UnityEngine;
using Y3.Utils;

namespace Y3
{
    /// <summary> 共通エフェクトを生成するクラスです </summary>
    public static class EffectCreator
    {
        public static T Create<T>(string prefabName,Transform parent = null, bool worldPositionStays=false) where T:MonoBehaviour
        {
            var prefab = Resources.Load<T>(prefabName);
            // With worldPositionStays false, the prefab's local position, rotation and scale are
            // kept relative to parent.
            var effect = Object.Instantiate(prefab, parent, worldPositionStays) as T;
            return effect;
        }

        public static GameObject Create(string prefabName)
        {
            return Object.Instantiate(Resources.Load<GameObject>(prefabName));
        }

        public static SDCharacterController CreateSDCharacter(long charaId, Transform parent, bool worldPositionStays = false)
        {
            var controller = Create<SDCharacterController>("Effects/Prefabs/Edit_Home_SDCharacter_001", parent, worldPositionStays);

            controller.SdcharaImageID = charaId;

            return controller;
        }

        public static SDCharacterController CreateSDCharacter(Transform parent, bool worldPositionStays = false)
        {
            return CreateSDCharacter(RandomUtil.CharacterID(), parent, worldPositionStays);
        }
    }
}
