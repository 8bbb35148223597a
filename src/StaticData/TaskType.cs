/*
 * Names task kinds: None is 0 and Build is 1.
 */
namespace StaticData
{
    public enum TaskType
    {
        None,
        Build
    }
}
