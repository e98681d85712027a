/*
 * A root task node that records itself as Manager on each node appended through it.
 */
namespace TELSALIA.Process
{
    public class TaskManager : TaskNode
    {
        public override void Append(TaskNode item, TaskNode parent = null)
        {
            item.Manager = this;
            base.Append(item, parent);
        }
    }
}
