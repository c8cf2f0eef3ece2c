/*
 * Implements scenario script commands, each read from positional arguments in an ArgsStack.
 * Resource names go through the interpreter's alias table, and the work goes to the interpreter's
 * audio, current pane or UI controller. A command that must block the script stops the Process and
 * resumes it in a completion callback, either written inline or built by DoWaitProcess. The nested
 * parameter classes split "name:alias" style arguments into two fields. The only state the
 * commands share is the accessor passed at construction.
 */
namespace biscuit.Scenario.Command
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using Elranix;
    using Elranix.Command;
    using DG.Tweening;

    using biscuit.Scenario.Entity;
    using biscuit.Scenario.Common;

    //+++++++++++++++++++++++++
    // シナリオのベースコマンド
    //+++++++++++++++++++++++++
    public class ScenarioBaseCommand : BaseCommand {

        /// <summary>
        /// Same accessor object the base class receives, kept with its scenario-specific type;
        /// every command reaches audio, currentPane, uiCtrl and resourceAlias through it.
        /// </summary>
        protected IScenarioInterpreterAccessor _intep;

        //入力パラメータを分割するクラス
        public class MessageParam{
            //actorName[:protagonistName]
            public string actorName;
            public string displayName;

            /// <summary>
            /// Splits argument 0 of the form "actor:display"; without a colon both fields hold the
            /// whole string. Example: "hero:Alice" gives actorName "hero" and displayName "Alice";
            /// "a:b:c" keeps only "a" and "b", and "hero:" gives an empty displayName.
            /// </summary>
            public MessageParam( ArgsStack args ){
                actorName   = displayName   = args.RawString( 0, true );

                if( actorName.Contains(":") ){
                    var prms    = actorName.Split(':');
                    actorName       = prms[ 0 ];
                    displayName     = prms[ 1 ];
                }
            }
            /// <summary>
            /// Same split as the ArgsStack overload, applied to a string the caller already has.
            /// </summary>
            public MessageParam( string arg ){
                actorName   = displayName   = arg;

                if( actorName.Contains(":") ){
                    var prms    = actorName.Split(':');
                    actorName   = prms[ 0 ];
                    displayName = prms[ 1 ];
                }
            }
        }

        /// <summary>
        /// Splits "resource:instance" so one resource can be placed under a chosen instance name;
        /// with no colon the instance is named after the resource itself.
        /// </summary>
        public class EntityParam{
            public string       resourceName, instanceName;

            /// <summary>
            /// Reads argument 0 with the second RawString flag false, unlike MessageParam, which
            /// passes true.
            /// </summary>
            public EntityParam( ArgsStack args ){
                resourceName = instanceName = args.RawString( 0, false );
                if( resourceName.Contains(":") ){
                    var prms    = resourceName.Split(':');
                    resourceName    = prms[ 0 ];
                    instanceName    = prms[ 1 ];
                }
            }
            public EntityParam( string arg ){
                resourceName = instanceName = arg;
                if( resourceName.Contains(":") ){
                    var prms    = resourceName.Split(':');
                    resourceName    = prms[ 0 ];
                    instanceName    = prms[ 1 ];
                }
            }
        }

        /// <summary>
        /// Splits "instance:caption"; with no colon the caption equals the instance name.
        /// </summary>
        public class CaptionParam{
            public string       instanceName, caption;

            public CaptionParam( ArgsStack args ){
                instanceName = caption = args.RawString( 0, false );
                if( instanceName.Contains(":") ){
                    var prms    = instanceName.Split(':');
                    instanceName    = prms[ 0 ];
                    caption         = prms[ 1 ];
                }
            }
        }

        //コンストラクタ
        public    ScenarioBaseCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {
            _intep      = accessor;
        }
        
        //基底クラスで使えるメソッド
        protected string GetResourceName( string resourceName )
        {
            // A name absent from the alias table is returned as is. Example: with an alias "bg1"
            // to "forest_day", "bg1" becomes "forest_day", while "forest_day" comes back unchanged
            // unless it is itself a key.
            return _intep.resourceAlias.ContainsKey( resourceName ) ? _intep.resourceAlias[ resourceName ] : resourceName;
        }

        //時間差で、シナリオを再開する(cb) Noneで無効
        public Action DoWaitProcess( bool wait, Process process )
        {
            // When not waiting, null is returned and the process keeps running, so callees get no
            // callback to invoke.
            if( !wait )
            {
                return null;
            }
            // The process is paused here, before the effect starts, and only the returned closure
            // resumes it; the caller must hand the closure to something that eventually invokes
            // it, or the scenario stays stopped.
            process.Stop();
            return  () =>
            {
                process.Play();
            };
        }

    }

    //++++++++++++
    // BGM
    //++++++++++++
    public class BGMCommand : ScenarioBaseCommand {

        public    BGMCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            // A missing argument gives an empty string, which still goes through alias lookup and
            // on to PlayBGM; volume defaults to 1.
            string resourceName = args.RawString( 0, string.Empty, false );
            resourceName        = GetResourceName( resourceName );
            float volume        = args.Float( 1, 1f );
            _intep.audio.PlayBGM( resourceName, volume );
        }
    }

    //BGM/Load
    //BGMのロード
    public class BGMLoadCommand : ScenarioBaseCommand {

        public    BGMLoadCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            string resourceName = args.RawString( 0, string.Empty, false );
            resourceName        = GetResourceName( resourceName );
            // Registers the BGM with a null callback; nothing is played here, unlike BGMCommand.
            _intep.audio.RegistBGM( resourceName, null );
        }
    }

    //BGMの停止
    public class BGMStopCommand : ScenarioBaseCommand {

        public    BGMStopCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            // Fade length in seconds defaults to 0 when argument 0 is absent.
            float fadeSec   = args.Float( 0, 0f );
            _intep.audio.StopBGM( fadeSec );
        }
    }


    //++++++++++++
    // SE
    //++++++++++++
    public class SECommand : ScenarioBaseCommand {

        public    SECommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}
        
        public override void Execute( Process process, ArgsStack args ){
            string resourceName = args.RawString( 0, string.Empty, false );
            resourceName        = GetResourceName( resourceName );
            float volume        = args.Float( 1, 1f );
            // Argument 2 defaults to 0 and goes into PlaySE's third slot, the same slot
            // SELoopCommand fills with its fade seconds.
            float duration      = args.Float( 2, 0f );

            // Playback is deferred into the registration callback, so the sound starts only when
            // RegistSE invokes it; the process is not paused meanwhile, and the play is
            // non-looping.
            _intep.audio.RegistSE( resourceName, () => {
                _intep.audio.PlaySE( resourceName, volume, duration, false, null );        
            });
        }
    }

    //SE/Load
    //SEのロード
    public class SELoadCommand : ScenarioBaseCommand {

        public    SELoadCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            string resourceName = args.RawString( 0, string.Empty, false );
            resourceName        = GetResourceName( resourceName );
            // Registration only, with a null callback and no playback.
            _intep.audio.RegistSE( resourceName, null );
        }
    }

    //SE/Loop
    //SEのループ再生
    public class SELoopCommand : ScenarioBaseCommand {

        public    SELoopCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            string resourceName = args.RawString( 0, string.Empty, false );
            resourceName        = GetResourceName( resourceName );
            float volume        = args.Float( 1, 1f );
            float fadeSec       = args.Float( 2, 0f );
            // Plays with looping true straight away, with no RegistSE step first, unlike
            // SECommand.
            _intep.audio.PlaySE( resourceName, volume, fadeSec, true, null );        
        }
    }

    //STOP
    //SEの停止
    public class SEStopCommand : ScenarioBaseCommand {

        public    SEStopCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            string resourceName = args.RawString( 0, string.Empty, false );
            resourceName        = GetResourceName( resourceName );
            float fadeSec       = args.Float( 1, 0f );
            // Stops by the aliased name, so the script must resolve to the same name that was used
            // when the sound was played.
            _intep.audio.StopSE( resourceName, fadeSec );
        }
    }

    //++++++++++++
    // Voice
    //++++++++++++
    public class VoiceCommand : ScenarioBaseCommand {

        public    VoiceCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            // The actor is read with args.String while the voice uses RawString; the voice name is
            // not passed through GetResourceName here, unlike VoiceLoadCommand.
            string actorName    = args.String( 0, string.Empty );
            string voiceName    = args.RawString( 1, string.Empty, false );
            bool lipsync         = args.Bool( 2, true );

            var entity          = _intep.currentPane.FindEntity( actorName ) as ActorEntity;
            // An unknown name or a non-actor entity makes the command do nothing, and the scenario
            // continues.
            if( entity == null )
            {
                return;
            }
            // The script pauses until RegistVoice runs the callback, which sets up the voice and
            // resumes; unlike VoicePlayCommand, Play is not called here.
            process.Stop();
            _intep.audio.RegistVoice( voiceName, () => {
                entity.Voice.Setup( voiceName, 1f, 0, false );
                entity.Voice.LipSync = lipsync;
                process.Play();
            });
        }

    }

    /// <summary>
    /// Registers the aliased voice resource with no callback and without pausing the process.
    /// </summary>
    public class VoiceLoadCommand : ScenarioBaseCommand {
        public    VoiceLoadCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            string resourceName     = args.RawString( 0, string.Empty, false );
            resourceName            = GetResourceName( resourceName );
            _intep.audio.RegistVoice( resourceName, null );
        }
        
    }


    //複数アクター同時ぱく再生
    public class VoicePlayCommand : ScenarioBaseCommand {

        public    VoicePlayCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            string      actorName       = args.String( 0, string.Empty );
            string      voiceName       = args.RawString( 1, string.Empty, false );
            bool        lipsync         = args.Bool( 2, true );
            // Argument 3 sets StopOtherPlay on the actor's voice and defaults to true.
            bool        otherStop       = args.Bool( 3, true );

            var entity          = _intep.currentPane.FindEntity( actorName ) as ActorEntity;
            if( entity == null )
            {
                return;
            }
            // Pauses the same way as VoiceCommand, but the callback also starts playback and
            // records the voice before resuming.
            process.Stop();
            _intep.audio.RegistVoice( voiceName, () => {
                entity.Voice.Setup( voiceName, 1f, 0, false );
                entity.Voice.LipSync        = lipsync;
                entity.Voice.StopOtherPlay  = otherStop;
                entity.Voice.Play();
                
                // The clone is taken after Setup, the flag assignments and Play, so the stored
                // copy carries the settings just applied.
                MessageLog.stackVoiceDat.Add( entity.Voice.Clone() );
                
                process.Play();
            });
        }

    }
    public class VoiceStopCommand : ScenarioBaseCommand {

        public    VoiceStopCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            // The actor name is read with RawString(..., false), whereas the other voice commands
            // use args.String for the same position.
            string      actorName     = args.RawString( 0, string.Empty, false );

            var entity          = _intep.currentPane.FindEntity( actorName ) as ActorEntity;
            if( entity == null )
            {
                return;
            }
            // Stops only this actor's voice; a missing or non-actor entity was already filtered
            // out above.
            entity.Voice.Stop();
        }

    }

    //++++++++++++
    // Sprite系
    //++++++++++++
    public class SpriteCommand : ScenarioBaseCommand {

        public    SpriteCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            // Argument 0 is "resource:instance"; only the resource part is aliased, and the
            // instance name is used as written.
            var ep              = new EntityParam( args );
            var resourceName    = GetResourceName( ep.resourceName );
            int layer           = args.Int( 1, 0 );
            float x             = args.Float( 2, 0f );
            float y             = args.Float( 3, 0f );
            float scale         = args.Float( 4, 1f );
            // Alpha defaults to 0 while fade-in defaults to 1 second.
            float a             = args.Float( 5, 0f );
            float fadeIn        = args.Float( 6, 1f );
            bool wait           = args.Bool( 7, true );

            // With wait true (the default) the process pauses until OnSpriteHandle calls cb; with
            // false, cb is null.
            var cb              = DoWaitProcess( wait, process );
            _intep.currentPane.OnSpriteHandle( resourceName, ep.instanceName, layer, x, y, scale, a, fadeIn, cb );
        }
    }

    public class SpriteHideCommand : ScenarioBaseCommand {

        public    SpriteHideCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            // Always passes false; ExecuteFunc does not read the skip parameter.
            ExecuteFunc( process, args, false );            //Noneでスキップ無効
        }

        private void ExecuteFunc( Process process, ArgsStack args, bool skip ){
            var ep              = new EntityParam( args );
            float fadeOut       = args.Float( 1, 0f );
            bool wait           = args.Bool( 2, true );

            // Looked up by the instance part of argument 0; a missing or non-sprite entity ends
            // the command.
            var entity          = _intep.currentPane.FindEntity( ep.instanceName ) as SpriteEntity;
            if( entity == null )    { return; }

            //削除
            if( fadeOut <= 0f )
            {
                // A fade of zero or less deletes the sprite at once and never pauses, whatever
                // wait says.
                _intep.currentPane.DeleteEntity( entity );
                return;
            }

            if( wait )
            {
                process.Stop();
            }
            // Fades alpha from its current value to 0 over fadeOut seconds, deletes the entity on
            // completion, then resumes if it paused. For example, with fadeOut 0.5 and alpha 1 the
            // sprite disappears half a second later.
            entity.DoFade( entity.GetColor().a, 0f, fadeOut, ()=>{
                _intep.currentPane.DeleteEntity( entity );        
                if( wait )
                {
                    process.Play();
                }
            });
        }
    }

    //++++++++++++
    // Still系
    //++++++++++++
    public class StillCommand : ScenarioBaseCommand {

        public    StillCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            var ep              = new EntityParam( args );
            var layer           = args.Int( 1, 0 );
            var x               = args.Float( 2, 0f );
            var y               = args.Float( 3, 0f );
            var scale           = args.Float( 4, 1f );
            var animName        = args.String( 5, string.Empty );

            // Delegates to the overload so StillAliasCommand can reuse it with fixed values.
            Execute( ep, layer, x, y, scale, animName );
        }

        /// <summary>
        /// Aliasing happens here so both the full and alias forms resolve resources the same way;
        /// still commands never pause the process.
        /// </summary>
        public virtual void Execute( EntityParam p, int layer, float x, float y, float scale, string animName ){
            var resourceName    = GetResourceName( p.resourceName );
            _intep.currentPane.OnStillHandle( resourceName, p.instanceName, layer, x, y, scale, animName );
        }
    }

    //Stillのエイリアス化
    public class StillAliasCommand : StillCommand {

        public    StillAliasCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        /// <summary>
        /// Reads only argument 0, then places the still at layer 0, position (0,0), scale 1, with
        /// no animation.
        /// </summary>
        public override void Execute( Process process, ArgsStack args ){
            var ep              = new EntityParam( args );
            int layer           = 0;
            float x             = 0f;
            float y             = 0f;
            float scale         = 1f;
            string animName     = string.Empty;

            Execute( ep, layer, x, y, scale, animName );
        }
    }


    //Still⇒削除
    public class StillDeleteCommand : ScenarioBaseCommand {

        public    StillDeleteCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            // Argument 0 is used directly as the instance name with no colon split; a non-still
            // entity of that name is left alone.
            var instanceName    = args.String( 0, string.Empty );
            var entity          = _intep.currentPane.FindEntity( instanceName ) as StillEntity;
            if( entity != null )
            {
                _intep.currentPane.DeleteEntity( entity );
            }
        }
    }

    //Still⇒移動
    public class StillMoveCommand : ScenarioBaseCommand {

        public    StillMoveCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            var       instanceName    = args.String( 0, string.Empty );
            float       x             = args.Float( 1, 0f );
            float       y             = args.Float( 2, 0f );

            float   duration        = args.Float( 3, 1f );
            // Argument 4 becomes MovePosition's fourth argument, a float distinct from the bWait
            // flag read from argument 5.
            float   wait            = args.Float( 4, 1f );            
            // The easing is fixed to linear; no argument sets it.
            string  ease            = "linear";
            bool    bWait           = args.Bool( 5, true );
            
            var entity  = _intep.currentPane.FindEntity( instanceName ) as StillEntity;
            if( entity == null )
            {
                return;
            }
            // cb is built only after the entity is found, so a missing entity never pauses the
            // process.
            var cb      = DoWaitProcess( bWait, process );
            
            entity.MovePosition( new Vector2(x,y), duration, wait, ease, cb );
        }
    }

    //UI非表示
    public class UIHideCommand : ScenarioBaseCommand {

        public    UIHideCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            // Takes no arguments and does not pause.
            _intep.uiCtrl.SetActiveUIMenu( false );
        }
    }

    //UI表示
    public class UIShowCommand : ScenarioBaseCommand {

        public    UIShowCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            _intep.uiCtrl.SetActiveUIMenu( true );
        }
    }

    //置き換え
    public class ReplaceCommand : ScenarioBaseCommand {

        public    ReplaceCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            string resourceName     = args.String( 0, string.Empty );
            string instanceName     = args.String( 1, string.Empty );
            float sec               = args.Float( 2, 0f );

            // The original is fetched before renaming so this reference survives. Renaming frees
            // the name for the clone; e.g. "girl" becomes "_REPLACE_girl" and the clone takes
            // "girl".
            var org     = _intep.currentPane.FindEntity( instanceName );
            _intep.currentPane.RenameEntity( instanceName, "_REPLACE_" + instanceName );

            var resource    = GetResourceName( resourceName );
            var replace     = _intep.currentPane.CloneEntity( org, instanceName, resource );
            // If either entity is missing, the command returns without pausing, with the rename
            // already applied.
            if( org == null || replace == null )
            {
                return;
            }
            bool bWait  = args.Bool( 3, true );
            // Pausing is decided only after both entities exist, so an early return never leaves
            // the process stopped.
            var cb      = this.DoWaitProcess( bWait, process );

            // Cross-fades over sec seconds; on completion it resumes the process first, then
            // deletes the renamed original.
            org.DoCrossFade( replace, sec, ()=>{
                if( cb != null )
                {
                    cb();
                }
                _intep.currentPane.DeleteEntity( org );
            });
        }
    }

    //動作系
    //回転
    public class RotateCommand : ScenarioBaseCommand {

        public    RotateCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            string instanceName     = args.String( 0, string.Empty );
            float angle             = args.Float( 1, 0f );
            // Duration defaults to 0 and easing to "linear"; the angle in argument 1 defaults to
            // 0.
            float duration          = args.Float( 2, 0f );
            string easeType         = args.String( 3, "linear" );
            
            var entity              = _intep.currentPane.FindEntity( instanceName );
            if( entity != null )
            {
                // The wait flag is read only when the entity exists, so a missing entity neither
                // pauses nor fails.
                bool    bWait   = args.Bool( 4, true );
                var cb      = DoWaitProcess( bWait, process );
                
                entity.SetRotate( angle, duration, easeType, cb );
            }
        }

    }
    //スケール
    public class ScaleCommand : ScenarioBaseCommand {

        public    ScaleCommand( IScenarioInterpreterAccessor accessor )
        : base( accessor ) {}

        public override void Execute( Process process, ArgsStack args ){
            string instanceName     = args.String( 0, string.Empty );
            // A missing scale argument defaults to 0, not 1.
            float scale             = args.Float( 1, 0f );
            float duration          = args.Float( 2, 0f );
            string easeType         = args.String( 3, "linear" );
            
            var entity              = _intep.currentPane.FindEntity( instanceName );
            if( entity != null )
            {
                bool    bWait   = args.Bool( 4, true );
                var cb      = DoWaitProcess( bWait, process );
                
                // The single scale value is applied to both axes.
                entity.SetScale( scale, scale, duration, easeType, cb );
            }
        }

    }

}
