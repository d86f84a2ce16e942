// Stand-in for the audio toolkit's AudioController: records what is played and counts a sound as playing for a fixed time.
using System.Collections.Generic;
using UnityEngine;

public class AudioObject
{
    public string audioID;
}

public static class AudioController
{
    public static float DefaultLength = 0.3f;
    public static readonly List<string> Played = new List<string>();
    private static readonly Dictionary<string, float> starts = new Dictionary<string, float>();
    private static readonly Dictionary<string, float> ends = new Dictionary<string, float>();

    public static AudioObject Play(string audioID)
    {
        return Play(audioID, 1f);
    }

    public static AudioObject Play(string audioID, float volume, float delay = 0f, float startTime = 0f)
    {
        Played.Add(audioID);
        starts[audioID] = Time.time;
        // Every sound counts as playing for DefaultLength after its delay, whatever its clip, and
        // volume and startTime are ignored; the toolkit plays the real clip for its length.
        ends[audioID] = Time.time + delay + DefaultLength;
        return new AudioObject { audioID = audioID };
    }

    public static bool IsPlaying(string audioID)
    {
        float start, end;
        float now = Time.time;
        return starts.TryGetValue(audioID, out start) && ends.TryGetValue(audioID, out end) && start <= now && now < end;
    }
}
