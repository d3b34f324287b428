/*
 * Base for work that runs ThreadFunction either on a new lowest-priority thread or directly on the
 * caller, and then marks itself done. isDone is read and written under a lock, so the main thread
 * can poll it while the worker sets it. WaitFor is a coroutine that polls every frame and calls
 * OnFinished once the work is done.
 */
namespace ObvoLin.Save
{
    using System.Collections;
    using System.Threading;

    public class ThreadedTask
    {
        public bool isDone { get { lock (m_Handle) { return m_IsDone; } } set { lock (m_Handle) { m_IsDone = value; } } }
        public bool isCancelled = false;
        bool m_IsDone = false;

        object m_Handle = new object();
        Thread m_Thread = null;

        public virtual void Start()
        {
            m_Thread = new Thread(Run);
            m_Thread.Priority = System.Threading.ThreadPriority.Lowest;
            m_Thread.Start();
        }

        /// <summary>
        /// Runs on the calling thread and returns only after isDone is set; OnFinished is not
        /// called on this path.
        /// </summary>
        public void RunInstant()
        {
            Run();
        }

        public virtual void Abort()
        {
            isCancelled = true;
        }
        protected virtual void ThreadFunction() { } 
        protected virtual void OnFinished() { } 

        public virtual void CheckDone() { }

        public IEnumerator WaitFor()
        {
            while (!this.isDone)
            {
                CheckDone();
                yield return null;
            }

            // OnFinished runs on whichever thread drives the coroutine, not on the worker.
            OnFinished();
        }

        protected virtual void Run()
        {
            ThreadFunction();
            // isDone is set only after ThreadFunction returns, so any results are complete once it
            // reads true.
            isDone = true;
        }

        
    }
}
