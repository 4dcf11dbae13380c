/*
 * Builds a stage that scrolls sideways. A tiled floor, a bottom strip and a pair of curtains are
 * its children, and its root element holds parallax background layers and an optional snow or rain
 * animation. A horizontal drag sets a speed. Each update multiplies that speed by a friction
 * factor, adds it to X and clamps X. GoTo sets the same speed so the stage glides to a chosen
 * point. The speed is a static field, so all Ground instances share it. Game widgets are inserted
 * between the floor and the strip, and ResetPosition sets them onto the strip.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace MELTAZO
{
	public class Ground : Widget
	{
		/// <summary>
		/// Fraction of the speed kept on each update; at 0.91 a speed of 10 falls to about 3.9
		/// after ten updates.
		/// </summary>
		private static float DragFriction = 0.91f;
		/// <summary>
		/// Pixels added to X per update; a negative value moves the stage left.
		/// </summary>
		private static float DragSpeed = 0.0f;
		private static float DragMultiplier = 2f;

		public event ActionEvent OnStageSelected;
		/// <summary>
		/// While true, drags are ignored; OnUpdate clears it once the speed has decayed below 0.01.
		/// </summary>
		public bool disableDragging = false;

		private WeatherAnimation weather = null;
		private float scale_xy;
		public void AddGameWidget(Widget w, bool reset = true)
		{
			// Inserting before the strip keeps the widget after the floor in child order and
			// before the strip and curtains.
			InsertChildBefore(w, bottom);
			if(reset)
				ResetPosition(w);
		}
		public void AddGameWidgetBefore(Widget w, Widget before)
		{
			InsertChildBefore(w, before);
		}
		public void AddEventBillboard(EventBillboard billboard)
		{
			// Inserted as the first child, ahead of the floor and every game widget.
			AddChildFirst(billboard);
		}

		override protected void OnTouchEvent(TouchEventCollection touchEvents)
		{
			base.OnTouchEvent(touchEvents);
			// Raised on every lift of the primary touch once the base handler has run.
			if (touchEvents.PrimaryTouchEvent.Type == TouchEventType.Up && OnStageSelected != null)
				OnStageSelected();
		}

		public void ResetPosition(Widget w)
		{
			// Buildings sink 4 * scale_xy into the top of the strip and all other widgets sink 12
			// * scale_xy; at scale 1.5 that is 6 and 18 pixels. The test matches the exact runtime
			// type name, so a subclass of Building takes the other branch.
			if(w.GetType ().Name == "Building")
			{
				w.SetPosition(w.X, bottom.Y - w.Height + 4 * scale_xy);
			}
			else
				w.SetPosition(w.X, bottom.Y - w.Height + 12 * scale_xy);
		}
		public void ForceUpdate () {
			// Runs one full update with zero elapsed time, which still applies one friction step,
			// the clamping and the parallax offsets at once.
			OnUpdate(0);
		}
		public void GoTo (float xOffset) {
			if (xOffset > this.Width) 
				xOffset = this.Width;
			else if (xOffset < 0f)
				xOffset = 0f;

			// Distance the stage must move left so that the point xOffset pixels from its left
			// edge lands at the viewport centre.
			var goal = this.X + xOffset - AppMain.viewport.Width * 0.5f;
			var time_to_reach = 1f;
			var new_speed = goal;
			while (new_speed > 1) 
			{
				new_speed *= DragFriction;
				time_to_reach += 1;
			}

			// This reduces to goal * (1 - 1/DragFriction), about -0.099 * goal. OnUpdate
			// multiplies by friction before moving, so the total travel is speed * f / (1 - f),
			// which equals -goal. Example: X = -200, xOffset = 700 and a 960 viewport give goal 20
			// and speed about -1.98, and the stage settles at X = -220 unless clamping stops it
			// first.
			DragSpeed = goal - goal / time_to_reach * (time_to_reach / DragFriction);
		}


		private void DragDetected (object sender, DragEventArgs e)
		{
			if(!disableDragging)
				DragSpeed = e.Distance.X * DragMultiplier;
		}
		public Layer[] layers = null;
		public Ground (MenuBase container, City city, int ground_chunks = 10, float scale_xy = 1.5f)
		{
			this.scale_xy = scale_xy;

			this.curtain = new Curtain(container, scale_xy * 1.42f);
			// The strip gets twice as many tiles as the floor.
			this.bottom  = new Bottom(container, ground_chunks * 2, scale_xy);
			// The floor is placed from the strip's Y, so the strip must exist first.
			this.floor 	 = new Floor(container, ground_chunks, bottom.Y, scale_xy);
			this.curtain.SetSeparation(this.bottom.Width);
			this.AddChildLast (floor);
			this.AddChildLast (this.bottom);
			this.AddChildLast (this.curtain);

			// The stage takes the floor's size, and the floor is as tall as the viewport.
			SetSize (floor.Width, floor.Height);

			// One parallax layer for each resource entry of this city.
			var layerCount = Game.cities_resources[(int) city.CityName].Length;
			layers = new Layer[layerCount];
			for (int i = 0; i < layerCount; i++) 
			{
				layers[i] = new Layer(container, city, i, scale_xy);
			}
			foreach (var layer in layers) {
				// Each AddChildFirst puts the layer ahead of those added before it.
				RootUIElement.AddChildFirst(layer);
			}

			// Only snowy and rainy cities get an animation; any other weather leaves it null.
			switch (city.Weather) 
			{
				case Game.WeatherType.Snowy:
					weather = new SnowAnimation (container, Width, Height, scale_xy);
					break;
				case Game.WeatherType.Rainy:
					weather = new RainAnimation (container, Width, Height, scale_xy);
					break;
			}
			if(weather != null)
				RootUIElement.AddChildLast(weather);

			var drag = new DragGestureDetector ();
			drag.Direction = DragDirection.Horizontal;
			drag.DragDetected += DragDetected;
			this.AddGestureDetector(drag);
		}
		protected override void OnUpdate (float elapsedTime)
		{
			base.OnUpdate (elapsedTime);

			// Friction is applied once per call and is not scaled by elapsedTime.
			DragSpeed *= DragFriction;
			if (disableDragging && FMath.Abs(DragSpeed) < 0.01f) {
				disableDragging = false;
			}
			var newPos = new Vector2 (X + DragSpeed, Y);
			// Keeps the right edge from moving left of the viewport's right edge, and X from going
			// above 0.
			if (newPos.X + Width < AppMain.viewport.Width)
				newPos = new Vector2 (AppMain.viewport.Width - Width, newPos.Y);
			else if (newPos.X > 0)
				newPos = new Vector2(0, newPos.Y);
			
			SetPosition (newPos.X, newPos.Y);

			for (var i = 0; i < layers.Length; i++) 
			{
				// Layer i is shifted back by i/n of the scroll. With 4 layers and X = -100, layer
				// 2 gets X = 50 and scrolls at half speed, while layer 0 moves with the stage.
				var increment = 1.0f / layers.Length * i;
				layers[i].X = -X * increment;
			}

			// Iterates over a copy so removing a child does not alter the collection being
			// enumerated; every hidden child is removed.
			foreach (var ele in new List<Widget>(Children)) {
				if(!ele.Visible)
					RemoveChild(ele);
			}

			foreach (var layer in layers) {
				layer.Update(elapsedTime);                                                                                                   
			}

			if(weather != null)
				weather.Update(elapsedTime);
		}

		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
			// The layers are disposed after the base disposal.
			foreach (var layer in layers) {
				layer.Dispose();
			}
		}

		protected Curtain curtain = null;
		protected Bottom bottom = null;
		protected Floor floor = null;


		public class Bottom : Widget
		{
			private UISprite _bottom;
			public Bottom (MenuBase container, int ground_chunks = 10, float scale_xy = 1.5f)
			{
				TouchResponse = false;
				this._bottom = new UISprite (ground_chunks);
				var ground_asset = container.LoadImage ("/Application/Assets/images/backgrounds/common/escenario_120.png");
				_bottom.Image = ground_asset;
				_bottom.ShaderType = ShaderType.Texture;
				_bottom.SetPosition (0, 0);
				var baseWidth = ground_asset.Width;
				var baseHeight = ground_asset.Height;
				for (int i = 0; i < ground_chunks; i++)
				{
					UISpriteUnit unit = _bottom.GetUnit (i);
					unit.SetSize (baseWidth * scale_xy, baseHeight * scale_xy);
					// Tiles sit edge to edge, and the strip is placed flush with the viewport
					// bottom.
					unit.SetPosition (unit.Width * i, 0);
				}
				RootUIElement.AddChildLast (this._bottom);
				SetSize (baseWidth * scale_xy * _bottom.UnitCount, baseHeight * scale_xy);
				SetPosition (0, AppMain.viewport.Height - Height);
			}
		}
		protected class Curtain : Widget
		{
			private float scale_xy;
			private UISprite _curtain = new UISprite(2);
			public Curtain (MenuBase container, float scale_xy = 1.5f)
			{
				this.scale_xy = scale_xy;
				TouchResponse = false;
				this._curtain.ShaderType = ShaderType.Texture;
				this._curtain.Image = container.LoadImage ("/Application/Assets/images/menu/hud/courtain.png");
				this._curtain.SetPosition (0, 0);
				var unit = _curtain.GetUnit (0);
				unit.SetSize (_curtain.Image.Width * scale_xy, _curtain.Image.Height * scale_xy);
				var unitb = _curtain.GetUnit (1);
				unitb.SetSize (_curtain.Image.Width * scale_xy, _curtain.Image.Height * scale_xy);
				// Swapping U1 and U2 mirrors the second curtain horizontally.
				unitb.U1 = 1;
				unitb.U2 = 0;
				this.RootUIElement.AddChildFirst(this._curtain);
			}
			public void SetSeparation(float dist){
				var unit = _curtain.GetUnit (1);
				// Puts the mirrored curtain's right edge at dist; Ground passes the strip width,
				// so the curtains sit at both ends of the strip.
				unit.SetPosition (dist - _curtain.Image.Width * scale_xy, 0);
			}
		}
		public class Floor : Widget
		{
			private float scale_xy;
			private UISprite _ground;
			public Floor (MenuBase container, int ground_chunks, float bottomY, float scale_xy = 1.5f)
			{
				this.scale_xy = scale_xy;
				TouchResponse = false;
				this._ground = new UISprite (ground_chunks);
				var ground_asset = container.LoadImage ("/Application/Assets/images/backgrounds/common/suelo_escenario.png");
				_ground.Image = ground_asset;
				_ground.ShaderType = ShaderType.Texture;
				// Lowered by 6 * scale_xy so the floor's lower edge overlaps the top of the strip.
				_ground.SetPosition (0, bottomY - ground_asset.Height * scale_xy + 6 * scale_xy);
				for (int i = 0; i < ground_chunks; i++)
				{
					UISpriteUnit unit = _ground.GetUnit (i);
					unit.SetSize (ground_asset.Width * scale_xy, ground_asset.Height * scale_xy);
					unit.SetPosition (ground_asset.Width * scale_xy * i, 0);
				}
				RootUIElement.AddChildFirst (this._ground);
				SetSize (_ground.GetUnit (0).Width * _ground.UnitCount, AppMain.viewport.Height);
			}
		}
	}
}
