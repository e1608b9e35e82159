using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// Base class of the game. The engine script drives it instead of a run loop: it sets
	/// GraphicsDevice, calls DoInitialize once, then each frame DoUpdate and DoDraw with a GameTime
	/// (or Tick, which measures the time itself).
	/// </summary>
	public class Game : IDisposable
	{
		readonly GameServiceContainer services = new GameServiceContainer();
		readonly GameComponentCollection components = new GameComponentCollection();
		ContentManager content;
		bool initialized;
		bool exitRequested;
		Stopwatch clock;
		TimeSpan lastTickTime;
		TimeSpan totalGameTime;

		public Game()
		{
			content = new ContentManager(services);
			TargetElapsedTime = TimeSpan.FromTicks(166667);
			InactiveSleepTime = TimeSpan.FromSeconds(0.02);
			IsFixedTimeStep = true;
		}

		public ContentManager Content
		{
			get { return content; }
			set { content = value; }
		}

		/// <summary>
		/// The device that draws for this game; the engine script creates it (it needs the scene
		/// and a DrawQueue) and sets it before DoInitialize.
		/// </summary>
		public GraphicsDevice GraphicsDevice { get; set; }

		public GameServiceContainer Services { get { return services; } }

		public GameComponentCollection Components { get { return components; } }

		public TimeSpan TargetElapsedTime { get; set; }

		public TimeSpan InactiveSleepTime { get; set; }

		public bool IsFixedTimeStep { get; set; }

		/// <summary>
		/// True once Exit has been called.
		/// </summary>
		public bool ExitRequested { get { return exitRequested; } }

		public event EventHandler<EventArgs> Exiting;

		/// <summary>
		/// Asks the engine to quit. The engine then calls the script's quit message, which is
		/// where the game saves; Exiting is raised once, before the request.
		/// </summary>
		public void Exit()
		{
			if (exitRequested)
			{
				return;
			}
			exitRequested = true;
			if (Exiting != null)
			{
				Exiting(this, EventArgs.Empty);
			}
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
		/// One frame: measures the real time since the previous Tick (zero on the first) and runs
		/// Update then Draw with it.
		/// </summary>
		public void Tick()
		{
			if (clock == null)
			{
				clock = Stopwatch.StartNew();
			}
			TimeSpan now = clock.Elapsed;
			TimeSpan elapsed = now - lastTickTime;
			lastTickTime = now;
			totalGameTime += elapsed;
			var gameTime = new GameTime(totalGameTime, elapsed);
			DoUpdate(gameTime);
			DoDraw(gameTime);
		}

		/// <summary>
		/// Initializes the components added so far, then loads content, as XNA does.
		/// </summary>
		protected virtual void Initialize()
		{
			foreach (IGameComponent component in components.ToArray())
			{
				component.Initialize();
			}
			LoadContent();
		}

		protected virtual void LoadContent()
		{
		}

		protected virtual void UnloadContent()
		{
		}

		/// <summary>
		/// Updates the enabled components in UpdateOrder.
		/// </summary>
		protected virtual void Update(GameTime gameTime)
		{
			var updateables = new List<IUpdateable>();
			foreach (IGameComponent component in components)
			{
				var updateable = component as IUpdateable;
				if (updateable != null && updateable.Enabled)
				{
					updateables.Add(updateable);
				}
			}
			updateables.Sort((x, y) => x.UpdateOrder.CompareTo(y.UpdateOrder));
			foreach (IUpdateable updateable in updateables)
			{
				updateable.Update(gameTime);
			}
		}

		/// <summary>
		/// Draws the visible drawable components in DrawOrder.
		/// </summary>
		protected virtual void Draw(GameTime gameTime)
		{
			var drawables = new List<IDrawable>();
			foreach (IGameComponent component in components)
			{
				var drawable = component as IDrawable;
				if (drawable != null && drawable.Visible)
				{
					drawables.Add(drawable);
				}
			}
			drawables.Sort((x, y) => x.DrawOrder.CompareTo(y.DrawOrder));
			foreach (IDrawable drawable in drawables)
			{
				drawable.Draw(gameTime);
			}
		}

		public void Dispose()
		{
			UnloadContent();
			content.Unload();
		}
	}

	/// <summary>
	/// Time of one frame: the time since the previous frame and the total since the start.
	/// </summary>
	public class GameTime
	{
		public GameTime()
		{
		}

		public GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
		{
			TotalGameTime = totalGameTime;
			ElapsedGameTime = elapsedGameTime;
		}

		public TimeSpan TotalGameTime { get; set; }

		public TimeSpan ElapsedGameTime { get; set; }

		public bool IsRunningSlowly { get; set; }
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
			game.Services.AddService(typeof(GraphicsDeviceManager), this);
		}

		public GraphicsDevice GraphicsDevice { get { return game.GraphicsDevice; } }

		public int PreferredBackBufferWidth { get; set; }

		public int PreferredBackBufferHeight { get; set; }

		public bool SynchronizeWithVerticalRetrace { get; set; }

		public bool IsFullScreen { get; set; }
	}

	public interface IGameComponent
	{
		void Initialize();
	}

	public interface IUpdateable
	{
		bool Enabled { get; }
		int UpdateOrder { get; }
		void Update(GameTime gameTime);
	}

	public interface IDrawable
	{
		bool Visible { get; }
		int DrawOrder { get; }
		void Draw(GameTime gameTime);
	}

	public class GameComponentCollection : List<IGameComponent>
	{
	}

	/// <summary>
	/// Services the game offers to its components, by type.
	/// </summary>
	public class GameServiceContainer : IServiceProvider
	{
		readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public void AddService(Type type, object provider)
		{
			services[type] = provider;
		}

		public object GetService(Type type)
		{
			object provider;
			services.TryGetValue(type, out provider);
			return provider;
		}
	}

	public class GameComponent : IGameComponent, IUpdateable, IDisposable
	{
		public GameComponent(Game game)
		{
			Game = game;
			Enabled = true;
		}

		public Game Game { get; private set; }

		public bool Enabled { get; set; }

		public int UpdateOrder { get; set; }

		public virtual void Initialize()
		{
		}

		public virtual void Update(GameTime gameTime)
		{
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	/// <summary>
	/// Component that also draws; Initialize loads its content, and Dispose unloads it.
	/// </summary>
	public class DrawableGameComponent : GameComponent, IDrawable
	{
		bool contentLoaded;

		public DrawableGameComponent(Game game)
			: base(game)
		{
			Visible = true;
		}

		public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

		public bool Visible { get; set; }

		public int DrawOrder { get; set; }

		public override void Initialize()
		{
			base.Initialize();
			if (!contentLoaded)
			{
				contentLoaded = true;
				LoadContent();
			}
		}

		public virtual void Draw(GameTime gameTime)
		{
		}

		protected virtual void LoadContent()
		{
		}

		protected virtual void UnloadContent()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (contentLoaded)
			{
				contentLoaded = false;
				UnloadContent();
			}
			base.Dispose(disposing);
		}
	}
}
