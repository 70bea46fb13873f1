// Stand-in for the Spine runtime's AnimationState/TrackEntry (plug-in not shipped here): tracks of queued entries timed on the frame clock; no pose is applied.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationStateData
    {
        public SkeletonData SkeletonData { get; }
        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
    }

    public class TrackEntry
    {
        public Animation animation;
        public float trackTime, timeScale = 1f, delay;
        public bool loop;
        internal int trackIndex;
        internal float trackLast;
        internal bool completedOnce;
        internal TrackEntry next;

        public Animation Animation => animation;
        public int TrackIndex => trackIndex;
        public float TrackTime { get => trackTime; set => trackTime = value; }
        public float TimeScale { get => timeScale; set => timeScale = value; }
        public bool Loop { get => loop; set => loop = value; }
        // For a queued entry: its start time on the previous entry's track time.
        public float Delay { get => delay; set => delay = value; }
        public TrackEntry Next => next;
        public float AnimationTime => animation.duration <= 0 ? 0 : loop ? trackTime % animation.duration : System.Math.Min(trackTime, animation.duration);
        public bool IsComplete => trackTime >= animation.duration;

        /// <summary>
        /// Only these three entry events exist here; the runtime's TrackEntry also has Interrupt,
        /// Dispose and Event.
        /// </summary>
        public event AnimationState.TrackEntryDelegate Start, End, Complete;
        internal void OnStart() => Start?.Invoke(this);
        internal void OnEnd() => End?.Invoke(this);
        internal void OnComplete() => Complete?.Invoke(this);
        public override string ToString() => animation?.name ?? "<none>";
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public event TrackEntryDelegate Start, End, Complete;
        public float TimeScale { get; set; } = 1f;
        public AnimationStateData Data { get; }
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data) { Data = data; }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
            => SetAnimation(trackIndex, Data.SkeletonData.FindAnimation(animationName), loop);
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            var e = new TrackEntry { animation = animation, loop = loop, trackIndex = trackIndex };
            SetCurrent(trackIndex, e);
            return e;
        }

        // Queued after the last entry of the track. delay <= 0: counted from that entry's end (next loop end if looping).
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
            => AddAnimation(trackIndex, Data.SkeletonData.FindAnimation(animationName), loop, delay);
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                var first = new TrackEntry { animation = animation, loop = loop, trackIndex = trackIndex, delay = System.Math.Max(delay, 0) };
                SetCurrent(trackIndex, first);
                return first;
            }
            while (last.next != null) last = last.next;
            if (delay <= 0)
            {
                float d = last.animation.duration;
                // No mix duration is subtracted here, and a finished non-looping entry adds its
                // duration even when its track time has run past it; the runtime adds the larger
                // of the two and then subtracts the mix.
                delay += last.loop && d > 0 ? d * (1 + (int)(last.trackTime / d)) : d;
            }
            var e = new TrackEntry { animation = animation, loop = loop, trackIndex = trackIndex, delay = delay };
            last.next = e;
            return e;
        }

        public void ClearTrack(int trackIndex)
        {
            var cur = GetCurrent(trackIndex);
            if (cur == null) return;
            tracks[trackIndex] = null;
            FireEnd(cur);
        }
        public void ClearTracks() { for (int i = 0; i < tracks.Count; i++) ClearTrack(i); }

        void SetCurrent(int index, TrackEntry e)
        {
            while (tracks.Count <= index) tracks.Add(null);
            var old = tracks[index];
            tracks[index] = e;
            if (old != null) FireEnd(old);
            if (tracks[index] == e) { e.OnStart(); Start?.Invoke(e); }
        }
        void FireEnd(TrackEntry e) { e.OnEnd(); End?.Invoke(e); }

        // Advances every track: Complete each time the animation's end is passed (each loop), then the queued entry takes over.
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                var e = tracks[i];
                if (e == null) continue;
                float d = delta * e.timeScale;
                if (e.delay > 0 && e.trackTime == 0 && e.trackLast == 0)
                {
                    e.delay -= d;
                    if (e.delay > 0) continue;
                    d = -e.delay; e.delay = 0;
                }
                e.trackTime += d;
                float dur = e.animation.duration;
                int completes;
                if (e.loop) completes = dur > 0 ? System.Math.Max(0, (int)(e.trackTime / dur) - (int)(e.trackLast / dur)) : 1;
                else completes = !e.completedOnce && e.trackTime >= dur ? 1 : 0;
                if (completes > 0) e.completedOnce = true;
                e.trackLast = e.trackTime;
                // Complete is raised from Update here; the runtime queues it while Apply poses the
                // skeleton.
                for (int k = 0; k < completes && tracks[i] == e; k++) { e.OnComplete(); if (tracks[i] == e) Complete?.Invoke(e); }
                if (tracks[i] != e) continue;
                var n = e.next;
                if (n != null && e.trackTime >= n.delay)
                {
                    n.trackTime = e.trackTime - n.delay;
                    n.delay = 0;
                    SetCurrent(i, n);
                }
            }
        }

        /// <summary>
        /// Always true here, even with no track set; the runtime returns whether any track was
        /// applied.
        /// </summary>
        public bool Apply(Skeleton skeleton) => true;   // no pose to apply
    }
}
