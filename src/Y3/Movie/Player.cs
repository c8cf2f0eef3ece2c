/*
 * Wraps a CriMana UI movie controller behind PlayerBase. Start attaches the controller to the play
 * target and prepares the file named by MovieName. When AutoPlay is set, Update starts playback
 * once the player reports Ready. Play sizes the target according to Size before starting, and
 * every control method does nothing until Start has created the controller.
 */
using biscuit.Movie;
using CriMana;
using UnityEngine;
using UnityEngine.UI;
using Y3.Config;

namespace Y3.Movie {
	public class Player : PlayerBase {
		// Inspector
		[SerializeField] private GameObject playTarget = null;

		// Property

		public GameObject Target { set { playTarget = value; } }

		// value

		CriManaMovieControllerForUI manaCtrl = null;

		// UnityEvent

		public void Start() {

			// Target must be set before Start. Without it, no controller is created and every
			// later call returns early.
			if (playTarget == null) {
				return;
			}

			// player
			manaCtrl = playTarget.AddComponent<CriManaMovieControllerForUI>();
			manaCtrl.player.SetFile(null, this.MovieName, CriMana.Player.SetMode.New);
			manaCtrl.player.Prepare();
		}

		public void Update() {
			if ((manaCtrl != null) && (IsReady() == true) && (AutoPlay == true)) {
				Debug.Log("AutoPlay()");
				Play();
			}
		}

		// abstractaction

		public override void FitMovieSize() {

			if (manaCtrl == null) {
				return;
			}

			MovieInfo MInfo = manaCtrl.player.movieInfo;
			playTarget.GetComponent<RectTransform>().sizeDelta = new Vector2(MInfo.width, MInfo.height);

		}

		public override void ExpandByScreen() {

			if (manaCtrl == null) {
				return;
			}

			// Fills the screen width and keeps the aspect ratio, e.g. a 1280x720 display on a
			// 1920-wide screen becomes 1920x1080. It also removes the black backdrop made by
			// Creator.
			MovieInfo minfo = manaCtrl.player.movieInfo;
			float screenWidth = SystemConfig.Resolution.x;
			float ExpandHiehgt = minfo.dispHeight * (screenWidth / minfo.dispWidth);

			playTarget.GetComponent<RectTransform>().sizeDelta = new Vector2(screenWidth, ExpandHiehgt);
			Destroy(GameObject.Find("MovieBackScreen"));
		}

		public override void ShrinkByScreen() {

			if (manaCtrl == null) {
				return;
			}

			// Fills the screen height and keeps the aspect ratio, e.g. 640x480 on a 1080-high
			// screen becomes 1440x1080.
			MovieInfo minfo = manaCtrl.player.movieInfo;
			float screenHeight = SystemConfig.Resolution.y;
			float shrinkWidth = minfo.dispWidth * (screenHeight / minfo.dispHeight);

			playTarget.GetComponent<RectTransform>().sizeDelta = new Vector2(shrinkWidth, screenHeight);

		}

		public override bool IsReady() {
			if (manaCtrl == null) {
				return false;
			}

			if (CriMana.Player.Status.Ready == manaCtrl.player.status) {
				return true;
			}


			return false;
		}

		public override void Play() {

			if (manaCtrl == null) {
				return;
			}

			// Playback starts only from the Ready status, and the loop setting is applied before
			// Start.
			if (CriMana.Player.Status.Ready == manaCtrl.player.status) {

				switch (Size) {
					case PlaySize.FitMovie:
						FitMovieSize();
						break;
					case PlaySize.ExpandByScreen:
						ExpandByScreen();
						break;
					case PlaySize.ShrinkByScreen:
						ShrinkByScreen();
						break;

				}

				manaCtrl.player.Loop(Loop);
				manaCtrl.player.Start();
			}

		}

		public override void Pause() {

			if (manaCtrl == null) {
				return;
			}

			// Pause, Resume and Stop each act only while the status is Playing.
			if (CriMana.Player.Status.Playing == manaCtrl.player.status) {

				manaCtrl.player.Pause(true);
			}

		}

		public override void Resume() {

			if (manaCtrl == null) {
				return;
			}

			if (CriMana.Player.Status.Playing == manaCtrl.player.status) {

				manaCtrl.player.Pause(false);
			}

		}

		public override void Stop() {

			if (manaCtrl == null) {
				return;
			}

			if (CriMana.Player.Status.Playing == manaCtrl.player.status) {

				manaCtrl.player.Stop();
			}
		}

	}

}
