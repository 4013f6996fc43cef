/*
 * Carries one message to a task, addressed either by a nonzero task id, which wins, or, with the
 * id left at 0, by task type. It also holds a numeric message id and an untyped parameter.
 */
namespace TELRELIN.Tasks.Base
{
    public class Message
    {
        public TaskType m_TargetTaskType;
        public uint m_TargetTaskId;     // 0: by m_TargetTaskType
        public int m_MessageID;
        public object m_Param;

        public Message(TaskType targetTaskType, int messageID, object param)
        {
            m_TargetTaskType = targetTaskType;
            m_MessageID = messageID;
            m_Param = param;
        }

        public Message(uint targetTaskId, int messageID, object param)
        {
            m_TargetTaskId = targetTaskId;
            m_MessageID = messageID;
            m_Param = param;
        }
    }
}
