using System;
using System.Collections.Generic;
using System.IO;

namespace FlowerGarden
{
	/// <summary>
	/// Secure-store stand-in: string values by string key, kept on disk in Keychain.bin through
	/// SerializationUtils like the other saves, so purchases, credits and unlocks outlive the game
	/// state.
	/// </summary>
	public class Keychain : IReadFromStream, IWriteToStream
	{
		public static uint KeychainDataType = MakeFourCc.Do('f', 'g', 'k', 'c');
		public Dictionary<string, string> m_values = new Dictionary<string, string>();

		/// <summary>
		/// A count, then each key and value in turn.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(m_values.Count);
			foreach (KeyValuePair<string, string> pair in m_values) {
				writer.Write(pair.Key);
				writer.Write(pair.Value);
			}
		}

		public void Read(BinaryReader reader)
		{
			m_values.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++) {
				string key = reader.ReadString();
				m_values[key] = reader.ReadString();
			}
		}
	}

	public class KeychainUtils
	{
		private static Keychain s_keychain;

		/// <summary>
		/// The keychain is read from disk on first use; a missing or unreadable file gives an empty one.
		/// </summary>
		private static Keychain GetKeychain()
		{
			if ( s_keychain == null ) {
				Keychain keychain = new Keychain();
				if ( !SerializationUtils.LoadKeychain(ref keychain) ) {
					keychain = new Keychain();
				}
				s_keychain = keychain;
			}
			return s_keychain;
		}

		/// <summary>
		/// Stores the value under the key and saves the keychain at once.
		/// </summary>
		public static void SetKey(string value, string key)
		{
			Keychain keychain = GetKeychain();
			keychain.m_values[key] = value;
			SerializationUtils.SaveKeychain(keychain);
		}

		/// <summary>
		/// Returns null where the key is absent.
		/// </summary>
		public static string GetKey(string key)
		{
			string value;
			if ( GetKeychain().m_values.TryGetValue(key, out value) ) {
				return value;
			}
			return null;
		}

		/// <summary>
		/// Returns 0 where the key is absent or its value is not a number.
		/// </summary>
		public static int GetKeyInt(string key)
		{
			int value = 0;
			int.TryParse(GetKey(key), out value);
			return value;
		}
	}
}
