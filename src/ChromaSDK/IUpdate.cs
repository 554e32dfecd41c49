/*
 * Declares a single parameterless Update contract for ChromaSDK types.
 */
using UnityEngine;

namespace ChromaSDK
{
    public interface IUpdate
    {
        void Update();
    }
}
