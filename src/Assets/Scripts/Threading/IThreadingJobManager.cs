/// <summary>
/// Contract of two parameterless void calls, PreLoad and WaitLoadAndApply, neither of which returns
/// a result.
/// </summary>
public interface IThreadingJobManager
{
    void PreLoad();
    void WaitLoadAndApply();
}
