using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
	/// <summary>
	/// Loads assets from the engine's Resources folder, under RootDirectory: "Default" with root
	/// "Content" is Resources.Load("Content/Default"). Missing content gives null instead of
	/// throwing. Loaded assets are kept, so asking twice gives the same object until Unload.
	/// </summary>
	public class ContentManager
	{
		readonly Dictionary<string, object> loadedAssets = new Dictionary<string, object>();

		public ContentManager(IServiceProvider serviceProvider)
			: this(serviceProvider, "")
		{
		}

		public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
		{
			RootDirectory = rootDirectory;
		}

		public string RootDirectory { get; set; }

		/// <summary>
		/// Supports Texture2D (an engine texture), SpriteFont (an XML font description, whose atlas
		/// is loaded by texture name), SoundEffect and Song (engine audio clips).
		/// </summary>
		public virtual T Load<T>(string assetName)
		{
			string path = string.IsNullOrEmpty(RootDirectory) ? assetName : RootDirectory + "/" + assetName;
			path = path.Replace("\\", "/");

			object asset;
			if (loadedAssets.TryGetValue(path, out asset) && asset is T)
			{
				// A texture disposed through the renderer has lost its engine texture; load it anew.
				var texture = asset as Texture2D;
				if (texture == null || texture.UnityTexture != null)
				{
					return (T)asset;
				}
			}

			asset = ReadAsset(typeof(T), path);
			if (asset == null)
			{
				return default(T);
			}
			loadedAssets[path] = asset;
			return (T)asset;
		}

		object ReadAsset(Type type, string path)
		{
			if (type == typeof(Texture2D))
			{
				var unityTexture = UnityEngine.Resources.Load(path, typeof(UnityEngine.Texture2D)) as UnityEngine.Texture2D;
				return unityTexture != null ? new Texture2D(unityTexture) : null;
			}
			if (type == typeof(SpriteFont))
			{
				var textAsset = UnityEngine.Resources.Load(path, typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;
				if (textAsset == null)
				{
					return null;
				}
				var doc = new System.Xml.XmlDocument();
				doc.LoadXml(textAsset.text);
				return new SpriteFont(doc);
			}
			if (type == typeof(SoundEffect))
			{
				var clip = UnityEngine.Resources.Load(path, typeof(UnityEngine.AudioClip)) as UnityEngine.AudioClip;
				return clip != null ? new SoundEffect(clip) : null;
			}
			if (type == typeof(Song))
			{
				var clip = UnityEngine.Resources.Load(path, typeof(UnityEngine.AudioClip)) as UnityEngine.AudioClip;
				return clip != null ? new Song { Clip = clip } : null;
			}
			throw new NotSupportedException("ContentManager cannot load " + type.Name + ": " + path);
		}

		/// <summary>
		/// Disposes every loaded asset and forgets them.
		/// </summary>
		public virtual void Unload()
		{
			foreach (object asset in loadedAssets.Values)
			{
				var disposable = asset as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			loadedAssets.Clear();
		}
	}
}
