// Stand-in for the Razer Chroma REST client model: the types src/RazerSDK/Api/IRazerApi.cs names.
namespace RazerSDK.ChromaPackage.Model
{
    public class GetChromaSdkResponse
    {
    }

    public class PostChromaSdkResponse
    {
    }

    public class ChromaSdkInput
    {
    }
}
