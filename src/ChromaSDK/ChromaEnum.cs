using System;

namespace ChromaSDK
{
    /// <summary>
    /// This enum represents the device types for the Chroma SDK Object.
    /// </summary>
    [Serializable]
    public enum ChromaDeviceTypeEnum
    {
        /// <summary>
        /// Type_1D is 0 and Type_2D is 1.
        /// </summary>
        Type_1D,
        Type_2D
    }

    /// <summary>
    /// Values are implicit, so inserting a member shifts the numbers of later devices.
    /// </summary>
    [Serializable]
    public enum ChromaDevice1DEnum
    {
        ChromaLink,
        Headset,
        Mousepad,
    }

    /// <summary>
    /// This enum represents the device indexs for the Chroma SDK Object.
    /// </summary>
    [Serializable]
    public enum ChromaDevice2DEnum
    {
        Keyboard,
        Keypad,
        Mouse
    }
}
