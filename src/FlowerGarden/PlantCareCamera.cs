using System;
using UnityEngine;

namespace FlowerGarden
{
	/// <summary>
	/// Input the controls the plant care camera.
	/// </summary>
	public struct PlantCareCameraInput
    {
        /// <summary>
        /// The left Right axis.
        /// </summary>
        public float m_leftRightAxis;
        
        /// <summary>
        /// The pinch delta.
        /// </summary>
        public float m_pinchDelta;
        
        /// <summary>
        /// The pinch offset.
        /// </summary>
        public Vec2 m_pinchOffset;
        
        /// <summary>
        /// The up down axis.
        /// </summary>
        public float m_upDownAxis;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PlantCareCameraInput"/> struct.
        /// </summary>
        /// <param name='parameterLess'>
        /// This is a useless parameter. It is added to make constructors work until
        /// Unity upgrades to Mono 2.10.6 or better. If you see this, then the Unity
        /// bug is fixed and you can remove this parameter.
        /// </param>
        public PlantCareCameraInput(int parameterLess)
        {
        	m_leftRightAxis = 0.0f;
        	m_pinchDelta = 0.0f;
        	m_pinchOffset = new Vec2(0.0f, 0.0f);
        	m_upDownAxis = 0.0f;
        }
    };
    
    /// <summary>
    /// The State of the plant care camera.
    /// </summary>
    public struct PlantCareCameraState
    {
        /// <summary>
        /// Position that all rays pivot around.
        /// </summary>
        public Vec4 m_lookAt;
        
        /// <summary>
        /// Distance from Plant
        /// </summary>
        public float m_dist;
        
        /// <summary>
        /// Rotation about Y axis.
        /// </summary>
        public float m_yRot;
        
        /// <summary>
        /// Elevation in radians.
        /// </summary>
        public float m_xRot;
        
        /// <summary>
        /// Two-way transform between world space and camera space.
        /// </summary>
        public Mat4 m_worldToCameraTransform;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PlantCareCameraState"/> struct.
        /// </summary>
        /// <param name='parameterLess'>
        /// This is a useless parameter. It is added to make constructors work until
        /// Unity upgrades to Mono 2.10.6 or better. If you see this, then the Unity
        /// bug is fixed and you can remove this parameter.
        /// </param>
        public PlantCareCameraState(int parameterLess)
        {
        	m_lookAt = new Vec4(0.0f, 0.0f, 0.0f, 0.0f);
        	m_dist = 1.0f;
        	m_yRot = 0.0f;
        	m_xRot = 0.0f;
        	m_worldToCameraTransform = new Mat4(Mat4.Type.Identity);
        }
    };
    
    /// <summary>
    /// Holds state needed for interpolating the camera view.
    /// </summary>
    public struct PlantCareInterpolationState
    {
        /// <summary>
        /// True if the camera is currently interpolated.
        /// </summary>
        public bool active;
        
        /// <summary>
        /// Time since last start of animation.
        /// </summary>
        public float currentTime;
        
        /// <summary>
        /// Duration of animation.
        /// </summary>
        public float duration;
        
        /// <summary>
        /// The last look at position.
        /// </summary>
        public Vec4 initialLookAt;
        
        /// <summary>
        /// The last distance.
        /// </summary>
        public float initialDist;
        
        /// <summary>
        /// The last xRot (elevation).
        /// </summary>
        public float initialxRot;
        
        /// <summary>
        /// Where we want the look at position to be.
        /// </summary>
        public Vec4 finalLookAt;
        
        /// <summary>
        /// Where we want the distance to be.
        /// </summary>
        public float finalDist;

        /// <summary>
        /// Where we want the elevation to be.
        /// </summary>
        public float finalxRot;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PlantCareInterpolationState"/> struct.
        /// </summary>
        /// <param name='parameterLess'>
        /// This is a useless parameter. It is added to make constructors work until
        /// Unity upgrades to Mono 2.10.6 or better. If you see this, then the Unity
        /// bug is fixed and you can remove this parameter.
        /// </param>
        public PlantCareInterpolationState(int parameterLess)
        {
        	active = false;
            currentTime = 0.0f;
            duration = 0.0f;
            initialLookAt = new Vec4(0.0f, 0.0f, 0.0f);
            initialDist = 0.0f;
            initialxRot = 0.0f;
            finalLookAt = new Vec4(0.0f, 0.0f, 0.0f);
            finalDist = 0.0f;
            finalxRot = 0.0f;
        }
    };
    
    /// <summary>
    /// The camera parameters.
    /// </summary>
    public struct PlantCareCameraParams
    {
        /// <summary>
        /// The speed at which the camera will rotate around lookAt.
        /// </summary>
        public float m_rotationSpeed;
        
        /// <summary>
        /// The speed at which the camera will move linearly.
        /// </summary>
        public float m_translationSpeed;
        
        /// <summary>
        /// The dolly acceleration factor.
        /// This affects the amount the camera zooms when pinching to zoom.
        /// </summary>
        public float m_dollyAccelerationFactor;
        
        /// <summary>
        /// The distance range.
        /// </summary>
        public Range m_distanceRange;
        
        /// <summary>
        /// The xRot (elevation) range. Min and max in radians.
        /// </summary>
        public Range m_xRotRange;
        
        /// <summary>
        /// The default look at position when incrementing the position.
        /// </summary>
        public Vec4 m_defaultLookAt;
        
        /// <summary>
        /// Should allow free pitch?
        /// </summary>
        public bool m_freePitch;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PlantCareCameraParams"/> struct.
        /// </summary>
        /// <param name='parameterLess'>
        /// This is a useless parameter. It is added to make constructors work until
        /// Unity upgrades to Mono 2.10.6 or better. If you see this, then the Unity
        /// bug is fixed and you can remove this parameter.
        /// </param>
        public PlantCareCameraParams(int parameterLess)
        {
        	m_rotationSpeed = 1.0f;
        	m_translationSpeed = 1.0f;
        	m_dollyAccelerationFactor = 1.0f;
        	m_distanceRange = new Range(0.01f, 100.0f);
        	m_xRotRange = new Range(0.0f, (float)(Math.PI / 2.0));
        	m_defaultLookAt = PlantCameraParams.DefaultLookAt;
        	m_freePitch = true;
        }
    }

	/// <summary>
	/// Helpers for updating the plant camera.
	/// </summary>
	public class PlantCareCameraUtils
	{
		/// <summary>
		/// Update the specified dt, state and input using the specified parameters.
		/// </summary>
		/// <param name='dt'>
		/// Time Delta.
		/// </param>
		/// <param name="state">
		/// State.
		/// </param>
		/// <param name="input">
		/// Input.
		/// </param>
		/// <param name="parameters">
		/// Parameters.
		/// </param>
		public static void Update(float dt, ref PlantCareCameraState state, PlantCareCameraInput input, PlantCareCameraParams parameters)
		{
		    // First 2 channels are a turntable
		    float turntableMag = dt * parameters.m_rotationSpeed;
		    // Horizontal swipe spins the turntable; rotation is scaled by dt so speed is per
		    // second, not per frame, and m_yRot is left unbounded.
		    state.m_yRot += turntableMag * input.m_leftRightAxis;
		    // Where the current distance sits in the range, 0 at min and 1 at max; e.g. range
		    // 0.01..100 with dist 50.005 gives 0.5. A zero-width range divides by zero.
		    float distanceNormalized = (state.m_dist - parameters.m_distanceRange.min) / (parameters.m_distanceRange.max - parameters.m_distanceRange.min);
		    if(!parameters.m_freePitch)
		    {
		        // Without free pitch, elevation follows zoom: fully zoomed in (0) gives max
		        // elevation, fully out (1) gives min, and the up/down axis is ignored.
		        state.m_xRot = Lerp.Do(parameters.m_xRotRange.max, parameters.m_xRotRange.min, distanceNormalized);
		    }
		    else
		    {
		        // Free pitch adds the vertical swipe and clamps to the range, so elevation never
		        // leaves m_xRotRange.
		        state.m_xRot = Clamp.Do(parameters.m_xRotRange.min, parameters.m_xRotRange.max, state.m_xRot + turntableMag * input.m_upDownAxis);
		    }
		
		    // Last channel is a ray cast that pinches in/out and pans the look at position
		    if(System.Math.Abs(input.m_pinchDelta) > 0.0001f)
		    {
		        // Pinch delta is scaled down by 20 before it drives the dolly.
		        float pinchDeltaNorm = input.m_pinchDelta / 20.0f;
		        // Zoom is proportional to the current distance, so each pinch changes distance by
		        // the same fraction wherever the camera is; a positive delta moves the camera
		        // closer.
		        state.m_dist -= dt * parameters.m_dollyAccelerationFactor * state.m_dist * pinchDeltaNorm;
		        // Clamping after the multiply keeps dist positive and inside the range, which the
		        // next frame's normalized distance relies on.
		        state.m_dist = Clamp.Do(parameters.m_distanceRange, state.m_dist);
		        // Only a pinch-in (positive delta) pans toward the pinch point; a pinch-out
		        // recentres instead.
		        if(input.m_pinchDelta > 0.0001f)
		        {
		            float len = Vec2.Length(input.m_pinchOffset);
		            // Skips a pinch centred on the screen (no direction to normalize) and skips
		            // panning once the camera is at minimum distance.
		            if(len > 0.0001f && distanceNormalized > 0.0001f)
		            {
		                Vec2 dir = input.m_pinchOffset / len;
		                // Pan strength grows with pinch speed; a delta of 20 gives 0.02 before dt
		                // and translation speed.
		                float magic = input.m_pinchDelta / 1000.0f;
		                float x = dir.x * magic;
		                // Screen y is flipped so the look-at moves the way the fingers appear to
		                // move.
		                float y = -dir.y * magic;
		                Mat4 rotMat;
		                // Builds the camera orientation from elevation and turntable angle so the
		                // pan runs along the camera's own right and up axes rather than world
		                // axes.
		                Mat4.Mat4Mul(out rotMat, new Mat4(Mat4.Axis.XAxis, state.m_xRot), new Mat4(Mat4.Axis.YAxis, state.m_yRot));
		                Vec4 translation = -rotMat.v0 * x + rotMat.v1 * y;
		                state.m_lookAt += dt * parameters.m_translationSpeed * translation;
		            }
		        }
		        else
		        {
		            Vec4 deltaToCenter = parameters.m_defaultLookAt - state.m_lookAt;
		            // Pinching out moves the look-at 10% of the remaining way back to the default
		            // each frame, a framerate-dependent ease, so it settles back on the plant as
		            // the view widens.
		            state.m_lookAt += deltaToCenter * 0.1f;
		        }
		    }
		}
		
		/// <summary>
		/// Interpolate the specified dt, state and interp.
		/// </summary>
		/// <param name="dt">
		/// Time Delta.
		/// </param>
		/// <param name="state">
		/// State.
		/// </param>
		/// <param name="interp">
		/// Interp.
		/// </param>
		public static void Interpolate(float dt, ref PlantCareCameraState state, ref PlantCareInterpolationState interp)
		{
		    if(!interp.active)
		    {
		        return;
		    }
		    // Time is clamped to the duration so the last frame lands exactly on the final values.
		    // A zero duration makes normalized 0/0.
		    float pos = Math.Min(interp.currentTime + dt, interp.duration);
		    float normalized = pos / interp.duration;
		
		    // Apply cubic interp for acceleration / deceleration
		    // Shift and scale the cubic curve to ensure that control points in XY spline are at desired positions
		    const float leftCutOff = 0.0f;
		    const float rightCutOff = 1.0f;
		    const float linearSlopeFactor = 2.0f;
		    const float shift = 0.5f;
		    const float scale = 0.5f;
		    // Maps 0..1 progress onto 0.5..1, the second half of the cubic curve.
		    float T = scale * normalized + shift;
		    // Rescales that half curve from 0.5..1 back to 0..1, giving outZ 0 at the start and 1
		    // at the end.
		    float outZ = linearSlopeFactor * (CubicInterp.Do(leftCutOff, rightCutOff, T) - 0.5f);
		
		    // Deactivates on the frame that reaches the end, but the final values are still
		    // written below on that same frame.
		    if(interp.currentTime + dt >= interp.duration)
		    {
		        interp.active = false;
		    }
		    interp.currentTime = pos;
		    // m_yRot is not interpolated, so the turntable angle stays where the player left it
		    // during a glide.
		    state.m_dist = CubicInterp.Do(interp.initialDist, interp.finalDist, outZ);
		    state.m_xRot = CubicInterp.Do(interp.initialxRot, interp.finalxRot, outZ);
		    state.m_lookAt.x = CubicInterp.Do(interp.initialLookAt.x, interp.finalLookAt.x, outZ);
		    state.m_lookAt.y = CubicInterp.Do(interp.initialLookAt.y, interp.finalLookAt.y, outZ);
		    state.m_lookAt.z = CubicInterp.Do(interp.initialLookAt.z, interp.finalLookAt.z, outZ);
		}
	}
}
