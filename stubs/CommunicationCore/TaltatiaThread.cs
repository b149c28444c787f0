// Stand-in for the maker's ISTaltatia.Loader.CommunicationCore library, written from the App's callers.
namespace ISTaltatia.Loader.CommunicationCore;

/// <summary>
/// A named thread: a thin wrapper over System.Threading.Thread.
/// </summary>
public class TaltatiaThread
{
    private readonly Thread thread;

    public TaltatiaThread(ThreadStart start, string name)
    {
        thread = new Thread(start) { Name = name };
    }

    public bool IsBackground
    {
        get => thread.IsBackground;
        set => thread.IsBackground = value;
    }

    public ThreadPriority Priority
    {
        get => thread.Priority;
        set => thread.Priority = value;
    }

    public void Start() => thread.Start();
}
