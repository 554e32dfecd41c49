using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
	public interface IMediaProducer
	{
		// Textures
		int GetTextureCount();										// Return number of textures available
		/// <summary>
		/// Index must be below GetTextureCount().
		/// </summary>
		Texture GetTexture(int index = 0);							// Indexed from 0
		int GetTextureFrameCount();									// Frame number for that particular texture
		long GetTextureTimeStamp();									// Time stamp for that particular texture
		/// <summary>
		/// True when the texture's rows are stored upside down relative to Unity's convention.
		/// </summary>
		bool RequiresVerticalFlip();
	}
}
