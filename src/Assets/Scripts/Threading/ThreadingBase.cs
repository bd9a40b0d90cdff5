/*
 * Base for background jobs: Start runs ThreadFunction on a new background thread, and IsDone is
 * set when it returns. Callers can poll IsDone or Update, or yield on the WaitFor coroutine, which
 * checks once per frame.
 */
using System.Collections;
using System.Threading;

public class ThreadingBase
{
    private object _handle = new object();
    private bool _isDone;
    private Thread _thread;

    public bool IsDone
    {
        get
        {
            bool ret;
            // The lock makes the worker thread's write visible to reads on the main thread.
            lock (_handle)
            {
                ret = _isDone;
            }
            return ret;
        }
        set
        {
            lock (_handle)
            {
                _isDone = value;
            }
        }
    }

    protected void Start()
    {
        // Reset before the thread launches, so a reused job never reports its previous run as
        // done.
        IsDone = false;
        _thread = new Thread(Run);
        _thread.IsBackground = true;
        _thread.Start();
    }

    public virtual void Abort()
    {
        if (_thread != null)
        {
            _thread.Abort();
        }
    }

    protected virtual void ThreadFunction() { }

    public virtual bool Update()
    {
        if (IsDone == true)
        {
            return true;
        }

        return false;
    }

    public IEnumerator WaitFor()
    {
        while (!Update())
        {
            yield return null;
        }
    }

    void Run()
    {
        ThreadFunction();
        IsDone = true;
    }
}
