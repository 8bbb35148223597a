// Stand-in for the Facebook SDK for Unity (Facebook.Unity.ILoginResult).
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
