using System.Collections.Generic;

/// <summary>
/// Runs NetCommands one at a time, first in first out. DoUpdate, called every frame by the
/// scene's manager, sends the next command once the running one is Complete; commands that
/// complete while sending (without a request) are passed in the same call.
/// </summary>
internal static class CommandsQueue
{
    private static readonly Queue<NetCommand> _queue = new Queue<NetCommand>();
    private static NetCommand _current;

    public static void Add(NetCommand cmd)
    {
        _queue.Enqueue(cmd);
    }

    public static void DoUpdate()
    {
        if (_current != null)
        {
            if (!_current.Complete)
            {
                return;
            }
            _current = null;
        }

        while (_queue.Count > 0)
        {
            var cmd = _queue.Dequeue();
            if (cmd.Complete)
            {
                continue;
            }
            _current = cmd;
            try
            {
                cmd.SendRequest();
            }
            catch
            {
                // A command that fails to send is dropped, so the ones after it still run.
                cmd.Complete = true;
                _current = null;
                throw;
            }
            if (!cmd.Complete)
            {
                return;
            }
            _current = null;
        }
    }

    /// <summary>
    /// Forgets the waiting commands and the running one; its answer, if it still comes, is ignored.
    /// </summary>
    public static void Clear()
    {
        _queue.Clear();
        if (_current != null)
        {
            _current.Drop();
            _current = null;
        }
    }
}
