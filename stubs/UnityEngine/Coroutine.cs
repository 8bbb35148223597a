// Stand-in for the Unity engine (UnityEngine.Coroutine): a running coroutine; EngineLoop steps it when what it waits for is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private readonly MonoBehaviour _owner;
        private object _waitFor;
        private int _waitFrame;
        private int _waitEndOfFrameMark;
        private float _resumeTime;
        private bool _finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal MonoBehaviour Owner
        {
            get { return _owner; }
        }

        internal bool IsFinished
        {
            get { return _finished; }
        }

        internal void Stop()
        {
            _finished = true;
        }

        // Whether what the coroutine waits for is done, in the normal phase of a frame or in its end-of-frame phase.
        internal bool IsReady(bool endOfFramePhase)
        {
            if (_finished)
            {
                return false;
            }
            if (_waitFor is WaitForEndOfFrame)
            {
                return endOfFramePhase && EngineLoop.EndOfFramePhases > _waitEndOfFrameMark;
            }
            if (endOfFramePhase || Time.frameCount <= _waitFrame)
            {
                return false;
            }
            WaitForSeconds seconds = _waitFor as WaitForSeconds;
            if (seconds != null)
            {
                return Time.time >= _resumeTime;
            }
            CustomYieldInstruction custom = _waitFor as CustomYieldInstruction;
            if (custom != null)
            {
                return !custom.keepWaiting;
            }
            AsyncOperation operation = _waitFor as AsyncOperation;
            if (operation != null)
            {
                return operation.isDone;
            }
            Coroutine other = _waitFor as Coroutine;
            if (other != null)
            {
                return other._finished;
            }
            return true;
        }

        // Runs the coroutine up to its next yield; a yielded IEnumerator runs nested, its parent resumes when it ends.
        internal void Step()
        {
            while (!_finished)
            {
                if (_stack.Count == 0)
                {
                    _finished = true;
                    break;
                }
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    _finished = true;
                    EngineLoop.ReportException(e);
                    break;
                }
                if (_finished)
                {
                    break;
                }
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator && !(current is CustomYieldInstruction))
                {
                    _stack.Push((IEnumerator)current);
                    continue;
                }
                _waitFor = current;
                _waitFrame = Time.frameCount;
                _waitEndOfFrameMark = EngineLoop.EndOfFramePhases;
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    _resumeTime = Time.time + seconds.Seconds;
                }
                break;
            }
        }
    }
}
