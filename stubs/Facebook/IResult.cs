// Stand-in for the Facebook SDK for Unity (Facebook.Unity.IResult).
namespace Facebook.Unity
{
    public interface IResult
    {
        string RawResult { get; }
    }
}
