/*
 * Runs a list of tasks for an owner MonoBehaviour, kept sorted by ascending Priority, and gives
 * each task an id from a counter starting at 1. Every frame hook walks the tasks in that order.
 * Messages travel two ways: SendMessage queues a message until the next Update, which delivers the
 * queue before the tasks' own Update. PostMessage delivers at once and returns the target task's
 * reply. Release runs a task's Release only when the task is actually removed from the list.
 */
using System.Collections.Generic;
using UnityEngine;
using TELRELIN.Tasks.Base;

namespace TELRELIN.Tasks
{
    public class TaskScheduler
    {
        /// <summary>
        /// Sorted by Priority ascending; tasks of equal priority keep the order in which they were
        /// added.
        /// </summary>
        private List<Task> m_Tasks = new List<Task>();
        private List<Message> m_Messages = new List<Message>();
        private uint m_uLastId;

        public MonoBehaviour Owner { get; private set; }

        public TaskScheduler(MonoBehaviour owner)
        {
            Owner = owner;
        }

        public void Awake() {}

        public void Start() {}

        public void Update()
        {
            // Swaps in a fresh queue before delivering, so a message sent while another is being
            // handled waits for the next Update instead of growing this loop.
            List<Message> messages = m_Messages;
            m_Messages = new List<Message>();
            foreach (Message msg in messages)
            {
                PostMessage(msg);
            }
            Each(task => task.Update());
        }

        public void LateUpdate()
        {
            Each(task => task.LateUpdate());
        }

        public void FixedUpdate()
        {
            Each(task => task.FixedUpdate());
        }

        private void Each(System.Action<Task> action)
        {
            // Iterates a copy so a hook may add or release tasks. The Contains check skips a task
            // that an earlier hook in the same pass released.
            foreach (Task task in m_Tasks.ToArray())
            {
                if (m_Tasks.Contains(task))
                {
                    action(task);
                }
            }
        }

        public uint AddTask(Task task)
        {
            task.Id = ++m_uLastId;
            // Finds the first task with a strictly higher priority. For example, priorities
            // 1,2,2,5 and a new 2 give index 3, after both 2s. If no task is higher, the result is
            // -1 and the task goes at the end.
            int nIndex = m_Tasks.FindIndex(t => t.Priority > task.Priority);
            m_Tasks.Insert(nIndex < 0 ? m_Tasks.Count : nIndex, task);
            // Awake and Start run inside this call, before the id is returned to the caller.
            task.Awake();
            task.Start();
            return task.Id;
        }

        public void ReleaseTask(TaskType taskType)
        {
            m_Tasks.FindAll(t => t.Type == taskType).ForEach(ReleaseTask);
        }

        public void ReleaseTask(uint taskId)
        {
            m_Tasks.FindAll(t => t.Id == taskId).ForEach(ReleaseTask);
        }

        public void ReleaseTask(Task task)
        {
            // Remove returns false for a task that isn't listed, so Release runs at most once per
            // task.
            if (m_Tasks.Remove(task))
            {
                task.Release();
            }
        }

        public void ReleaseAllTask()
        {
            // Works on a copy because each ReleaseTask removes from m_Tasks.
            new List<Task>(m_Tasks).ForEach(ReleaseTask);
        }

        public void SendMessage(TaskType targetTaskType, int messageID, object param)
        {
            m_Messages.Add(new Message(targetTaskType, messageID, param));
        }

        public void SendMessage(uint targetTaskId, int messageID, object param)
        {
            m_Messages.Add(new Message(targetTaskId, messageID, param));
        }

        public object PostMessage(TaskType targetTaskType, int messageID, object param)
        {
            return PostMessage(new Message(targetTaskType, messageID, param));
        }

        public object PostMessage(uint targetTaskId, int messageID, object param)
        {
            return PostMessage(new Message(targetTaskId, messageID, param));
        }

        public object PostMessage(Message msg)
        {
            // An id of 0 means the message is addressed by type. Only the first match, the one
            // with the lowest priority, gets it; no match returns null.
            Task task = m_Tasks.Find(t => msg.m_TargetTaskId != 0 ? t.Id == msg.m_TargetTaskId : t.Type == msg.m_TargetTaskType);
            return task != null ? task.OnMessage(msg) : null;
        }

        public bool TryGetTask(TaskType taskType)
        {
            return GetTask(taskType) != null;
        }

        public Task GetTask(TaskType taskType)
        {
            return m_Tasks.Find(t => t.Type == taskType);
        }
    }
}
