/*
 * Binds the director's timeline tracks to scene objects and mutes or unmutes its audio tracks from
 * the sound setting. BindTimelineTracks gives each animation or signal output, in output order,
 * the next entry of trackList. For a signal output it calls Bind, which uses the shared trackID to
 * find that same signal track and assigns signalAssets to its markers in time order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;


public class BgTimelineAssetRecordList : MonoBehaviour
{
	public PlayableDirector playableDirector;
	public PlayableAsset playableAsset;

	public List<GameObject> trackList;

	int trackID = 0;

	[Space(10)]
	public List<SignalAsset> signalAssets;

	public void BindTimelineTracks()
    {
		trackID = 0;
		TimelineAsset timelineAsset = (TimelineAsset)playableDirector.playableAsset;

		foreach (PlayableBinding output in timelineAsset.outputs)
        {
			if (output.streamName.Contains("Animation Track") || output.streamName.Contains("Signal Track"))
            {
				UnityEngine.Object track = output.sourceObject;
				// trackList needs one entry per animation or signal output, in the same order as
				// the timeline outputs.
				playableDirector.SetGenericBinding(track, trackList[trackID]);
				if (output.streamName.Contains("Signal Track"))
                {
					// Called before trackID is incremented, so Bind's index still points at this
					// signal track.
					Bind();
                }

				trackID++;
			}
		}

        if (!SoundManager.soundOn)
        {
			for (int i = 0; i < timelineAsset.outputTrackCount; i++)
			{
				// Audio tracks are found by their ToString text, and the graph is rebuilt after
				// each mute change so playback picks it up.
				if (timelineAsset.GetOutputTrack(i).ToString().Contains("Audio Track"))
                {
					timelineAsset.GetOutputTrack(i).muted = true;
					playableDirector.RebuildGraph();
				}
            }
        }
        else
        {
			for (int i = 0; i < timelineAsset.outputTrackCount; i++)
			{
				if (timelineAsset.GetOutputTrack(i).ToString().Contains("Audio Track"))
				{
					timelineAsset.GetOutputTrack(i).muted = false;
					playableDirector.RebuildGraph();
				}
			}
		}
	}

	public void Bind()
    {
		TimelineAsset timelineAsset = (TimelineAsset)playableDirector.playableAsset;
		bool hasMarkerTrack = false;
		int bindingIndex = 0;
		SignalTrack signalReceiver = null;

		foreach (PlayableBinding output in timelineAsset.outputs)
		{
			if (output.streamName == "Markers")
            {
				hasMarkerTrack = true;
			}

			// trackID counts only animation and signal outputs, so the same outputs are counted here.
			if (output.streamName.Contains("Animation Track") || output.streamName.Contains("Signal Track"))
			{
				if (bindingIndex == trackID)
				{
					signalReceiver = (SignalTrack)output.sourceObject;
				}
				bindingIndex++;
			}
		}

		List<IMarker> lessons = signalReceiver.GetMarkers().ToList();

		// Markers are sorted by time so the first signal asset goes to the earliest marker.
		lessons.Sort(delegate (IMarker x, IMarker y)
		{
			return x.time.CompareTo(y.time);
		});

		int assetIndex = 0;

		for (int i = 0; i < lessons.Count; i++)
		{
			((SignalEmitter)lessons[i]).asset = signalAssets[assetIndex];
			assetIndex++;
			// The post-increment inside Clamp is discarded by the assignment, so the index grows
			// by one and stops at the last asset. With 3 assets and 5 markers, the markers get
			// assets 0, 1, 2, 2, 2.
			assetIndex = Mathf.Clamp(assetIndex++, 0, signalAssets.Count - 1);
		}
	}
}
