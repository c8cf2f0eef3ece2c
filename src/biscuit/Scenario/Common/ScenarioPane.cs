/*
 * Runs one scenario pane: a Unity component that owns its cameras and views plus a PaneContainer
 * of entities, and turns scenario commands into creating, placing, fading and removing those
 * entities. CreatePane clones the static PaneOriginal and calls Init, which builds the container,
 * clears the name and message text, registers each prototype entity and sets camera depths. Most
 * show handlers look an entity up by alias, create it from the registered prototype when absent,
 * then parent it under the prototype's parent and reuse the prototype's local z. Message text,
 * actor voices and auto-advance go through the message views and the shared ScenarioConfig
 * instance.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;

using biscuit.Utils;
using biscuit.Scenario.Container;
using biscuit.Scenario.Entity;
using biscuit.Scenario.UI;
using biscuit.Scenario.Effect;

namespace biscuit.Scenario.Common{

	public class ScenarioPane : MonoBehaviour {

		[SerializeField] private Camera actorCamera = null;
		[SerializeField] private Camera bgCamera = null;
		[SerializeField] private Camera frontCamera = null;
		[SerializeField] private BGView bgCanvas = null;
		[SerializeField] private MessageView messageCanvas = null;
		[SerializeField] private ActorView actorView = null;
		[SerializeField] private SpriteView spriteView = null;
		[SerializeField] private StillView stillView = null;
		[SerializeField] private ScenarioBaseView scalerView = null;
		[SerializeField] private MessageView messageView = null;
		[SerializeField] private WindowTextView messageViewText = null;
		[SerializeField] private ActorNameView actorNameView = null;
		[SerializeField] private BGEntity bgOriginal = null;
		[SerializeField] private SpriteEntity spOriginal = null;
		[SerializeField] private StillEntity stillOriginal = null;
		[SerializeField] private Live2DActorEntity actorOriginal = null;
		[SerializeField] private CaptionEntity captionOriginal = null;
		[SerializeField] private AnimationPrefabEntity animationPrefabOriginal = null;
		[SerializeField] private TransAnimationEntity transPrefabOriginal = null;
		/// <summary>
		/// Last background shown by OnBGHandle; OnBGMoveHandle moves only this entity, and
		/// OnBGHideHandle clears it when that entity is deleted.
		/// </summary>
		private BGEntity currentBG = null;
		[SerializeField] private Font defaultFont = null;
		[SerializeField] private EffectController effectController = null;
		[SerializeField] private IAudioManager audioManager = null;
		/// <summary>
		/// Pane order that Init passes to SetupOrder; the default 80 puts the background camera at
		/// depth 320.
		/// </summary>
		[SerializeField] private int order = 80;

		protected List<MessageLog> messageLog = new List<MessageLog>();

		/// <summary>
		/// Set by OnMessageHandle to the actor passed with each message, which may be null.
		/// </summary>
		private ActorEntity currentActor = null;
		
		public List<MessageLog> MessageLog { get { return messageLog; } }
		public EffectController EffectCtr{ get{ return effectController; } }
		public IAudioManager AudioManager{ get{ return audioManager; } set{ audioManager = value; } }
		public bool Current{ get; set; }
		
		protected PaneContainer container{ get; private set; }
		/// <summary>
		/// Prototype cloned by CreatePane; it must be assigned before CreatePane runs, and each
		/// clone is parented beside it.
		/// </summary>
		public static ScenarioPane PaneOriginal{ private get; set; }

		/// <summary>
		/// Init runs before the audio manager is assigned, so only VoiceData objects created later
		/// by the actor handlers receive this manager.
		/// </summary>
		public static ScenarioPane CreatePane( string name, IAudioManager audio ){
			ScenarioPane pane = ScenarioPane.Instantiate( PaneOriginal );
			pane.transform.SetParent( PaneOriginal.transform.parent );
			pane.Init( name );
			pane.AudioManager = audio;

			return pane;
		}

		public void Init( string name ){
			SetName( name );

			// The container must exist before prototypes are registered and before any handler
			// runs; on a pane that skipped Init it is null.
			container = new PaneContainer();
			InitViewObject();
			container.RegisterOriginalEntity<Live2DActorEntity>( actorOriginal );
			container.RegisterOriginalEntity<BGEntity>( bgOriginal );
			container.RegisterOriginalEntity<SpriteEntity>( spOriginal );
			container.RegisterOriginalEntity<StillEntity>( stillOriginal );
			container.RegisterOriginalEntity<CaptionEntity>( captionOriginal );
			container.RegisterOriginalEntity<AnimationPrefabEntity>( animationPrefabOriginal );
			container.RegisterOriginalEntity<TransAnimationEntity>( transPrefabOriginal );

			
			SetupOrder( order );
		}

		public void SetName( string name ){
			this.gameObject.name = "Pane: " + name;
		}

		private void InitViewObject(){
			actorNameView.SetName( string.Empty );
			messageViewText.SetText( string.Empty , null, null, null );
		}

		/// <summary>
		/// Each order step takes three depth units: for order 80, backOrder is 320, so the
		/// background camera is at 320, the actor camera at 321 with near 321 and far 323, and the
		/// front camera at 323.
		/// </summary>
		public void SetupOrder( int order ){
			int backOrder = 80 + order * 3;
			bgCamera.depth = backOrder;
			actorCamera.depth = backOrder + 1;
			actorCamera.nearClipPlane = backOrder + 1;
			actorCamera.farClipPlane = actorCamera.nearClipPlane + 2;

			//標準カメラモードの場合、nearClipPlange以下の距離でポリゴンを置くとカメラがメッシュを表示しない仕様が
			//ある為、カメラ内ギリギリにポリゴンを置いて表現する。
			actorView.transform.DOLocalMoveZ( actorCamera.farClipPlane - 0.1f, 0.0f );
			frontCamera.depth = backOrder + 3;
		}

		public BaseEntity CloneEntity( BaseEntity entity, string alias, string newName ){
			return container.CloneEntity( entity, newName, alias );
		}

		/// <summary>
		/// Entities are released through the container before the pane's GameObject is destroyed.
		/// </summary>
		public void Delete(){
			container.Delete();
			GameObject.Destroy( this.gameObject );
		}

		public List<BaseEntity> AllEntity<T>(){
			return container.AllEntity<T>();
		}

		public BaseEntity FindEntity( string alias ){
			return container.FindEntity( alias );
		}

		public void DeleteEntity( BaseEntity entity ){
			container.DeleteEntity( entity );
		}

		public void RenameEntity( string alias, string newAlias ){
			container.RenameEntity( alias, newAlias );
		}

		/// <summary>
		/// The canvases and views are toggled along with the pane object; cameras are left alone
		/// and are switched by SetActiveCamera.
		/// </summary>
		public void SetActive( bool flg ){
			this.gameObject.SetActive( flg );
			bgCanvas.gameObject.SetActive( flg );
			messageCanvas.gameObject.SetActive( flg );
			spriteView.gameObject.SetActive( flg );
			stillView.gameObject.SetActive( flg );
		}

		public void SetScale( float scale, float duration ){
			scalerView.SetScale( scale, duration );
		}

		public void SetActiveCamera( bool flg ){
			frontCamera.gameObject.SetActive( flg );
			bgCamera.gameObject.SetActive( flg );
			actorCamera.gameObject.SetActive( flg );
		}




		//Action Method///////////////////////////////////////


		/// <summary>
		/// Ons the message handle.
		/// </summary>
		/// <returns>The message handle.</returns>
		/// <param name="message">Message.</param>
		/// <param name="onComplete">文字列の表示が完了したときに呼ばれるコールバック</param>
		/// <param name="onFinish">文字列が最後まで表示終了したときに呼ばれるコールバック</param>
		public void OnMessageHandle( ActorEntity actor, string displayName,  string message, Action onComplete, Action onFinish ){
			// A voice plays only once per Setup: Played is true from construction and after Play
			// until Setup resets it, so a repeated message passes a null vData to SetText.
			VoiceData vData = null;
			currentActor = actor;

			if( actor != null && !actor.Voice.Played ){ 
				vData = actor.Voice;
				actor.Voice.Play();
			}
			actorNameView.SetName( displayName );
			messageViewText.SetText( message, onComplete, onFinish, vData );

						
		}

		public void OnAnimationPrefabHandle( string name, string alias, float x, float y, float scale, Action cb = null ){

			// Existing entities are reused by alias, so sending the same alias again repositions
			// and rescales it instead of creating a second one.
			AnimationPrefabEntity entity = container.FindEntity<AnimationPrefabEntity>( alias );
			if( entity == null ){
				entity = container.CreateEntity<AnimationPrefabEntity>( name , alias );
			}
			
			entity.SetParent( animationPrefabOriginal.transform.parent );
			entity.SetPosition( new Vector3( x, y, animationPrefabOriginal.transform.localPosition.z ) );
			entity.SetScale( scale );

			entity.SetShow( true, 0.0f );
		}

		public void OnTransAnimationHandle( string name, string alias, int id, Action cb = null ){

			TransAnimationEntity entity = container.FindEntity<TransAnimationEntity>( alias );
			if( entity == null ){
				entity = container.CreateEntity<TransAnimationEntity>( name , alias );
			}
			
			// Transition animations share the animation prefab layer and sit at its origin; the id
			// selects the character through SetupTransCharacter.
			entity.SetParent( animationPrefabOriginal.transform.parent );
			entity.SetPosition( new Vector3( 0, 0, animationPrefabOriginal.transform.localPosition.z ) );
			entity.SetupTransCharacter( id );
			entity.SetShow( true, 0.0f );
		}

		public void OnSpriteHandle( string name, string alias, int layer, float x, float y, float scale, float duration, float alpha, Action cb = null){

			SpriteEntity entity = container.FindEntity<SpriteEntity>( alias );
			if( entity == null ){
				entity = container.CreateEntity<SpriteEntity>( name , alias );
			}
			
			entity.SetParent( spOriginal.transform.parent );
			entity.SetPosition( new Vector3( x, y, spOriginal.transform.localPosition.z ) );
			entity.SetScale( scale );
			entity.SetOrder( layer );
			// The colour keeps its rgb but starts at alpha 0, is shown at once, and DoFade then
			// raises alpha to the requested value; with alpha 0.8 and duration 0.5 it fades from 0
			// to 0.8 over 0.5 and then calls cb.
			Color col = entity.GetColor();
			entity.SetColor ( col.r, col.g, col.b, 0.0f );
			entity.SetShow( true, 0.0f, null);
			entity.DoFade (0.0f, alpha, duration, cb);
		}

		public void OnStillHandle( string name, string alias, int layer, float x, float y, float scale, string animName ){

			StillEntity entity = container.FindEntity<StillEntity>( alias );
			if( entity == null ){
				entity = container.CreateEntity<StillEntity>( name , alias );
			}
			
			// Stills are placed on the sprite layer, taking spOriginal's parent and z.
			entity.SetParent( spOriginal.transform.parent );
			entity.SetPosition( new Vector3( x, y, spOriginal.transform.localPosition.z ) );
			entity.SetScale( scale );
			entity.SetOrder( layer );
			entity.SetShow( true, 0.0f, null );
		}

		public void OnBGHandle( string name, string alias, int layer, float x, float y, float scale ){

			BGEntity entity = container.FindEntity<BGEntity>( alias );
			if( entity == null ){
				entity = container.CreateEntity<BGEntity>( name , alias );
			}
			
			entity.SetParent( bgOriginal.transform.parent );
			entity.SetPosition( new Vector3( x, y, bgOriginal.transform.localPosition.z ) );
			entity.SetScale( scale );
			entity.SetOrder( layer );
			entity.SetShow( true, 0.0f, null );
			// The most recently shown background becomes the target for OnBGMoveHandle.
			currentBG = entity;
		}

		public void OnBGHideHandle( string alias ){

			BGEntity old = container.FindEntity<BGEntity>( alias );
			if( old != null ){
				// currentBG is cleared before deletion so a later OnBGMoveHandle cannot move the
				// removed entity.
				if( currentBG == old ){
					currentBG = null;
				}
				container.DeleteEntity<BGEntity>( old );
			}
		}

		public void OnBGMoveHandle( float x, float y, float scale, float duration, Action onFinish ){
			if( currentBG == null ){ return; }

			// The target z is 0 and the ease is given by name as "linear".
			currentBG.MovePosition( new Vector3( x, y, 0.0f ), scale, duration, "linear", onFinish );
		}

		public void OnCaptionHandle( string name, string text, int fontSize, float duration, float x, float y, Action onFinish = null ){

			// Captions use their name as the alias, so a second caption with the same name updates
			// the existing entity.
			CaptionEntity entity = container.FindEntity<CaptionEntity>( name );

			if( entity == null ){
				entity = container.CreateEntity<CaptionEntity>( name, name );
			}
			entity.SetText( text );
			entity.SetParent( captionOriginal.transform.parent );
			entity.SetPosition( new Vector3( x, y, captionOriginal.transform.localPosition.z ) );
			entity.SetFontSize( fontSize );
			entity.SetScale( 1.0f );
			// The fade runs from 0 up to the caption's current alpha; a caption at alpha 1 fades 0
			// to 1 over duration.
			entity.DoFade( 0, entity.GetAlpha(), duration, onFinish );
			entity.SetShow( true, 0.0f, null );
			
		}

		public void OnCaptionHideHandle( string name, float duration, Action onFinish = null ){

			CaptionEntity entity = container.FindEntity<CaptionEntity>( name );

			if( entity == null ){ return; }

			// The entity is deleted only after the fade ends, and after onFinish has run.
			entity.DoFade( entity.GetAlpha(), 0.0f, duration, ()=>{
				if( onFinish != null ){
					onFinish();
				}
				container.DeleteEntity<CaptionEntity>( entity );
			});
		}

		public void OnActorHandle( string name, string alias, int layer, float x, float y, float scale, string animName ){

			ActorEntity entity = container.FindEntity<Live2DActorEntity>( alias );
			if( entity == null ){
				entity = container.CreateEntity<Live2DActorEntity>( name , alias );
				// A VoiceData is created only when the actor is first created; a reused actor
				// keeps its existing voice and its state.
				entity.Voice = new VoiceData( audioManager );
			}
			
			entity.SetParent( actorOriginal.transform.parent );
			entity.SetPosition( new Vector3( x, y, actorOriginal.transform.localPosition.z ) );
			entity.SetScale( scale );
			entity.SetOrder( layer );
			entity.SetShow( true, 0.0f );
			
			// Both null and empty animName skip the animation call.
			if( animName != null && animName != string.Empty ){
				entity.SetAnimation( animName, false );
			}
		}

		public void OnActorSetupHandle( string name, string alias, float x, string wareAlias, string emoAlias ){

			ActorEntity entity = container.FindEntity<Live2DActorEntity>( alias );

			if( entity == null ){
				entity = container.CreateEntity<Live2DActorEntity>( name , alias );
				entity.Voice = new VoiceData( audioManager );
			}
			
			entity.SetParent( actorOriginal.transform.parent );
			// x is scaled by the configured PositionNormalize.x, so x 0.5 with a normalize of 640
			// gives 320; y and z come from the actor prototype.
			entity.SetPosition( new Vector3( x * ScenarioConfig.Instance.PositionNormalize.x, actorOriginal.transform.localPosition.y, actorOriginal.transform.localPosition.z ) );
			entity.SetScale( 1.0f );
			// The actor is placed one order above the highest existing actor; it is not shown
			// here, which is left to OnActorShowHandle.
			entity.SetOrder( container.GetHighOrder<Live2DActorEntity>() + 1 );
		}

		public void OnActorShowHandle( string alias, bool isShow, float duration, Action onFinish = null ){

			ActorEntity entity = container.FindEntity<Live2DActorEntity>( alias );

			if( entity == null ){ return; }

			entity.SetShow( isShow, duration, onFinish );

		}

		public void OnActorMoveHandle( string alias, float x, float duration, Action onFinish ){

			ActorEntity entity = container.FindEntity<Live2DActorEntity>( alias );
			// An unknown alias is logged as an error, whereas OnActorShowHandle returns silently.
			if( entity == null ){ Debug.LogError( "not actor: " + alias ); return; }

			// Only x changes; the current y, z and scale are kept while moving linearly over
			// duration.
			Vector3 targetPos = new Vector3( x, entity.GetPosition().y, entity.GetPosition().z );
			entity.SetPosition( targetPos, entity.GetScale(), duration, "linear", onFinish );
		}

		public void StopAllVoice(){

			foreach( BaseEntity ent in container.AllEntity<Live2DActorEntity>() ){
				ActorEntity actor = ( ActorEntity )ent;

				// Stop() fades over each voice's own stored duration, unregistering at once when
				// that duration is 0.
				actor.Voice.Stop();
			}
		}

		public void ChangeFont( string name ){
			Font font = container.FindFont( name );

			// An unknown font name resets the message text to its default font.
			if( font != null ){
				messageViewText.SetNextFont( font );
			}else{
				messageViewText.ResetFont();
			}
		}

		public void OnToggleAutoMode(){
			SetAutoMode( !ScenarioConfig.Instance.auto );
		}

		public void SetAutoMode( bool flg ){
			// The auto flag lives in the shared ScenarioConfig, while only this pane's text view
			// starts or stops its auto-advance coroutine.
			ScenarioConfig.Instance.auto = flg;
			if( ScenarioConfig.Instance.auto ){
				messageViewText.StartAutoNextCoroutine();
			}else{
				messageViewText.StopAutoNextCoroutine();
			}
		}

		public void OnToggleMessageWindow(){
			messageCanvas.ShowToggle();
		}
		public void SetActiveMessageWindow( bool flg ){
			messageCanvas.Show( flg );
		}

		public void OnNextAction(){
			messageViewText.OnTap();
		}

		public void AddMessageLog( MessageLog log ){
			// Tags are cleared before the entry is stored, so the log keeps the message without
			// its markup tags.
			log.ClearAllTag();
			messageLog.Add( log );
		}


		public void OnChangePaneColor(float r ,float g , float b ,float a , float duration , Action cb){
			// Colour, panel index and name label are forwarded to the message view, which applies
			// the change.
			messageView.ChangePanelColor( r, g, b, a, duration, cb );
		}

		public void OnChangePane (int index){
			messageView.ChangePanel( index );
		}

		public void OnShowMessageName (bool flg){
			messageView.ShowNameLabel( flg );
		}
	}
}
