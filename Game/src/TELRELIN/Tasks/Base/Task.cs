/*
 * Base for a scheduled unit. The scheduler sets Id, calls Awake then Start when the task is added,
 * calls the frame hooks each frame, and calls Release on removal. OnMessage answers a message and
 * returns null by default.
 */
namespace TELRELIN.Tasks.Base
{
    public class Task
    {
        public TaskType Type { get; private set; }
        public int Priority { get; private set; }
        public uint Id { get; set; }

        public Task(TaskType type, int priority)
        {
            Type = type;
            Priority = priority;
        }

        public virtual void Awake() {}
        public virtual void Start() {}
        public virtual void Update() {}
        public virtual void LateUpdate() {}
        public virtual void FixedUpdate() {}
        public virtual void Release() {}

        public virtual object OnMessage(Message msg)
        {
            return null;
        }
    }
}
