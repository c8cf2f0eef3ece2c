/*
 * Wraps the AppsFlyer SDK in static methods that report login, tutorial, purchase, quest, level,
 * stamina, enhancement and evolution events. Create instantiates one persistent copy of a prefab
 * on its first call, names it so the SDK's callbacks can find it, sets up the SDK and requests
 * conversion data. Every call to Create, first or not, then reports a login. The instance methods
 * receive the SDK's callbacks and print their payload only when isDebug is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Y3 {
	public class AdSdkManager : MonoBehaviour {
		private const string afDevelopmentKey = "YOUR_APPSFLYER_DEV_KEY";
		private const string gcmProjectNumber = "YOUR_GCM_PROJECT_NUMBER";
		private const string className = "AdSdkManager";
		private const string afIOSid = "YOUR_IOS_APP_ID";
		/// <summary>
		/// Also passed to the SDK's debug mode; while false, the callbacks below print nothing.
		/// </summary>
		private static bool isDebug = false;
		private static bool tokenSent = false;

		/// <summary>
		/// Set by the first Create call and never cleared, so later calls skip setup.
		/// </summary>
		private static AdSdkManager _instance;
		
		void Awake()
		{
			// Keeps the object across scene loads so callbacks addressed to it keep arriving.
			DontDestroyOnLoad(this);
		}
		
		void Update() {
		}

		public static void Create() {
			if (_instance == null) {
				_instance = Instantiate(Resources.Load<AdSdkManager>("Prefabs/AdSdkManager"));
				// The object's name must equal className, because the listener and conversion-data
				// calls give the SDK that name as the callback target.
				_instance.name = className;
				InitializeAppsFlyer();
				SendConversionData();
			}
			// Outside the guard, so each Create call sends one login event.
			SendLogin();
		}
		
		public static void InitializeAppsFlyer() {
			AppsFlyer.setIsDebug(isDebug);
			AppsFlyer.init (afDevelopmentKey);
			AppsFlyer.setAppID(Application.bundleIdentifier);
			// Callback method names are passed as strings; renaming onInAppBillingSuccess or
			// onInAppBillingFailure stops them being called.
			AppsFlyer.createValidateInAppListener (className, "onInAppBillingSuccess", "onInAppBillingFailure");
			AppsFlyer.setGCMProjectNumber (gcmProjectNumber);
		}

		public static void SendConversionData() {
			AppsFlyer.loadConversionData(className);
		}

		public static void SendLogin() {
			Dictionary<string, string> eventValues = new Dictionary<string, string>();
			AppsFlyer.trackRichEvent("af_login", eventValues);
		}
		
		public static void SendTutorialProgress(Y3.Tutorial.TutorialState state) {
			// Only these four states are reported, with the enum's integer value as the progress
			// number; any other state is dropped.
			switch (state) {
			case Y3.Tutorial.TutorialState.InputName:
			case Y3.Tutorial.TutorialState.Battle1_2:
			case Y3.Tutorial.TutorialState.EvolutionResult:
			case Y3.Tutorial.TutorialState.Stage:
				SendTutorialProgressImpl((int) state);
				break;
			}
		}

		private static void SendTutorialProgressImpl(int num) {
			Dictionary<string, string> eventValues = new Dictionary<string, string>();
			eventValues.Add("tutorial_progress", num.ToString());
			AppsFlyer.trackRichEvent("tutorial_completion", eventValues);
		}
		
		public static void SendPurchase(int revenue) {
			Dictionary<string, string> eventValues = new Dictionary<string, string>();
			eventValues.Add("af_revenue", revenue.ToString());
			// Revenue goes out as a whole-number string, always in JPY.
			eventValues.Add("af_currency", "JPY");
			AppsFlyer.trackRichEvent("af_purchase", eventValues);
		}
		
		public static void SendQuestProgress(long chapter, long episode) {
			Dictionary<string, string> eventValues = new Dictionary<string, string>();
			// For example, chapter 3 and episode 7 give "3-7".
			eventValues.Add("cleared_quest", chapter + "-" + episode);
			AppsFlyer.trackRichEvent("quest_completion", eventValues);
		}
		
		public static void SendLevelAchieved(int level) {
			// Only multiples of 5 are reported: level 10 sends an event and level 12 does not; 0
			// also passes this check.
			if (level % 5 != 0) {
				return;
			}
			Dictionary<string, string> eventValues = new Dictionary<string, string>();
			eventValues.Add("af_level", level.ToString());
			AppsFlyer.trackRichEvent("af_level_achieved", eventValues);
		}
		
		public static void SendStaminaConsumption() {
			Dictionary<string, string> eventValues = new Dictionary<string, string>();
			AppsFlyer.trackRichEvent("stamina_consumption", eventValues);
		}
		
		public static void SendEnhancement() {
			Dictionary<string, string> eventValues = new Dictionary<string, string>();
			AppsFlyer.trackRichEvent("enhancement", eventValues);
		}
		
		public static void SendEvolution() {
			Dictionary<string, string> eventValues = new Dictionary<string, string>();
			AppsFlyer.trackRichEvent("evolution", eventValues);
		}

		/// <summary>
		/// These method names must match the SDK's callback names exactly.
		/// </summary>
		public void didReceiveConversionData(string conversionData) {
			if (isDebug) {
				print ("AppsFlyerTrackerCallbacks:: got conversion data = " + conversionData);
			}
		}

		public void didReceiveConversionDataWithError(string error) {
			if (isDebug) {
				print ("AppsFlyerTrackerCallbacks:: got conversion data error = " + error);
			}
		}

		public void didFinishValidateReceipt(string validateResult) {
			if (isDebug) {
				print ("AppsFlyerTrackerCallbacks:: got didFinishValidateReceipt  = " + validateResult);
			}
		}

		public void didFinishValidateReceiptWithError(string error) {
			if (isDebug) {
				print ("AppsFlyerTrackerCallbacks:: got idFinishValidateReceiptWithError error = " + error);
			}
		}

		public void onAppOpenAttribution(string validateResult){
			if (isDebug) {
				print ("AppsFlyerTrackerCallbacks:: got onAppOpenAttribution  = " + validateResult);
			}
		}

		public void onAppOpenAttributionFailure(string error){
			if (isDebug) {
				print ("AppsFlyerTrackerCallbacks:: got onAppOpenAttributionFailure error = " + error);
			}
		}

		public void onInAppBillingSuccess() {
			if (isDebug) {
				print ("AppsFlyerTrackerCallbacks:: got onInAppBillingSuccess succcess");
			}
		}
		public void onInAppBillingFailure(string error) {
			if (isDebug) {
				print ("AppsFlyerTrackerCallbacks:: got onInAppBillingFailure error = " + error);
			}
		}
	}
}
