// Stand-in for CRI Sofdec2 (CriWare's movie library for Unity): the movie player and the components that
// carry it. No frame is decoded or drawn. A player keeps its file, loop and pause state; Prepare makes it
// Ready, Start makes it Playing, and a movie that doesn't loop ends on the next frame (its length is
// unknown here, so 0).
using UnityEngine;

namespace CriMana
{
    // Sizes come from a movie's header; no header is read here, so they are 0.
    public class MovieInfo
    {
        public uint width, height, dispWidth, dispHeight;
    }

    public class Player
    {
        public enum Status { Stop, Ready, Playing, PlayEnd }
        public enum SetMode { New }

        Status state = Status.Stop;
        bool loop, paused;
        int startFrame;
        string file;

        public MovieInfo movieInfo { get; private set; }

        public Status status
        {
            get
            {
                if (state == Status.Playing && !loop && !paused && Time.frameCount > startFrame) state = Status.PlayEnd;
                return state;
            }
        }

        public void SetFile(CriFsBinder binder, string moviePath, SetMode setMode) { file = moviePath; movieInfo = null; }

        public void Prepare() { movieInfo = new MovieInfo(); state = Status.Ready; }

        public void Start()
        {
            movieInfo = movieInfo ?? new MovieInfo();
            state = Status.Playing;
            paused = false;
            startFrame = Time.frameCount;
        }

        public void Stop() { state = Status.Stop; paused = false; }
        public void Pause(bool sw) => paused = sw;
        public void Loop(bool sw) => loop = sw;
    }
}

public class CriManaMovieMaterial : MonoBehaviour
{
    public CriMana.Player player { get; } = new CriMana.Player();
}

public class CriManaMovieControllerForUI : CriManaMovieMaterial { }
