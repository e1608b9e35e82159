/*
 * Handles touch input while a plant tag is selected. A touch that starts and ends within the tag's
 * on-screen area flips it. Any other release, or the back button, deselects the tag, returns the
 * controller to normal touch mode and plays the item-down sound. Other touch events are ignored.
 */
using UnityEngine;

namespace FlowerGarden
{
    public class TagTouchHandler : ITouchHandler
    {
        private PlantTag m_tag;
        private PlantCareViewController m_controller;
        private AudioSystem m_audioSystem;
        private Resources m_resources;

        public TagTouchHandler(PlantTag tag, PlantCareViewController controller,
                               AudioSystem audio, Resources resources)
        {
            m_tag = tag;
            m_controller = controller;
            m_audioSystem = audio;
            m_resources = resources;
        }

        public void TouchBegan(SingleTouchEvent touchEvent)
        {
        }

        public void TouchMoved(SingleTouchEvent touchEvent)
        {
        }

        public void TouchEnded(SingleTouchEvent touchEvent)
        {
            // Both the release point and the start point are converted using the screen height so
            // they can be tested against tagRegion.
            Vec2 curPos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_pos, DeviceParams.ScreenHeight);
            Vec2 startPos = TouchEventUtils.TransformUIToOGLSpace(touchEvent.m_startPos, DeviceParams.ScreenHeight);
            
            Rect tagRegion;
            // The hit area is centered on the tag's final position, and its size is scaled by
            // ScreenScaleMin so it tracks the device's screen size.
            Rect.RectAtCenter(
                out tagRegion,
                PlantTagUtils.GetTagFinalDestPos(),
                PlantTagParams.FinalDestWidth * DeviceParams.ScreenScaleMin,
                PlantTagParams.FinalDestHeight * DeviceParams.ScreenScaleMin);
				
			// Both ends must lie inside: a drag that starts on the tag and ends outside it, or the
			// reverse, exits tag mode instead of flipping.
			if (Rect.Contains(tagRegion, curPos) && Rect.Contains(tagRegion, startPos))
            {
                m_tag.Flip();
            }
            else
            {
                ExitTagMode();
            }
        }

        private void ExitTagMode()
        {
			m_tag.Deselect();
			m_controller.SetTouchMode(PlantCareTouchMode.Normal);

			AudioSystemUtils.Play(m_resources.m_sounds[(int)SoundId.ItemDown], SoundInfo.SoundInfos[(int)SoundId.ItemDown].volume, Vec2.Zero, m_audioSystem);
		}

        public void TouchCancelled(SingleTouchEvent touchEvent)
        {
        }

        public void TwoTouchBegan(TwoTouchEvent touchEvent)
        {
        }

        public void TwoTouchMoved(TwoTouchEvent touchEvent)
        {
        }

        public void TwoTouchEnded(TwoTouchEvent touchEvent)
        {
        }

        public void Shake(float timestamp)
        {
        }

        public void BackButton()
        {
            ExitTagMode();
        }
    }
}
