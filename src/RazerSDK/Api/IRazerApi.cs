/*
 * Contract for getting and posting Chroma SDK data, each call returning a response model.
 */
using RazerSDK.ChromaPackage.Model;

namespace RazerSDK.Api {
    public interface IRazerApi {
        GetChromaSdkResponse GetChromaSdk();
        PostChromaSdkResponse PostChromaSdk(ChromaSdkInput baseInput);
    }
}
