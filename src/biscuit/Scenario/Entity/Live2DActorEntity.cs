/*
 * Drives a Live2D model as a scenario actor: Setup loads the model data, textures, motion queues,
 * pose and blinking, and Update runs each frame, also in edit mode, to feed motions, eyes, pose,
 * angle offsets and lip sync into the model before drawing it. Scenario calls such as
 * SetAnimation, SetAngle and SetEye mostly store state that the next Update applies rather than
 * touching the model directly. Position, move and scale calls convert scenario units to local
 * units through positionScale and tween the transform with DOTween. If Setup finds no model data,
 * live2DModel stays null and Update, SetShow and Delete return early.
 */
using UnityEngine;
using biscuit.Scenario.Common;
using DG.Tweening;
using System;

namespace biscuit.Scenario.Entity
{
    [ExecuteInEditMode]
    public class Live2DActorEntity : ActorEntity
    {

        /// <summary>
        /// Multiplier from scenario coordinates to local position; Setup overwrites it with
        /// ScenarioConfig.Instance.CanvasScale, so with a scale of 100 a scenario x of 1.5 becomes
        /// a local x of 150.
        /// </summary>
        public float positionScale = 1.0f;
        /// <summary>
        /// Base scale that SetScale and the move tweens multiply by the requested factor.
        /// </summary>
        public Vector3 defaultScale = Vector3.one;

        private Live2DModelData modelData = null;

        // Live2d Models
        private live2d.Live2DModelUnity    live2DModel    = null;
        /// <summary>
        /// Motion replayed whenever the body motion queue has finished; null if the model has no
        /// motion under the idle key.
        /// </summary>
        private Live2DModelData.MotionData idleMotion     = null;
        /// <summary>
        /// Set by SetAnimation and started on the next Update in play mode, then cleared; a second
        /// call before that replaces it.
        /// </summary>
        private Live2DModelData.MotionData nextMotion     = null;

        private live2d.framework.L2DPose    pose           = null;
        private live2d.EyeBlinkMotion       eyeBlink       = null;
        /// <summary>
        /// Body motions and facial expressions use separate queues, so a SetFace expression runs
        /// alongside the body motion and is not part of the idle restart check.
        /// </summary>
        private live2d.MotionQueueManager   motionMgr      = null;
        private live2d.MotionQueueManager   faceMotionMgr  = null;

        /// <summary>
        /// Canvas projection that Update multiplies with the transform's world matrix each frame.
        /// </summary>
        private Matrix4x4 live2DCanvasPos;

        private int  textureNum = 0;
        /// <summary>
        /// Last alpha applied by SetShow; it starts at 0, so the first show fades in from
        /// transparent.
        /// </summary>
        private float alphaColor = 0f;

        // Angle
        private float addAngleX = 0f;
        private float addAngleY = 0f;
        private float addBodyAngleX = 0f;
        /// <summary>
        /// addEyeX is added to the eye ball parameter and absoluteEyeX replaces it; Update skips
        /// either one while it is 0.
        /// </summary>
        private float addEyeX = 0;
        private float absoluteEyeX = 0;

        // Eye
        private bool useEyeBlink = true;
        /// <summary>
        /// Read only while useEyeBlink is false: true forces both eyes fully open, false fully
        /// closed.
        /// </summary>
        private bool manualEyeOpen = true;

        public override Type Type { get { return typeof(Live2DActorEntity); } }

        public override void Setup(string name)
        {
            Name = name;
            this.modelData = Live2DModelData.Load(name);
            // Stopping here leaves live2DModel null, which the other members treat as nothing to
            // update or draw.
            if (this.modelData == null)
            {
                Debug.LogError("Not found Live2D model: " + name);
                return;
            }

            // Setup Live2d environment
            live2d.Live2D.init();

            // Setup live2d model
            live2DModel = live2d.Live2DModelUnity.loadModel(this.modelData.mocData);
            live2DModel.setRenderMode(1);
            live2DModel.setLayer(this.gameObject.layer);

            // Kept for SetColor, which tints that many texture slots.
            textureNum = this.modelData.textureFiles.Length;
            
            // Texture i of the model data goes into model texture slot i.
            for (int i = 0; i < this.modelData.textureFiles.Length; i++)
            {
                live2DModel.setTexture(i, this.modelData.textureFiles[i]);
            }
            
            var canvasWidth = live2DModel.getCanvasWidth();
            // Rescale positions defined in moc file
            positionScale = ScenarioConfig.Instance.CanvasScale;

            // Covers 0 to canvasWidth on both axes, with bottom set to canvasWidth and top to 0,
            // which flips the y axis; depth runs from -50 to 50.
            live2DCanvasPos =  Matrix4x4.Ortho(0, canvasWidth, canvasWidth, 0, -50.0f, 50.0f);

            motionMgr = new live2d.MotionQueueManager();
            faceMotionMgr = new live2d.MotionQueueManager();

            idleMotion = modelData.GetMotion("mtn_idle");

            if (this.modelData.poseData != null)
            {
                // The pose is optional; Update applies it only when it was loaded.
                pose = live2d.framework.L2DPose.load(modelData.poseData);
            }
            
            eyeBlink = new live2d.EyeBlinkMotion();

            eyeBlink.setEyeMotion(100, 50, 100);
            // Integer Random.Range excludes the upper bound, so the interval is 4000 to 5999,
            // drawn separately for each actor.
            eyeBlink.setInterval(UnityEngine.Random.Range(4000, 6000));
        }
        

        /// <summary>
        /// The order matters: motions, eyes and pose set the base parameters, saveParam snapshots
        /// them, the angle offsets, lip sync and eye overrides are layered on top, the model is
        /// drawn, and loadParam restores the snapshot so the additive offsets are not added again
        /// on top of themselves next frame.
        /// </summary>
        public void Update()
        {
            if (live2DModel == null)
                return;

            // refresh
            live2DModel.setMatrix(this.transform.localToWorldMatrix * live2DCanvasPos);

            // Outside play mode only the model's current state is drawn, with no motions,
            // blinking, offsets or lip sync.
            if(!Application.isPlaying)
            {
                live2DModel.update();
                live2DModel.draw();
                return;
            }

            // A queued motion takes priority and all its parts start together with its loop flag;
            // otherwise the idle motion restarts once every motion in the body queue has finished.
            if (nextMotion != null)
            {
                foreach (var a in nextMotion.data)
                {
                    a.setLoop(nextMotion.loop);
                    motionMgr.startMotion(a, false);
                }
                nextMotion = null;
            }
            else
            {
                if (motionMgr.isFinished() && idleMotion != null)
                {
                    foreach (var a in idleMotion.data)
                    {
                        motionMgr.startMotion(a, false);
                    }
                }
            }

            motionMgr.updateParam(live2DModel);
            faceMotionMgr.updateParam(live2DModel);

            if (useEyeBlink)
                eyeBlink.setParam(live2DModel);
            else
            {
                // Manual eye state writes the open parameters directly: 1 for open, 0 for closed.
                live2DModel.setParamFloat("PARAM_EYE_L_OPEN", (!manualEyeOpen ? 0.0f : 1.0f));
                live2DModel.setParamFloat("PARAM_EYE_R_OPEN", (!manualEyeOpen ? 0.0f : 1.0f));
            }

            if (pose != null) { pose.updateParam(live2DModel); }
            
            live2DModel.saveParam();
            live2DModel.addToParamFloat("PARAM_ANGLE_X", this.addAngleX);
            live2DModel.addToParamFloat("PARAM_ANGLE_Y", this.addAngleY);
            live2DModel.addToParamFloat("PARAM_BODY_ANGLE_X", this.addBodyAngleX);

            // Lip sync
            CheckOtherLipSyncVolume();
            var vol = Voice.GetCurrentVolume();
            // While the voice is audible and lip sync is on, the mouth follows its volume and the
            // same volume goes to each related entity with that relation's delay; otherwise the
            // mouth takes currentExecuteLiipSyncVolume when one is set.
            if (vol > 0 && Voice.LipSync)
            {
                live2DModel.setParamFloat("PARAM_MOUTH_OPEN_Y", vol);

                foreach (var re in this.lipsyncRelations)
                {
                    re.entity.AddLipSyncVolume(new LipSyncVolume(vol, re.delay));
                }
            }
            else if(currentExecuteLiipSyncVolume != null)
            {
                live2DModel.setParamFloat("PARAM_MOUTH_OPEN_Y", currentExecuteLiipSyncVolume.volume);
            }

            // The relations are cleared once the voice has finished.
            if(Voice.Finished)
            {
                lipsyncRelations.Clear();
            }

            if (addEyeX != 0)
            {
                live2DModel.addToParamFloat("PARAM_EYE_BALL_X", addEyeX);
            }
            // Applied after the additive offset, so a nonzero absoluteEyeX overrides addEyeX.
            if (absoluteEyeX != 0)
            {
                live2DModel.setParamFloat("PARAM_EYE_BALL_X", absoluteEyeX);
            }

            live2DModel.update();
            live2DModel.draw();
            live2DModel.loadParam();

        }

        /// <summary>
        /// Inverse of SetPosition: a local x of 150 with positionScale 100 gives 1.5.
        /// </summary>
        public override Vector3 GetPosition()
        {
            return gameObject.transform.localPosition / positionScale;
        }

        public override void SetPosition(Vector3 pos)
        {
            var normalizePos = pos * positionScale;

            gameObject.transform.localPosition = normalizePos;
        }
        public override void SetScale(float scale)
        {
            this.transform.localScale = defaultScale * scale;
        }
        public override void SetOrder(int order)
        {
            // Draw order maps to depth: order 25 gives z = -2.5, so a higher order gets a more
            // negative z.
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -(order / 10.0f));
            base.SetOrder(order);
        }

        /// <summary>
        /// Relative move: the scaled offset is added to the current local x and y as they are when
        /// the tween is built, while scale is set absolutely to defaultScale times scale; onFinish
        /// runs after the tween.
        /// </summary>
        public override void MovePosition(Vector3 pos, float scale, float duration, string ease, Action onFinish = null)
        {
            var seq = DOTween.Sequence();

            var rect = gameObject.GetComponent<Transform>();
            seq.Append(rect.DOLocalMoveX(pos.x * positionScale + rect.localPosition.x, duration));
            seq.Join(rect.DOLocalMoveY(pos.y * positionScale + rect.localPosition.y, duration));
            seq.Join(this.transform.DOScale(defaultScale * scale, duration));

            seq.SetEase(TweenUtil.GetEase(ease));

            seq.AppendCallback(() =>
            {
                if (onFinish != null)
                    onFinish();
            });
        }

        /// <summary>
        /// Moves by a scaled offset and, with rebound, back to the start, repeated as loop asks;
        /// the sequence stays in moveAnimations until it completes.
        /// </summary>
        public override void MovePositionAnimation(Vector2 pos, float duration, string ease, bool rebound, int loop, Action onFinish = null)
        {
            var rect = gameObject.GetComponent<Transform>();

            var startPos = rect.localPosition;

            var seq = DOTween.Sequence();

            seq.Append(rect.DOLocalMoveX(pos.x * positionScale + rect.localPosition.x, duration));
            seq.Join(rect.DOLocalMoveY(pos.y * positionScale + rect.localPosition.y, duration));

            if (rebound)
            {
                seq.Append(rect.DOLocalMoveX(startPos.x, duration));
                seq.Join(rect.DOLocalMoveY(startPos.y, duration));
            }

            // loop counts repeats after the first play: 0 plays once and 2 plays three times; a
            // negative value passes through unchanged, which DOTween treats as infinite, so
            // OnComplete then never runs.
            var _loop = loop < 0 ? loop : loop + 1;

            seq.SetLoops(_loop);

            seq.SetEase(TweenUtil.GetEase(ease));

            var completed = false;
            seq.OnComplete(() =>
            {
                completed = true;
                moveAnimations.Remove(seq);
                if (onFinish != null)
                    onFinish();
            });

            // If the sequence is killed before it completes, a new tween takes the actor back to
            // where it started over the same duration.
            seq.OnKill(() =>
            {
                if (completed)
                    return;
                var kill = DOTween.Sequence();
                kill.Append(rect.DOLocalMoveX(startPos.x, duration));
                kill.Join(rect.DOLocalMoveY(startPos.y, duration));
            });

            moveAnimations.Add(seq);

        }

        /// <summary>
        /// Unlike MovePosition the target is absolute: pos (1, 0) with positionScale 100 ends at
        /// local (100, 0).
        /// </summary>
        public override void SetPosition(Vector3 pos, float scale, float duration, string ease, Action onFinish = null)
        {
            var seq = DOTween.Sequence();

            var rect = gameObject.GetComponent<Transform>();

            seq.Append(rect.DOLocalMoveX(pos.x * positionScale, duration));
            seq.Join(rect.DOLocalMoveY(pos.y * positionScale, duration));
            seq.Join(this.transform.DOScale(defaultScale * scale, duration));

            seq.SetEase(TweenUtil.GetEase(ease));

            seq.AppendCallback(() =>
            {
                if (onFinish != null)
                    onFinish();
            });
        }
        
        

        /// <summary>
        /// The first literal closes both eyes and the second opens them, both turning blinking off;
        /// any other value turns automatic blinking back on.
        /// </summary>
        public override void SetEye(string motion)
        {
            if (motion == "閉じ")
            {
                useEyeBlink = false; manualEyeOpen = false;
            }
            else if (motion == "開き")
            {
                useEyeBlink = false; manualEyeOpen = true;
            }
            else
            {
                useEyeBlink = true; manualEyeOpen = false;
            }
        }

       

        /// <summary>
        /// Only queues the motion for Update; an unknown name logs an error and leaves any motion
        /// already queued in place.
        /// </summary>
        public override void SetAnimation(string motion, bool loop = false)
        {
            if (modelData == null)
                return;

            var data = modelData.GetMotion(motion);
            if (data == null)
            {
                Debug.LogError("Not Found Motion: " + motion);
                return;
            }
            data.loop = loop;

            nextMotion = data;
        }

        /// <summary>
        /// Expressions are looked up under the name with a fixed prefix and start on the face queue
        /// at once; an unknown name is ignored without a log.
        /// </summary>
        public override void SetFace(string motion)
        {
            if (modelData == null)
                return;

            var key = string.Format("表情：{0}", motion);

            var data = modelData.GetMotion(key);
            if (data == null)
            {
                return;
            }
            
            foreach (var a in data.data)
            {
                faceMotionMgr.startMotion(a, false);
            }
        }

        /// <summary>
        /// Tints every texture slot with r, g and b; a is not used here, transparency comes from
        /// SetShow.
        /// </summary>
        public override void SetColor(float r, float g, float b, float a)
        {
            for (int i = 0; i < textureNum; ++i)
                live2DModel.setTextureColor(i, r, g, b);
        }

        /// <summary>
        /// Does nothing when setup failed; otherwise frees the model data and the model before the
        /// base cleanup.
        /// </summary>
        public override void Delete()
        {
            if (live2DModel == null) { return; }
            if (modelData == null) { return; }
            modelData.Cleanup();
            live2DModel.releaseModel();

            base.Delete();
        }

        /// <summary>
        /// Fades alpha from alphaColor to 1 or 0 over duration. The base show state turns on at
        /// once when showing, so the fade-in is visible, but turns off only after a fade-out ends,
        /// just after onFinish runs.
        /// </summary>
        public override void SetShow(bool flg, float duration = 0, Action onFinish = null)
        {
            if (live2DModel == null)
                return;

            var endValue = !flg ? 0.0f : 1.0f;
            // The fade starts from alphaColor, which holds the last alpha the fade applied.
            live2DModel.getDrawParam().setBaseColor(alphaColor, 1, 1, 1);
            var seq = DOTween.Sequence();
            seq.Append(DOVirtual.Float(alphaColor, endValue, duration, (value) =>
            {
                alphaColor = value;
                live2DModel.getDrawParam().setBaseColor(value, 1, 1, 1);
            }));
            seq.AppendCallback(() =>
            {
                if (onFinish != null)
                    onFinish();
                if (!flg)
                    base.SetShow(flg, 0f);
            });

            if (flg)
                base.SetShow(flg, 0f);

        }




        /// <summary>
        /// Duration 0 sets both offsets and calls onFinish at once; otherwise both tween in
        /// parallel from their current values, and Update adds them to the angle parameters each
        /// frame.
        /// </summary>
        public override void SetAngle(float targetX, float targetY, float duration, Action onFinish = null)
        {
            if (duration == 0)
            {
                this.addAngleX = targetX;
                this.addAngleY = targetY;
                if (onFinish != null) onFinish();
                return;
            }

            var seq = DOTween.Sequence();
            seq.Append(DOVirtual.Float(this.addAngleX, targetX, duration, (value) =>
            {
                this.addAngleX = value;
            }));
            seq.Join(DOVirtual.Float(this.addAngleY, targetY, duration, (value) =>
            {
                this.addAngleY = value;
            }));
            seq.AppendCallback(() =>
            {
                if (onFinish != null) onFinish();
            });
        }

        /// <summary>
        /// Same pattern as SetAngle for the single body angle offset.
        /// </summary>
        public override void SetBodyAngle(float targetX, float duration, Action onFinish = null)
        {
            if (duration == 0)
            {
                this.addBodyAngleX = targetX;
                if (onFinish != null) onFinish();
                return;
            }

            var seq = DOTween.Sequence();

            seq.Append(DOVirtual.Float(addBodyAngleX, targetX, duration, (value) =>
            {
                addBodyAngleX = value;
            }));

            seq.AppendCallback(() =>
            {
                if (onFinish != null) onFinish();
            });
        }


        /// <summary>
        /// Only the additive offset is ever tweened; absoluteEyeX is always set at once. With
        /// addAngle 0 both values are set and onFinish runs at once even when duration is nonzero.
        /// </summary>
        public void SetEyeAngle(float addAngle, float absoluteAngle, float duration, Action onFinish = null)
        {
            if (duration == 0)
            {
                this.addEyeX = addAngle;
                this.absoluteEyeX = absoluteAngle;
                if (onFinish != null) onFinish();
                return;
            }

            var seq = DOTween.Sequence();

            if (addAngle != 0)
            {

                absoluteEyeX = absoluteAngle;
                seq.Append(DOVirtual.Float(this.addEyeX, addAngle, duration, (value) =>
                {
                    this.addEyeX = value;
                }));

                seq.AppendCallback(() =>
                {
                    if (onFinish != null) onFinish();
                });
            }
            else
            {
                this.addEyeX = addAngle;
                this.absoluteEyeX = absoluteAngle;
                if (onFinish != null) onFinish();

            }
        }


    }
}
