using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Base class of the game. The engine script drives it instead of a run loop: it sets
	/// GraphicsDevice, calls DoInitialize once, then each frame DoUpdate and DoDraw with a GameTime.
	/// </summary>
	public class Game
	{
		readonly GameServiceContainer services = new GameServiceContainer();
		ContentManager content;
		bool initialized;
		bool exitRequested;

		public Game()
		{
			content = new ContentManager(services);
			TargetElapsedTime = TimeSpan.FromTicks(166667);
			InactiveSleepTime = TimeSpan.FromSeconds(0.02);
		}

		public ContentManager Content
		{
			get { return content; }
		}

		/// <summary>
		/// The device that draws for this game; the engine script creates it (it needs the scene
		/// and a DrawQueue) and sets it before DoInitialize.
		/// </summary>
		public GraphicsDevice GraphicsDevice { get; set; }

		public GameServiceContainer Services { get { return services; } }

		public TimeSpan TargetElapsedTime { get; set; }

		public TimeSpan InactiveSleepTime { get; set; }

		/// <summary>
		/// Asks the engine to quit (once). The engine then sends the script its quit message,
		/// which is where the game saves.
		/// </summary>
		public void Exit()
		{
			if (exitRequested)
			{
				return;
			}
			exitRequested = true;
			UnityEngine.Application.Quit();
		}

		/// <summary>
		/// Runs Initialize once (which loads content); later calls do nothing.
		/// </summary>
		public void DoInitialize()
		{
			if (initialized)
			{
				return;
			}
			initialized = true;
			Initialize();
		}

		public void DoUpdate(GameTime gameTime)
		{
			DoInitialize();
			Update(gameTime);
		}

		public void DoDraw(GameTime gameTime)
		{
			DoInitialize();
			Draw(gameTime);
		}

		/// <summary>
		/// Loads content, as XNA's Initialize does once the device exists.
		/// </summary>
		protected virtual void Initialize()
		{
			LoadContent();
		}

		protected virtual void LoadContent()
		{
		}

		protected virtual void UnloadContent()
		{
		}

		protected virtual void Update(GameTime gameTime)
		{
		}

		protected virtual void Draw(GameTime gameTime)
		{
		}
	}

	/// <summary>
	/// Time of one frame: the time since the previous frame and the total since the start.
	/// </summary>
	public class GameTime
	{
		public GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
		{
			TotalGameTime = totalGameTime;
			ElapsedGameTime = elapsedGameTime;
		}

		public TimeSpan TotalGameTime { get; private set; }

		public TimeSpan ElapsedGameTime { get; private set; }
	}

	/// <summary>
	/// Holds the back-buffer wishes of the game; the device itself is the one the engine script
	/// gave the game.
	/// </summary>
	public class GraphicsDeviceManager
	{
		readonly Game game;

		public GraphicsDeviceManager(Game game)
		{
			this.game = game;
		}

		public GraphicsDevice GraphicsDevice { get { return game.GraphicsDevice; } }

		public int PreferredBackBufferWidth { get; set; }

		public int PreferredBackBufferHeight { get; set; }

		public bool SynchronizeWithVerticalRetrace { get; set; }

		public bool IsFullScreen { get; set; }
	}

	/// <summary>
	/// Services the game offers to its components, by type; nothing is registered.
	/// </summary>
	public class GameServiceContainer : IServiceProvider
	{
		public object GetService(Type type)
		{
			return null;
		}
	}

	public class GameComponent
	{
		public GameComponent(Game game)
		{
			Game = game;
		}

		public Game Game { get; private set; }
	}

	/// <summary>
	/// Component that draws with the game's device.
	/// </summary>
	public class DrawableGameComponent : GameComponent
	{
		public DrawableGameComponent(Game game)
			: base(game)
		{
		}

		public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

		public virtual void Draw(GameTime gameTime)
		{
		}

		protected virtual void LoadContent()
		{
		}

		protected virtual void UnloadContent()
		{
		}
	}
}
