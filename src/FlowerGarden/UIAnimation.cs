/*
 * Collects tracks, each moving one property of one UIView from a start value to a target, and
 * plays them together over a single duration. CommitAnimations fixes the start time, including the
 * delay, and hands the animation to UIAnimationPlayer. Play returns true while the animation runs
 * and false once it has finished. It handles repeats and auto-reverse by moving the start time
 * forward one duration at a time, then interpolates every track by the fraction of the current
 * cycle. When the final cycle ends, it snaps each track to its target and runs the stop callback
 * with the stored context.
 */
using System;
using System.Collections.Generic;

namespace FlowerGarden
{
    public class UIAnimation
    {
        /// <summary>
        /// Called once when the animation ends, with the context object given to the constructor.
        /// </summary>
        public delegate void AnimationDidStopSelector(object context);
	
        public UIAnimation()
        {
        }
	
        public UIAnimation(object context)
        {
            this.context = context;
        }
		
        /// <summary>
        /// Tracks in the order added; Play applies them in that order.
        /// </summary>
        private List<IAnimationTrack> tracks = new List<IAnimationTrack>();

        public int TrackCount {
            get {
                return tracks.Count;
            }
        }
	
        public void SetAnimationDuration(float duration)
        {
            this.duration = duration;
        }
	
        public void SetAnimationDelay(float delay)
        {
            this.delay = delay;
        }
	
        public void SetAnimationCurve(UIViewAnimationCurve curve)
        {
        }

        public void SetAnimationDidStopSelector(AnimationDidStopSelector callback)
        {
            animStoppedCallback = callback;
        }
	
        public void SetAnimationRepeatAutoreverses(bool autoReverse)
        {
            this.autoReverse = autoReverse;
        }
	
        public void SetAnimationRepeatCount(int count)
        {
            // 0, the default, plays once; n adds n more cycles; -1 repeats without end, because
            // Play never decrements it.
            repeatCount = count;
        }
        
        public void AddParameter(UIView view, AnimatedParam param, float targetValue)
        {
            var track = new UIAnimationTrackFloat();
            track.view = view;
            track.param = param;
            track.targetValue = targetValue;
            // The start value is read from the view now, not when playback begins, so changes made
            // to the view during the delay are overwritten by the first interpolated frame.
            track.startValue = view.GetValueFloat(param);
            tracks.Add(track);
        }
        
        public void AddParameter(UIView view, AnimatedParam param, bool targetValue)
        {
            var track = new UIAnimationTrackBoolean();
            track.view = view;
            track.param = param;
            track.targetValue = targetValue;
            // Boolean tracks keep no start value; the view changes only at the end of a cycle or
            // when the animation finishes.
            tracks.Add(track);
        }
        
        public void AddParameter(UIView view, AnimatedParam param, Vec2 targetValue)
        {
            var track = new UIAnimationTrackVector2();
            track.view = view;
            track.param = param;
            track.targetValue = targetValue;
            track.startValue = view.GetValueVector2(param);
            tracks.Add(track);
        }
        
        public void AddParameter(UIView view, AnimatedParam param, Mat4 targetValue)
        {
            var track = new UIAnimationTrackMatrix();
            track.view = view;
            track.param = param;
            track.targetValue = targetValue;
            track.startValue = view.GetValueMatrix(param);
            tracks.Add(track);
        }
        
        /// <summary>
        /// Takes the start matrix from the caller instead of reading it from the view.
        /// </summary>
        public void AddParameter(UIView view, AnimatedParam param, Mat4 startValue, Mat4 targetValue)
        {
            var track = new UIAnimationTrackMatrix();
            track.view = view;
            track.param = param;
            track.targetValue = targetValue;
            track.startValue = startValue;
            tracks.Add(track);
        }
        
        public void AddParameter(UIView view, AnimatedParam param, Rect targetValue)
        {
            var track = new UIAnimationTrackRect();
            track.view = view;
            track.param = param;
            track.targetValue = targetValue;
            track.startValue = view.GetValueRect(param);
            tracks.Add(track);
        }
	
        public void CommitAnimations()
        {
            // The delay is folded into startTime, so Play sees zero or negative elapsed time until
            // the delay has passed.
            startTime = DateTime.Now.AddSeconds(delay);
            UIAnimationPlayer.Instance.AddAnimation(this);
        }

        public void CancelAnimations(UIView view)
        {
            int trackCount = tracks.Count;
            // Walking backward keeps the indices of tracks not yet visited valid while RemoveAt
            // shifts later ones.
            for (int i = trackCount-1; i >= 0; --i)
            {
                if (tracks[i].View == view)
                {
                    tracks.RemoveAt(i);
                }
            }
        }

        public bool Play(DateTime now)
        {
            float dt = (float)(now - startTime).TotalSeconds;
            
            // Still in the delay, so nothing is applied yet.
            if (dt <= 0)
            {
                return true;
            }
            
            // Consumes whole cycles. With duration 0.3, repeatCount 2 and dt 0.7, two passes leave
            // repeatCount 0 and dt 0.1, so lambda below is about 0.33.
            while (dt >= duration)
            {
                if (repeatCount == 0)
                {
                    // Final cycle done: the tracks jump to their targets so the view ends exactly
                    // there.
                    foreach (var track in tracks)
                    {
                        track.SetTargetValue();
                    }
                    if (animStoppedCallback != null)
                    {
                        // An exception from the callback is caught, so Play still returns false
                        // and the animation counts as finished.
                        try
                        {
                            animStoppedCallback(context);
                        }
                        catch (Exception ex)
                        {
                            string message = ex.Message;
                        }
                    }
                    return false;
                }
                if (repeatCount != -1)
                {
                    repeatCount--;
                }
                startTime = startTime.AddSeconds(duration);
                dt -= duration;
                // Auto-reverse swaps each track's ends, so the next cycle runs back toward the
                // former start.
                if (autoReverse)
                {
                    foreach (var track in tracks)
                    {
                        track.SwapValues();
                    }
                }
            }
            
            // Fraction of the current cycle in [0, 1); for example, 0.15 seconds into a 0.3 second
            // cycle gives 0.5.
            float lambda = dt / duration;
            foreach (var track in tracks)
            {
                track.InterpolateAndSet(lambda);
            }
            
            return true;
        }
        
        public bool HasFiniteTrackFor(UIView view)
        {
            foreach (var track in tracks)
            {
                // True if any track drives the view and the animation does not repeat forever
                // (repeatCount is not -1).
                if (track.View == view && repeatCount != -1)
                {
                    return true;
                }
            }
            return false;
        }
        
        // helpers
        public static void PerformSelector(AnimationDidStopSelector callback, float afterDelay)
        {
            // An animation with no tracks only waits afterDelay seconds, then calls back once with
            // a null context.
            var anim = new UIAnimation();
            anim.SetAnimationDuration(afterDelay);
            anim.SetAnimationDidStopSelector(callback);
            anim.CommitAnimations();
        }
        
        private float duration;
        private float delay;		
        private DateTime startTime;
        private AnimationDidStopSelector animStoppedCallback;
        private object context;
        private bool autoReverse;
        private int repeatCount;
    }
}
