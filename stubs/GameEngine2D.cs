// Stand-in for the handheld SDK's 2D engine (Sce.PlayStation.HighLevel.GameEngine2D), of which the game
// uses only the main loop and the scene stack. Sprites, cameras and drawing are left out.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public class Node
	{
		public virtual void OnEnter() { }
		public virtual void OnExit() { }
		public virtual void Update(float dt) { }
		public virtual void Draw() { }
		public virtual void Cleanup() { }

		/// <summary>From now on the Director calls Update(dt) every frame.</summary>
		public void ScheduleUpdate()
		{
			if (!Director.Instance.scheduled.Contains(this)) Director.Instance.scheduled.Add(this);
		}

		public void UnscheduleUpdate() { Director.Instance.scheduled.Remove(this); }
	}

	public class Scene : Node
	{
	}

	public class Director : IDisposable
	{
		public static Director Instance { get; private set; }

		internal readonly List<Node> scheduled = new List<Node>();
		readonly List<Scene> stack = new List<Scene>();
		readonly List<Action> queued = new List<Action>();

		public static void Initialize(uint sprites_capacity = 500, uint draw_helpers_capacity = 400, GraphicsContext context = null)
		{
			Device.Reset();
			Device.MountFolders();
			Instance = new Director();
		}

		/// <summary>Runs frames of 1/60 s of device time until the device input ends.</summary>
		public void RunWithScene(Scene scene, bool manual_loop = false)
		{
			stack.Add(scene);
			Enter(scene);
			Device.Run(Frame, Screen);
		}

		public void ReplaceScene(Scene new_scene)
		{
			queued.Add(() => { Leave(); stack.Add(new_scene); Enter(new_scene); });
		}

		public void PushScene(Scene new_scene)
		{
			queued.Add(() => { stack[stack.Count - 1].OnExit(); stack[stack.Count - 1].Cleanup(); stack.Add(new_scene); Enter(new_scene); });
		}

		public void PopScene()
		{
			queued.Add(() => { Leave(); Enter(stack[stack.Count - 1]); });
		}

		public void Dispose() { }

		void Leave()
		{
			Scene top = stack[stack.Count - 1];
			stack.RemoveAt(stack.Count - 1);
			top.OnExit();
			top.Cleanup();
		}

		void Enter(Scene scene)
		{
			Console.WriteLine("scene: " + scene.GetType().Name);
			scene.OnEnter();
		}

		void Frame()
		{
			var ops = queued.ToArray();
			queued.Clear();
			foreach (Action op in ops) op();
			foreach (Node node in scheduled.ToArray())
				if (scheduled.Contains(node)) node.Update((float)(Device.FrameTime / 1000));
			stack[stack.Count - 1].Draw();
		}

		void Screen()
		{
			Console.WriteLine("scenes: " + string.Join(" > ", stack.ConvertAll(s => s.GetType().Name)));
			Sce.PlayStation.HighLevel.UI.UISystem.PrintScreen();
		}
	}
}

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	// The game imports this namespace but uses none of its types.
	internal static class Unused { }
}
