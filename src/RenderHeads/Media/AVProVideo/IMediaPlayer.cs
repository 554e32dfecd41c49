/*
 * Contract for a media player, with hooks to enable, update and render it.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
	public interface IMediaPlayer
	{
        void OnEnable();

		void Update();

		void Render();
	}
}
