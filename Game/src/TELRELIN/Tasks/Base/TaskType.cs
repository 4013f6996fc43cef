/*
 * Kinds of task, used to find, message or release tasks by type.
 */
namespace TELRELIN.Tasks.Base
{
    public enum TaskType
    {
        TitleTask,
        FieldTask,
        NetworkTask,
    }
}
