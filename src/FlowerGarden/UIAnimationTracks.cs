/*
 * Each struct moves one property of one view for UIAnimation. InterpolateAndSet writes a blend of
 * start and target for a cycle fraction, SetTargetValue writes the end value, and SwapValues
 * reverses the direction for auto-reverse. UIAnimation stores them as IAnimationTrack in a list,
 * so they are boxed there and calls that swap values change the stored copies.
 */
using LanvaNor;

namespace FlowerGarden

{
    // Used internally to track animation of a view
    struct UIAnimationTrackFloat : IAnimationTrack 
    {
        public UIView        view;  
        public AnimatedParam param; 
        public float         startValue;
        public float         targetValue;

        public UIView View        { get { return view; } }

        public void SetTargetValue()
        {
            view.SetValue(param, targetValue);
        }

        public void InterpolateAndSet(float t)
        {
            // t is the cycle fraction from Play, running from the start value at 0 toward the
            // target at 1.
            float newValue = Lerp.Do(startValue, targetValue, t);
            view.SetValue(param, newValue);
        }

        public void SwapValues()
        {
            // Exchanging the ends makes the next cycle interpolate back from the old target.
            float tmp = startValue;
            startValue = targetValue;
            targetValue = tmp;
        }
    }

    struct UIAnimationTrackBoolean : IAnimationTrack
    {
        public UIView        view;
        public AnimatedParam param; 
        public bool          targetValue;

        public UIView View        { get { return view; } }

        public void SetTargetValue()
        {             
            view.SetValue(param, targetValue);
        }

        /// <summary>
        /// Between cycle ends the value is left alone; it changes only through SetTargetValue or
        /// SwapValues.
        /// </summary>
        public void InterpolateAndSet(float t)
        {
            // No obvious interpolant
        }

        public void SwapValues()
        {
            // Writes the current target and then flips it. Starting from a target of true,
            // auto-reverse writes true, then false, then true at successive cycle ends.
            SetTargetValue();
            targetValue = ! targetValue;
        }
    }

    struct UIAnimationTrackVector2 : IAnimationTrack
    {
        public UIView        view;
        public AnimatedParam param; 
        public Vec2          startValue;
        public Vec2          targetValue;

        public UIView View        { get { return view; } }

        public void SetTargetValue()
        {
            view.SetValue(param, targetValue);
        }

        public void InterpolateAndSet(float t)
        {
            Vec2 newValue = Lerp.Do(startValue, targetValue, t);
            view.SetValue(param, newValue);
        }

        public void SwapValues()
        {
            // Same exchange as the float track, for both components at once.
            Vec2 tmp = startValue;
            startValue = targetValue;
            targetValue = tmp;
        }
    }

    struct UIAnimationTrackMatrix : IAnimationTrack
    {
        public UIView        view;
        public AnimatedParam param; 
        public Mat4          startValue;
        public Mat4          targetValue;

        public UIView View        { get { return view; } }

        public void SetTargetValue()
        {
            view.SetValue(param, targetValue);
        }

        public void InterpolateAndSet(float t)
        {
            Mat4 newValue = Lerp.Do(startValue, targetValue, t);
            view.SetValue(param, newValue);
        }

        public void SwapValues()
        {
            // Swapping whole matrices reverses the next cycle's blend direction.
            Mat4 tmp = startValue;
            startValue = targetValue;
            targetValue = tmp;
        }
    }

    struct UIAnimationTrackRect : IAnimationTrack
    {
        public UIView        view;
        public AnimatedParam param; 
        public Rect          startValue;
        public Rect          targetValue;

        public UIView View        { get { return view; } }

        public void SetTargetValue()
        {
            view.SetValue(param, targetValue);
        }

        public void InterpolateAndSet(float t)
        {
            Rect newValue = Lerp.Do(startValue, targetValue, t);
            view.SetValue(param, newValue);
        }

        public void SwapValues()
        {
            // Swapping whole rectangles reverses the next cycle's blend direction.
            Rect tmp = startValue;
            startValue = targetValue;
            targetValue = tmp;
        }
    }
}
