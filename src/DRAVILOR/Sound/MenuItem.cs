/*
 * Spawns a named sound object from a Resources prefab, or returns null when an active object with
 * that name already exists.
 */
using UnityEngine;

namespace DRAVILOR.Sound
{
  public class MenuItem
  {
    public MenuItem()
    {
    }

    private const string SOUND_PREFAB = "Prefabs/SoundObject";

    public static GameObject CreateSoundObject()
    {
      string name = "SoundObject";
      // Find matches only active objects, so an inactive copy does not stop a second one being
      // created.
      GameObject existing = GameObject.Find(name);
      if (existing != null)
      {
        Debug.LogWarning("SoundObject already exists.");
        return null;
      }
      GameObject soundObject = Object.Instantiate<GameObject>(Resources.Load<GameObject>(SOUND_PREFAB));
      soundObject.name = name;
      return soundObject;
    }
  }
}
