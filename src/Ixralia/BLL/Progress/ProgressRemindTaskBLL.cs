namespace Ixralia.BLL
{
    /// <summary>超期提醒：定时任务回调</summary>
    public class ProgressRemindTaskBLL
    {
        /// <summary>Due reminders of running nodes become reminders of the responsible users</summary>
        public bool OverdueRemindCallback() => new ProgressBLL().GetProgressInfos();
    }
}
