/// <summary>
/// Holds a WorkRunnable with its argument array and calls it with those arguments on Run; a null
/// delegate makes Run a no-op.
/// </summary>
public class WorkItem
{
    private WorkRunnable _runnable = null;
    private object[] _args = null;
    
    public WorkItem( WorkRunnable runnable, object[] args )
    {
        _runnable = runnable;
        _args = args;
    }

    public void Run()
    {
        if( _runnable != null )
        {
            _runnable( _args );
        }
    }
}
