// Stand-in for the handheld SDK's UI effects and gesture detectors (Sce.PlayStation.HighLevel.UI),
// written from the game's calls. Effects run on device time (milliseconds) in UISystem.Update and end
// in the state the game expects; what they would look like in between is only approximated.
using System;
using Sce.PlayStation.Core;

namespace Sce.PlayStation.HighLevel.UI
{
	public enum EffectUpdateResponse { Continue = 0, Finish = 1 }
	/// <summary>A direction names the way the widget moves.</summary>
	public enum FourWayDirection { Up = 0, Down = 1, Left = 2, Right = 3 }
	public enum FadeOutEffectInterpolator { Linear = 0 }
	public enum SlideInEffectInterpolator { Linear = 0, EaseOutQuad = 1, Elastic = 3 }
	public enum SlideOutEffectInterpolator { Linear = 0, EaseOutQuad = 1, Elastic = 3 }

	public abstract class Effect
	{
		bool playing;

		public event EventHandler<EventArgs> EffectStopped;

		/// <summary>Milliseconds since Start.</summary>
		public float TotalElapsedTime { get; private set; }

		/// <summary>Starts the effect; a running effect goes on as it is.</summary>
		public void Start()
		{
			if (playing) return;
			playing = true;
			TotalElapsedTime = 0;
			UISystem.effects.Add(this);
			OnStart();
		}

		public void Stop()
		{
			if (!playing) return;
			playing = false;
			UISystem.effects.Remove(this);
			OnStop();
			EffectStopped?.Invoke(this, EventArgs.Empty);
		}

		internal void Advance(float elapsed)
		{
			TotalElapsedTime += elapsed;
			if (OnUpdate(elapsed) == EffectUpdateResponse.Finish) Stop();
		}

		protected abstract void OnStart();
		protected abstract EffectUpdateResponse OnUpdate(float elapsedTime);
		protected abstract void OnStop();
	}

	/// <summary>Base of the SDK's own effects: a widget and a duration; Progress runs from 0 to 1.</summary>
	public abstract class TimedEffect : Effect
	{
		internal readonly Widget Widget;
		internal readonly float Time;

		internal TimedEffect(Widget widget, float time) { Widget = widget; Time = time; }

		internal float Progress { get { return Time <= 0 ? 1 : Math.Min(1, TotalElapsedTime / Time); } }

		protected override EffectUpdateResponse OnUpdate(float elapsedTime)
		{
			Show(Progress);
			return Progress >= 1 ? EffectUpdateResponse.Finish : EffectUpdateResponse.Continue;
		}

		protected override void OnStop() { Show(1); }

		internal abstract void Show(float progress);
	}

	public class FadeInEffect : TimedEffect
	{
		public FadeInEffect(Widget widget, float time) : base(widget, time) { }

		protected override void OnStart() { Widget.Visible = true; Show(0); }

		internal override void Show(float progress) { Widget.alpha = progress; }
	}

	/// <summary>Fades the widget to transparent; it stays Visible.</summary>
	public class FadeOutEffect : TimedEffect
	{
		public FadeOutEffect(Widget widget, float time, FadeOutEffectInterpolator interpolator = FadeOutEffectInterpolator.Linear) : base(widget, time) { }

		protected override void OnStart() { Widget.Visible = true; Show(0); }

		internal override void Show(float progress) { Widget.alpha = 1 - progress; }
	}

	/// <summary>Moves a widget one screen along a direction, easing as asked.</summary>
	public abstract class SlideEffect : TimedEffect
	{
		readonly FourWayDirection direction;
		readonly int interpolator;
		internal Vector2 From, To;

		internal SlideEffect(Widget widget, float time, FourWayDirection direction, int interpolator) : base(widget, time)
		{
			this.direction = direction;
			this.interpolator = interpolator;
		}

		internal Vector2 Step
		{
			get {
				switch (direction) {
				case FourWayDirection.Up: return new Vector2(0, -Device.Height);
				case FourWayDirection.Down: return new Vector2(0, Device.Height);
				case FourWayDirection.Left: return new Vector2(-Device.Width, 0);
				default: return new Vector2(Device.Width, 0);
				}
			}
		}

		internal override void Show(float t)
		{
			if (interpolator == 1) t = 1 - (1 - t) * (1 - t);
			else if (interpolator == 3 && t < 1) t = 1 - (float)(Math.Cos(t * Math.PI * 3) * Math.Pow(2, -8 * t));
			Widget.SetPosition(From.X + (To.X - From.X) * t, From.Y + (To.Y - From.Y) * t);
		}
	}

	/// <summary>Shows the widget and brings it from one screen away back to where it stands.</summary>
	public class SlideInEffect : SlideEffect
	{
		public SlideInEffect(Widget widget, float time, FourWayDirection direction = FourWayDirection.Left, SlideInEffectInterpolator interpolator = SlideInEffectInterpolator.EaseOutQuad)
			: base(widget, time, direction, (int)interpolator) { }

		protected override void OnStart()
		{
			To = new Vector2(Widget.X, Widget.Y);
			From = To - Step;
			Widget.Visible = true;
			Show(0);
		}
	}

	/// <summary>Takes the widget one screen away, then hides it and puts it back where it stood.</summary>
	public class SlideOutEffect : SlideEffect
	{
		public SlideOutEffect(Widget widget, float time, FourWayDirection direction = FourWayDirection.Left, SlideOutEffectInterpolator interpolator = SlideOutEffectInterpolator.EaseOutQuad)
			: base(widget, time, direction, (int)interpolator) { }

		protected override void OnStart()
		{
			From = new Vector2(Widget.X, Widget.Y);
			To = From + Step;
		}

		protected override void OnStop()
		{
			Widget.SetPosition(From.X, From.Y);
			Widget.Visible = false;
		}
	}

	/// <summary>Scales the widget's Transform3D to the given scale.</summary>
	public class ZoomEffect : TimedEffect
	{
		readonly float scale;
		float from;

		public ZoomEffect(Widget widget, float time, float scale) : base(widget, time) { this.scale = scale; }

		protected override void OnStart() { from = Widget.Transform3D.M11; }

		internal override void Show(float progress)
		{
			float s = from + (scale - from) * progress;
			Widget.Transform3D = Matrix4.Scale(s, s, 1);
		}
	}

	/// <summary>Runs an action once, the given milliseconds later.</summary>
	public class DelayedExecutor : Effect
	{
		readonly float time;
		readonly Action action;

		DelayedExecutor(float time, Action action) { this.time = time; this.action = action; }

		public static DelayedExecutor CreateAndStart(float time, Action action)
		{
			var executor = new DelayedExecutor(time, action);
			executor.Start();
			return executor;
		}

		protected override void OnStart() { }
		protected override void OnStop() { }

		protected override EffectUpdateResponse OnUpdate(float elapsedTime)
		{
			if (TotalElapsedTime < time) return EffectUpdateResponse.Continue;
			action();
			return EffectUpdateResponse.Finish;
		}
	}

	public enum DragDirection { All = 0, Horizontal = 2 }

	public abstract class GestureEventArgs : EventArgs { }

	public class DragEventArgs : GestureEventArgs
	{
		internal DragEventArgs(Vector2 distance) { Distance = distance; }

		/// <summary>How far the finger moved since the last drag event, in pixels.</summary>
		public Vector2 Distance { get; private set; }
	}

	public class TapEventArgs : GestureEventArgs
	{
		internal TapEventArgs(Vector2 local) { LocalPosition = local; }

		public Vector2 LocalPosition { get; private set; }
	}

	public class DoubleTapEventArgs : GestureEventArgs { }

	/// <summary>Watches the touches of the widget it is added to.</summary>
	public abstract class GestureDetector
	{
		internal Vector2 downAt;
		internal double downTime;

		internal void Take(Widget widget, TouchEvent e)
		{
			if (e.Type == TouchEventType.Down) { downAt = e.ScreenPosition; downTime = Device.Now; }
			Take(widget, e, e.ScreenPosition);
		}

		internal abstract void Take(Widget widget, TouchEvent e, Vector2 at);
	}

	/// <summary>A drag starts once the finger has moved 10 pixels (along the direction asked).</summary>
	public class DragGestureDetector : GestureDetector
	{
		Vector2 last;
		bool dragging;

		public DragDirection Direction { get; set; }
		public event EventHandler<DragEventArgs> DragDetected;

		internal override void Take(Widget widget, TouchEvent e, Vector2 at)
		{
			if (e.Type == TouchEventType.Down) { last = at; dragging = false; return; }
			if (e.Type == TouchEventType.Up) { dragging = false; return; }
			Vector2 moved = at - downAt;
			if (!dragging && (Direction == DragDirection.Horizontal ? Math.Abs(moved.X) : moved.Length()) < 10) return;
			dragging = true;
			Vector2 d = at - last;
			last = at;
			DragDetected?.Invoke(widget, new DragEventArgs(Direction == DragDirection.Horizontal ? new Vector2(d.X, 0) : d));
		}
	}

	/// <summary>A tap: down and up within 20 pixels and half a second.</summary>
	public class TapGestureDetector : GestureDetector
	{
		public event EventHandler<TapEventArgs> TapDetected;

		internal static bool IsTap(GestureDetector d, TouchEvent e, Vector2 at)
		{
			return e.Type == TouchEventType.Up && (at - d.downAt).Length() <= 20 && Device.Now - d.downTime <= 500;
		}

		internal override void Take(Widget widget, TouchEvent e, Vector2 at)
		{
			if (IsTap(this, e, at)) TapDetected?.Invoke(widget, new TapEventArgs(e.LocalPosition));
		}
	}

	/// <summary>Two taps less than 400 ms and MaxDistance pixels apart.</summary>
	public class DoubleTapGestureDetector : GestureDetector
	{
		Vector2 lastAt;
		double lastTime = double.NegativeInfinity;

		public float MaxDistance { get; set; } = 20;
		public event EventHandler<DoubleTapEventArgs> DoubleTapDetected;

		internal override void Take(Widget widget, TouchEvent e, Vector2 at)
		{
			if (!TapGestureDetector.IsTap(this, e, at)) return;
			if (downTime - lastTime <= 400 && (at - lastAt).Length() <= MaxDistance) {
				lastTime = double.NegativeInfinity;
				DoubleTapDetected?.Invoke(widget, new DoubleTapEventArgs());
			} else {
				lastAt = at;
				lastTime = Device.Now;
			}
		}
	}
}
