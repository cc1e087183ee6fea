using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

#if UNITY_EDITOR
[RequireComponent(typeof(PlayableDirector))]
#endif

public class BgPopulateTimelineAssetsRecordList : MonoBehaviour
{
    private GameObject timelineAssetGO;
    public GameObject parentObject;
    private List<IMarker> markers;

    public void CreateBindingList()
    {
        markers = new List<IMarker>();

        if (GetComponent<PlayableDirector>() && GetComponent<PlayableDirector>().playableAsset != null)
        {
            var playableDirector = GetComponent<PlayableDirector>();
            var playableAsset = GetComponent<PlayableDirector>().playableAsset;

            timelineAssetGO = new GameObject(playableAsset.name + "_Timeline_Asset");
            timelineAssetGO.transform.SetParent(parentObject.transform);
            timelineAssetGO.AddComponent<BgTimelineAssetRecordList>();
            timelineAssetGO.GetComponent<BgTimelineAssetRecordList>().playableDirector = playableDirector;
            timelineAssetGO.GetComponent<BgTimelineAssetRecordList>().playableAsset = playableAsset;
            timelineAssetGO.GetComponent<BgTimelineAssetRecordList>().trackList = new List<GameObject>();
            timelineAssetGO.GetComponent<BgTimelineAssetRecordList>().signalAssets = new List<SignalAsset>();

            var timeline = (TimelineAsset)playableDirector.playableAsset;

            for (int i = 0; i < timeline.outputTrackCount; i++)
            {
                var track = timeline.GetOutputTrack(i);

                if (track.name.Contains("Animation") || track.name.Contains("Signal") || track.name.Contains("Audio"))
                {
                    var binding = playableDirector.GetGenericBinding(track);
                    var trackObjectBinding = binding != null ? GameObject.Find(binding.name) : null;

                    timelineAssetGO.GetComponent<BgTimelineAssetRecordList>().trackList.Add(trackObjectBinding);
                    if (track.name.Contains("Signal"))
                    {
                        var signalTrack = (SignalTrack)timeline.GetOutputTrack(i);
                        markers = signalTrack.GetMarkers().ToList();
                        markers.Sort(delegate (IMarker x, IMarker y) { return x.time.CompareTo(y.time); });
                    }
                }
            }

            for (int i = 0; i < markers.Count; i++)
            {
                var markerz = (SignalEmitter)markers[i];
                timelineAssetGO.GetComponent<BgTimelineAssetRecordList>().signalAssets.Add(markerz.asset);
            }
        }
    }

    public Transform GetTransformBinding(PlayableDirector director, TrackAsset track)
    {
        if (director == null)
        {
            return null;
        }

        var binding = director.GetGenericBinding(track);
        if (binding is Component)
        {
            return ((Component)binding).transform;
        }

        if (binding is GameObject)
        {
            return ((GameObject)binding).transform;
        }

        return null;
    }
}
