/*
 * Keeps one process-wide list of running UI animations and advances them together. Callers queue
 * animations with AddAnimation, and Play, called once per frame, steps each one with a shared
 * timestamp and drops those that report they are finished. CancelAnimations strips a view's tracks
 * and drops any animation left with none.
 */
using System;
using System.Collections.Generic;

namespace FlowerGarden
{
    public class UIAnimationPlayer
    {
        public static UIAnimationPlayer Instance {
            get {
                return instance;
            }
        }

        public bool HasAnimations()
        {
            return animations.Count > 0;
        }
        
        public void AddAnimation(UIAnimation animation)
        {
            animations.Add(animation);
        }
        
        public void CancelAnimations(UIView view)
        {
            int animationCount = animations.Count;
            // Walks backwards so RemoveAt does not shift entries that are still to be visited.
            for (int i = animationCount-1; i >= 0; --i)
            {
                animations[i].CancelAnimations(view);
                if (animations[i].TrackCount < 1)
                {
                    animations.RemoveAt(i);
                }
            }
        }
        
        public bool HasFiniteAnimationFor(UIView view)
        {
            foreach (var anim in animations)
            {
                if (anim.HasFiniteTrackFor(view))
                {
                    return true;
                }
            }
            return false;
        }

        public void Play()
        {
            if (animations.Count < 1)
            {
                return;
            }
            
            var now = DateTime.Now;
            // Count is read on every pass, so animations appended during a Play call are also
            // stepped this frame; finished ones are nulled rather than removed so the indices stay
            // stable until the second loop.
            for (int i = 0; i < animations.Count; ++i)
            {
                var anim = animations[i];
                var alive = anim.Play(now);
                if (!alive)
                {
                    animations[i] = null;
                }
            }
            for (int i = animations.Count-1; i >= 0; --i)
            {
                if (animations[i] == null)
                {
                    animations.RemoveAt(i);
                }
            }
        }

        private static readonly UIAnimationPlayer instance = new UIAnimationPlayer();

        private UIAnimationPlayer() {
        }

        private List<UIAnimation> animations = new List<UIAnimation>();
    }
}
