/*
 * Scrolls a line of text sideways when it is wider than its container. After a delay the text
 * slides left by its own width, then comes back in from the container width and stops at x = 0.
 * Initialize waits one frame, compares the content width with this object's width, and picks
 * SlideOut or Stop. Update then runs the action for the current state each frame until Stop resets
 * the position and clears the initialized flag. The time field is shared by both slide phases, and
 * 0 marks the first frame of a phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SATextScroller : MonoBehaviour
{
   private enum State
   {
      SlideOut,
      SlideIn,
      Stop
   }

   [SerializeField]
   private GameObject content;

   /// <summary> 動き始めまでの時間 </summary>
   [SerializeField]
   private float slideOutStartDelay = 2f;

   /// <summary> スライド速度 </summary>
   [SerializeField]
   private float slideOutSpeed = 100f;

   /// <summary> 戻る時の動き始めまでの時間 </summary>
   [SerializeField]
   private float slideInStartDelay = 1f;

   /// <summary> 戻る時のスライド速度 </summary>
   [SerializeField]
   private float slideInSpeed = 500f;

   private readonly float defaultPosX = 0f;

   private RectTransform myRectTransform;
   private RectTransform contentRectTransform;
   private Text contentText;

   private float time;

   private State state = State.SlideOut;
   /// <summary>
   /// Built on first access; maps each state to the method that Scroll calls for it every frame.
   /// </summary>
   private Dictionary<State, Action> slideAction;
   private Dictionary<State, Action> SlideAction
   {
      get
      {
         if(slideAction == null)
         {
            slideAction = new Dictionary<State, Action> ();
            slideAction.Add (State.SlideOut, SlideOut);
            slideAction.Add (State.SlideIn, SlideIn);
            slideAction.Add (State.Stop, StopSlide);
         }
         return slideAction;
      }
   }
   private RectTransform MyRectTransform
   {
      get
      {
         if(myRectTransform == null)
         {
            myRectTransform = GetComponent<RectTransform>();
         }
         return myRectTransform;
      }
   }
   private RectTransform ContentRectTransform
   {
      get
      {
         if(contentRectTransform == null)
         {
            contentRectTransform = content.GetComponent<RectTransform> ();
         }
         return contentRectTransform;
      }
   }
   private Text ContentText
   {
      get
      {
         if(contentText == null)
         {
            contentText = content.GetComponent<Text> ();
         }
         return contentText;
      }
   }

   private bool initialized;

   private void Update()
   {
      Scroll ();
   }

   // SA情報が更新されたら必ず呼ぶこと
   public void Initialize()
   {
      StartCoroutine (ConfirmInitialization());
   }

   private IEnumerator ConfirmInitialization()
   {
      // Widths are read one frame after the call, so sizes updated during that frame are the ones
      // compared.
      yield return null;
      var textWidth = ContentRectTransform.sizeDelta.x;
      var containerWidth = MyRectTransform.sizeDelta.x;

      // Example: text 600 wide in a 400-wide container slides, while text 300 wide goes straight
      // to Stop, which resets x to 0 and ends.
      state = textWidth > containerWidth
         ? State.SlideOut
         : State.Stop;

      time = 0f;
      initialized = true;
   }

   public void Terminate()
   {
      time = 0f;
      initialized = false;
   }

   private void Scroll()
   {
      if (!initialized)
      {
         return;
      }

      SlideAction [state] ();
   }

   private void SlideOut()
   {
      // With the defaults, a 600-wide text moves for 6 seconds at 100 per second after a 2-second
      // delay.
      var end = Slide (slideOutStartDelay, slideOutSpeed, defaultPosX, -ContentRectTransform.sizeDelta.x);
      if (end)
      {
         state = State.SlideIn;
      }
   }

   private void SlideIn()
   {
      // Starts again at the container width; for a 400-wide container at 500 per second this takes
      // 0.8 seconds, after a 1-second wait.
      var end = Slide (slideInStartDelay, slideInSpeed, MyRectTransform.sizeDelta.x, defaultPosX);
      if (end)
      {
         state = State.Stop;
      }
   }

   private void StopSlide()
   {
      SetContentPosX (defaultPosX);
      // Clearing initialized makes Scroll return early, so this runs once per Initialize.
      Terminate ();
   }

   /// <summary>
   /// スライドする
   /// </summary>
   /// <param name="startDelay">スライド開始遅延時間</param>
   /// <param name="speed">スライド速度</param>
   /// <param name="startPosX">スライド開始X位置</param>
   /// <param name="targetPosX">スライド終了X位置</param>
   /// <returns>終了したかどうか</returns>
   private bool Slide(float startDelay, float speed, float startPosX, float targetPosX)
   {
      // 最初は開始位置を指定する
      if (time == 0)
      {
         // The first frame's delta already counts toward the delay.
         time += Time.deltaTime;
         SetContentPosX (startPosX);
         return false;
      }

      time += Time.deltaTime;

      // 遅延時間が来たら動き出す
      if (time < startDelay)
      {
         return false;
      }

      var posX = GetContentPosX ();
      posX -= speed * Time.deltaTime;

      // 目標位置を超えたら遅延時間を戻して終了
      var ret = posX <= targetPosX;
      // Snapping to the target stops overshoot. Resetting time lets the next phase's first call
      // put the text at its start position.
      if (ret)
      {
         posX = targetPosX;
         time = 0f;
      }
        SetContentPosX (posX);
      return ret;
   }

   private float GetContentPosX()
   {
      return ContentRectTransform.anchoredPosition.x;
   }

   private void SetContentPosX (float posX)
   {
      ContentRectTransform.anchoredPosition = new Vector2
      {
         x = posX,
         y = ContentRectTransform.anchoredPosition.y
      };
   }
}
