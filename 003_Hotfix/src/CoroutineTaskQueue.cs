/*
 * Runs queued coroutines one after another. Add appends a task and starts the loop when none is
 * running, and the loop takes tasks in first-in, first-out order, waiting for each to finish
 * before starting the next.
 */
using System.Collections;
using System.Collections.Generic;
using Baidu.VR.Zion.DeveloperTool.ILRuntimeAddition;

//协程队列
public class CoroutineTaskQueue
{
    public static CoroutineTaskQueue Instance = new CoroutineTaskQueue();
    List<IEnumerator> taskList = new List<IEnumerator>();
    /// <summary>
    /// Stops a second loop from starting; it is cleared once the queue drains, so a later Add
    /// starts the loop again.
    /// </summary>
    private bool mainLoopRunning = false;
    public void Add(IEnumerator task)
    {
        taskList.Add(task);
        if (!mainLoopRunning)
        {
            CoroutineZion.Instance.StartCoroutine(MainLooper()); 
        }
    }
    /// <summary>
    /// Only tasks still waiting in the list are affected; a task the loop has already taken keeps
    /// running.
    /// </summary>
    public void Remove(IEnumerator task)
    {
        if (taskList.Contains(task))
        {
            taskList.Remove(task);
        }
    }
    private IEnumerator GetTask()
    {
        if (taskList.Count > 0)
        {
            var ienu = taskList[0];
            taskList.RemoveAt(0);
            return ienu;
        }
        return null;
    }

    private IEnumerator MainLooper()
    {
        mainLoopRunning = true;
        while (taskList.Count > 0)
        {
            var task = GetTask();
            if (task != null)
            {
                yield return CoroutineZion.Instance.StartCoroutine(task);
            }
        }
        mainLoopRunning = false;
    }
}
