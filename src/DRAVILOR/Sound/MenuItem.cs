using UnityEngine;

namespace DRAVILOR.Sound
{
  /// <summary>
  /// Holds the step that adds the shared sound object to the open scene, at most one at a time.
  /// </summary>
  public class MenuItem
  {
    public MenuItem()
    {
    }

    private const string SOUND_PREFAB = "Prefabs/SoundObject";

    /// <summary>
    /// Returns the new object, or null when an active object named "SoundObject" is already found.
    /// Callers must check for null.
    /// </summary>
    public static GameObject CreateSoundObject()
    {
      string name = "SoundObject";
      GameObject gameObject1 = GameObject.Find(name);
      // GameObject.Find only sees active objects, so an inactive existing copy is not detected and
      // a second one is created.
      if ((Object) gameObject1 != (Object) null)
      {
        Debug.LogWarning((object) "SoundObject already exists.");
        return (GameObject) null;
      }
      // The prefab must sit at Resources/Prefabs/SoundObject. If it does not, Resources.Load
      // returns null and Instantiate throws.
      GameObject gameObject2 = Object.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/SoundObject"));
      // The clone is renamed to drop Unity's "(Clone)" suffix, so the name check above finds it on
      // the next call.
      gameObject2.name = name;
      return gameObject2;
    }
  }
}
