/*
 * Contract for loading SRT subtitle data and reading back the current subtitle index and text.
 */
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
	public interface IMediaSubtitles
	{
		bool LoadSubtitlesSRT(string data);
		int GetSubtitleIndex();
		string GetSubtitleText();
	}
}
