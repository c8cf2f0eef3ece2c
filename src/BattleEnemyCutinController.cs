/*
 * Shows an enemy image with a skill name and comment. On the OnDestroyAnimation event it removes
 * itself and then runs the callback given to Initialize.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BattleEnemyCutinController : MonoBehaviour
{
    [SerializeField]
    RawImage enemyImage = null;

    [SerializeField]
    Text skillNameText = null;

    [SerializeField]
    Text skillCommentText = null;

    System.Action callback = null;

    void OnDestroyAnimation()
    {
        this.gameObject.SetActive(false);
        // Unity defers Destroy to the end of the frame, so the callback below still runs after the
        // object has been hidden and scheduled for removal.
        GameObject.Destroy(gameObject);

        if (callback != null)
        {
            callback();
        }
    }

    public void Initialize(Texture2D enemyTexture, string skillName, string skillComment, System.Action func)
    {
        enemyImage.texture = enemyTexture;
        skillNameText.text = skillName;
        skillCommentText.text = skillComment;
        callback = func;
    }
}
