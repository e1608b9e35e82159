/*
 * Wraps Unity's on-screen keyboard in a show, poll and hide sequence with callbacks, and provides
 * an edge-triggered toggle for key presses. ShowKeyboard stores the callbacks and opens the
 * keyboard. UpdateKeyboard must run every frame to report text changes and to fire the end
 * callback once the keyboard is done or cancelled. HideKeyboard then reads the final text and
 * drops the keyboard. All state is static, so one keyboard session is tracked at a time.
 */
using System;
using UnityEngine;

namespace LanvaNor
{
	public class InputHelpers
	{
		public enum KeyboardType
		{
			Default,
			Email
		}

		public delegate void OnEndShowKeyboard(IAsyncResult result);
		public delegate void OnKeyboardTextChanged(string text);

		static OnEndShowKeyboard onEndShowKeyboard;
		static OnKeyboardTextChanged onKeyboardTextChanged;
	    static TouchScreenKeyboard keyboard;
		static string keyboardText;

		public InputHelpers ()
		{
		}

		/// <summary>
		/// Flips toggledValue only on the update where condition turns true: over conditions true,
		/// true, false, true it flips and returns true on the first and fourth calls only.
		/// </summary>
		public static bool NoRepeatToggle (bool condition, ref bool keyPressed, ref bool toggledValue)
		{
	        if (condition) {
	            if (!keyPressed) {
	                keyPressed = true;
	                toggledValue = !toggledValue;
	                return true;
	            }
	        } else {
	            keyPressed = false;
	        }
			return false;
	    }

		public static void ShowKeyboard (KeyboardType type, string title, string description, string currentValue, OnEndShowKeyboard endCallback, object state, OnKeyboardTextChanged changeCallback)
		{
            onEndShowKeyboard = endCallback;
            onKeyboardTextChanged = changeCallback;
		    keyboardText = currentValue;
	        var keyType = TouchScreenKeyboardType.Default;
	        if (type == KeyboardType.Email) {
	            keyType = TouchScreenKeyboardType.EmailAddress;
	        }
			keyboard = TouchScreenKeyboard.Open (currentValue, keyType);
		}

		public static void UpdateKeyboard()
		{
		    if (keyboard != null && !keyboard.wasCanceled)
		    {
		        var currentText = keyboard.text;
                if (onKeyboardTextChanged != null && currentText != keyboardText)
                {
                    onKeyboardTextChanged(currentText);
                }
                keyboardText = currentText;
		    }

		    if (keyboard != null)
		    {
		        if (keyboard.done || keyboard.wasCanceled)
		        {
		            if (onEndShowKeyboard != null)
		            {
		                onEndShowKeyboard(null);
		                // Clearing the callback keeps it from firing again on later frames while
		                // the keyboard stays done.
		                onEndShowKeyboard = null;
		            }
		        }
		    }
        }

		/// <summary>
		/// Returns null when the keyboard was cancelled or none is open.
		/// </summary>
		public static string HideKeyboard (IAsyncResult result)
		{
			string resultString = null;
	        if (keyboard != null) {
	            if (!keyboard.wasCanceled) {
	                resultString = keyboard.text;
	            }
	            keyboard = null;
	        }
	        return resultString;
		}

	}
}
