// Stand-in for PCLStorage (not served here): the options that the app passes.
namespace PCLStorage
{
    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public enum CreationCollisionOption
    {
        ReplaceExisting,
        OpenIfExists
    }

    public enum NameCollisionOption
    {
        FailIfExists
    }
}
