// The editor's part of track building: a random track from the piece settings, saved as a
// descriptor (RoadBuilder in edit mode, then SaveTrack).
using System;

namespace Example
{
	public static class TrackEditor
	{
		public static string Run(string name)
		{
			throw new NotImplementedException();
		}
	}
}
