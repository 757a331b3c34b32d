/*
 * Routes a progress update to the task stored under the given key; unknown keys are ignored.
 */
using System.Collections.Generic;


public class TaskMgr
{
    public Dictionary<string, TaskData> TaskList = new Dictionary<string, TaskData>();

    public void UpdateTask(string type, string valueInfo)
    {
        TaskData task = null;
        if (!TaskList.TryGetValue(type, out task))
            return;

        task.Refresh(valueInfo);
    }
}
