using ESBasic.Loggers;
using ESPlus.FileTransceiver;

/// <summary>
/// 续传记录的管理者。
/// </summary>
internal interface IResumedFileHandler
{
    int TTL4ResumedFileItem { get; set; }

    void Initialize(IAgileLogger agileLogger);

    void RemoveResumedItem(ResumedProjectItem resumedProjectItem);

    ResumedProjectItem FindResumedItem(TransferingProject transferingProject);

    void UpdateResumedItem(ResumedProjectItem resumedProjectItem, bool flag);
}
