// Stand-in for the handheld SDK's UI toolkit (Sce.PlayStation.HighLevel.UI): a real widget tree with
// positions, sizes, visibility, hit testing and touch dispatch, written from the game's calls.
// It draws nothing: Render, shaders, alignment and Transform3D are kept as state only (hit testing and
// coordinate conversion use X, Y, PivotType and size, not Transform3D). The `screen` device command
// prints what would be shown, scaled by Transform3D.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.HighLevel.UI
{
	public enum PivotType { TopLeft = 0, TopCenter = 1, TopRight = 2, MiddleCenter = 17, BottomCenter = 33 }
	public enum HorizontalAlignment { Left = 0, Center = 1, Right = 2 }
	public enum VerticalAlignment { Top = 0, Middle = 1 }
	public enum LineBreak { Word = 1, Hyphenation = 2 }
	public enum ImageScaleType { AspectOutside = 3 }
	public enum ShaderType { Texture = 1 }

	public struct UIColor
	{
		public float R, G, B, A;

		public UIColor(float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }

		public static bool operator ==(UIColor a, UIColor b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
		public static bool operator !=(UIColor a, UIColor b) { return !(a == b); }
		public override bool Equals(object o) { return o is UIColor c && c == this; }
		public override int GetHashCode() { return HashCode.Combine(R, G, B, A); }
	}

	public sealed class ImageAsset : IDisposable
	{
		internal readonly string Path;

		public ImageAsset(Image image) { Path = image.Path; Width = image.Width; Height = image.Height; }

		public ImageAsset(string filename) : this(new Image(filename)) { }

		/// <summary>
		/// The asyncLoad flag is ignored and the image header is always read at once, whereas the
		/// SDK loads in the background when the flag is true.
		/// </summary>
		public ImageAsset(string filename, bool asyncLoad) : this(new Image(filename)) { }

		public int Width { get; private set; }
		public int Height { get; private set; }

		public bool UnloadFromCache() { return true; }

		public void Dispose() { }
	}

	public class UIFont
	{
		readonly int size;

		/// <summary>The device's system font, which labels use until given another.</summary>
		internal UIFont() { size = 25; }

		/// <summary>
		/// The style argument is ignored; the font is only checked to exist and measured by its
		/// size, while the SDK also applies the style.
		/// </summary>
		public UIFont(string filename, int size, FontStyle style)
		{
			Device.Require(filename);
			this.size = size;
		}

		public Font GetFont() { return new Font(size); }
	}

	public class UIElement : IDisposable
	{
		internal readonly List<UIElement> children = new List<UIElement>();

		public IEnumerable<UIElement> Children { get { return children; } }
		public float X { get; set; }
		public float Y { get; set; }
		public float Alpha { get; set; } = 1;
		public bool Visible { get; set; } = true;
		public ImageAsset Image { get; set; }
		public ShaderType ShaderType { get; set; }
		public Matrix4 Transform3D { get; set; } = Matrix4.Identity;

		public void SetPosition(float x, float y) { X = x; Y = y; }
		public void AddChildFirst(UIElement child) { children.Insert(0, child); }
		public void AddChildLast(UIElement child) { children.Add(child); }
		public void Dispose() { }
	}

	public class RootUIElement : UIElement
	{
		internal RootUIElement() { }
	}

	public class UISpriteUnit
	{
		public float X { get; private set; }
		public float Y { get; set; }
		public float Width { get; private set; }
		public float Height { get; private set; }
		public float U1 { get; set; }
		public float V1 { get; set; }
		public float U2 { get; set; } = 1;
		public float V2 { get; set; } = 1;
		public UIColor Color { get; set; } = new UIColor(1, 1, 1, 1);

		public void SetPosition(float x, float y) { X = x; Y = y; }
		public void SetSize(float width, float height) { Width = width; Height = height; }
	}

	public class UISprite : UIElement
	{
		readonly UISpriteUnit[] units;

		public UISprite() : this(1) { }

		public UISprite(int maxUnitCount)
		{
			units = new UISpriteUnit[maxUnitCount];
			for (int i = 0; i < maxUnitCount; i++) units[i] = new UISpriteUnit();
		}

		public int MaxUnitCount { get { return units.Length; } }
		public int UnitCount { get { return units.Length; } }
		public UISpriteUnit GetUnit(int index) { return units[index]; }
	}

	public class Widget : IDisposable
	{
		internal Widget parent;
		internal readonly List<Widget> children = new List<Widget>();
		internal readonly List<GestureDetector> detectors = new List<GestureDetector>();
		internal float alpha = 1;
		RootUIElement rootUIElement;
		bool visible = true;

		public Widget Parent { get { return parent; } }
		public virtual float X { get; set; }
		public virtual float Y { get; set; }
		public virtual float Width { get; set; }
		public virtual float Height { get; set; }
		public virtual bool Visible { get { return visible; } set { visible = value; } }
		public virtual bool TouchResponse { get; set; } = true;
		public virtual PivotType PivotType { get; set; }
		public virtual Matrix4 Transform3D { get; set; } = Matrix4.Identity;
		protected internal bool HookChildTouchEvent { get; set; }
		protected internal bool Clip { get; set; }

		protected internal RootUIElement RootUIElement {
			get { return rootUIElement ?? (rootUIElement = new RootUIElement()); }
		}

		public event EventHandler<TouchEventArgs> TouchEventReceived;

		public virtual void SetPosition(float x, float y) { X = x; Y = y; }
		public virtual void SetSize(float width, float height) { Width = width; Height = height; }

		// The live list, as on the device: changing it while it is enumerated throws.
		protected IEnumerable<Widget> Children { get { return children; } }

		protected void AddChildFirst(Widget child) { Insert(0, child); }
		protected void AddChildLast(Widget child) { Insert(children.Count, child); }
		protected void InsertChildBefore(Widget child, Widget nextChild) { Insert(Math.Max(0, children.IndexOf(nextChild)), child); }

		protected void RemoveChild(Widget child)
		{
			if (children.Remove(child)) child.parent = null;
		}

		void Insert(int index, Widget child)
		{
			child.parent?.children.Remove(child);
			child.parent = this;
			children.Insert(Math.Min(index, children.Count), child);
		}

		public bool AddGestureDetector(GestureDetector gestureDetector)
		{
			detectors.Add(gestureDetector);
			return true;
		}

		/// <summary>Screen position of this widget's local origin: X and Y place its pivot point in the parent.</summary>
		Vector2 Origin()
		{
			int p = (int)PivotType;
			var o = new Vector2(X - Width * (p & 15) / 2, Y - Height * (p >> 4) / 2);
			return parent == null ? o : parent.Origin() + o;
		}

		public Vector2 ConvertLocalToScreen(Vector2 localPoint) { return Origin() + localPoint; }
		public Vector2 ConvertLocalToScreen(float localX, float localY) { return ConvertLocalToScreen(new Vector2(localX, localY)); }
		public Vector2 ConvertScreenToLocal(float screenX, float screenY) { return new Vector2(screenX, screenY) - Origin(); }

		/// <summary>Whether a screen point lies on the widget's rectangle, shown or not.</summary>
		public virtual bool HitTest(Vector2 screenPoint)
		{
			Vector2 l = ConvertScreenToLocal(screenPoint.X, screenPoint.Y);
			return l.X >= 0 && l.Y >= 0 && l.X < Width && l.Y < Height;
		}

		protected internal virtual void OnTouchEvent(TouchEventCollection touchEvents)
		{
			TouchEventReceived?.Invoke(this, new TouchEventArgs(touchEvents));
		}

		protected virtual void OnUpdate(float elapsedTime) { }

		protected internal virtual void Render() { }

		internal void Update(float elapsedTime)
		{
			if (!Visible) return;
			OnUpdate(elapsedTime);
			foreach (Widget child in children.ToArray())
				if (child.parent == this) child.Update(elapsedTime);
		}

		/// <summary>The widget that takes a finger at this screen point: the topmost shown one that responds to touch.</summary>
		internal Widget Find(Vector2 p)
		{
			if (!Visible || !TouchResponse) return null;
			for (int i = children.Count - 1; i >= 0; i--) {
				Widget found = children[i].Find(p);
				if (found != null) return found;
			}
			return HitTest(p) ? this : null;
		}

		/// <summary>Prints the widget, when shown on the screen, and its children.</summary>
		internal void Print(int depth, float shownAlpha)
		{
			shownAlpha *= alpha;
			if (!Visible || shownAlpha <= 0) return;
			// Transform3D scales the widget about its pivot point.
			Matrix4 m = Transform3D;
			float sx = (float)Math.Sqrt(m.M11 * m.M11 + m.M12 * m.M12), sy = (float)Math.Sqrt(m.M21 * m.M21 + m.M22 * m.M22);
			int p = (int)PivotType;
			Vector2 o = Origin() + new Vector2(Width * (p & 15) / 2 * (1 - sx), Height * (p >> 4) / 2 * (1 - sy));
			if (o.X < Device.Width && o.Y < Device.Height && o.X + Width * sx >= 0 && o.Y + Height * sy >= 0)
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}{1} ({2:0},{3:0} {4:0}x{5:0}){6}",
				new string(' ', 2 * depth), GetType().FullName.Substring(GetType().Namespace.Length + 1).Replace('+', '.'),
				o.X, o.Y, Width * sx, Height * sy, Shows()));
			foreach (Widget child in children) child.Print(depth + 1, shownAlpha);
		}

		internal virtual string Shows()
		{
			if (rootUIElement == null) return "";
			return string.Concat(rootUIElement.children.OfType<UISprite>().Where(s => s.Visible && s.Image != null).Select(s => " " + s.Image.Path).Distinct());
		}

		public void Dispose() { Dispose(true); }

		protected virtual void Dispose(bool disposing) { }
	}

	public class ContainerWidget : Widget
	{
		public new virtual IEnumerable<Widget> Children { get { return base.Children; } }
		public new virtual void AddChildLast(Widget child) { base.AddChildLast(child); }
		public new virtual void RemoveChild(Widget child) { base.RemoveChild(child); }
	}

	public class Panel : ContainerWidget
	{
		public virtual UIColor BackgroundColor { get; set; }
	}

	public class RootWidget : ContainerWidget
	{
		internal RootWidget() { SetSize(Device.Width, Device.Height); }
	}

	public class ImageBox : Widget
	{
		ImageRect cropArea;

		public ImageAsset Image { get; set; }
		public ImageScaleType ImageScaleType { get; set; }

		/// <summary>The part of the image shown; the whole image until set.</summary>
		public ImageRect CropArea {
			get { return cropArea.Width == 0 && cropArea.Height == 0 && Image != null ? new ImageRect(0, 0, Image.Width, Image.Height) : cropArea; }
			set { cropArea = value; }
		}

		internal override string Shows()
		{
			return Image == null ? base.Shows() : " " + Image.Path;
		}
	}

	public class Label : Widget
	{
		public string Text { get; set; } = "";
		public UIFont Font { get; set; } = new UIFont();
		public UIColor TextColor { get; set; } = new UIColor(1, 1, 1, 1);
		public HorizontalAlignment HorizontalAlignment { get; set; }
		public VerticalAlignment VerticalAlignment { get; set; }
		public LineBreak LineBreak { get; set; }

		/// <summary>Height of the text laid out in the label's width: lines break at newlines and, when a line break is set, between words.</summary>
		public float TextHeight {
			get {
				Font font = Font.GetFont();
				int lines = 0;
				foreach (string paragraph in (Text ?? "").Split('\n')) {
					lines++;
					if (LineBreak == 0) continue;
					string line = "";
					foreach (string word in paragraph.Split(' ')) {
						string longer = line.Length == 0 ? word : line + " " + word;
						if (line.Length > 0 && font.GetTextWidth(longer) > Width) { lines++; line = word; }
						else line = longer;
					}
				}
				return lines * font.Metrics.Height;
			}
		}

		internal override string Shows() { return " \"" + Text + "\""; }
	}

	public class Scene
	{
		public RootWidget RootWidget { get; } = new RootWidget();
	}

	public static class UISystem
	{
		static Scene scene;
		static double lastUpdate;
		internal static readonly List<Effect> effects = new List<Effect>();
		static readonly Dictionary<int, Widget> captured = new Dictionary<int, Widget>();
		static readonly Dictionary<int, bool> inside = new Dictionary<int, bool>();

		public static TimeSpan CurrentTime { get { return TimeSpan.FromMilliseconds(Device.Now); } }

		public static void Initialize(GraphicsContext graphics)
		{
			scene = null;
			lastUpdate = Device.Now;
			effects.Clear();
			captured.Clear();
			inside.Clear();
		}

		public static void SetScene(Scene newScene)
		{
			scene = newScene;
			captured.Clear();
		}

		/// <summary>One UI frame: the touches go to the widgets under the fingers, every shown widget updates, and the running effects advance.</summary>
		public static void Update(List<TouchData> touchDataList)
		{
			float elapsed = (float)(Device.Now - lastUpdate);
			lastUpdate = Device.Now;
			if (scene == null) return;
			foreach (TouchData touch in touchDataList) Dispatch(touch);
			scene.RootWidget.Update(elapsed);
			foreach (Effect effect in effects.ToArray()) effect.Advance(elapsed);
		}

		public static void Render() { }

		/// <summary>
		/// A finger is held by the widget it came down on until it lifts (Enter and Leave tell when it
		/// crosses that widget's edge). Ancestors that hook their children's touches get them first.
		/// </summary>
		static void Dispatch(TouchData touch)
		{
			var p = new Vector2((touch.X + 0.5f) * Device.Width, (touch.Y + 0.5f) * Device.Height);
			Widget target;
			TouchEventType type = TouchEventType.Move;
			if (touch.Status == TouchStatus.Down) {
				target = captured[touch.ID] = scene.RootWidget.Find(p);
				inside[touch.ID] = true;
				type = TouchEventType.Down;
			} else if (!captured.TryGetValue(touch.ID, out target)) {
				return;
			} else if (touch.Status == TouchStatus.Up) {
				captured.Remove(touch.ID);
				type = TouchEventType.Up;
			} else if (target != null && target.HitTest(p) != inside[touch.ID]) {
				inside[touch.ID] = !inside[touch.ID];
				type = inside[touch.ID] ? TouchEventType.Enter : TouchEventType.Leave;
			}
			if (target == null) return;
			var chain = new List<Widget> { target };
			for (Widget w = target.Parent; w != null; w = w.Parent)
				if (w.HookChildTouchEvent) chain.Insert(0, w);
			foreach (Widget w in chain) {
				var e = new TouchEvent(touch.ID, type, w.ConvertScreenToLocal(p.X, p.Y), p);
				foreach (GestureDetector detector in w.detectors.ToArray()) detector.Take(w, e);
				w.OnTouchEvent(new TouchEventCollection(e));
			}
		}

		internal static void PrintScreen()
		{
			if (scene == null) return;
			foreach (Widget w in scene.RootWidget.children) w.Print(0, scene.RootWidget.alpha);
		}
	}

	public enum TouchEventType { Up = 0, Down = 1, Move = 2, Enter = 3, Leave = 4 }

	public class TouchEvent
	{
		internal readonly Vector2 ScreenPosition;

		internal TouchEvent(int finger, TouchEventType type, Vector2 local, Vector2 screen)
		{
			FingerID = finger;
			Type = type;
			LocalPosition = local;
			ScreenPosition = screen;
		}

		public int FingerID { get; private set; }
		public TouchEventType Type { get; private set; }
		public Vector2 LocalPosition { get; private set; }
	}

	public class TouchEventCollection : IEnumerable<TouchEvent>
	{
		readonly List<TouchEvent> events;

		internal TouchEventCollection(params TouchEvent[] e) { events = new List<TouchEvent>(e); }

		public TouchEvent PrimaryTouchEvent { get { return events[0]; } }
		public TouchEvent this[int index] { get { return events[index]; } }
		public IEnumerator<TouchEvent> GetEnumerator() { return events.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class TouchEventArgs : EventArgs
	{
		internal TouchEventArgs(TouchEventCollection events) { TouchEvents = events; }

		public TouchEventCollection TouchEvents { get; private set; }
	}
}
