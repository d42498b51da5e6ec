// Stand-in for the Unity engine (UnityEngine): MonoBehaviour with coroutines and Invoke timers, and the yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result;
            object[] args = value == null ? new object[0] : new object[] { value };
            if (!Engine.TryCall(this, methodName, args, out result))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine == null)
            {
                return null;
            }
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, methodName);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, Math.Max(0f, repeatRate));
        }

        /// <summary>
        /// Only the named form is declared in this stub; Unity also has a parameterless
        /// CancelInvoke that cancels every pending Invoke on the behaviour.
        /// </summary>
        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack =
            new System.Collections.Generic.Stack<IEnumerator>();
        internal bool done;
        internal int readyFrame;
        internal float readyTime;
        internal Coroutine waitCoroutine;
        internal AsyncOperation waitOperation;

        internal Coroutine()
        {
        }

        internal bool Ready
        {
            get
            {
                if (Time.frameCount < readyFrame || Time.time < readyTime)
                {
                    return false;
                }
                if (waitCoroutine != null && !waitCoroutine.done)
                {
                    return false;
                }
                if (waitOperation != null && !waitOperation.isDone)
                {
                    return false;
                }
                return true;
            }
        }

        // Runs the iterators until the next yield that waits, or to the end.
        internal void Advance()
        {
            waitCoroutine = null;
            waitOperation = null;
            readyTime = 0f;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    done = true;
                    Debug.LogException(e);
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        done = true;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    stack.Push((IEnumerator)y);
                    continue;
                }
                readyFrame = Time.frameCount + 1;
                if (y is WaitForSeconds)
                {
                    readyTime = Time.time + ((WaitForSeconds)y).seconds;
                }
                else if (y is Coroutine)
                {
                    waitCoroutine = (Coroutine)y;
                }
                else if (y is AsyncOperation)
                {
                    waitOperation = (AsyncOperation)y;
                }
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int doneFrame;

        public AsyncOperation()
        {
        }

        internal AsyncOperation(int doneFrame)
        {
            this.doneFrame = doneFrame;
        }

        public bool isDone
        {
            get { return Time.frameCount >= doneFrame; }
        }
    }
}
