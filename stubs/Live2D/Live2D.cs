// Stand-in for the Live2D Cubism 2 SDK for Unity (live2d, and live2d.framework of its sample framework):
// models keep their parameters and draw nothing; motions and poses move no parameter. A motion lasts 0
// seconds here, so a queue that doesn't loop is finished from the frame after its start.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace live2d
{
    public static class Live2D
    {
        public static void init() { }
    }

    public class DrawParam
    {
        float a = 1, r = 1, g = 1, b = 1;

        public void setBaseColor(float alpha, float red, float green, float blue) { a = alpha; r = red; g = green; b = blue; }
    }

    public abstract class ALive2DModel
    {
        Dictionary<string, float> parameters = new Dictionary<string, float>(), saved;
        readonly DrawParam drawParam = new DrawParam();

        public void setParamFloat(string id, float value) => parameters[id] = value;
        public void addToParamFloat(string id, float value) => parameters[id] = parameters.GetValueOrDefault(id) + value;
        public void saveParam() => saved = new Dictionary<string, float>(parameters);
        public void loadParam() { if (saved != null) parameters = new Dictionary<string, float>(saved); }
        public DrawParam getDrawParam() => drawParam;
        // The canvas size is in the moc data, which isn't read here.
        public float getCanvasWidth() => 0f;
        public void update() { }
        public void draw() { }
        public void releaseModel() { parameters.Clear(); saved = null; }
    }

    public class Live2DModelUnity : ALive2DModel
    {
        public static Live2DModelUnity loadModel(byte[] buf) => new Live2DModelUnity();

        public void setRenderMode(int mode) { }
        public void setLayer(int layer) { }
        public void setTexture(int no, Texture2D texture) { }
        public void setTextureColor(int no, float r, float g, float b) { }
        public void setMatrix(Matrix4x4 matrix) { }
    }

    public abstract class AMotion
    {
        internal bool loop;
    }

    public class Live2DMotion : AMotion
    {
        public static Live2DMotion loadMotion(byte[] buf) => new Live2DMotion();

        public void setLoop(bool loop) => this.loop = loop;
    }

    // A motion started on a later frame ends the ones started before it.
    public class MotionQueueManager
    {
        readonly List<(AMotion motion, int frame)> queue = new List<(AMotion, int)>();

        public void startMotion(AMotion motion, bool isDelete)
        {
            queue.RemoveAll(m => m.frame != Time.frameCount);
            queue.Add((motion, Time.frameCount));
        }

        public bool isFinished() => queue.All(m => !m.motion.loop && Time.frameCount > m.frame);

        public void updateParam(ALive2DModel model) { }
    }

    // Blinks aren't timed here: the eyes stay open.
    public class EyeBlinkMotion
    {
        public void setEyeMotion(int closingMotionMsec, int closedMotionMsec, int openingMotionMsec) { }
        public void setInterval(int blinkIntervalMsec) { }

        public void setParam(ALive2DModel model)
        {
            model.setParamFloat("PARAM_EYE_L_OPEN", 1f);
            model.setParamFloat("PARAM_EYE_R_OPEN", 1f);
        }
    }
}

namespace live2d.framework
{
    public class L2DPose
    {
        public static L2DPose load(byte[] buf) => new L2DPose();

        public void updateParam(ALive2DModel model) { }
    }
}
