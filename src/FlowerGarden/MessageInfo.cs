/*
 * Holds the content and display options of one message: title, body, date and sound flags, a
 * delay, a context number and a MessageDelegate.
 */
using LanvaNor;

namespace FlowerGarden
{
    public class MessageInfo
    {
        /// <summary>
        /// Both constructors leave sound on, the delay at 0 and the context at 0.
        /// </summary>
        public MessageInfo()
        {
            m_title = null;
            m_message = null;
            m_displayDate = false;
            m_playSound = true;
            m_sound = null;
            m_delay = 0.0f;
            m_parent = null;
            m_context = 0;
            m_delegate = null;
        }

        public MessageInfo(string title, string msg)
        {
            m_title = title;
            m_message = msg;
            m_displayDate = false;
            m_playSound = true;
            m_sound = null;
            m_delay = 0.0f;
            m_parent = null;
            m_context = 0;
            m_delegate = null;
        }

        /// <summary>
        /// Clears the text, sound, parent and delay; m_playSound, m_context and m_delegate keep
        /// their values.
        /// </summary>
        public void Destroy()
        {
            m_title = null;
            m_message = null;
            m_displayDate = false;
            m_delay = 0.0f;
            m_sound = null;
            m_parent = null;
        }

        public string m_title;
        public string m_message;

        public bool m_displayDate;
        public bool m_playSound;
        Sound m_sound; // the explanation sound, not necessarily the TTS nor react sound
        public float m_delay;
        UIView m_parent;
        public int m_context;
        public MessageDelegate m_delegate;

        
    }
}
