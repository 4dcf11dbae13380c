/*
 * Turns a row of billboards into a swipeable pager. A horizontal drag sets a speed that OnUpdate
 * applies to every billboard, shrinking it each frame. It also pulls the row toward the page
 * nearest the center and writes that page's number to the index. Subclasses must fill billboard
 * and index before the first update or Restart.
 */
using System;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Imaging;


namespace MELTAZO
{
	public class TutorialSwitcher : ContainerWidget
	{
		protected IndexInfo index;
		private float dragSpeed = 0;
		private float dragFriction = 0.91f;
		private float dragMultiplier = 2;
		private float dragLockForce = 0.01f;
		protected SlidingBillboardBase[] billboard;
		protected Vector2 startpos;

		protected override void OnUpdate (float elapsedTime){
			base.OnUpdate (elapsedTime);
			var currentPos = AppMain.viewport.Width * 0.5f - (billboard [0].Width) * 0.5f;

			dragSpeed *= dragFriction;
			// Nothing moves if this step would put the first page at or right of center, or the
			// last at or left of it; resting on the first page returns here every frame.
			if (billboard[0].X + dragSpeed >= currentPos || billboard[billboard.Length - 1].X + dragSpeed <= currentPos) return;

			float minDistance = float.PositiveInfinity;
			var currentIndex = 0;

			for (int i = 0; i < billboard.Length; i++)
			{
				float billboardPos = billboard[i].X;
				// minDistance keeps its sign: positive when the nearest page lies left of center.
				if (FMath.Abs(currentPos - billboardPos) < FMath.Abs(minDistance))
				{
					minDistance = currentPos - billboardPos;
					currentIndex = i;
				}
			}

			index.Index = currentIndex;

			for (int i = 0; i < billboard.Length; i++)
				billboard[i].X += dragSpeed + minDistance * dragLockForce;
		}

		public TutorialSwitcher()
		{
			// Lets the drag detector receive touches that land on the billboards.
			this.HookChildTouchEvent = true;

			var dragGestureDetector = new DragGestureDetector();
			dragGestureDetector.Direction = DragDirection.Horizontal;
			dragGestureDetector.DragDetected += delegate(object sender, DragEventArgs e){
				// Replaces the current speed rather than adding to it, scaled by dragMultiplier.
				dragSpeed = e.Distance.X * dragMultiplier;
			};
			AddGestureDetector(dragGestureDetector);

			this.SetSize(AppMain.viewport.Width, AppMain.viewport.Height * 0.9f);
		}

		public void AdjustSize(){

		}

		public void AnimateIn(){
			var slideIn = new SlideInEffect( this, Timings.UI_SLIDE_IN, FourWayDirection.Up, SlideInEffectInterpolator.Linear);
			slideIn.Start();
		}

		public void AnimateOut(){
			var slideOut = new SlideOutEffect( this, Timings.UI_SLIDE_IN, FourWayDirection.Left, SlideOutEffectInterpolator.Linear);
			slideOut.Start();
		}

		public void Restart(){
			var currentPos = AppMain.viewport.Width * 0.5f - (billboard [0].Width) * 0.5f;
			
			for (int i = 0; i < billboard.Length; i++)
			{
				billboard[i].X = currentPos;
				currentPos += AppMain.viewport.Width;
			}
		}
	}
}
