// A stand-in for the Unity engine: Behaviour, MonoBehaviour and coroutines. A coroutine runs at once
// to its first yield; WaitForSeconds counts scaled time, so a time scale of 0 freezes it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        /// <summary>Throws NullReferenceException for null, as Unity documents.</summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine is null) throw new NullReferenceException("routine is null");
            routine.stopped = true;
        }

        /// <summary>Stops only a routine started with this same enumerator.</summary>
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.routine == routine) c.stopped = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.stopped = true;
        }

        internal void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.stopped && Engine.frame >= c.resumeFrame && Time.now >= c.resumeTime) c.Resume();
            }
            coroutines.RemoveAll(c => c.stopped);
        }

        internal override void OnCopied()
        {
            coroutines = new List<Coroutine>();
            awoken = started = false;
        }
    }

    public sealed class Coroutine
    {
        internal readonly IEnumerator routine;
        internal bool stopped;
        internal int resumeFrame;
        internal double resumeTime;

        internal Coroutine(IEnumerator routine) => this.routine = routine;

        /// <summary>Runs to the next yield; a WaitForSeconds sets when it may go on, anything else waits a frame.</summary>
        internal void Resume()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            stopped |= !more;
            resumeFrame = Engine.frame + 1;
            resumeTime = routine.Current is WaitForSeconds wait ? Time.now + wait.seconds - 1e-6 : 0;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}
