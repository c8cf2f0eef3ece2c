/*
 * Runs scenario scripts by extending the Elranix interpreter with named display panes, a resource
 * alias map, a string replacement table and an audio manager, and by registering a command object
 * for each script command name. Command objects get a ScenarioInterpreterAccessor, which forwards
 * every call back to this interpreter so they can reach its private and protected state. InitExt
 * prepares the replacement table and audio manager, then registers types and commands. Preload
 * first reads alias_text lines so that names resolve through the alias map, then loads the
 * resources each line names. Cleanup releases audio, panes and type registrations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace biscuit.Scenario{

public class ScenarioInterpreter : Elranix.Interpreter{

	/// <summary>
	/// Panes keyed by name. OnPaneCreateHandle adds entries, SetDefaultPane stores one under a
	/// reserved key, and Cleanup deletes every value.
	/// </summary>
	public Dictionary<string, biscuit.Scenario.Common.ScenarioPane> pane = new Dictionary<string, biscuit.Scenario.Common.ScenarioPane>();
	/// <summary>
	/// Assign through SetCurrentPane so the Current flag on the old and new pane stays in step with
	/// this field.
	/// </summary>
	public biscuit.Scenario.Common.ScenarioPane currentPane;
    
    /// <summary>
    /// Maps a script-side name to a resource name. AddAliasResources fills it, GetResName reads it,
    /// and preloadimpl clears it when its pass ends.
    /// </summary>
    public Dictionary<string, string> resourceAlias = new Dictionary<string, string>();
	/// <summary>
	/// Created fresh in InitExt, so SetReplaceString and ReplaceString need InitExt to have run
	/// first, and any earlier replacements are dropped when it runs again.
	/// </summary>
	protected Dictionary<string, string> _replaceDict;
	/// <summary>
	/// If this is still null when InitExt runs, the singleton AudioManager is used.
	/// ChangeAudioManager replaces it at any time.
	/// </summary>
	public biscuit.Scenario.Common.IAudioManager _audio;

	private IScenarioInterpreterAccessor _accessor;
	/// <summary>
	/// Lazily builds one accessor on first read and returns that same instance afterwards.
	/// InitAddCommands does not use it and builds its own accessors.
	/// </summary>
	public IScenarioInterpreterAccessor accessor{
		get{
			if(_accessor == null){
				_accessor = new ScenarioInterpreterAccessor(this);
			}
			return _accessor;
		}
	}
	
	private biscuit.ABControl.AssetManager _assetManager;
	private ScenarioController _uiCtrl;

	/// <summary>
	/// Gives command objects a narrow view of the interpreter, including _uiCtrl, _assetManager and
	/// the protected ReplaceString, which they could not reach directly. It holds no state of its
	/// own beyond the wrapped interpreter, so several instances over one interpreter behave the
	/// same.
	/// </summary>
	protected class ScenarioInterpreterAccessor : Elranix.Interpreter.InterpreterAccessor, Elranix.IInterpreterAccessor, IScenarioInterpreterAccessor{
		private ScenarioInterpreter _p;
		public ScenarioInterpreterAccessor(Elranix.Interpreter p) : base(p){
			// The constructor accepts the base interpreter type, but the cast throws
			// InvalidCastException unless the object really is a ScenarioInterpreter.
			_p = (ScenarioInterpreter)p;
		}
		public ScenarioInterpreter interpreter{
			get{ return _p; }
		}
		public ScenarioController uiCtrl{
			get{ return _p._uiCtrl; }
		}
		public Dictionary<string, string> resourceAlias{
			get{ return _p.resourceAlias; }
		}
		public biscuit.Scenario.Common.IAudioManager audio{
			get{ return _p._audio; }
		}
		public void ChangeAudioManager(biscuit.Scenario.Common.IAudioManager dest){
			_p.ChangeAudioManager(dest);
        }
        public biscuit.ABControl.AssetManager assetManager{
            get{ return _p._assetManager; }
        }
        public biscuit.Scenario.Common.ScenarioPane currentPane{
            get{ return _p.currentPane; }
        }
		/// <summary>
		/// Exposes the interpreter's protected ReplaceString to commands.
		/// </summary>
		public string ReplaceString(string src){
			return _p.ReplaceString(src);
        }
        /// <summary>
        /// Forwards both arguments unchanged. Preload resolves the ignore names through the alias
        /// map itself.
        /// </summary>
        public void Preload(List<string> ignoreList, System.Action loadend = null){
            _p.Preload(ignoreList, loadend);
        }
		public void AddAliasResources(string aliasText){
			_p.AddAliasResources(aliasText);
        }
        public void OnPaneCreateHandle(string name, int layer){
            _p.OnPaneCreateHandle(name, layer);
        }
        public void OnPaneSelectHandle(string name){
            _p.OnPaneSelectHandle(name);
        }
        public void OnPaneShowHandle(string name, string transition, float duration, int orientation, float softness){
            _p.OnPaneShowHandle(name, transition, duration, orientation, softness);
        }
        public void OnPaneHideHandle(string name, string transition, float duration, int orientation, float softness){
            _p.OnPaneHideHandle(name, transition, duration, orientation, softness);
        }
        public void OnPaneScaleHandle(string name, float scale, float duration){
            _p.OnPaneScaleHandle(name, scale, duration);
        }
        public void OnInitEndHandle(){
			_p.OnInitEndHandle();
        }
        public void AppendPreserve(string src){
            // The raw text is parsed into a SequenceSource here, so callers pass script text
            // rather than a parsed source.
            Elranix.SequenceSource d = new Elranix.SequenceSource();
            d.Load(src);
            _p.AppendPreserve(d);
        }
    }

	#region Pane操作
	/// <summary>
	/// Duplicate names are logged and rejected, which leaves the existing pane untouched. A new
	/// pane shares the current audio manager and is not selected; pane_select must follow for it to
	/// become current.
	/// </summary>
	public void OnPaneCreateHandle(string name, int layer){
		if(pane.ContainsKey(name)){
			Debug.LogError("Pane exists. [name: " + name + "]");
            return;
        }
        var newPane = biscuit.Scenario.Common.ScenarioPane.CreatePane(name, _audio);
        pane.Add(name, newPane);
    }
    
    /// <summary>
    /// An unknown name is logged and the current pane stays as it was.
    /// </summary>
    public void OnPaneSelectHandle(string name){
		if(!pane.ContainsKey(name)){
			Debug.LogError("Pane not found. [name: " + name + "]");
            return;
        }
		SetCurrentPane(pane[name]);
    }
	/// <summary>
	/// A missing name is logged and nothing changes; otherwise the pane is set active.
	/// </summary>
	public void OnPaneShowHandle(string name, string transition, float duration, int orientation, float softness){
		if(!pane.ContainsKey(name)){
			Debug.LogError("Pane not found. [name: " + name + "]");
            return;
        }
        pane[name].SetActive(true);
    }
    /// <summary>
    /// Mirrors OnPaneShowHandle, setting the named pane inactive instead.
    /// </summary>
    public void OnPaneHideHandle(string name, string transition, float duration, int orientation, float softness){
		if(!pane.ContainsKey(name)){
			Debug.LogError("Pane not found. [name: " + name + "]");
            return;
        }
        pane[name].SetActive(false);
    }
    /// <summary>
    /// Passes both the target scale and the duration to the pane's SetScale.
    /// </summary>
    public void OnPaneScaleHandle(string name, float scale, float duration){
		if(!pane.ContainsKey(name)){
			Debug.LogError("Pane not found. [name: " + name + "]");
            return;
        }
        pane[name].SetScale(scale, duration);
    }
    public void OnInitEndHandle(){
		// The null check keeps this from throwing when nothing is subscribed to the static
		// OnInitEnd delegate.
		if(ScenarioLoader.OnInitEnd != null){ ScenarioLoader.OnInitEnd(); }
    }
	/// <summary>
	/// Clears Current on the previous pane before flagging the new one, so switching through this
	/// method leaves only one pane flagged. The argument must not be null, because Current is set
	/// on it unconditionally.
	/// </summary>
	public void SetCurrentPane(biscuit.Scenario.Common.ScenarioPane pane){
		if(currentPane != null){
			currentPane.Current = false;
		}
		currentPane = pane;
		currentPane.Current = true;
	}
	public void SetDefaultPane(biscuit.Scenario.Common.ScenarioPane pane){
		// The reserved key overwrites any earlier default pane in the map. The pane is given order
		// 0 but is not made current.
		this.pane["__DEFAULT_PANE__"] = pane;
		pane.SetupOrder(0);
	}
	public void SetAssetManager(biscuit.ABControl.AssetManager manager){
        _assetManager = manager;
    }
	/// <summary>
	/// Besides storing the controller, subscribes to onProcess so each processed script line is
	/// echoed to the controller's debug log.
	/// </summary>
	public void SetUIController(ScenarioController ctrl){
		_uiCtrl = ctrl;

        onProcess += (line) => {
            // The value onProcess passes is used as an index into _source, and that source line's
            // text is logged.
            _uiCtrl.AddDebugLog(_source[line].ToString());
        };
    }
	#endregion Pane操作
    


	/// <summary>
	/// The order matters: the audio manager must exist before commands are registered, because
	/// panes and preloading read _audio.
	/// </summary>
	protected override void InitExt(){
		_replaceDict = new Dictionary<string, string>();

		if(_audio == null){
			_audio = biscuit.Utils.SingletonMonoBehaviour<biscuit.Scenario.Common.AudioManager>.Instance;
			// InitializeExt runs here only for the singleton fallback. A manager already assigned
			// is left as is, and ChangeAudioManager initializes the ones it installs.
			_audio.InitializeExt();
		}

		InitAddTypes();
		InitAddCommands();
    }
	public void ChangeAudioManager(biscuit.Scenario.Common.IAudioManager dest){
		_audio = dest;
		_audio.InitializeExt();
    }
	public override void Run(){

		// With no source loaded, Run returns without calling the base interpreter.
		if(_source == null){

			return;
        }
		
		base.Run();
	}

	/// <summary>
	/// Returns the alias target if one exists, otherwise the name itself. For example, with hero
	/// mapped to chara01, "hero" gives "chara01" and "bg01" gives "bg01".
	/// </summary>
	string GetResName(string name){
		return resourceAlias.ContainsKey(name) ? resourceAlias[name] : name;
    }

	/// <summary>
	/// A null list counts as empty, so nothing is ignored.
	/// </summary>
	bool InIgnore(List<string> ignoreList, string name){
		return ignoreList != null && ignoreList.Contains(name);
    }
	/// <summary>
	/// Runs in three steps: load every alias_text file so the alias map is full, translate the
	/// ignore list through it, then start the loading coroutine. For example, ignoring "hero" when
	/// hero maps to chara01 stores "chara01", which matches the resolved actor name later. _source
	/// must be loaded first.
	/// </summary>
	public void Preload(List<string> ignoreList, System.Action loadend = null){
        for(int i=0;i<_source.Length();i++){
            if(_source[i].Command() == "alias_text"){
                // The first argument of the alias_text line names the alias data to load, and its
                // text is merged into resourceAlias.
                string aliasdata = biscuit.Scenario.Common.DataLoader.LoadAliasText(_source[i].args[0].arg, false);
                
                AddAliasResources(aliasdata);
            }
        }

		List<string> tmplist = new List<string>();
		if(ignoreList != null){
			foreach(var name in ignoreList){
				tmplist.Add(GetResName(name));
			}
		}
		// Rebinds only the local parameter, so the caller's list is not modified.
		ignoreList = tmplist;

		StartCoroutine(preloadimpl(ignoreList, loadend));
    }
	/// <summary>
	/// Walks every source line and loads the resource its command needs, using resolved names and
	/// skipping ignored ones. The only yield is after the loop, so in Unity all loading and the
	/// callback run synchronously inside the StartCoroutine call before Preload returns.
	/// </summary>
	IEnumerator preloadimpl(List<string> ignoreList, System.Action endcallback){

        for (int i=0; i<_source.Length(); i++){
            string cmd = _source[i].Command();
			switch(cmd){
                case "人物":
                case "actor":{
                    // アクターの場合
					string name = _source[i].args[0].arg;
					// An argument of the form prefix:resource keeps the part after the first
					// colon. For example, "a:hero" becomes "hero" and "a:b:c" becomes "b". Without
					// a colon the whole argument is used.
					string[] sp = name.Split(':');
					if(2 <= sp.Length) name = sp[1];

					name = GetResName(name);

					// Inside the switch, continue moves the for loop on to the next source line.
					if(InIgnore(ignoreList, name)) continue;

                    // L2Dモデルの読み込みが先行するとフリーズするのでここで読み込んでおく
					string jsonText = biscuit.Scenario.Common.DataLoader.LoadLive2DModelJson(name + "/model.json", true);
					// A missing model is logged and skipped, so the rest of the script still loads.
					if(jsonText == null){
						Debug.LogError("Not Found Live2D Data: " + name);
						continue;
					}
					// Model, texture and motion file names in the JSON are relative to the model's
					// folder, hence the name + "/" prefix on each load.
					biscuit.Scenario.Common.Live2DModelDataJson jsonObj = LitJson.JsonMapper.ToObject<biscuit.Scenario.Common.Live2DModelDataJson>(jsonText);
					biscuit.Scenario.Common.DataLoader.LoadLive2DMocData(name + "/" + jsonObj.model, true);

					// textures must be present in the JSON; only motions is null-checked.
					foreach(var tname in jsonObj.textures){
						biscuit.Scenario.Common.DataLoader.LoadLive2DTexture(name + "/" + tname, true);
					}

					if(jsonObj.motions != null)
					foreach(var row in jsonObj.motions){
						foreach(var motionJson in row.Value){
							biscuit.Scenario.Common.DataLoader.LoadLive2DMotionJson(name + "/" + motionJson.file, false);
						}
					}
                }break;
				case "font":{
                    string name = GetResName(_source[i].args[0].arg);
					if(InIgnore(ignoreList, name)) continue;
                    
					biscuit.Scenario.Common.DataLoader.LoadFont(name, true);
                }break;
				case "sprite":{
                    string name = GetResName(_source[i].args[0].arg);
					if(InIgnore(ignoreList, name)) continue;
                    
					biscuit.Scenario.Common.DataLoader.LoadSprite(name, true);
                }break;
				case "still":{
                    string name = GetResName(_source[i].args[0].arg);
					if(InIgnore(ignoreList, name)) continue;
                    
					biscuit.Scenario.Common.DataLoader.LoadStill(name, true);
                }break;

                case "背景":
                case "bg":{
                    string name = GetResName(_source[i].args[0].arg);
					if(InIgnore(ignoreList, name)) continue;
                    
					biscuit.Scenario.Common.DataLoader.LoadBG(name, true);
                }break;
                // Voice lines match here only to do nothing, so voice files are not preloaded.
                case "voice":
                    break;
                case "se":
                // se and se_loop share one path: load the clip, then register it with the audio
                // manager under the resolved name.
                case "se_loop":{
                    string name = GetResName(_source[i].args[0].arg);
					if(InIgnore(ignoreList, name)) continue;
                    
					biscuit.Scenario.Common.DataLoader.LoadSE(name, true);
					_audio.RegistSE(name, null);
                }break;
                case "bgm":{
                    string name = GetResName(_source[i].args[0].arg);
					if(InIgnore(ignoreList, name)) continue;
                    
					biscuit.Scenario.Common.DataLoader.LoadBGM(name, true);
					// Same pattern as SE: load, then register under the resolved name.
					_audio.RegistBGM(name, null);
                }break;
			}
        }

		Debug.Log("Resource PreLoaded");
        // Once cleared, GetResName returns names unchanged until AddAliasResources runs again, and
        // a later Preload can re-add the same keys without duplicate errors.
        resourceAlias.Clear();
        
        if(endcallback != null) endcallback();
        yield return null;
    }
	
	/// <summary>
	/// Adds the key or overwrites its value, so the last value set for a key wins.
	/// </summary>
	public void SetReplaceString(string key, string value){
		if(!_replaceDict.ContainsKey(key)){
			_replaceDict.Add(key, value);
        }
        else{
			_replaceDict[key] = value;
		}
	}
	
	/// <summary>
	/// Applies every pair in dictionary enumeration order to the running result. For example, with
	/// [name] mapped to Ann, "Hi [name]" becomes "Hi Ann", and a replacement that inserts another
	/// key's text can itself be replaced by a later pair.
	/// </summary>
	protected string ReplaceString(string src){
		foreach(var key in _replaceDict.Keys){
			src = src.Replace(key, _replaceDict[key]);
		}
		return src;
	}
    
    void InitAddTypes(){
		// Registers testclass with the global TypeFactory. Cleanup clears every registration
		// through ClearTypes.
		Elranix.TypeFactory.AddTypes("testclass", typeof(testclass));
    }
    
    /// <summary>
    /// Reads one alias per line as key, tab, value, and ignores any fields after the second. For
    /// example, "hero\tchara01" maps hero to chara01. Lines without a tab are skipped, and a
    /// repeated key is logged while its first value is kept.
    /// </summary>
    public void AddAliasResources(string aliasText){
		string[] tarr = aliasText.Split('\n');
        foreach(string line in tarr){
			string[] toks = line.Split('\t');
            if(2 <= toks.Length){
				if(resourceAlias.ContainsKey(toks[0])){
					Debug.LogError("exist alias key: " + toks[0]);
                }
                else{
					resourceAlias.Add(toks[0], toks[1]);
                }
            }
        }
    }
    
    /// <summary>
    /// Stops audio and deletes every pane before unloading. UnloadUnusedAssets runs last so that
    /// assets only those objects held can be freed.
    /// </summary>
    public void Cleanup(){
        _audio.Cleanup();
        
        foreach(var p in pane.Values){
            p.Delete();
        }
        Elranix.TypeFactory.ClearTypes();
        
        Resources.UnloadUnusedAssets();
    }

	/// <summary>
	/// Binds each script command name to a command object, each with its own accessor over this
	/// interpreter. The names preloadimpl handles, such as actor, bg, se and bgm, are registered
	/// here as well.
	/// </summary>
	void InitAddCommands(){
		AddCommand("mes",new biscuit.Scenario.Command.MessageCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("mes_auto",new biscuit.Scenario.Command.MessageAutoNextCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("anim",new biscuit.Scenario.Command.AnimationCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("layer",new biscuit.Scenario.Command.LayerCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("move",new biscuit.Scenario.Command.MoveCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("pos",new biscuit.Scenario.Command.PosCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("rename",new biscuit.Scenario.Command.RenameCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("rotate",new biscuit.Scenario.Command.RotateCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("scale",new biscuit.Scenario.Command.ScaleCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("font",new biscuit.Scenario.Command.FontCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("sprite",new biscuit.Scenario.Command.SpriteCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("sprite_hide",new biscuit.Scenario.Command.SpriteHideCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("animation_prefab",new biscuit.Scenario.Command.ShowAnimationPrefabCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("animation_prefab_hide",new biscuit.Scenario.Command.HideAnimationPrefabcommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("transform_prefab",new biscuit.Scenario.Command.ShowTransAnimationCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("transform_prefab_hide",new biscuit.Scenario.Command.HideTransPrefabCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("del",new biscuit.Scenario.Command.DeleteCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("replace",new biscuit.Scenario.Command.ReplaceCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("clone",new biscuit.Scenario.Command.CloneCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("color",new biscuit.Scenario.Command.ColorCommand(new ScenarioInterpreterAccessor(this)));
		// This is the command Preload scans for ahead of time to fill the alias map.
		AddCommand("alias_text",new biscuit.Scenario.Command.AliasTextCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("log_message_load",new biscuit.Scenario.Command.LogMessageLoadCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("auto_load",new biscuit.Scenario.Command.AutoLoadCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("init_end",new biscuit.Scenario.Command.InitEndCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("mes_speed",new biscuit.Scenario.Command.MessageSpeedCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("move_anim",new biscuit.Scenario.Command.MoveAnimationCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("rotate_anim",new biscuit.Scenario.Command.RotateAnimationCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("scale_anim",new biscuit.Scenario.Command.ScaleAnimationCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("move_anim_stop",new biscuit.Scenario.Command.StopMoveAnimationCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("rotate_anim_stop",new biscuit.Scenario.Command.StopRotateAnimationCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("scale_anim_stop",new biscuit.Scenario.Command.StopScaleAnimationCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("pivot",new biscuit.Scenario.Command.SetPivotCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("include",new biscuit.Scenario.Command.IncludeCommand(new ScenarioInterpreterAccessor(this)));
		
		AddCommand("bg",new biscuit.Scenario.Command.AliasBGCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("bg_hide",new biscuit.Scenario.Command.BGHideCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("bg_move",new biscuit.Scenario.Command.BGMoveCommand(new ScenarioInterpreterAccessor(this)));
		
		AddCommand("actor",new biscuit.Scenario.Command.ActorCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_setup",new biscuit.Scenario.Command.ActorSetupCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_move",new biscuit.Scenario.Command.ActorMoveCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_scale",new biscuit.Scenario.Command.ActorScaleCommand(new ScenarioInterpreterAccessor(this)));
		// actor_show and actor_hide share one class, and the boolean chooses between showing and
		// hiding.
		AddCommand("actor_show",new biscuit.Scenario.Command.ActorShowCommand(new ScenarioInterpreterAccessor(this), true));
		AddCommand("actor_hide",new biscuit.Scenario.Command.ActorShowCommand(new ScenarioInterpreterAccessor(this), false));
		AddCommand("actor_eye",new biscuit.Scenario.Command.ActorEyeCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_face",new biscuit.Scenario.Command.ActorFaceCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_enter",new biscuit.Scenario.Command.ActorEnterCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_exit",new biscuit.Scenario.Command.ActorExitCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("spot_on",new biscuit.Scenario.Command.ActorSpotlightCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("spot_off",new biscuit.Scenario.Command.ActorSpotlightClearCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_angle",new biscuit.Scenario.Command.ActorAngleCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_body_angle",new biscuit.Scenario.Command.ActorBodyAngleCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_auto_mouth",new biscuit.Scenario.Command.ActorMouthCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_mouth_sync",new biscuit.Scenario.Command.ActorMouthSyncCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_eye_add",new biscuit.Scenario.Command.ActorEyeAngleCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_eye_abs",new biscuit.Scenario.Command.ActorEyeAngleAbsCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("actor_eye_off",new biscuit.Scenario.Command.ActorEyeAngleClearCommand(new ScenarioInterpreterAccessor(this)));
		
		//pane
		AddCommand("pane_create",new biscuit.Scenario.Command.PaneCreateCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("pane_select",new biscuit.Scenario.Command.PaneSelectCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("pane_show",new biscuit.Scenario.Command.PaneShowCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("pane_hide",new biscuit.Scenario.Command.PaneHideCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("pane_scale",new biscuit.Scenario.Command.PaneScaleCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("pane_del",new biscuit.Scenario.Command.PaneDelCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("pane_rename",new biscuit.Scenario.Command.PaneRenameCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("pane_layer",new biscuit.Scenario.Command.PaneLayerCommand(new ScenarioInterpreterAccessor(this)));
		
		// Message box, name plate and general UI commands.
		AddCommand("msg_box_color",new biscuit.Scenario.Command.MessageBGColorCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("msg_box_show",new biscuit.Scenario.Command.MessageShowCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("msg_box_hide",new biscuit.Scenario.Command.MessageHideCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("msg_box_change",new biscuit.Scenario.Command.MessageBGChangeCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("msg_box_name_show",new biscuit.Scenario.Command.MessageNameShowCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("ui_show",new biscuit.Scenario.Command.UIShowCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("ui_hide",new biscuit.Scenario.Command.UIHideCommand(new ScenarioInterpreterAccessor(this)));
		
		AddCommand("camera_all_on",new biscuit.Scenario.Command.CameraAllOnCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("camera_all_off",new biscuit.Scenario.Command.CameraAllOffCommand(new ScenarioInterpreterAccessor(this)));
		
		AddCommand("bg_blur_on",new biscuit.Scenario.Command.BGBlurOnCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("bg_blur_off",new biscuit.Scenario.Command.BGBlurOffCommand(new ScenarioInterpreterAccessor(this)));
		// shake runs a shake, while shake_on and shake_off are registered as separate start and
		// stop commands.
		AddCommand("shake",new biscuit.Scenario.Command.ShakeCameraCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("shake_on",new biscuit.Scenario.Command.ShakeCameraOnCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("shake_off",new biscuit.Scenario.Command.ShakeCameraOffCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("shake_mes",new biscuit.Scenario.Command.ShakeMessageCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("focus_on",new biscuit.Scenario.Command.FocusCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("focus_off",new biscuit.Scenario.Command.FocusEndCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("fade_in",new biscuit.Scenario.Command.FadeInCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("fade_out",new biscuit.Scenario.Command.FadeOutCommand(new ScenarioInterpreterAccessor(this)));
		
		AddCommand("camera_lookat",new biscuit.Scenario.Command.CameraLookAtCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("camera_move",new biscuit.Scenario.Command.CameraMoveCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("camera_zoom",new biscuit.Scenario.Command.CameraScaleCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("camera_default",new biscuit.Scenario.Command.CameraResetCommand(new ScenarioInterpreterAccessor(this)));
		
		AddCommand("still",new biscuit.Scenario.Command.StillCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("still_off",new biscuit.Scenario.Command.StillDeleteCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("still_move",new biscuit.Scenario.Command.StillMoveCommand(new ScenarioInterpreterAccessor(this)));
		
		// Each audio kind has load, play and stop commands. se_loop is registered apart from se,
		// and preloadimpl treats both the same way.
		AddCommand("bgm",new biscuit.Scenario.Command.BGMCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("bgm_load",new biscuit.Scenario.Command.BGMLoadCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("bgm_stop",new biscuit.Scenario.Command.BGMStopCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("se",new biscuit.Scenario.Command.SECommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("se_load",new biscuit.Scenario.Command.SELoadCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("se_stop",new biscuit.Scenario.Command.SEStopCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("se_loop",new biscuit.Scenario.Command.SELoopCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("voice",new biscuit.Scenario.Command.VoiceCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("voice_load",new biscuit.Scenario.Command.VoiceLoadCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("voice_stop",new biscuit.Scenario.Command.VoiceStopCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("voice_play",new biscuit.Scenario.Command.VoicePlayCommand(new ScenarioInterpreterAccessor(this)));

        // These commands read the asset manager through the accessor, and it is null until
        // SetAssetManager has been called.
        AddCommand("asset_load", new biscuit.Scenario.Command.ABLoadCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("asset_unload", new biscuit.Scenario.Command.ABUnLoadCommand(new ScenarioInterpreterAccessor(this)));

		// Debug log display command. The log it shows is fed by the onProcess handler that
		// SetUIController adds.
		AddCommand("debug_log_show", new biscuit.Scenario.Command.UIDebugShowCommand(new ScenarioInterpreterAccessor(this)));



		// Caption commands: show, hide, and the background color, font color and size settings
		// below.
		AddCommand("caption", new biscuit.Scenario.Command.CaptionShowCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("caption_hide", new biscuit.Scenario.Command.CaptionHideCommand(new ScenarioInterpreterAccessor(this)));
		
		AddCommand("caption_color", new biscuit.Scenario.Command.CaptionColorCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("caption_font_color", new biscuit.Scenario.Command.CaptionFontColorCommand(new ScenarioInterpreterAccessor(this)));
		AddCommand("caption_font_size", new biscuit.Scenario.Command.CaptionFontSizeCommand(new ScenarioInterpreterAccessor(this)));
		
	}
}

}
