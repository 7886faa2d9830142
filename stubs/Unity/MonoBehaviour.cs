// Stand-in for Unity (the engine), written for this project from what the game's scripts call:
// MonoBehaviour with its coroutines and invokes, and what a coroutine can wait on. Not Unity's code.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// A script. The engine finds its messages (Awake, OnEnable, Start, Update, OnDisable,
    /// OnApplicationPause, OnApplicationFocus) by name, whatever their access.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        // The engine's bookkeeping; Instantiate never copies these.
        internal bool awoken, enabledState, started, pending;

        /// <summary>Runs the routine at once up to its first yield; it stops when the object is deactivated or destroyed.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        /// <summary>Calls the method of that name, whatever its access, after time seconds of game time.</summary>
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, 0f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int readyFrame;
        internal double readyTime;
        internal bool done;

        internal Coroutine() { }
    }

    /// <summary>Resumes the coroutine once that much game time has passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Resumes the coroutine at the next frame (a frame is also the fixed step here).</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal int scene = -1, frames;

        internal AsyncOperation() { }

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
